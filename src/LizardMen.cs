/*
 * Drives one lizard-man enemy on each physics step: it chases and lunges at the Turok found in the
 * scene, takes damage from Turok attacks and arrows, and plays hit, death and jump animations.
 * Awake hides the object's own sprite, and a separately instantiated drawer carries the animator.
 * That animator runs at speed zero and is posed by Draw at a normalized time taken from
 * hand-counted frame fields, while a shadow object follows the feet. FixedUpdate runs Jumping for
 * the drop-in entrance or WaittoAttack for the main state machine, then Draw. All movement goes
 * through MoveX and MoveY, which keep X, Y, the sorting order, the shadow and the drawer in step.
 */
using UnityEngine;

public class LizardMen : MonoBehaviour
{
    private Transform form;
    private Animator anim;
    private SpriteRenderer sr;

    public GameObject shadow, drawer;
    public DinoAttack attackprefab;

    private Turok turok;
    private GameObject shade, draw;
    private SpriteRenderer drawsr,shadesr;

    /// <summary>
    /// Vertical squash for ordinary movement: WaittoAttack and Jumping scale y steps by it, so a
    /// 0.1 diagonal step moves 0.0625 on screen y.
    /// </summary>
    private float xratio = 0.625f;
    private float X, Y;

    /// <summary>
    /// Difficulty overwrites this for difficulty levels 1 to 3; it stays 100 only for any other
    /// value.
    /// </summary>
    private int hp = 100;
    /// <summary>
    /// movespeed is reset on each step to nspeed while attackwait is still positive, and to aspeed
    /// once it has run out.
    /// </summary>
    private float movespeed = 0.1f, nspeed = 0.1f, aspeed = 0.2f;
    private Vector2 nextpos;
    private bool hit, poisoned;
    private int hittime;
    /// <summary>
    /// Frame counters start at 1, and Draw divides each one by one more than its largest value to
    /// get a normalized animation time.
    /// </summary>
    private float attackframe = 1, hitspeed = 0.08f, hitframe = 1f, runframe = 1f, standframe = 1f, deadframe = 1f, jumpframe = 1f;
    private bool attack, running;
    private int attackwait;
    public bool dead;
    private bool up;
    private int hitcount, attackcount;
    public int dir;
    private int turntime;
    private float lastmovex, lastmovey;
    public bool fight, stand;
    private Vector2 hitv;
    private float hitvel;
    /// <summary>
    /// tired is a stand-still countdown after each lunge: 20 steps normally, or tiredtime after
    /// every third lunge, which attacknum counts.
    /// </summary>
    private int tired = 0, tiredtime = 80, attacknum;
    private FXPOOL fxpool;
    private AudioSource source;
    public AudioClip[] sounds;

    private float jumpvel;
    private bool jumping;
    private float height;
    private PolygonCollider2D polycol;
    /// <summary>
    /// Waypoint grid for the boss variant, read as rows of five: index = row * 5 + col.
    /// </summary>
    private Vector2 [] spots;
    private bool bosslizard;
    private int closetime;
    private bool runtoturok;
    private int row, col;
    private bool firstspot;
    private int runcount;
    private int standcount;
    private int deadcount;
    private int jumpcount;

    private float movex, movey;
    public fx jumpfx1prefab;
    public fx jumpfx2prefab;
    private fx jumpfx1, jumpfx2;
    private DinoAttack dinoattack;
    public fx runfxprefab;
    private fx [] runfxs;
    private Color drawcolor;
    private Animator drawa;
    /// <summary>
    /// Reused scratch vectors let TPos and TempV build values without allocating; Vector3 and
    /// Vector2 are structs, so each return is a copy.
    /// </summary>
    private Vector3 tpos;
    private Vector2 tempv;
    private Vector3 TPos(float x, float y, float z)
    {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }

    private Vector2 TempV(float x, float y)
    {
        tempv.x = x;
        tempv.y = y;
        return tempv;
    }


    /// <summary>
    /// Sets health, both move speeds, the length of the long rest and the attack's damage from
    /// Global.difficultylevel. dinoattack must already exist, which is why Awake calls this last.
    /// </summary>
    private void Difficulty()
    {
        if (Global.difficultylevel == 1)
        {
            hp = 10;
            nspeed = 0.09f;
            aspeed = 0.18f;
            tiredtime = 60;
            dinoattack.damage = 0;
        }
        else if (Global.difficultylevel == 2)
        {
            hp = 10;
            nspeed = 0.1f;
            aspeed = 0.2f;
            tiredtime = 45;
            dinoattack.damage = 1;
        }
        else if (Global.difficultylevel == 3)
        {
            hp = 10;
            nspeed = 0.12f;
            aspeed = 0.24f;
            tiredtime = 30;
            dinoattack.damage = 2;
        }
        // Applied at every difficulty, including values outside 1 to 3.
        dinoattack.lowhittime = true;
    }

    void Awake()
    {
        source=GetComponent<AudioSource>();
        // The int overload of Random.Range excludes the max, so the idle animation starts at a
        // frame from 0 to 5 and lizards in a group do not idle in lockstep.
        standframe= Random.Range(0, 6);
        polycol = GetComponent<PolygonCollider2D>();
        fxpool = FindObjectOfType<FXPOOL>();
        form = transform;
        sr = GetComponent<SpriteRenderer>();
        // The sprite's colour is saved before the sprite is made invisible. The drawer takes it,
        // and Draw uses it again to clear a hit tint.
        drawcolor = sr.color;
        X = form.position.x;
        Y = form.position.y;
        sr.color = Global.invisible;

        shade = Instantiate(shadow);
        shadesr = shade.GetComponent<SpriteRenderer>();
        draw = Instantiate(drawer);
        drawsr = draw.GetComponent<SpriteRenderer>();
        // Both start at -9999, and Draw re-sorts them on every step from sr.sortingOrder.
        drawsr.sortingOrder = -9999;
        shadesr.sortingOrder = -9999;
        // Lower y gives a higher order: y = 2 gives -120 and y = -1 gives 60, so lizards nearer
        // the bottom draw in front.
        sr.sortingOrder = (int)((form.position.y) * -60);
        shade.transform.position = form.position;
        draw.transform.position = form.position;
        drawa = draw.GetComponent<Animator>();
        // With the animator at speed 0, Draw's Play calls are the only thing that moves the
        // animation.
        drawa.speed = 0;

        turok = FindObjectOfType<Turok>();
        nextpos = TempV(0, 0);

        // The attack hitbox, the two jump dust effects and three run dust effects are made once
        // per lizard and switched active as needed; OnDestroy destroys them with the lizard.
        dinoattack = Instantiate(attackprefab);
        dinoattack.gameObject.SetActive(false);
        jumpfx1 = Instantiate(jumpfx1prefab);
        jumpfx2 = Instantiate(jumpfx2prefab);
        jumpfx1.gameObject.SetActive(false);
        jumpfx2.gameObject.SetActive(false);
        runfxs = new fx[3];
        for(int i=0;i<runfxs.Length;i++)
        {
            runfxs[i] = Instantiate(runfxprefab);
            runfxs[i].gameObject.SetActive(false);
        }

        drawsr.color = drawcolor;

        Difficulty();
    }

    private void OnDestroy()
    {
        Destroy(shade);
        Destroy(draw);
        if (dinoattack != null)
            Destroy(dinoattack.gameObject);
        if (jumpfx1 != null)
            Destroy(jumpfx1.gameObject);
        if (jumpfx2 != null)
            Destroy(jumpfx2.gameObject);
        for(int i=0;i<runfxs.Length;i++)
        {
            if (runfxs[i] != null)
                Destroy(runfxs[i].gameObject);
        }
    }

    /// <summary>
    /// Moves the boss target one grid cell at a time toward Turok. The first call after grid mode
    /// starts snaps to the spot nearest the lizard. Later calls find the spot nearest Turok and
    /// step one column toward it, or one row once the columns match. Example: at row 1 col 3, with
    /// Turok nearest index 7 (row 1 col 2), col becomes 2 and the target is spots[7].
    /// </summary>
    private void BossNextPos()
    {
        if (firstspot==false)
        {
            // distance starts at 99, so if no spot is within 99 Manhattan units, index 0 is used.
            float distance = 99;
            int closest = 0;
            firstspot = true;
            for (int i = 0; i < spots.Length; i++)
            {
                if(Mathf.Abs(X - spots[i].x) + Mathf.Abs(Y - spots[i].y) < distance)
                {
                    distance = Mathf.Abs(X - spots[i].x) + Mathf.Abs(Y - spots[i].y);
                    closest = i;
                }
            }
            nextpos.x = spots[closest].x;
            nextpos.y = spots[closest].y;
            row = closest / 5;
            col = closest % 5;
        }
        else
        {
            float distance = 99;
            int closest = 0;
            for (int i = 0; i < spots.Length; i++)
            {
                if (Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y) < distance)
                {
                    distance = Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y);
                    closest = i;
                }
            }

            int row2 = closest / 5;
            int col2 = closest % 5;

            // Columns are closed before rows, so the path runs as an L along the grid.
            if (col > col2)
                col--;
            else if (col < col2)
                col++;
            else if(row < row2)
                row++;
            else if (row > row2)
                row--;

            nextpos.x = spots[row * 5 + col].x;
            nextpos.y = spots[row * 5 + col].y;
        }

    }

    /// <summary>
    /// Advances the death animation one frame every 5 steps up to frame 7, with one sound at frame
    /// 2 and another at frame 6; after that the lizard keeps its last pose.
    /// </summary>
    private void Dead()
    {
        if (deadframe < 7)
        {
            deadcount++;
            if(deadcount>4)
            {
                deadcount = 0;
                deadframe++;
                if (deadframe == 2)
                {
                    Global.PlaySound(source, sounds[1], 0.3f);
                }
                else if (deadframe == 6)
                {
                    Global.PlaySound(source, sounds[0], 0.3f);
                }
            }
        }
    }

    /// <summary>
    /// Knockback: the lizard moves along hitv at hitvel, which drops 0.003 per step from hitspeed
    /// 0.08 and is zeroed once it falls below 0.01. The flinch lasts five frames of five steps
    /// each, then hit and attack are cleared so the normal branches resume.
    /// </summary>
    private void Hit()
    {
        movex = hitv.x * hitvel;
        movey = hitv.y * hitvel;
        if (hitvel > 0.01f)
            hitvel -= 0.003f;
        else
            hitvel = 0;
        hitcount++;
        if (hitcount > 4)
        {
            hitcount = 0;
            hitframe++;
            if (hitframe > 5)
            {
                hit = false;
                attack = false;
                hitframe = 1;
            }
        }
    }

    /// <summary>
    /// Plays a 10-frame lunge, 4 steps per frame. Frames 4 and 8 are the two strikes, and each one
    /// plays a sound, shows a dust effect and reactivates the dinoattack hitbox half a unit
    /// diagonally in the facing direction.
    /// </summary>
    private void Attack()
    {
        attackcount++;
        if (attackcount > 3)
        {
            attackcount = 0;
            attackframe++;
            if (attackframe == 4 || attackframe == 8)
            {
                if (attackframe == 4)
                {
                    Global.PlaySound(source, sounds[5], 0.3f);
                }
                else
                {
                    Global.PlaySound(source, sounds[6], 0.3f);
                }
                if (up)
                {
                    jumpfx2.gameObject.SetActive(true);
                    jumpfx2.Reset();
                    jumpfx2.SetPos(X, Y, sr.sortingOrder + 1);
                }
                else
                {
                    jumpfx1.gameObject.SetActive(true);
                    jumpfx1.Reset();
                    jumpfx1.SetPos(X, Y, sr.sortingOrder - 1);
                }

                dinoattack.gameObject.SetActive(true);
                dinoattack.Reset();

                // d encodes the diagonal as 0 down-right, 2 down-left, 4 up-left and 6 up-right,
                // and the hitbox's dir gets d / 2, giving 0 to 3.
                int d = 0;
                if (up)
                {
                    if (dir == 1)
                    {
                        d = 6;
                        dinoattack.SetPos(X + 0.5f, Y + 0.5f, d);
                    }
                    else
                    {
                        d = 4;
                        dinoattack.SetPos(X - 0.5f, Y + 0.5f, d);
                    }
                }
                else
                {
                    if (dir == 0)
                    {
                        d = 2;
                        dinoattack.SetPos(X - 0.5f, Y - 0.5f, d);
                    }
                    else
                    {
                        d = 0;
                        dinoattack.SetPos(X + 0.5f, Y - 0.5f, d);
                    }
                }
                dinoattack.dir = d / 2;
            }
            // After the last frame the lizard rests 20 steps, or tiredtime steps after every third
            // lunge. running is cleared so Draw shows it standing.
            if (attackframe > 10)
            {
                attackframe = 1;
                attack = false;
                attacknum++;
                tired = 20;
                running = false;
                if (attacknum > 2)
                {
                    tired = tiredtime;
                    attacknum = 0;
                }
            }
        }
        if (attack)
        {
            // On the strike frames the body leaps 0.21 per axis diagonally, with y later scaled by
            // xratio; on other frames it holds still.
            if (attackframe == 4 || attackframe == 8)
            {
                if (up)
                    movey = 0.21f;
                else
                    movey = -0.21f;
                if (dir == 0)
                    movex = -0.21f;
                else
                    movex = 0.21f;
            }
            else
            {
                movex = 0;
                movey = 0;
            }
        }
    }

    /// <summary>
    /// Per-step state machine and mover. It clears motion, picks a speed, then runs one branch in
    /// priority order (stand or tired, dead, hit, attack, fight), and finally applies movex and
    /// movey.
    /// </summary>
    private void WaittoAttack()
    {
        movex = 0;
        movey = 0;
        if (attackwait <= 0)
            movespeed = aspeed;
        else
            movespeed = nspeed;
        if (stand || tired > 0)
        {
            standcount++;
            if (standcount > 7)
            {
                standcount = 0;
                standframe++;
                if (standframe > 6)
                    standframe = 1;
            }
            if (tired > 0)
                tired--;
            // A killed lizard's rest is cut to zero, so the next step can reach the dead branch.
            if (dead)
                tired = 0;
        }
        else if (dead)
        {
            Dead();
        }
        else if (hit)
            Hit();
        else if (attack)
        {
            Attack();
        }
        else if (fight)
        {
            // In the fight branch the lizard repeats last step's motion. It picks a new heading
            // only when turntime passes 14 with attackwait run out, or passes 30 regardless, which
            // gives zigzag runs.
            turntime++;
            movex = lastmovex;
            movey = lastmovey;
            running = false;
            // Fight motion is always diagonal, so two non-zero components mean the lizard is
            // moving.
            if ((movex != 0 && movey != 0))
            {
                running = true;
                runcount++;
                if (runcount > 4)
                {
                    runcount = 0;
                    runframe++;
                    if (attackwait <= 0)
                    {
                        if (runframe == 2 || runframe == 5)
                        {
                            Global.PlaySound(source, sounds[2], 0.1f);
                            // The first inactive run dust effect is used; setting i to the length
                            // ends the loop, and if all three are active none is shown.
                            for(int i=0;i<runfxs.Length;i++)
                            {
                                if(runfxs[i].gameObject.activeSelf==false)
                                {
                                    runfxs[i].gameObject.SetActive(true);
                                    runfxs[i].Reset();
                                    if (runframe == 2)
                                        runfxs[i].SetPos(X + 0.3f, Y, sr.sortingOrder - 1);
                                    else
                                        runfxs[i].SetPos(X - 0.3f, Y, sr.sortingOrder - 1);
                                    i = runfxs.Length;
                                }
                            }
                        }
                    }
                    if (runframe > 6)
                        runframe = 1;
                }
            }
            else
            {
                standcount++;
                if (standcount > 4)
                {
                    standcount = 0;
                    standframe++;
                    if (standframe > 6)
                        standframe = 1;
                }
            }
            // Within 2.5 Manhattan units of Turok the lizard starts a lunge facing him and gets a
            // new wait of 30 to 199 steps before it may run straight at him again.
            if (Mathf.Abs(turok.X - X) + Mathf.Abs(turok.Y - Y) < 2.5f)
            {
                attackwait = Random.Range(30, 200);
                attack = true;
                attackframe = 1;
                attackcount = 0;
                if (turok.Y > Y)
                    up = true;
                else
                    up = false;
                if (turok.X > X)
                    dir = 1;
                else
                    dir = 0;
            }
            // attackwait counts down on every fight step and may go negative. While it is positive
            // the lizard keeps its distance at nspeed; once it is zero or less it heads for Turok
            // at aspeed.
            attackwait--;
            if ((attackwait <= 0 && turntime > 14) || turntime > 30)
            {
                turntime = 0;
                if (runtoturok == true)
                {
                    BossNextPos();
                }
                else
                {
                    if (attackwait <= 0)
                    {
                        nextpos.x = turok.X;
                        nextpos.y = turok.Y;
                    }
                    else
                    {
                        // While waiting, the target is a point five units from Turok, at the angle
                        // of the lizard-to-Turok line shifted by a random whole number from -10 to
                        // 9, read in radians by Mathf.Cos and Mathf.Sin.
                        tempv.x = X - turok.X;
                        tempv.y = Y - turok.Y;
                        tempv.Normalize();
                        float angle = Mathf.Atan(tempv.y / tempv.x);
                        angle += Random.Range(-10, 10);
                        tempv.x = Mathf.Cos(angle);
                        tempv.y = Mathf.Sin(angle);
                        nextpos.x = turok.X + tempv.x * 5;
                        nextpos.y = turok.Y + tempv.y * 5;
                    }
                }
                // Within 1.1 units of the target, a non-boss lizard that has finished waiting
                // lunges; otherwise it stays still until the next reselection.
                if (Mathf.Abs(nextpos.x - X) + Mathf.Abs(nextpos.y - Y) < 1.1f)
                {
                    if (attackwait <= 0 && !runtoturok)
                    {
                        attackwait = Random.Range(30, 200);
                        attack = true;
                        attackframe = 1;
                        attackcount = 0;
                        if (turok.Y > Y)
                            up = true;
                        else
                            up = false;
                        if (turok.X > X)
                            dir = 0;
                        else
                            dir = 1;
                    }
                }
                else
                {
                    float xdistance = (nextpos.x - X);
                    float ydistance = (nextpos.y - Y);
                    Vector2 totarget = TempV(xdistance, ydistance);
                    totarget.Normalize();
                    movex = totarget.x * movespeed;
                    movey = totarget.y * movespeed;
                    // The normalized heading is reduced to its quadrant, so every move is a pure
                    // diagonal of 0.5 * movespeed per axis, for example 0.05 and -0.05 at speed
                    // 0.1.
                    if (movex > 0)
                    {
                        if (movey > 0)
                        {
                            movex = 0.5f;
                            movey = 0.5f;
                        }
                        else
                        {
                            movey = -0.5f;
                            movex = 0.5f;
                        }
                    }
                    else
                    {
                        if (movey > 0)
                        {
                            movex = -0.5f;
                            movey = 0.5f;
                        }
                        else
                        {
                            movey = -0.5f;
                            movex = -0.5f;
                        }
                    }
                    movex = movex * movespeed;
                    movey = movey * movespeed;
                }

                // Facing follows the chosen diagonal: dir 1 means right, and up is true when
                // moving up.
                if (movex != 0 && movey != 0)
                {
                    if (movex > 0)
                    {
                        dir = 1;
                        if (movey > 0)
                            up = true;
                        else
                            up = false;
                    }
                    else
                    {
                        dir = 0;
                        if (movey > 0)
                            up = true;
                        else
                            up = false;
                    }
                }

            }
        }

        // Saved so that the fight branch can repeat this motion on the next step.
        lastmovex = movex;
        lastmovey = movey;


        // Knockback and death slides use the full y step; all other movement is squashed by
        // xratio.
        if (hit==true||dead==true)
        {
            MoveX(movex);
            MoveY(movey);
        }
        else
        {
            MoveX(movex);
            MoveY(movey * xratio);
        }
    }

    /// <summary>
    /// Entrance jump: height rises by jumpvel, which falls 0.01 per step from 0.25, while the body
    /// drifts 0.06 per step diagonally down toward its facing side. Starting at 0.25, the peak of
    /// about 3.25 comes after 25 steps, and the landing about 51 steps in. After landing it holds
    /// frame 5 for 21 steps, then makes its collider solid and clears stand.
    /// </summary>
    private void Jumping()
    {
        height += jumpvel;
        jumpvel -= 0.01f;
        if (height <= 0)
        {
            height = 0;
            // MoveY(0) still refreshes sorting and sets the drawer back at ground level now that
            // height is 0.
            MoveY(0);
            jumpframe = 5;
            jumpcount++;
            if (jumpcount > 20)
            {
                jumpcount = 0;
                jumping = false;
                polycol.isTrigger = false;
                stand = false;
            }
        }
        else
        {
            // Rising plays frames up to 3 and falling up to 4, one frame per 5 steps.
            if (jumpvel > 0)
            {
                if (jumpframe < 3)
                {
                    jumpcount++;
                    if (jumpcount > 4)
                    {
                        jumpcount = 0;
                        jumpframe++;
                    }
                }
            }
            else
            {
                if (jumpframe < 4)
                {
                    jumpcount++;
                    if (jumpcount > 4)
                    {
                        jumpcount = 0;
                        jumpframe++;
                    }
                }
            }
            if (dir == 1)
            {
                MoveX(0.06f);
                MoveY(-0.06f * xratio);
            }
            else if (dir == 0)
            {
                MoveX(-0.06f);
                MoveY(-0.06f * xratio);
            }
        }
    }

    private void FixedUpdate()
    {
        // Nothing moves or animates while Global.gamepaused is set.
        if (Global.gamepaused==false)
        {
            // Once Turok comes within 20 Manhattan units, fight stays on from then on.
            if (fight == false && Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 20)
                fight = true;
            if (jumping)
            {
                Jumping();
            }
            //lizard rex things
            else if (bosslizard)
            {
                // Boss logic: beyond 4 units the boss walks the waypoint grid toward Turok.
                // Crossing within 5 units arms closetime for 200 steps, and during that time, or
                // whenever within 4 units, it uses the normal chase. closetime counts down only
                // while Turok is beyond 4 units.
                if (closetime <= 0 && Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) > 4)
                {
                    // firstspot is cleared only on entering grid mode, so BossNextPos first snaps
                    // to the nearest spot.
                    if (runtoturok == false)
                        firstspot = false;
                    runtoturok = true;
                    if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 5)
                        closetime = 200;
                }
                else
                {
                    if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) > 4 && closetime > 0)
                        closetime--;
                    runtoturok = false;
                }


                WaittoAttack();
            }
            else
                WaittoAttack();
            Draw();
        }
    }


    private void Draw()
    {
        // The drawer is tinted red, or cyan if poisoned, while hittime is above 1; on the last
        // tick the saved colour comes back and poison is cleared.
        if (hittime > 0)
        {
            if (hittime > 1)
            {
                if (poisoned == true)
                    drawsr.color = Color.cyan;
                else
                    drawsr.color = Color.red;
            }
            else
            {
                poisoned = false;
                drawsr.color = drawcolor;
            }
                
            hittime--;
        }
        // Front-facing poses are flipped when facing left and back-facing ones when facing right.
        if ((dir==0&&up==false)||(up==true&&dir==1))
            drawsr.flipX = true;
        else
            drawsr.flipX = false;
        // The animation follows the same priority as WaittoAttack, with jumping first; for example
        // standframe 6 plays at 6/7 of its clip.
        if (jumping == true)
        {
            drawa.Play("lizardmenjump", 0, jumpframe / 6);
        }
        else if (dead == true)
        {
            if (up == true)
                drawa.Play("lizardmendeathback", 0, deadframe / 8);
            else
                drawa.Play("lizardmendeath", 0, deadframe / 8);
        }
        else if (hit == true)
        {
            if (up == true)
                drawa.Play("lizardmenhitback", 0, hitframe / 6);
            else
                drawa.Play("lizardmenhit", 0, hitframe / 6);
        }
        else if (attack == true)
        {
            if (up == true)
                drawa.Play("lizardmenattackback", 0, attackframe / 11);
            else
                drawa.Play("lizardmenattack", 0, attackframe / 11);
        }
        else if (running == true)
        {
            if (up == true)
                drawa.Play("lizardmenrunback", 0, runframe / 7);
            else
                drawa.Play("lizardmenrun", 0, runframe / 7);
        }
        else
        {
            if (up == true)
                drawa.Play("lizardmenstandback", 0, standframe / 7);
            else
                drawa.Play("lizardmenstand", 0, standframe / 7);

        }
        
        drawsr.sortingOrder = sr.sortingOrder;
        // The shadow always draws 10 below the body.
        shadesr.sortingOrder = sr.sortingOrder - 10;
    }

    /// <summary>
    /// MoveX updates only position and X; MoveY then syncs sorting order, the shadow and the
    /// drawer, so callers follow it with MoveY.
    /// </summary>
    private void MoveX(float x)
    {
        form.position = TPos(form.position.x + x, form.position.y, form.position.z);
        X = form.position.x;
        
    }

    private void MoveY(float y)
    {
        form.position = TPos(form.position.x, form.position.y + y, form.position.z);
        sr.sortingOrder = (int)((form.position.y) * -60);
        Y = form.position.y;
        shade.transform.position = form.position;
        // In the air the drawer is raised by height while the shadow stays on the ground.
        if (jumping == true)
            draw.transform.position = TPos(form.position.x, form.position.y + height, form.position.z);
        else
            draw.transform.position = form.position;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // New hits are ignored while dead or while the previous hit's 5-step flash (hittime) is
        // still running.
        if (dead == false && hittime <= 0)
        {
            if (collision.gameObject.tag == "TurokAttack")
            {
                TurokAttack atk = collision.gameObject.GetComponent<TurokAttack>();
                // A Turok attack whose hit flag is already set does nothing here.
                if (atk.hit == false)
                {
                    fxpool.Slashfx(atk.charge, X, Y+1, sr.sortingOrder + 1);
                    // Damage equals the attack's charge. Dying turns the collider into a trigger
                    // so it no longer blocks, and the death then plays from WaittoAttack's dead
                    // branch.
                    hp -= atk.charge;
                    turok.shakecamera = 5;
                    hit = true;
                    turok.HitEnemy(atk.charge);
                    hittime = 5;
                    tired = 0;
                    if (hp <= 0)
                    {
                        dead = true;
                        polycol.isTrigger = true;
                    }
                    else
                    {
                        Global.PlaySound(source, sounds[3], 0.3f);
                        // Directions 0 to 7 run clockwise from down-right (down-right, down,
                        // down-left, left, up-left, up, up-right, right). The lizard is pushed
                        // along the attack direction and turned to face back against it, and
                        // straight directions leave one facing flag as it was.
                        int hitdir = atk.dir;
                        if (hitdir >= 4 && hitdir <= 6)
                            up = false;
                        else if (hitdir >= 0 && hitdir <= 2)
                            up = true;
                        if (hitdir == 0 || hitdir > 5)
                            dir = 0;
                        else if (hitdir >= 2 && hitdir <= 4)
                            dir = 1;

                        if (hitdir == 0)
                            hitv = TempV(0.5f, -0.5f);
                        else if (hitdir == 1)
                            hitv = TempV(0, -1);
                        else if (hitdir == 2)
                            hitv = TempV(-0.5f, -0.5f);
                        else if (hitdir == 3)
                            hitv = TempV(-1, 0);
                        else if (hitdir == 4)
                            hitv = TempV(-0.5f, 0.5f);
                        else if (hitdir == 5)
                            hitv = TempV(0, 1);
                        else if (hitdir == 6)
                            hitv = TempV(0.5f, 0.5f);
                        else if (hitdir == 7)
                            hitv = TempV(1, 0);
                        hitvel = hitspeed;
                    }
                }

            }
            else if (collision.gameObject.tag == "Arrow")
            {
                // Handled like a Turok attack, except the arrow is marked spent and may poison,
                // which changes only the flash colour; there is no slash effect, camera shake or
                // HitEnemy call.
                Arrow arr = collision.gameObject.GetComponent<Arrow>();
                if (arr.destroy == false&&arr.hit==false)
                {
                    hp -= arr.strength;
                    if (arr.poison == true)
                        poisoned = true;
                    hit = true;
                    hittime = 5;
                    arr.destroy = true;
                    arr.hitenemy = true;
                    arr.hit = true;
                    tired = 0;
                    if (hp <= 0)
                    {
                        dead = true;
                        polycol.isTrigger = true;
                    }
                    else
                    {
                        Global.PlaySound(source, sounds[3], 0.3f);
                        int hitdir = arr.direction;
                        if (hitdir >= 4 && hitdir <= 6)
                            up = false;
                        else if (hitdir >= 0 && hitdir <= 2)
                            up = true;
                        if (hitdir == 0 || hitdir > 5)
                            dir = 0;
                        else if (hitdir >= 2 && hitdir <= 4)
                            dir = 1;

                        if (hitdir == 0)
                            hitv = TempV(0.5f, -0.5f);
                        else if (hitdir == 1)
                            hitv = TempV(0, -1);
                        else if (hitdir == 2)
                            hitv = TempV(-0.5f, -0.5f);
                        else if (hitdir == 3)
                            hitv = TempV(-1, 0);
                        else if (hitdir == 4)
                            hitv = TempV(-0.5f, 0.5f);
                        else if (hitdir == 5)
                            hitv = TempV(0, 1);
                        else if (hitdir == 6)
                            hitv = TempV(0.5f, 0.5f);
                        else if (hitdir == 7)
                            hitv = TempV(1, 0);
                        hitvel = hitspeed;

                    }
                }
            }
            else if (collision.gameObject.tag == "DinoAttack")
            {
                // Only an attack flagged hiteveryone affects a lizard, and it kills outright.
                DinoAttack dino = collision.gameObject.GetComponent<DinoAttack>();
                if (dino.hiteveryone == true)
                {
                    hittime = 5;
                    hp = 0;
                    dead = true;
                    polycol.isTrigger = true;
                }
            }
        }
    }

    /// <summary>
    /// Turns this lizard into the boss variant and starts the drop-in jump with the given waypoint
    /// grid; its collider stays a trigger until it lands. It uses polycol and source, so Awake must
    /// have run first.
    /// </summary>
    public void JumpIn(Vector2 [] s)
    {
        bosslizard = true;
        spots = s;
        jumping = true;
        height = 0;
        jumpvel = 0.25f;
        polycol.isTrigger = true;
        Global.PlaySound(source, sounds[4], 0.3f);
    }

    /// <summary>
    /// Hides the lizard together with its drawer and shadow, which are separate scene objects.
    /// </summary>
    public void Remove()
    {
        draw.gameObject.SetActive(false);
        shade.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the lizard, its drawer and its shadow again.
    /// </summary>
    public void Add()
    {
        gameObject.SetActive(true);
        draw.gameObject.SetActive(true);
        shade.gameObject.SetActive(true);
    }
}
