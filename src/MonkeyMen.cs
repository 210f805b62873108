/*
 * Runs one enemy in a Unity scene. Its own sprite is made invisible, and a separately instantiated
 * animated "draw" object and "shade" shadow object follow it. FixedUpdate acts as a per-tick state
 * machine. Outside a fight it only cycles a stand clip. In jump-in-place mode it hops vertically.
 * Otherwise it drops out of the trees, then hops around or toward turok and chooses vine attacks
 * (a pool of 30 Trigger objects laid out diagonally) or a close attack (one reused DinoAttack).
 * Trigger contacts cost hp and lead into the hit or dead states. Draw scrubs each clip by
 * normalized time on a paused Animator and keeps sorting order and positions in step.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonkeyMen : MonoBehaviour
{
    /// <summary>
    /// Cached transform. Its position is the logical ground position; the visible sprite is drawn
    /// at an offset from it.
    /// </summary>
    protected Transform form;
    protected Animator anim;
    /// <summary>
    /// This object's own renderer. Awake makes it invisible, and its sortingOrder is the base that
    /// the draw and shade renderers are sorted from.
    /// </summary>
    protected SpriteRenderer sr;
    /// <summary>
    /// Prefab fields: shadow and drawer are instantiated once in Awake, and the copies are kept in
    /// shade and draw.
    /// </summary>
    public GameObject shadow;
    public GameObject drawer;
    protected Turok turok;
    public GameObject shade;
    public GameObject draw;
    SpriteRenderer drawsr;
    SpriteRenderer shadesr;
    Animator drawa;
    PolygonCollider2D pcol;

    /// <summary>
    /// Vertical scale for diagonal offsets. A step of 1 in x pairs with 0.625 in y, so the fifth
    /// vine hit sits 3.125 above or below.
    /// </summary>
    float yratio = 0.625f;

    protected float framenum = 0;
    /// <summary>
    /// Cached copy of the transform position. MoveX and MoveY keep it in step; it is read by every
    /// distance and direction test against turok.
    /// </summary>
    protected float X, Y;
    bool flip;
    protected Vector2 nextpos;
    bool jumping;
    float jumpheight, jumpvel;
    bool attacking;
    int attackcount = 0, attackframe;
    bool vineattack;
    float vineframe = 1;
    int vinecount;
    int jumpwait;
    float jumpspeed = 0.12f;
    float jx, jy;
    /// <summary>
    /// Facing code. The fight logic uses 0, 2, 4 and 6. In Draw, values above 2 pick the
    /// back-facing clips, and 2 or 6 mirror the sprite.
    /// </summary>
    int dir;
    int hopcount;
    /// <summary>
    /// Starting value only; Difficulty overwrites it for difficulty levels 1 to 3.
    /// </summary>
    int hp = 100;
    int hittime = 0;
    bool intrees = true;
    /// <summary>
    /// Height above the ground while the enemy is still in the trees. InTrees lowers it by 1 per
    /// tick, so the default 20 gives a 20-tick descent.
    /// </summary>
    float treeheight = 20;
    public Trigger vinehitprefab;
    bool goforattack;
    int goforattacktime;
    public bool fight;
    public bool dead, strong;
    /// <summary>
    /// Pool of vine hit triggers filled in Awake. NewVineHit reuses inactive entries, and
    /// FixedUpdate ages and retires active ones.
    /// </summary>
    List<Trigger> vinehits;
    float deadframe = 1;
    int deadcount;
    bool jumpinginplace;
    public bool oncliff;
    public RuntimeAnimatorController[] animations;
    public DinoAttack attackprefab;
    /// <summary>
    /// Indexed by position: 0 hop, 1 close attack, 2 vine, 3 landing, 4 arrow hit, 5 and 7 death, 6
    /// melee hit.
    /// </summary>
    public AudioClip[] sounds;
    AudioSource source;
    FXPOOL fxpool;
    bool hit;
    float hitframe = 1;
    int hitcount;
    bool beforejump = true;
    float jumpframe = 1;
    int jumpcount = 0;
    int standcount;
    float standframe = 1;
    DinoAttack dinoattack;
    public fx jumpfxprefab;
    fx jumpfx;
    Color drawcolor;
    bool poisoned;
    int jumpwaittime;
    float jumpstrength = .2f;

    public bool oncliffflip;

    /// <summary>
    /// jumpnewposcount counts landings since JumpAround last chose a target; more than 4 forces a
    /// new one. vinebacktime is the wind-up before the first vine frame.
    /// </summary>
    int jumpnewposcount, vinebacktime = 10;

    /// <summary>
    /// Fills the shared tpos field and returns it. Vector3 is a struct, so callers get a copy and
    /// later calls don't change values already assigned.
    /// </summary>
    Vector3 TPos(float x, float y, float z)
    {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }

    /// <summary>
    /// Same reuse pattern as TPos, with the shared tempv field. Several methods also write tempv
    /// directly as scratch space.
    /// </summary>
    Vector2 TempV(float x, float y)
    {
        tempv.x = x;
        tempv.y = y;
        return tempv;
    }

    public void VineSound()
    {
        Global.PlaySound(source, sounds[2], 0.9f);
    }

    /// <summary>
    /// Sets the tuning for Global.difficultylevel 1 to 3; any other value keeps the field defaults.
    /// Awake calls it last because it writes to dinoattack. The strong bonus halves the waits with
    /// integer division: on normal, jumpwaittime goes from 60 to 30 and vinebacktime from 10 to 5;
    /// on hard, vinebacktime goes from 6 to 3.
    /// </summary>
    void Difficulty()
    {
        if (Global.difficultylevel == 1) // easy
        {
            jumpspeed = 0.1f;
            hp = 10;
            dinoattack.damage = 0;
            jumpwaittime = 150;
            vinebacktime = 20;
        }
        else if (Global.difficultylevel == 2) // normal
        {
            jumpspeed = 0.12f;
            hp = 10;
            dinoattack.damage = 1;
            jumpwaittime = 60;
            vinebacktime = 10;
        }
        else if (Global.difficultylevel == 3) // hard
        {
            jumpspeed = 0.14f;
            hp = 10;
            dinoattack.damage = 2;
            jumpwaittime = 60;
            vinebacktime = 6;
        }

        if (strong)
        { 
            jumpspeed +=.04f;
            hp = 15;
            jumpwaittime = jumpwaittime / 2;
            vinebacktime = vinebacktime / 2;
        }
    }

    /// <summary>
    /// Builds the visuals and pools. drawcolor is captured before the own sprite is hidden, so Draw
    /// and SetStand can restore the real tint on the draw object.
    /// </summary>
    private void Awake()
    {
        pcol = GetComponent<PolygonCollider2D>();
        fxpool = FindObjectOfType<FXPOOL>();
        source = GetComponent<AudioSource>();
        vinehits = new List<Trigger>();
        form = transform;
        sr = GetComponent<SpriteRenderer>();
        drawcolor = sr.color;
        X = form.position.x;
        Y = form.position.y;
        sr.color = Global.invisible;
        shade = Instantiate(shadow);
        draw = Instantiate(drawer);

        drawsr = draw.GetComponent<SpriteRenderer>();
        shadesr = shade.GetComponent<SpriteRenderer>();

        // Sorting by depth: y = 2 gives -120 and y = -1 gives 60, so objects lower on screen
        // render in front.
        sr.sortingOrder = (int)(form.position.y * -60);
        shade.transform.position = form.position;
        draw.transform.position = form.position;
        drawa = draw.GetComponent<Animator>();
        // A speed of 0 freezes the animator; every frame is chosen explicitly through Play with a
        // normalized time.
        drawa.speed = 0;
        turok = FindObjectOfType<Turok>();
        nextpos = TempV(X, Y);
        jumpwait = Random.Range(10, 20);
        drawsr.color = Global.invisible;
        shadesr.color = Global.invisible;
        transform.localScale = TPos(.95f, .95f, 1);
        // The collider starts as a trigger during the tree descent. InTrees makes it solid on
        // reaching the ground.
        pcol.isTrigger = true;
        dinoattack = Instantiate(attackprefab);

        dinoattack.gameObject.SetActive(false);
        // The integer overload excludes the max, so the starting stand frame is 1 to 5. This keeps
        // several enemies from idling in lockstep.
        standframe = Random.Range(1, 6);

        jumpfx = Instantiate(jumpfxprefab);
        jumpfx.transform.localScale = TPos(.7f, .7f, 1);
        jumpfx.gameObject.SetActive(false);
        // Fixed pool of 30 vine hits. If all of them are active when a vine frame needs more,
        // NewVineHit skips the extras.
        for (int i = 0; i < 30; i++)
        {
            Trigger vinehit = Instantiate(vinehitprefab);
            vinehits.Add(vinehit);

        }

        for (int i = 0; i < vinehits.Count; i++)
        {
            vinehits[i].gameObject.SetActive(false);
        }

        Difficulty();
    }

    /// <summary>
    /// The shade, draw, attack, jump effect and vine hits were instantiated without a parent, so
    /// they are destroyed explicitly. Null checks cover entries already destroyed elsewhere.
    /// </summary>
    void OnDestroy()
    {
        Destroy(shade);
        Destroy(draw);
        if (dinoattack != null)
        {
            Destroy(dinoattack.gameObject);
        }
        if (jumpfx != null)
        {
            Destroy(jumpfx.gameObject);
        }

        for (int i = 0; i < vinehits.Count; i++)
        {
            if (vinehits[i] != null)
            {
                Destroy(vinehits[i].gameObject);
            }
        }

    }

    /// <summary>
    /// While descending, the jump pose is held at frame 6 (normalized 0.6 in Draw), and treeheight
    /// lifts the drawn sprite. At zero the collider becomes solid, the scale goes back to 1, and
    /// the normal fight logic takes over on the next tick.
    /// </summary>
    void InTrees()
    {
        jumping = true;
        jumpframe = 6;
        treeheight--;
        if (treeheight <= 0)
        {
            pcol.isTrigger = false;
            transform.localScale = TPos(1f, 1f, 1);
            treeheight = 0;
            intrees = false;
            jumping = false;
            framenum = standframe;
        }
    }

    /// <summary>
    /// Vertical-only hop loop used after SetJump. The wind-up lasts 5 ticks. Then velocity starts
    /// at jumpstrength 0.2 and loses 0.025 per tick, so height returns to 0 after about 17 ticks. A
    /// landing pose (frame 9) is held for 5 ticks before the next wait.
    /// </summary>
    void JumpingInPlace()
    {
        if (jumping)
        {
            if (beforejump)
            {
                jumpcount++;
                if (jumpcount > 4)
                {
                    jumpcount = 0;
                    jumpframe += 1;
                    // jumpframe starts at 1, so the first increment to 2 already ends the wind-up.
                    if (jumpframe > 1)
                    {
                        beforejump = false;
                    }
                }
                framenum = jumpframe;
            }
            else
            {
                jumpheight += jumpvel;
                jumpvel -= .025f;
                if (jumpheight > 0)
                {
                    if (jumpframe < 8)
                    {
                        // Frames 2 to 4 advance while rising, frame 5 is held until velocity turns
                        // negative, and frames then climb to at most 8 before landing.
                        if (jumpframe < 5 || jumpvel < 0)
                        {
                            jumpcount++;
                        }
                    }

                    if (jumpcount > 4)
                    {
                        jumpcount = 0;
                        jumpframe += 1;
                    }
                }
                if (jumpheight <= 0)
                {
                    jumpheight = 0;
                    jumpframe = 9;
                    jumpcount++;
                    if (jumpcount > 4)
                    {
                        jumpcount = 0;
                        jumpframe += 1;
                        // The increment just above is overwritten, so the cycle always restarts at
                        // frame 1.
                        jumpframe = 1;
                        jumping = false;
                        beforejump = true;
                    }
                }
            }
        }
        else
        {
            // Between hops, jumpwait counts down; each new wait is a random 5 to 19 ticks.
            jumpwait--;
            if (jumpwait <= 0)
            {
                jumpwait = Random.Range(5, 20);
                jumping = true;
                jumpvel = jumpstrength;
                jumpheight = 0;
            }
        }
    }

    /// <summary>
    /// A travelling hop driven from FixedUpdate while jumping is set. Gravity of 0.02 per tick from
    /// 0.2 keeps the enemy airborne about 20 ticks. It moves by jx and jy on each airborne tick: at
    /// 0.12 speed that is roughly 2.4 units per hop. The tick after landing decides the next
    /// action.
    /// </summary>
    void Jumping()
    {
        if (beforejump)
        {
            jumpcount++;
            if (jumpcount > 4)
            {
                jumpcount = 0;
                jumpframe += 1;
                if (jumpframe > 1)
                {
                    beforejump = false;

                    // Takeoff dust is placed at the ground position, one sorting step behind the
                    // enemy.
                    jumpfx.gameObject.SetActive(true);
                    jumpfx.Reset();
                    jumpfx.SetPos(X, Y, sr.sortingOrder - 1);
                }
            }
            framenum = jumpframe;
        }
        else
        {
            jumpheight += jumpvel;
            jumpvel -= .02f;
            if (jumpheight > 0)
            {
                if (jumpframe < 8)
                {
                    if (jumpframe < 5 || jumpvel < 0)
                    {
                        jumpcount++;
                    }
                }

                if (jumpcount > 4)
                {
                    jumpcount = 0;
                    jumpframe += 1;
                }
            }
            if (jumpheight <= 0)
            {
                jumpheight = 0;
                // The landing sound plays only on the first grounded tick, because later grounded
                // ticks already have frame 9.
                if (jumpframe != 9)
                {
                    Global.PlaySound(source, sounds[3], .8f);
                }
                jumpframe = 9;
                jumpcount++;
                if (jumpcount > 4)
                {
                    jumpcount = 0;
                    jumpframe += 1;
                    jumping = false;
                    beforejump = true;
                    jumpframe = 1;

                    // After the 5-tick landing hold, the landing counts toward forcing a new
                    // JumpAround target.
                    jumpnewposcount++;

                    // A trapped turok overrides the roaming plan: the enemy targets turok's
                    // current position and stays in go-for-attack mode for 100 ticks.
                    if (turok.vinetrapped)
                    {
                        goforattack = true;
                        goforattacktime = 100;
                        nextpos.x = turok.X;
                        nextpos.y = turok.Y;
                    }

                    if (goforattack == true)
                    {
                        // Manhattan distance under 2 starts the close attack. The facing only
                        // changes when turok is more than 1 unit away on both axes; otherwise the
                        // previous dir is kept.
                        if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 2)
                        {
                            if (Y < turok.Y - 1)
                            {
                                if (X < turok.X - 1)
                                {
                                    dir = 6;
                                }
                                else if (X > turok.X + 1)
                                {
                                    dir = 4;
                                }
                            }
                            else if (Y > turok.Y + 1)
                            {
                                if (X < turok.X - 1)
                                {
                                    dir = 0;
                                }
                                else if (X > turok.X + 1)
                                {
                                    dir = 2;
                                }
                            }
                            attacking = true;
                        }
                    }
                    else
                    {
                        // The vector points from turok to the enemy, so the angle says which side
                        // of turok the enemy is on. For example, an angle near -2.57 means the
                        // enemy is below and left; dir 6 then lays hits toward +x and +y, back at
                        // turok.
                        tempv.x = X - turok.X;
                        tempv.y = Y - turok.Y;
                        tempv.Normalize();
                        float angle = Mathf.Atan2(tempv.y, tempv.x);



                        // A vine attack starts only within Manhattan distance 14 and within 0.15
                        // radians of one of the four listed angles. Outside those windows the
                        // enemy keeps hopping.
                        if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 14)
                        {
                            if (Mathf.Abs(angle - (-2.57f)) < .15)
                            {
                                vineattack = true;
                                dir = 6;
                            }
                            else if (Mathf.Abs(angle - (2.6f)) < .15)
                            {
                                vineattack = true;
                                dir = 0;
                            }
                            else if (Mathf.Abs(angle - (-.54f)) < .15)
                            {
                                vineattack = true;
                                dir = 4;
                            }
                            else if (Mathf.Abs(angle - (.47f)) < .15)
                            {
                                vineattack = true;
                                dir = 2;
                            }
                        }
                    }
                }
            }
            else
            {
                MoveX(jx);
                MoveY(jy);
            }
        }
    }

    /// <summary>
    /// Advances the death clip one frame every 6 ticks and stops at frame 7. At frame 7 the
    /// collider turns back into a trigger; frame 4 plays the second death sound.
    /// </summary>
    void Dead()
    {
        if (deadframe < 7)
        {
            deadcount++;
            if (deadcount > 5)
            {
                deadcount = 0;
                deadframe += 1;
                if (deadframe == 7)
                {
                    pcol.isTrigger = true;
                }
                else if (deadframe == 1)
                {
                    Global.PlaySound(source, sounds[5], .9f);
                }
                else if (deadframe == 4)
                {
                    Global.PlaySound(source, sounds[7], .8f);
                }
            }
        }
    }

    /// <summary>
    /// Takes the first inactive pooled trigger; setting i to Count ends the scan early. When the
    /// pool is exhausted, nothing is spawned.
    /// </summary>
    void NewVineHit(float x, float y)
    {
        Trigger newtrigger = null;
        for (int i = 0; i < vinehits.Count; i++)
        {
            if (vinehits[i].gameObject.activeSelf == false)
            {
                newtrigger = vinehits[i];
                i = vinehits.Count;
            }
        }

        if (newtrigger != null)
        {
            newtrigger.gameObject.SetActive(true);
            newtrigger.Reset();
            newtrigger.Setpos(x, y);
        }
    }

    /// <summary>
    /// The first frame change waits until vinecount passes vinebacktime (11 ticks on normal); later
    /// frames advance every 4 ticks. Frames 3 to 8 each spawn vineframe - 2 hits along the diagonal
    /// for dir: frame 3 spawns one hit on the enemy itself, and frame 8 spawns six, reaching 5
    /// units in x.
    /// </summary>
    void VineAttack()
    {
        vinecount++;
        if ((vineframe != 1 && vinecount > 3)|| vinecount>vinebacktime)
        {
            vinecount = 0;
            vineframe += 1;

            if (vineframe == 3)
            {
                Global.PlaySound(source, sounds[2], .9f);
            }

            // After frame 12 the attack ends. jumpwait is restored to jumpwaittime so the next hop
            // comes after a pause, except when turok is already trapped.
            if (vineframe > 12)
            {
                vineattack = false;
                vineframe = 1;
                if (turok.vinetrapped == false)
                {
                    jumpwait = jumpwaittime;
                }
            }
            else if (vineframe > 2 && vineframe < 9)
            {
                for (int i = 0; i < vineframe - 2; i++)
                {
                    if (dir == 0)
                    {
                        NewVineHit(X + i, Y - i * yratio);
                    }
                    else if (dir == 2)
                    {
                        NewVineHit(X - i, Y - i * yratio);
                    }
                    else if (dir == 4)
                    {
                        NewVineHit(X - i, Y + i * yratio);
                    }
                    else if (dir == 6)
                    {
                        NewVineHit(X + i, Y + i * yratio);
                    }
                }
            }

            if (vineframe == 8)
            {
                vineframe = 8;
            }
        }
    }

    /// <summary>
    /// Advances one frame every 5 ticks. On frame 3 the single reused DinoAttack is placed 0.3
    /// ahead in the facing diagonal. The last argument maps dir 0, 2, 4 and 6 to 0 to 3. Past frame
    /// 6 the attack ends and go-for-attack mode is dropped.
    /// </summary>
    void Attacking()
    {
        attackcount++;
        if (attackcount > 4)
        {
            attackcount = 0;
            attackframe++;
            if (attackframe == 3)
            {
                
                Global.PlaySound(source, sounds[1], .9f);
                dinoattack.gameObject.SetActive(true);
                dinoattack.Reset();
                DinoAttack ds = dinoattack;
                if (dir == 0)
                {
                    ds.SetPos(X + .3f, Y - .3f * yratio, 0);
                }
                else if (dir == 2)
                {
                    ds.SetPos(X - .3f, Y - .3f * yratio, 1);
                }
                else if (dir == 4)
                {
                    ds.SetPos(X - .3f, Y + .3f * yratio, 2);
                }
                else if (dir == 6)
                {
                    ds.SetPos(X + .3f, Y + .3f * yratio, 3);
                }
            }

            if (attackframe > 6)
            {
                attacking = false;
                attackcount = 0;
                attackframe = 0;
                goforattack = false;
            }
        }
    }

    /// <summary>
    /// Acts only while jumpwait is positive; at zero or below it does nothing. Hops come in bursts:
    /// hopcount 1 to 3 wait a single tick, and the fourth hop resets the count and waits 10 to 19
    /// ticks. Each hop aims at nextpos, which is turok's position captured when the trap began.
    /// </summary>
    void GoForAttack()
    {
        if (jumpwait > 0)
        {
            jumpwait--;
            if (jumpwait <= 0)
            {
                hopcount++;
                if (hopcount > 3)
                {
                    hopcount = 0;
                    jumpwait = Random.Range(10, 20);
                }
                else
                {
                    jumpwait = 1;
                }
                jumping = true;
                Global.PlaySound(source, sounds[0], .9f);
                jumpvel = jumpstrength;
                jumpheight = 0;

                tempv.x = nextpos.x - X;
                tempv.y = nextpos.y - Y;
                // Unity's Normalize sets a vector that is too small to zero. When nextpos equals
                // the current position, the enemy hops in place.
                tempv.Normalize();
                jx = tempv.x * jumpspeed;
                jy = tempv.y * jumpspeed;
            }
            // The facing update uses the same ±1 dead band as the close-range check in Jumping.
            if (Y < turok.Y - 1)
            {
                if (X < turok.X - 1)
                {
                    dir = 6;
                }
                else if (X > turok.X + 1)
                {
                    dir = 4;
                }
            }
            else if (Y > turok.Y + 1)
            {
                if (X < turok.X - 1)
                {
                    dir = 0;
                }
                else if (X > turok.X + 1)
                {
                    dir = 2;
                }
            }
        }
    }

    /// <summary>
    /// Roams near turok. A new target is chosen once the enemy is within 1.8 of the old one or
    /// after more than 4 landings. The target keeps the current bearing from turok, turned by -0.3
    /// to +0.27 radians (integer -10..9 times 0.03), at a distance of 2 to 4 units. The hop bursts
    /// match GoForAttack, but the pause after the fourth hop is a fixed 10 ticks.
    /// </summary>
    void JumpAround()
    {
        if (Mathf.Abs(X - nextpos.x) + Mathf.Abs(Y - nextpos.y) < 1.8f || jumpnewposcount > 4)
        {
            jumpnewposcount = 0;
            tempv.x = X - turok.X;
            tempv.y = Y - turok.Y;
            tempv.Normalize();
            float angle = Mathf.Atan2(tempv.y, tempv.x);

            angle += Random.Range(-10, 10) * .03f;

            tempv.x = Mathf.Cos(angle);
            tempv.y = Mathf.Sin(angle);

            int d = Random.Range(2, 5);
            nextpos.x = turok.X + tempv.x * d;
            nextpos.y = turok.Y + tempv.y * d;
        }

        if (jumpwait > 0)
        {
            jumpwait--;
            if (jumpwait <= 0)
            {
                hopcount++;
                if (hopcount > 3)
                {
                    hopcount = 0;
                    jumpwait = 10;
                }
                else
                {
                    jumpwait = 1;
                }
                Global.PlaySound(source, sounds[0], .8f);
                jumping = true;
                jumpvel = jumpstrength;
                jumpheight = 0;

                tempv.x = nextpos.x - X;
                tempv.y = nextpos.y - Y;
                tempv.Normalize();
                jx = tempv.x * jumpspeed;
                jy = tempv.y * jumpspeed;
            }

            if (Y < turok.Y - 1)
            {
                if (X < turok.X - 1)
                {
                    dir = 6;
                }
                else if (X > turok.X + 1)
                {
                    dir = 4;
                }
            }
            else if (Y > turok.Y + 1)
            {
                if (X < turok.X - 1)
                {
                    dir = 0;
                }
                else if (X > turok.X + 1)
                {
                    dir = 2;
                }
            }
        }
    }

    /// <summary>
    /// Paused games freeze everything. Outside a fight only the stand clip cycles, and Draw is not
    /// called, so the shadow and draw positions stay where they were last set. Jumping runs before
    /// the state chain, so on the tick a landing clears jumping, the chain can already start an
    /// attack or the next hop.
    /// </summary>
    private void FixedUpdate()
    {
        if (Global.gamepaused == false)
        {
            if (fight == true || jumpinginplace == true)
            {

                if (jumpinginplace == true)
                {
                    JumpingInPlace();
                }
                else if (intrees == true)
                {
                    InTrees();
                }
                else
                {
                    // Go-for-attack mode expires on its own after the countdown set by a trap or a
                    // vine landing, even if no close attack happened.
                    if (goforattacktime > 0)
                    {
                        goforattacktime--;
                        if (goforattacktime <= 0)
                        {
                            goforattack = false;
                        }
                    }

                    // Active vine hits age one tick per pass and are retired once livetime passes
                    // 3. A hit that reports turokairhit traps turok, cancels the vine animation
                    // and starts a 100-tick go-for-attack.
                    for (int i = 0; i < vinehits.Count; i++)
                    {
                        if (vinehits[i].gameObject.activeSelf)
                        {
                            vinehits[i].livetime++;
                            if (vinehits[i].turokairhit)
                            {
                                vineattack = false;
                                // Frame 0 rather than 1 means the next vine attack uses the 4-tick
                                // advance rule from the start, skipping the vinebacktime wind-up.
                                vineframe = 0;
                                vinecount = 0;
                                turok.vinetrapped = true;
                                turok.shakecamera = 4;
                                turok.vinestrength = 300;
                                goforattack = true;
                                goforattacktime = 100;
                            }
                            if (vinehits[i].livetime > 3)
                            {
                                vinehits[i].gameObject.SetActive(false);
                            }
                        }
                    }



                    if (jumping == true)
                    {
                        Jumping();
                    }

                    if (dead == true)
                    {
                        Dead();
                    }
                    else if (hit == true)
                    {
                        attacking = false;
                        attackframe = 1;
                        attackcount = 0;
                        vineattack = false;
                        vineframe = 1;
                        vinecount = 0;
                        hitcount++;
                        for (int i = 0; i < vinehits.Count; i++)
                        {
                            vinehits[i].gameObject.SetActive(false);
                        }
                        if (hitcount > 4)
                        {
                            hitcount = 0;
                            hitframe += 1;
                            if (hitframe > 5)
                            {
                                hit = false;
                                hitframe = 1;
                            }
                        }
                    }
                    else if (jumping == false)
                    {
                        if (vineattack == true)
                        {
                            VineAttack();
                        }
                        else if (attacking == true)
                        {
                            Attacking();
                        }
                        else if (goforattack == true)
                        {
                            GoForAttack();
                        }
                        else
                        {
                            JumpAround();
                        }
                    }
                }
                Draw();
            }
            else
            {
                // Idle cycle: frames 1 to 6 at 5 ticks each, played at standframe / 7 so the
                // normalized time stays below 1.
                standcount++;
                if (standcount > 4)
                {
                    standcount = 0;
                    standframe += 1;
                    if (standframe > 6)
                    {
                        standframe = 1;
                    }
                }
                if (dir > 2)
                {
                    drawa.Play("monkeymenstandback", 0, standframe / 7);
                }
                else
                {
                    drawa.Play("monkeymenstand", 0, standframe / 7);
                }
            }
        }
    }

    /// <summary>
    /// Applies the hit tint, mirroring, clip choice and layering once per tick. Clip priority is
    /// dead, jumping, hit, attacking, vine attack, then stand, so a jump hides the hit reaction.
    /// hittime 5 gives four tinted ticks: cyan if poisoned, red otherwise. On the last tick the
    /// original color is restored.
    /// </summary>
    void Draw()
    {
        if (hittime > 0)
        {
            if (hittime > 1)
            {
                if (poisoned)
                {
                    drawsr.color = Color.cyan;
                }
                else
                {
                    drawsr.color = Color.red;
                }
            }
            else
            {
                poisoned = false;
                drawsr.color = drawcolor;
            }
            hittime--;
        }
        if (dir == 2 || dir == 6)
        {
            flip = true;
        }
        else
        {
            flip = false;
        }

        if (flip)
        {
            drawsr.flipX = true;
        }
        else
        {
            drawsr.flipX = false;
        }


        // Each clip is scrubbed by its frame counter over a fixed divisor; for example, landing
        // frame 9 in the jump clip plays at 0.9.
        if (dead == true)
        {
            if (dir > 2)
            {
                drawa.Play("monkeymendeathback", 0, deadframe / 8f);
            }
            else
            {
                drawa.Play("monkeymendeath", 0, deadframe / 8f);
            }
        }
        else if (jumping == true)
        {
            if (dir > 2)
            {
                drawa.Play("monkeymenjumpback", 0, jumpframe / 10f);
            }
            else
            {
                drawa.Play("monkeymenjump", 0, jumpframe / 10f);
            }
        }
        else if (hit == true)
        {
            if (dir > 2)
            {
                drawa.Play("monkeymenhitback", 0, hitframe / 6f);
            }
            else
            {
                drawa.Play("monkeymenhit", 0, hitframe / 6f);
            }
        }
        else if (attacking == true)
        {
            if (dir > 2)
            {
                drawa.Play("monkeymenattackback", 0, attackframe / 7f);
            }
            else
            {
                drawa.Play("monkeymenattack", 0, attackframe / 7f);
            }
        }
        else if (vineattack == true)
        {
            if (dir > 2)
            {
                drawa.Play("monkeymenvineattackback", 0, vineframe / 13f);
            }
            else
            {
                drawa.Play("monkeymenvineattack", 0, vineframe / 13f);
            }
        }
        else
        {
            standcount++;
            if (standcount > 4)
            {
                standcount = 0;
                standframe += 1;
                if (standframe > 6)
                {
                    standframe = 1;
                }
            }
            if (dir > 2)
            {
                drawa.Play("monkeymenstandback", 0, standframe / 7);
            }
            else
            {
                drawa.Play("monkeymenstand", 0, standframe / 7);
            }
        }
        sr.sortingOrder = (int)(form.position.y * -60);
        // The shadow stays at ground level 100 sorting steps behind. The sprite is lifted by jump
        // height plus any remaining tree height but keeps the ground-based sorting order.
        shadesr.sortingOrder = sr.sortingOrder - 100;
        shade.transform.position = form.position;
        draw.transform.position = TPos(form.position.x, form.position.y + jumpheight + treeheight, form.position.z);
        if (dead == true)
        {
            // Corpses sort 30 behind their ground order, so living characters at a similar depth
            // draw over them.
            drawsr.sortingOrder = sr.sortingOrder - 30;
        }
        else
        {
            drawsr.sortingOrder = sr.sortingOrder;
        }

        // While descending, the renderers that Awake hid are made visible every tick. This also
        // overrides any hit tint during that phase.
        if (intrees == true)
        {
            drawsr.color = drawcolor;
            shadesr.color = Color.white;
        }
    }

    /// <summary>
    /// Scratch vectors behind TPos and TempV; they are declared here but shared across the whole
    /// class.
    /// </summary>
    Vector3 tpos;
    Vector2 tempv;

    /// <summary>
    /// Moves along one axis and re-reads the transform so the cached X stays equal to the real
    /// position.
    /// </summary>
    void MoveX(float x)
    {
        form.position = TPos(form.position.x + x, form.position.y, form.position.z);

        X = form.position.x;
    }

    void MoveY(float y)
    {
        form.position = TPos(form.position.x, form.position.y + y, form.position.z);

        Y = form.position.y;
    }

    /// <summary>
    /// Places the object at (x, y) with z 0 and resets the hop target to the cached X, Y.
    /// </summary>
    public void SetFallPos(float x, float y)
    {
        transform.position = TPos(x, y, 0);
        nextpos = TempV(X, Y);
    }

    /// <summary>
    /// Switches to the non-fighting stand mode. A cliff enemy keeps a trigger collider, faces dir 0
    /// or 2, and sorts 80 steps forward with its shadow forced visible. A ground enemy faces dir 4
    /// with a solid collider. Only Y is re-read from the new position.
    /// </summary>
    public void SetStand(float x, float y)
    {
        fight = false;
        dead = false;
        pcol.isTrigger = false;
        if (oncliff)
        {
            pcol.isTrigger = true;
            dir = 0;
            framenum = 0;
            if (oncliffflip)
            {
                flip = true;
                dir = 2;
            }
            else
            {
                flip = false;
            }
        }
        else
        {
            dir = 4;
            framenum = 1;
            flip = false;
        }

        if (flip)
        {
            drawsr.flipX = true;
        }
        else
        {
            drawsr.flipX = false;
        }
        form.position = TPos(x, y, form.position.z);
        sr.sortingOrder = (int)(form.position.y * -60);
        Y = form.position.y;
        shade.transform.position = form.position;
        draw.transform.position = TPos(form.position.x, form.position.y, form.position.z);
        if (oncliff == false)
        {
            drawsr.sortingOrder = sr.sortingOrder;
            shadesr.sortingOrder = sr.sortingOrder - 10;
            drawsr.color = drawcolor;
        }
        else
        {

            drawsr.sortingOrder = sr.sortingOrder + 80;
            shadesr.sortingOrder = sr.sortingOrder - 10 + 80;
            drawsr.color = drawcolor;
            shadesr.color = Color.white;
        }
    }

    /// <summary>
    /// Switches to jump-in-place mode and skips the tree descent. The starting jumpheight is a
    /// random integer, 0 or 1. Draw, which then runs every tick, sets flipX and the back-facing
    /// choice from dir. With d in 0 to 3, only d 2 mirrors and only d 3 picks the back-facing
    /// clips.
    /// </summary>
    public void SetJump(float x, float y, int d)
    {
        treeheight = 0;
        intrees = false;
        jumpheight = Random.Range(0, 2);
        jumpinginplace = true;
        dir = d;
        if (dir == 0)
        {
            framenum = 0;
            flip = false;
        }
        else if (dir == 1)
        {
            framenum = 0;
            flip = true;
        }
        else if (dir == 2)
        {
            framenum = 1;
            flip = false;
        }
        else
        {
            framenum = 1;
            flip = true;
        }


        form.position = TPos(x, y, form.position.z);
        sr.sortingOrder = (int)(form.position.y * -60);
        Y = form.position.y;
        X = form.position.x;
        shade.transform.position = form.position;
        draw.transform.position = TPos(form.position.x, form.position.y, form.position.z);
        // Swaps in the first controller and shows frame 0 or 1 of its clip at normalized time
        // 0.001 or 0.501.
        drawa.runtimeAnimatorController = animations[0];
        drawa.Play("monkeymen", 0, framenum/2+.001f);
    }

    /// <summary>
    /// Damage applies only to a live, fighting enemy. A TurokAttack removes its charge from hp and
    /// credits turok with the full charge. An Arrow is marked hit and destroyed so it counts once,
    /// removes its full strength and credits turok with half. hp at or below 0 kills the enemy and
    /// clears its tag; otherwise the hit reaction starts.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (dead == false && fight == true)
        {
            if(collision.gameObject.tag=="TurokAttack")
            {
                TurokAttack attack = collision.gameObject.GetComponent<TurokAttack>();
                if(attack.hit ==false)
                {
                    fxpool.Slashfx(attack.charge, X, Y+1, sr.sortingOrder + 1);
                    hittime = 5;
                    hp -= attack.charge;
                    turok.HitEnemy(attack.charge);
                    turok.shakecamera = 5;
                    if (hp <= 0)
                    {
                        dead = true;
                        gameObject.tag = "Untagged";
                    }
                    else
                    {
                        hit = true;
                        Global.PlaySound(source, sounds[6], .8f);
                    }
                }
            }
            else if (collision.gameObject.tag == "Arrow")
            {
                Arrow ar = collision.gameObject.GetComponent<Arrow>();
                if (ar.destroy == false && ar.hit == false)
                {
                    ar.hit = true;
                    ar.hitenemy = true;
                    hittime = 5;
                    turok.HitEnemy(ar.strength / 2);
                    ar.destroy = true;
                    hp -= ar.strength;
                    // A poison arrow switches the hit tint to cyan until Draw's hittime countdown
                    // clears the flag.
                    if (ar.poison)
                    {
                        poisoned = true;
                    }
                    if (hp <= 0)
                    {
                        dead = true;
                        gameObject.tag = "Untagged";
                    }
                    else
                    {
                        hit = true;
                        Global.PlaySound(source, sounds[4], .8f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Contacts with the solid collider only tint the enemy and mark the arrow or attack as used;
    /// they deal no damage. The collider is solid only between landing from the trees and death
    /// frame 7, and not on a cliff.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D coll)
    {    
        if(coll.gameObject.tag=="Arrow")
        {
            Arrow a = coll.gameObject.GetComponent<Arrow>();
            if (a.destroy == false && a.hit ==false)
            {
                a.hit = true;
                hittime = 5;
                a.destroy = true;
            }
        }
        else if(coll.gameObject.tag=="TurokAttack")
        {
            TurokAttack ar = coll.gameObject.GetComponent<TurokAttack>(); if (ar.hit == false)
            {
                ar.hit = true;
                hittime = 5;
            }
        }
    }
}
