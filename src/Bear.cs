/*
 * Runs a boss enemy that hops between nine spots of a 3×3 isometric grid, charges at the player
 * found by type (Turok), takes damage from trigger contacts and plays a timed death. FixedUpdate
 * is a per-tick state machine with the priority attack, dead, turn, run, standing. Each state
 * method sets framenum, flip, dir and this tick's movex/movey step, and FixedUpdate then applies
 * the step through MoveX and MoveY and calls Draw. The grid cell lives in pos, with each axis 0..2
 * on the grid and (1,-1) as the off-grid entry cell. Direction codes 0..3 mean pos.y+1, pos.x-1,
 * pos.y-1 and pos.x+1; pos changes when a jump or charge lands, and Leave resets it. The visible
 * sprite and the shadow are separate instantiated objects that follow the bear, and an Animator
 * frozen at speed zero is posed each tick from the counters kept here.
 */
using UnityEngine;

public class Bear : MonoBehaviour
{
    public RuntimeAnimatorController[] animations;

    protected Transform form;
    protected Animator anim;
    protected SpriteRenderer sr;
    /// <summary>
    /// Prefab instantiated in Awake as the shade object, which follows the bear and sorts 10 steps
    /// behind it.
    /// </summary>
    public GameObject shadow;
    /// <summary>
    /// Prefab instantiated in Awake as the visible sprite (draw); its Animator is posed in Draw
    /// while the bear's own SpriteRenderer stays invisible.
    /// </summary>
    public GameObject drawer;
    /// <summary>
    /// Player found by type in Awake; its X and Y steer every movement and attack decision.
    /// </summary>
    protected Turok turok;
    protected GameObject shade;
    protected GameObject draw;
    private SpriteRenderer drawsr;

    /// <summary>
    /// Effect slots used by index: 0 and 1 for the charge wind-up, 2 and 3 for the jump take-off, 4
    /// to 7 for the four landing bursts after a charge, and 8 and 9 for death. The array therefore
    /// needs at least ten entries.
    /// </summary>
    public fx[] effects;

    /// <summary>
    /// Pose index; Draw divides it by the clip's frame count to get a normalized time.
    /// </summary>
    protected float framenum;
    protected float X;
    protected float Y;
    /// <summary>
    /// Facing code 0..3, same meaning as rund and attackd: 0 steps pos.y+1 (screen right and down),
    /// 1 pos.x-1 (left and down), 2 pos.y-1 (left and up), 3 pos.x+1 (right and up). Codes 1 and 3
    /// are drawn flipped.
    /// </summary>
    protected int dir;
    protected bool attack;
    protected int count;
    /// <summary>
    /// Set when a jump ends; Standing clears it the first time the player is in range and
    /// fast-forwards the decision timer.
    /// </summary>
    protected bool ran = true;
    public bool run;
    /// <summary>
    /// Per-tick step length, recomputed on every moving tick by RunMovement or AttackMovement and
    /// clipped to movedist.
    /// </summary>
    protected float movespeed = 0.07f;
    /// <summary>
    /// Grid cell of the bear; spot index is pos.y*3+pos.x.
    /// </summary>
    protected Vector2 pos;
    /// <summary>
    /// Direction code of the current or last jump, compared with a new direction to decide whether
    /// a turn pose is needed.
    /// </summary>
    protected int rund;
    /// <summary>
    /// Jump frame; only frame 2 moves and passing frame 3 ends the jump.
    /// </summary>
    protected int runframe;
    /// <summary>
    /// Charge frame; frames 7 to 9 move, frame 10 lands and frame 12 ends the charge.
    /// </summary>
    protected int attackframe;
    protected bool up;
    /// <summary>
    /// Target cell chosen by DecideFar or Leave; RunEnd keeps stepping toward it after each
    /// landing.
    /// </summary>
    protected Vector2 nextpos;
    protected bool turn;
    /// <summary>
    /// Pose in the turn clip (1..4), looked up from the old and new direction; 0 means the table
    /// had no entry.
    /// </summary>
    protected int turnframe;
    /// <summary>
    /// Charges left in the current chain; AttackDone decrements it and starts another charge while
    /// it stays above zero.
    /// </summary>
    protected int attacknum;
    protected int attackd;
    /// <summary>
    /// Ticks left of the hit flash; while it is above zero new hits are ignored.
    /// </summary>
    protected int hittime;

    public int hp = 1000;
    public int maxhp = 1000;
    public DinoAttack attackprefab;
    /// <summary>
    /// Set from outside to send the bear back to (1,-1); gone is set once it arrives.
    /// </summary>
    public bool leave;
    public bool gone;
    /// <summary>
    /// True until the first decision; forces that decision to be a jump to (1,0) and keeps
    /// DecideClose from running before it.
    /// </summary>
    protected bool firstmove = true;
    private bool dead;
    private int deadcount;
    private int deadframe;
    private bool turnflip;
    private bool flip;
    /// <summary>
    /// Clips used by index: 0 charge landing, 1 jump take-off, 2 charge wind-up, 3 death, and 6 or
    /// 7 for a hit that does not kill, so at least eight entries are needed.
    /// </summary>
    public AudioClip[] sounds;
    /// <summary>
    /// Grid spacing in x; one grid step is spotdist in x and spotdist*0.59 in y, the same 0.59
    /// factor MoveY applies.
    /// </summary>
    private float spotdist = 2.5f;
    /// <summary>
    /// Distance left in the current jump or charge, reset to spotdist when one starts, so the
    /// summed steps cannot exceed one grid step.
    /// </summary>
    private float movedist = 2.5f;

    /// <summary>
    /// Ticks Standing waits before deciding; set per level by Difficulty.
    /// </summary>
    private int opentime = 30;
    /// <summary>
    /// Per-tick step during charge frames 7 to 9; set per level by Difficulty.
    /// </summary>
    private float attackspeed = 0.25f;

    /// <summary>
    /// Overwrites health, the attack hitbox's damage, the decision delay and the charge speed for
    /// levels 1 to 3; any other level keeps the field defaults (hp 1000, opentime 30, attackspeed
    /// 0.25). Each listed level gives 60 hp, so maxhp/3 in DecideClose is 20.
    /// </summary>
    private void Difficulty()
    {
        if (Global.difficultylevel == 1)
        {
            hp = 60;
            maxhp = hp;
            attackprefab.damage = 1;
            opentime = 50;
            attackspeed = 0.2f;
        }
        if (Global.difficultylevel == 2)
        {
            hp = 60;
            maxhp = hp;
            attackprefab.damage = 2;
            opentime = 30;
            attackspeed = 0.25f;
        }
        if (Global.difficultylevel == 3)
        {
            hp = 60;
            maxhp = hp;
            attackprefab.damage = 4;
            opentime = 15;
            attackspeed = 0.3f;
        }
    }
    /// <summary>
    /// Caches components, nudges the bear by (0.1, 0.2), spawns the shadow and sprite objects at
    /// its position, places it at the entry cell (1,-1) facing code 1, deactivates all effects and
    /// the attack hitbox, applies Difficulty and builds the grid. Every effects entry is touched,
    /// so none may be missing.
    /// </summary>
    private void Awake() {

        fxpool = FindObjectOfType<FXPOOL>();
        source = GetComponent<AudioSource>();
        form = transform;
        sr = GetComponent<SpriteRenderer>();
        tpos.x = form.position.x + 0.1f;
        tpos.y = form.position.y + 0.2f;
        tpos.z = form.position.z;
        form.position = tpos;
        X = form.position.x;
        Y = form.position.y;

        // The bear's own renderer only supplies the sorting order; what is seen is the draw
        // object.
        sr.color = Global.invisible;
        shade = Instantiate(shadow);
        draw = Instantiate(drawer);
        drawsr = draw.GetComponent<SpriteRenderer>();
        shadesr = shade.GetComponent<SpriteRenderer>();
        // Sorting order is -60 per world unit of y, so anything lower on screen draws in front;
        // MoveY keeps it current.
        sr.sortingOrder = (int)(form.position.y * -60.0f);
        shade.transform.position = form.position;
        draw.transform.position = form.position;
        drawa = draw.GetComponent<Animator>();
        // Speed zero freezes the Animator, so Draw picks each frame with Play at a normalized time
        // and the pose only changes while FixedUpdate runs.
        drawa.speed = 0.0f;
        pcol = GetComponent<PolygonCollider2D>();

        turok = FindObjectOfType<Turok>();
        pos.x = 1;
        pos.y = -1;
        dir = 1;


        int i;
        for(i = 0; i < effects.Length; i++)
        {
            effects[i].gameObject.SetActive(false);
        }
        attackprefab.gameObject.SetActive(false);
        Difficulty();

        // Cell (px,py) sits at index py*3+px, offset spotdist*(px+py) in x and
        // spotdist*0.59*(px-py) in y from the origin. Example with spotdist 2.5: cell (2,0) is
        // index 2 at offset (5.0, 2.95). The origin here is one row (spotdist*0.59) below the
        // bear.
        spots = new Vector2[9];
        float x = form.position.x;
        float y = form.position.y - spotdist * 0.59f ;
        float invy =  0.59f;


        spots[0].x = x;
        spots[0].y = y;

        spots[1].x = x+spotdist;
        spots[1].y = y+spotdist*invy;

        spots[2].x = x+spotdist*2;
        spots[2].y = y+spotdist*2*invy;

        spots[3].x = x+spotdist*1;
        spots[3].y = y-spotdist*1*invy;

        spots[4].x = x+spotdist*2;
        spots[4].y = y;

        spots[5].x = x+spotdist*3;
        spots[5].y = y+spotdist*1*invy;

        spots[6].x = x+spotdist*2;
        spots[6].y = y-spotdist*2*invy;

        spots[7].x = x+spotdist*3;
        spots[7].y = y-spotdist*1*invy;

        spots[8].x = x+spotdist*4;
        spots[8].y = y;


    }
    /// <summary>
    /// Rebuilds the same nine-cell layout from the bear's current position, with the origin two
    /// rows (2*spotdist*0.59) below it and then raised by 0.1. Needs Awake to have allocated spots
    /// first.
    /// </summary>
    public void SetSpots()
    {
        float x = form.position.x;
        float y = form.position.y - spotdist * 2.0f * 0.59f ;
        y += 0.1f;
        float invy = 0.59f;


        spots[0].x = x;
        spots[0].y = y;

        spots[1].x = x+spotdist;
        spots[1].y = y+spotdist*invy;

        spots[2].x = x+spotdist*2;
        spots[2].y = y+spotdist*2*invy;

        spots[3].x = x+spotdist*1;
        spots[3].y = y-spotdist*1*invy;

        spots[4].x = x+spotdist*2;
        spots[4].y = y;

        spots[5].x = x+spotdist*3;
        spots[5].y = y+spotdist*1*invy;

        spots[6].x = x+spotdist*2;
        spots[6].y = y-spotdist*2*invy;

        spots[7].x = x+spotdist*3;
        spots[7].y = y-spotdist*1*invy;

        spots[8].x = x+spotdist*4;
        spots[8].y = y;
    }


    /// <summary>
    /// Advances the charge frame and fires its events. Frames below 10 last 4 ticks and frames 10
    /// and 11 last 6, since count is cleared on each advance. Frame 5 plays the wind-up sound,
    /// frame 6 shows the wind-up effect, frame 10 lands on the next cell, and reaching 12 clears
    /// attack so FixedUpdate calls AttackDone in the same tick.
    /// </summary>
    private void AttackFX()
    {
        count++;
        if((attackframe <10 && count>3)||(count >5))
        {
            count = 0;
            attackframe++;
            if(attackframe == 5)
            {
                Global.PlaySound(source, sounds[2], 0.9f);
            }
            else if(attackframe == 10)
            {
                Global.PlaySound(source, sounds[0], 0.5f);
            }
            // Codes 0 and 1 share effect 0 and codes 2 and 3 share effect 1, with flip set for the
            // odd codes.
            if(attackframe == 6)
            {
                if(attackd == 0)
                {
                    effects[0].gameObject.SetActive(true);
                    effects[0].flip = false;
                    effects[0].Reset();
                    effects[0].SetPos(X, Y, sr.sortingOrder - 1);

                }
                else if (attackd == 1)
                {
                    effects[0].gameObject.SetActive(true);
                    effects[0].flip = true;
                    effects[0].Reset();
                    effects[0].SetPos(X, Y, sr.sortingOrder - 1);

                }
                else if (attackd == 2)
                {
                    effects[1].gameObject.SetActive(true);
                    effects[1].flip = false;
                    effects[1].Reset();
                    effects[1].SetPos(X, Y, sr.sortingOrder - 1);

                }
                else if (attackd == 3)
                {
                    effects[1].gameObject.SetActive(true);
                    effects[1].flip = true;
                    effects[1].Reset();
                    effects[1].SetPos(X, Y, sr.sortingOrder - 1);

                }

            }
            // Commits the landing: pos moves one step in attackd's direction and the bear snaps to
            // that cell's spot, which removes any shortfall of the 12 moving ticks (at attackspeed
            // 0.2 they cover 12*0.2 = 2.4 of the 2.5). The hitbox is then spawned at the spot
            // facing attackd.
            if(attackframe == 10)
            {
                if(attackd ==0)
                {
                    pos.y += 1;
                }
                else if (attackd == 1)
                {
                    pos.x -= 1;
                }
                else if (attackd == 2)
                {
                    pos.y -= 1;
                }
                else if (attackd == 3)
                {
                    pos.x += 1;
                }

                // Only indices 0..8 snap, so an off-grid pos such as (1,-1) gives -2 and leaves
                // the bear where the movement put it.
                int posi = (int)(pos.y * 3 + pos.x);
                if(posi>=0&&posi<=8)
                {
                    X = spots[posi].x;
                    Y = spots[posi].y;
                    tpos.x = X;
                    tpos.y = Y;
                    tpos.z = 0;
                    form.position = tpos;
                }
                // Back on the grid the body becomes solid again; Leave turns it into a trigger.
                if (pos.x >=0 && pos.y>=0)
                {
                    pcol.isTrigger = false;
                }
                attackprefab.gameObject.SetActive(true);
                attackprefab.Reset();
                attackprefab.SetPos(X, Y, 0);
                attackprefab.dir = attackd;
                attackprefab.hitback = 0.15f;

                int k;
                // Four landing bursts around the bear: the two below it sort 20 above the bear and
                // draw in front, the two above sort 20 below and draw behind.
                for(k=0; k<4; k++)
                {
                    effects[4+k].gameObject.SetActive(true);
                    effects[4+k].Reset();
                    if (k == 0)
                    {
                        effects[4+k].SetPos(X + 1.45f, Y - 0.45f, sr.sortingOrder + 20);
                    }
                    else if (k == 1)
                    {
                        effects[4+k].SetPos(X - 1.30f, Y - 0.45f, sr.sortingOrder + 20);
                    }
                    else if (k == 2)
                    {
                        effects[4+k].SetPos(X - 0.95f, Y + 1.05f, sr.sortingOrder - 20);
                    }
                    else if (k == 3)
                    {
                        effects[4+k].SetPos(X + 1.10f, Y + 1.10f, sr.sortingOrder - 20);
                    }
                }

            }

            if(attackframe>=12)
            {
                attack = false;
            }

        }
    }


    /// <summary>
    /// Sets this tick's charge step: attackspeed on frames 7 to 9, otherwise zero, clipped so the
    /// total never exceeds movedist. At attackspeed 0.25 the first ten of the twelve moving ticks
    /// use up the 2.5 and the last two move 0. dir and flip follow attackd, so the standing and
    /// death poses that come later face the charge direction.
    /// </summary>
    private void AttackMovement()
    {
        if(attackframe == 7||attackframe==8||attackframe==9)
        {
            movespeed = 0.25f;
            movespeed = attackspeed;
        }
        else
        {
            movespeed = 0.0f;
        }
        if(movedist >= movespeed)
        {

        }
        else
        {
            movespeed = movedist;
        }
        movedist -= movespeed;
        // The attack clip pose is one ahead of the charge frame.
        framenum = attackframe + 1;
        if(attackd == 0)
        {
            dir = 0;
            movex = 1 * movespeed;
            movey = -1 * movespeed;
            flip = false;
        }
        else if (attackd == 1)
        {
            dir = 1;            
            movex = -1 * movespeed;
            movey = -1 * movespeed;
            flip = true;
        }
        else if (attackd == 2)
        {
            dir = 2;            
            movex = -1 * movespeed;
            movey = 1 * movespeed;
            flip = false;
        }
        else if (attackd == 3)
        {
            dir = 3;        
            movex = 1 * movespeed;
            movey = 1 * movespeed;
            flip = true;
        }
    }

    /// <summary>
    /// Runs on the tick a charge ends. Decrements attacknum and, while charges remain, starts the
    /// next one at frame 1 with a fresh movedist, aiming attackd at the player's quadrant and then
    /// replacing any code that would step off the 0..2 grid. Finally sets the pose: frame 0 of the
    /// attack clip if another charge starts, otherwise the standing pose for dir.
    /// </summary>
    private void AttackDone()
    {
        attacknum--;
        if(attacknum>0)
        {
            attack = true;
            movedist = spotdist;
            attackframe = 1;
            
            // The player's quadrant picks the code heading toward it: left and lower gives 1, left
            // and higher or level gives 2, right and lower gives 0, right and higher or level
            // gives 3. Equal X counts as left.
            if (turok.X <= X && turok.Y < Y)
            {
                attackd = 1;
            }
            else if (turok.X <= X && turok.Y >= Y)
            {
                attackd = 2;
            }
            else if (turok.X > X && turok.Y < Y)
            {
                attackd = 0;
            }
            else if (turok.X > X && turok.Y >= Y)
            {
                attackd = 3;
            }

            // Grid-edge fallbacks. Code 0 at pos.y 2 becomes 3 if pos.x < 2, otherwise 2 or 1 at
            // random. Code 1 at pos.x 0 becomes 2, or 3 when pos.y is 0. Code 2 at pos.y 0 becomes
            // 1, or 0 when pos.x is 0. Code 3 at pos.x 2 becomes 1, or 2 when pos.y is 2. For pos
            // inside 0..2 each substitute stays on the grid.
            if(attackd==0)
            {
                if(pos.y>=2)
                {
                    if(pos.x<2)
                    {
                        attackd = 3;
                    }
                    else if(Random.Range(0,100)>50)
                    {
                        attackd = 2;
                    }
                    else
                    {
                        attackd = 1;
                    }
                }
            }
            else if(attackd ==1)
            {
                if(pos.x<=0)
                {
                    if (pos.y > 0)
                    {
                        attackd = 2;
                    }
                    else
                    {
                        attackd = 3;
                    }
                }
            }
            else if(attackd ==2)
            {
                if(pos.y<=0)
                {
                    if (pos.x > 0)
                    {
                        attackd = 1;
                    }
                    else
                    {
                        attackd = 0;
                    }
                }
            }
            else if(attackd==3)
            {
                if(pos.x>=2)
                {
                    if(pos.y<2)
                    {
                        attackd = 1;
                    }
                    else
                    {
                        attackd = 2;
                    }
                }
            }
        }
        // dir still holds the finished charge's facing here, because AttackMovement set it.
        if (attack)
        {
            if (dir < 2)
            {
                framenum = 0;
                if (dir == 0)
                    flip = false;
                else
                    flip = true;
            }
            else
            {
                framenum = 0;
                if (dir == 2)
                    flip = false;
                else
                    flip = true;
            }
        }
        else
        {
            if (dir == 0)
            {
                framenum = 1;
                flip = false;
            }
            else if (dir == 1)
            {
                framenum = 1;
                flip = true;
            }
            else if (dir == 2)
            {
                framenum = 2;
                flip = false;
            }
            else if (dir == 3)
            {
                framenum = 2;
                flip = true;
            }
        }




    }

    /// <summary>
    /// Steps deadframe once every 7 ticks until it reaches 6, so Dead turns true about 42 ticks
    /// after the first call; after that the method does nothing. Reaching frame 1 plays the death
    /// sound and places effect 8 (codes 0 and 1, offset in x) or effect 9 (codes 2 and 3). The pose
    /// stays on the standing frame for dir, and Draw shows it with the death clip.
    /// </summary>
    private void DeadAnimation()
    {
        if (deadframe < 6)
        {
            deadcount++;
            if (deadcount > 6)
            {
                deadcount = 0;
                deadframe++;
                if(deadframe==1)
                {
                    Global.PlaySound(source, sounds[3], 0.4f);
                    if (dir == 0)
                    {
                        effects[8].gameObject.SetActive(true);
                        effects[8].flip = false;
                        effects[8].SetPos(X+0.8f, Y, sr.sortingOrder + 20);
                        effects[8].Reset();
                    }
                    else if (dir == 1)
                    {
                        effects[8].gameObject.SetActive(true);
                        effects[8].flip = true;
                        effects[8].SetPos(X-0.4f, Y, sr.sortingOrder + 20);
                        effects[8].Reset();
                    }
                    else if (dir == 2)
                    {
                        effects[9].gameObject.SetActive(true);
                        effects[9].flip = false;
                        effects[9].SetPos(X, Y, sr.sortingOrder + 20);
                        effects[9].Reset();
                    }
                    else if (dir == 3)
                    {
                        effects[9].gameObject.SetActive(true);
                        effects[9].flip = true;
                        effects[9].SetPos(X, Y, sr.sortingOrder + 20);
                        effects[9].Reset();
                    }
                }

            }
            if (dir == 0)
            {
                framenum = 1;
                flip = false;
            }
            else if (dir == 1)
            {
                framenum = 1;
                flip = true;
            }
            else if (dir == 2)
            {
                framenum = 2;
                flip = false;
            }
            else if (dir == 3)
            {
                framenum = 2;
                flip = true;
            }
        }
    }

    /// <summary>
    /// Holds the turn pose and keeps run and a full movedist ready for the jump. Starting from
    /// count 0, as after a decision or a landing, it lasts five ticks. On finishing it sets count
    /// to 10 so the first RunFx tick advances to jump frame 1 at once.
    /// </summary>
    private void Turn()
    {
        count++;
        framenum = turnframe;
        run = true;
        movedist = spotdist;
        if(count>4)
        {
            count = 10;
            runframe = 0;
            turn = false;
        }
    }
    /// <summary>
    /// Advances the jump frame: frame 2 lasts 6 ticks and the others 5. Only the advance to frame 1
    /// plays the take-off sound and effect (2 for codes 0 and 1, 3 for codes 2 and 3). Passing
    /// frame 3 ends the jump, sets ran and commits pos one step in rund's direction; FixedUpdate
    /// then calls RunEnd in the same tick.
    /// </summary>
    private void RunFx()
    {
        count++;
        if((runframe ==2 && count >5)||(runframe!=2 && count >4))
        {
            count = 0;
            runframe++;
            if(runframe<2)
            {
                Global.PlaySound(GetComponent<AudioSource>(), sounds[1], 0.4f);

                if (rund == 0)
                {
                    effects[2].gameObject.SetActive(true);
                    effects[2].flip = false;
                    effects[2].Reset();
                    effects[2].SetPos(X, Y, sr.sortingOrder - 20);

                }
                else if (rund == 1)
                {                    
                    effects[2].gameObject.SetActive(true);
                    effects[2].flip = true;
                    effects[2].Reset();
                    effects[2].SetPos(X, Y, sr.sortingOrder - 20);
                }
                else if (rund == 2)
                {                    
                    effects[3].gameObject.SetActive(true);
                    effects[3].flip = false;
                    effects[3].Reset();
                    effects[3].SetPos(X, Y, sr.sortingOrder - 20);

                }
                else if (rund == 3)
                {                    
                    effects[3].gameObject.SetActive(true);
                    effects[3].flip = true;
                    effects[3].Reset();
                    effects[3].SetPos(X, Y, sr.sortingOrder - 20);
                }
            }

            if (runframe >3)
            {
                run = false;
                ran = true;
                runframe = 0;
                if (rund == 0)
                {
                    pos.y += 1;
                }
                else if (rund == 1)
                {
                    pos.x -= 1;
                }
                else if (rund == 2)
                {
                    pos.y -= 1;
                }
                else if (rund == 3)
                {
                    pos.x += 1;
                }
            }
        }
    }
    /// <summary>
    /// Only jump frame 2 moves, at 0.6 per tick clipped to movedist, so a jump covers exactly
    /// spotdist. With 2.5 the six frame-2 ticks move 0.6, 0.6, 0.6, 0.6, 0.1 and 0. The sign of the
    /// step, dir and flip come from rund.
    /// </summary>
    private void RunMovement()
    {
        if(runframe==2)
            movespeed = 0.6f;
        else
            movespeed = 0.0f;
        if(movedist >= movespeed)
        {

        }
        else
        {
            movespeed = movedist;
        }
        movedist -= movespeed;

        // The jump clip pose is one ahead of the jump frame.
        framenum = runframe + 1;
        if(rund==0)
        {
            dir = 0;
            flip = false;
            movex = 1 * movespeed;
            movey = -1 * movespeed;
        }
        else if (rund == 1)
        {
            dir = 1;
            flip = true;
            movex = -1 * movespeed;
            movey = -1 * movespeed;
        }
        else if (rund == 2)
        {
            dir = 2;
            flip = false;
            movex = -1 * movespeed;
            movey = 1 * movespeed;
        }
        else if (rund == 3)
        {
            dir = 3;
            flip = true;
            movex = 1 * movespeed;
            movey = 1 * movespeed;
        }
    }
    /// <summary>
    /// Runs on the tick a jump lands. If pos differs from nextpos it picks the next direction, x
    /// first and then y, and looks up a turn pose. The same direction jumps again at once, a
    /// perpendicular one turns first, and a reversal has no pose, so the bear stops. When it stops
    /// it shows the standing pose for dir.
    /// </summary>
    private void RunEnd()
    {
        if(nextpos.x != pos.x||nextpos.y!=pos.y)
        {
            turn = true;
            int dr = 0;
            if(pos.x == nextpos.x)
            {
                if (pos.y > nextpos.y)
                    dr = 2;
                else if (pos.y < nextpos.y)
                    dr = 0;
            }
            else if (pos.x < nextpos.x)
                dr = 3;
            else
                dr = 1;

            // Turn pose table, shared with Leave and DecideFar. From 0: to 3 is pose 2 and to 1 is
            // pose 1. From 1: to 0 is 1 and to 2 is 2, flipped. From 2: to 3 is 4 and to 1 is 3.
            // From 3: to 0 is 3 and to 2 is 4, flipped. Same or opposite directions have no entry.
            turnframe = 0;
            if (rund == 0)
            {
                if (dr == 3)
                {
                    turnframe = 2;
                    turnflip = false;
                }
                else if (dr == 1)
                {
                    turnframe = 1;
                    turnflip = false;
                }
            }
            else if (rund == 1)
            {
                if (dr == 0)
                {
                    turnframe = 1;
                    turnflip = true;
                }
                else if (dr == 2)
                {
                    turnframe = 2;
                    turnflip = true;
                }
            }
            else if (rund == 2)
            {
                if (dr == 3)
                {
                    turnframe = 4;
                    turnflip = false;
                }
                else if (dr == 1)
                {
                    turnframe = 3;
                    turnflip = false;
                }
            }
            else if (rund == 3)
            {
                if (dr == 0)
                {
                    turnframe = 3;
                    turnflip = true;
                }
                else if (dr == 2)
                {
                    turnframe = 4;
                    turnflip = true;
                }
            }

            if(rund == dr)
            {
                turn = false;
                run = true;
                runframe = 0;
                count = 10;
                movedist = spotdist;
            }
            // Only a turn that found a pose commits the new direction; a reversal leaves rund
            // unchanged.
            if(turnframe==0)
            {
                turn = false;
            }
            else
            {
                rund = dr;
            }

        }
        if(!turn)
        {
            if (dir == 0)
            {
                framenum = 1;
                flip = false;
            }
            else if (dir == 1)
            {
                framenum = 1;
                flip = true;
            }
            else if (dir == 2)
            {
                framenum = 2;
                flip = false;
            }
            else if (dir == 3)
            {
                framenum = 2;
                flip = true;
            }
        }
    }
    /// <summary>
    /// Walks the bear back to the entry cell (1,-1), setting up one jump per call: first along x to
    /// column 1, then along y to -1, with the collider made a trigger. Each jump is preceded by a
    /// Turn. At (1,-1) it sets gone and resets the movement state, including firstmove, so a later
    /// entry starts with the forced jump to (1,0). Standing calls it on every idle tick while leave
    /// is set.
    /// </summary>
    private void Leave()
    {
        pcol.isTrigger = true;
        int dr = 0;
        if (pos.x != 1)
        {
            if (pos.x < 1)
                dr = 3;
            else if (pos.x > 1)
                dr = 1;
            nextpos.x = 1;            
        }
        else if (pos.y > -1)
        {
            dr = 2;
            nextpos.y = -1;            
        }
        else
        {
            gone = true;
            pos.x = 1;
            pos.y = -1;
            dir = 1;
            up = false;
            ran = true;
            run = false;
            turn = false;
            attack = false;
            rund = 0;
            firstmove = true;
        }
        if (!gone)
        {

            run = true;
            movedist = spotdist;

            // A direct reversal of rund is swapped for a sideways step by the same rules DecideFar
            // uses.
            if (rund == 0 && dr == 2)
            {
                if (pos.x == 1)
                {
                    if (nextpos.x == 0)
                        dr = 1;
                    else
                        dr = 3;
                }
                else if (pos.x == 0)
                {
                    dr = 3;
                }
                else if (pos.x == 2)
                {
                    dr = 1;
                }
            }
            else if (rund == 1 && dr == 3)
            {
                if (pos.y == 1)
                {
                    if (nextpos.y == 0)
                        dr = 2;
                    else
                        dr = 0;
                }
                else if (pos.y == 2)
                {
                    dr = 2;
                }
                else if (pos.y == 0)
                {
                    dr = 0;
                }
            }
            else if (rund == 2 && dr == 0)
            {
                if (pos.x == 1)
                {
                    if (nextpos.x == 0)
                        dr = 1;
                    else
                        dr = 3;
                }
                else if (pos.x == 0)
                {
                    dr = 3;
                }
                else if (pos.x == 2)
                {
                    dr = 1;
                }
            }
            else if (rund == 3 && dr == 1)
            {
                if (pos.y == 1)
                {
                    if (nextpos.y == 0)
                        dr = 2;
                    else
                        dr = 0;
                }
                else if (pos.y == 2)
                {
                    dr = 2;
                }
                else if (pos.y == 0)
                {
                    dr = 0;
                }
            }

            if (rund == 0)
            {
                if (dr == 3)
                {
                    turnframe = 2;
                    turnflip = false;
                }
                else if (dr == 1)
                {
                    turnframe = 1;
                    turnflip = false;
                }
            }
            else if (rund == 1)
            {
                if (dr == 0)
                {
                    turnframe = 1;
                    turnflip = true;
                }
                else if (dr == 2)
                {
                    turnframe = 2;
                    turnflip = true;
                }
            }
            else if (rund == 2)
            {
                if (dr == 3)
                {
                    turnframe = 4;
                    turnflip = false;
                }
                else if (dr == 1)
                {
                    turnframe = 3;
                    turnflip = false;
                }
            }
            else if (rund == 3)
            {
                if (dr == 0)
                {
                    turnframe = 3;
                    turnflip = true;
                }
                else if (dr == 2)
                {
                    turnframe = 4;
                    turnflip = true;
                }
            }
            // Unlike RunEnd, this schedules a Turn before every jump.
            rund = dr;
            turn = true;
        }
    }
    /// <summary>
    /// Starts a chain of charges at the player. attacknum is 3 - hp/(maxhp/3) in integer division;
    /// maxhp must be at least 3, or the division by zero throws. Direction choice matches
    /// AttackDone, except that a blocked code 0 at pos.x 2 always becomes 2.
    /// </summary>
    private void DecideClose()
    {
        attack = true;
        attacknum = 3 - hp / 400;
        // With maxhp 60 this gives 0 at 60 hp, 1 at 45, 2 at 30 and 3 at 15. The first charge
        // always runs and AttackDone repeats only while the decremented count is above zero, so
        // the chain is 1, 1, 2 or 3 charges.
        attacknum = 3 - hp / (maxhp / 3);
        attackframe = 0;
        movedist = spotdist;
        if (turok.X <= X && turok.Y < Y)
        {
            attackd = 1;
        }
        else if (turok.X <= X && turok.Y >= Y)
        {
            attackd = 2;
        }
        else if (turok.X > X && turok.Y < Y)
        {
            attackd = 0;
        }
        else if (turok.X > X && turok.Y >= Y)
        {
            attackd = 3;
        }

        if (attackd == 0)
        {
            if (pos.y >= 2)
            {
                if (pos.x < 2)
                {
                    attackd = 3;
                }
                else
                {
                    attackd = 2;
                }
            }
        }
        else if (attackd == 1)
        {
            if (pos.x <= 0)
            {
                if (pos.y > 0)
                {
                    attackd = 2;
                }
                else
                {
                    attackd = 3;
                }
            }
        }
        else if (attackd == 2)
        {
            if (pos.y <= 0)
            {
                if (pos.x > 0)
                {
                    attackd = 1;
                }
                else
                {
                    attackd = 0;
                }
            }
        }
        else if (attackd == 3)
        {
            if (pos.x >= 2)
            {
                if (pos.y < 2)
                {
                    attackd = 1;
                }
                else
                {
                    attackd = 2;
                }
            }
        }

        // Facing follows the chosen code; the charge itself starts moving on frame 7.
        if(attackd==0)
        {
            dir = 0;
            framenum = attackframe;
            flip = false;
        }
        else if (attackd == 1)
        {
            dir = 1;
            framenum = attackframe;
            flip = true;
        }
        else if (attackd == 2)
        {
            dir = 2;
            framenum = attackframe+14;
            flip = false;
        }
        else if (attackd == 3)
        {
            dir = 3;
            framenum = attackframe + 14;
            flip = true;
        }
    }
    /// <summary>
    /// Plans a move of at most one cell per axis toward the player, clamped to 0..2, and starts a
    /// jump along x if x changes, otherwise along y. The very first call overrides the target with
    /// (1,0), the step in from the entry cell. If the target equals pos the bear stays put, sets
    /// ran and shows its standing pose. A change of direction schedules a Turn using the shared
    /// pose table.
    /// </summary>
    private void DecideFar()
    {
        run = true;
        movedist = spotdist;
        // Player to the right means pos.x+1, since code 3 moves right.
        if (turok.X > X && pos.x < 2)
        {
            nextpos.x = pos.x + 1;
        }
        else if (turok.X < X && pos.x > 0)
        {
            nextpos.x = pos.x - 1;
        }
        else
        {
            nextpos.x = pos.x;
        }

        // Player lower on screen means pos.y+1, since code 0 moves down.
        if (turok.Y < Y && pos.y < 2)
        {
            nextpos.y = pos.y + 1;
        }
        else if (turok.Y > Y && pos.y > 0)
        {
            nextpos.y = pos.y - 1;
        }
        else
        {
            nextpos.y = pos.y;
        }

        if (firstmove)
        {
            firstmove = false;
            nextpos.x = 1;
            nextpos.y = 0;
        }


        int dr = 0;
        if (pos.x == nextpos.x)
        {
            if (pos.y > nextpos.y)
                dr = 2;
            else if (pos.y < nextpos.y)
                dr = 0;
            else
            {
                run = false;
                ran = true;
            }
        }
        else if (pos.x < nextpos.x)
            dr = 3;
        else
            dr = 1;



        // Reversal swap. Reversing along y (0 and 2) steps along x instead, and reversing along x
        // (1 and 3) steps along y, toward the middle from 0 or 2. In the middle column or row it
        // steps toward nextpos when nextpos is 0 on that axis, otherwise toward 2.
        if (rund == 0 && dr == 2)
        {
            if (pos.x == 1)
            {
                if (nextpos.x == 0)
                    dr = 1;
                else
                    dr = 3;
            }
            else if (pos.x == 0)
            {
                dr = 3;
            }
            else if (pos.x == 2)
            {
                dr = 1;
            }
        }
        else if (rund == 1 && dr == 3)
        {
            if (pos.y == 1)
            {
                if (nextpos.y == 0)
                    dr = 2;
                else
                    dr = 0;
            }
            else if (pos.y == 2)
            {
                dr = 2;
            }
            else if (pos.y == 0)
            {
                dr = 0;
            }
        }
        else if (rund == 2 && dr == 0)
        {
            if (pos.x == 1)
            {
                if (nextpos.x == 0)
                    dr = 1;
                else
                    dr = 3;
            }
            else if (pos.x == 0)
            {
                dr = 3;
            }
            else if (pos.x == 2)
            {
                dr = 1;
            }
        }
        else if (rund == 3 && dr == 1)
        {
            if (pos.y == 1)
            {
                if (nextpos.y == 0)
                    dr = 2;
                else
                    dr = 0;
            }
            else if (pos.y == 2)
            {
                dr = 2;
            }
            else if (pos.y == 0)
            {
                dr = 0;
            }
        }

        if (rund == 0)
        {
            if (dr == 3)
            {
                turnframe = 2;
                turnflip = false;
            }
            else if (dr == 1)
            {
                turnframe = 1;
                turnflip = false;
            }
        }
        else if (rund == 1)
        {
            if (dr == 0)
            {
                turnframe = 1;
                turnflip = true;
            }
            else if (dr == 2)
            {
                turnframe = 2;
                turnflip = true;
            }
        }
        else if (rund == 2)
        {
            if (dr == 3)
            {
                turnframe = 4;
                turnflip = false;
            }
            else if (dr == 1)
            {
                turnframe = 3;
                turnflip = false;
            }
        }
        else if (rund == 3)
        {
            if (dr == 0)
            {
                turnframe = 3;
                turnflip = true;
            }
            else if (dr == 2)
            {
                turnframe = 4;
                turnflip = true;
            }
        }

        // A jump in the same direction as the last one skips the turn; rund is updated either way.
        bool samedir = false;
        if (rund == dr)
            samedir = true;
        rund = dr;
        if (run)
        {
            if (!samedir)
                turn = true;
            movedist = spotdist;
        }
        else
        {
            if (dir < 2)
            {
                framenum = 1;
                if (dir == 0)
                    flip = false;
                else
                    flip = true;
            }
            else
            {
                framenum = 2;
                if (dir == 2)
                    flip = false;
                else
                    flip = true;
            }
        }

    }

    /// <summary>
    /// Idle state: counts up to opentime, then decides. It picks DecideClose when the player is
    /// within a world-unit Manhattan distance of 6 and the forced first move is done, otherwise
    /// DecideFar. While leave is set the timer is skipped and Leave runs on every idle tick.
    /// </summary>
    private void Standing()
    {
        if(ran)
        {
            // On the first idle tick after a jump with the player in range, count is set to 30. At
            // opentime 30 or 15 the decision then follows in that same tick; at 50 it comes on the
            // 21st tick.
            if(Mathf.Abs(X-turok.X)+Mathf.Abs(Y-turok.Y)<6.0f)
            {
                ran = false;
                count = 30;
            }
        }

        if (leave)
        {
            Leave();
        }
        else
        {
            count++;
            if (count > opentime)
            {
                count = 0;

                if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 6.0f&&!firstmove)
                {
                    DecideClose();
                }
                else
                {
                    DecideFar();
                }
            }
        }
    }
    
 
    /// <summary>
    /// One tick of the state machine, skipped entirely while Global.gamepaused, so movement,
    /// drawing and the hit flash countdown all stop. movex and movey are cleared first so only a
    /// state that moves this tick moves the bear. A running charge takes priority over death, and
    /// attack and run hand off to their follow-up method in the tick they end. The local paused
    /// flag freezes decisions but still draws.
    /// </summary>
    private void FixedUpdate()
    {
        if(!Global.gamepaused)
        {
            movex = 0.0f;
            movey = 0.0f;
            if (paused)
            {

            }
            else
            {
                if (attack)
                {
                    AttackFX();
                    if (attack)
                    {
                        AttackMovement();
                    }
                    else
                    {
                        AttackDone();
                    }
                }
                else
                {
                    if(dead)
                    {
                        DeadAnimation();
                    }
                    else
                    {
                        if (turn)
                        {
                            Turn();
                        }
                        else
                        {
                            if (run)
                            {
                                RunFx();
                                if (run)
                                {
                                    RunMovement();
                                }
                                else
                                {
                                    RunEnd();
                                }
                            }
                            else
                            {
                                Standing();

                            }
                        }
                    }





                }
            }
            // The y step is scaled by 0.59 to match the grid's y spacing. MoveY runs second
            // because it also resyncs the shade and draw objects.
            MoveX(movex);
            MoveY(movey * 0.59f);
            Draw();
        }
    }

    /// <summary>
    /// Applies the hit tint, flip and pose to the sprite object. With hittime set to 5 by a hit,
    /// ticks 5 to 2 tint red, or cyan for poison, and tick 1 restores white and clears poisoned.
    /// The clip is chosen in the same priority as FixedUpdate, front or back by dir (0 and 1
    /// front). The pose is framenum over the clip's frame count, while turns use turnframe and
    /// turnflip instead.
    /// </summary>
    private void Draw()
    {
        if (hittime > 0)
        {
            if (hittime > 1)
            {
                if(poisoned)
                    drawsr.color = Color.cyan;
                else
                    drawsr.color = Color.red;
            }
            else
            {
                poisoned = false;
                drawsr.color = Color.white;
            }
            hittime--;
        }
        
        if (flip)
        {
            drawsr.flipX = true;           
        }
        else
        {
            drawsr.flipX = false;
        }

        if(attack)
        {
            if (dir < 2)
                drawa.Play("bearattack", 0, framenum / 13.0f);
            else
                drawa.Play("bearattackback", 0, framenum / 13.0f);

        }
        else if(dead)
        {
            drawa.Play("beardeath", 0, framenum / 3.0f);
        }
        else
        {
            if(turn)
            {
               
                if(turnflip)
                {                  
                    drawsr.flipX = true;
                }
                else
                {
                    drawsr.flipX = false;
                }

                drawa.Play("bearturn", 0, turnframe / 5.0f);
            }
            else
            {
                if(run)
                {
                    if (dir < 2)
                        drawa.Play("bearjump", 0, framenum / 5.0f);
                    else
                        drawa.Play("bearjumpback", 0, framenum / 5.0f);
                }
                else
                {
                    drawa.Play("bearstand", 0, framenum / 3.0f);
                }
            }
        }





        // The sprite sorts with the bear and the shadow 10 behind it.
        drawsr.sortingOrder = sr.sortingOrder;
        shadesr.sortingOrder = sr.sortingOrder - 10;
    }
    /// <summary>
    /// Shifts the bear in world x and refreshes X; followers and sorting are updated in MoveY,
    /// which FixedUpdate calls right after.
    /// </summary>
    private void MoveX(float x)
    {
        tpos.x = form.position.x+x;
        tpos.y = form.position.y;
        tpos.z = form.position.z;
        form.position = tpos;
        X = form.position.x;
        
    }
    /// <summary>
    /// Shifts the bear in world y, refreshes Y and the sorting order, and moves shade and draw onto
    /// the bear.
    /// </summary>
    private void MoveY(float y)
    {
        tpos.x = form.position.x;
        tpos.y = form.position.y+y;
        tpos.z = form.position.z;
        form.position = tpos;
        sr.sortingOrder = (int)(form.position.y * -60.0f);
        Y = form.position.y;

        shade.transform.position = form.position;
        draw.transform.position = form.position;
    }



    /// <summary>
    /// True only after the death animation has run its six frames, not at the moment hp reaches 0.
    /// </summary>
    public bool Dead()
    {
        if (dead && deadframe >= 6)
            return true;
        else
            return false;
    }




    FXPOOL fxpool;
    /// <summary>
    /// Applies damage from a player attack or an arrow. Any contact while hittime is above zero is
    /// ignored, which gives five ticks of immunity after each hit. Each attack or arrow damages at
    /// most once, because its hit flag is set here. On death hp is clamped at 0 and dead is set;
    /// otherwise a hurt sound 6 or 7 plays, since the int Random.Range excludes its maximum.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (hittime <= 0)
        {
            if (collision.gameObject.tag == "TurokAttack")
            {
                TurokAttack attack = collision.gameObject.GetComponent<TurokAttack>();
                // attack.charge is both the damage and the value passed to fxpool.Slashfx and
                // turok.HitEnemy.
                if (!attack.hit)
                {
                    fxpool.Slashfx(attack.charge, X, Y, sr.sortingOrder+1);

                    hp -= attack.charge;

                    turok.shakecamera = 5;
                    attack.hit = true;
                    turok.HitEnemy(attack.charge);
                    hittime = 5;
                    if (hp <= 0)
                    {
                        hp = 0;
                        dead = true;
                        hp = 0;
                    }
                    else
                    {
                        Global.PlaySound(source, sounds[UnityEngine.Random.Range(6, 8)], 0.9f);
                    }
                }
            }
            else if (collision.gameObject.tag == "Arrow")
            {
                Arrow attack = collision.gameObject.GetComponent<Arrow>();
                // Arrows already marked destroy or hit are skipped. A counted arrow is flagged
                // hit, hitenemy and destroy here and reports half its strength to HitEnemy. A
                // poison arrow turns the flash cyan.
                if (!attack.destroy && !attack.hit)
                {
                    hp -= attack.strength;
                    if(attack.poison)
                    {
                        poisoned = true;
                    }
                    attack.hitenemy = true;
                    attack.hit = true;
                    attack.destroy = true;
                    hittime = 5;
                    turok.HitEnemy(attack.strength / 2);

                    if (hp <= 0)
                    {
                        hp = 0;
                        dead = true;
                        hp = 0;
                    }
                    else
                    {
                        Global.PlaySound(source, sounds[UnityEngine.Random.Range(6, 8)], 0.9f);
                    }
                }
                else
                {

                }
            }
        }
    }
    /// <summary>
    /// Hides the bear along with its shadow and sprite, which are separate objects and would
    /// otherwise stay visible.
    /// </summary>
    public void Remove()
    {
        shade.gameObject.SetActive(false);
        draw.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Reverses Remove; pos, hp and the state flags keep their values.
    /// </summary>
    public void Add()
    {
        gameObject.SetActive(true);
        draw.gameObject.SetActive(true);
        shade.gameObject.SetActive(true);
    }

    private AudioSource source;
    /// <summary>
    /// World positions of the nine grid cells, filled in Awake and refilled by SetSpots.
    /// </summary>
    private Vector2[] spots;
    /// <summary>
    /// Scratch vector reused for every position write.
    /// </summary>
    private Vector3 tpos;
    private SpriteRenderer shadesr;
    PolygonCollider2D pcol;
    Animator drawa;
    /// <summary>
    /// Freezes decisions and movement while Draw still runs each tick.
    /// </summary>
    public bool paused;
    /// <summary>
    /// This tick's step, cleared at the top of FixedUpdate.
    /// </summary>
    private float movex;
    private float movey;
    /// <summary>
    /// Picks cyan over red for the hit flash; cleared when the flash ends.
    /// </summary>
    bool poisoned;

    /// <summary>
    /// The shadow and sprite were instantiated as separate objects, so they are destroyed along
    /// with the bear.
    /// </summary>
    void OnDestroy()
    {
        Destroy(shade);
        Destroy(draw);
    }
}
