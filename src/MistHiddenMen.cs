/*
 * Drives one enemy in a 2D fight with Turok. On each physics tick, while fight is set and the game
 * is not paused, FixedUpdate runs exactly one behaviour, chosen by a fixed priority of state
 * flags: dying, hiding, reappearing, hit recoil, standing, jumping back, lunging or walking. Draw
 * then poses a frozen animator from that behaviour's frame counter. The body holds the collider
 * and true position, and separately instantiated shadow and drawing objects follow it and show the
 * sprite. All movement goes through MoveX and MoveY so the cached X, Y, depth order and companions
 * stay in step. TurokAttack or Arrow collisions either start a teleporting dodge, once the dodge
 * cooldown has run out, or deal damage.
 */
using UnityEngine;

public class MistHiddenMen : MonoBehaviour
{
    /// <summary>
    /// Ratio of vertical to horizontal movement in a lunge: a lunge step of attackspeed in x moves
    /// attackspeed*0.625 in y, and the hit box sits yratio above or below the body.
    /// </summary>
    private float yratio = 0.625f;
    private Transform form;
    private Animator anim;
    private SpriteRenderer sr;

    public GameObject shadow;
    public GameObject drawer;
    private Turok turok;
    private GameObject shade;
    private GameObject draw;
    private SpriteRenderer drawsr;

    private int hp=100;

    /// <summary>
    /// Cached copy of the body position, refreshed only by MoveX and MoveY and read by every
    /// behaviour instead of the transform.
    /// </summary>
    private float X;
    private float Y;

    /// <summary>
    /// Walk or hop target; Walk re-plans it on arrival within 0.5 or when turntime runs out.
    /// </summary>
    protected Vector2 nextpos;

    /// <summary>
    /// Height of the drawn sprite above the body, added only to the drawing object's y in Draw; the
    /// collider stays on the ground.
    /// </summary>
    private float jumpheight;
    private float jumpvel;
    private float jumpspeed=0.12f;
    private bool attacking;
    private int attackcount;
    private int attackframe;

    public bool fight;
    public bool dead;

    private float attackspeed = 0.3f;
    private float startattackspeed = 0.3f;
    public DinoAttack attackprefab;
    private int jumpwait;

    private float jx;
    private float jy;

    private bool hit;
    /// <summary>
    /// Set to 5 on each hit and counted down in Draw; while above zero, OnTriggerEnter2D ignores
    /// further collisions.
    /// </summary>
    private int hittime;

    /// <summary>
    /// Animation frame counters; Draw divides each by its frame count plus one to get the
    /// animator's normalized time.
    /// </summary>
    private float hitframe = 1f;
    private float hideframe = 1f;
    private float jumpbackframe = 1f;
    private float walkframe = 1f;
    private float standframe = 1f;

    private bool dodge;
    /// <summary>
    /// Facing and lunge direction: 0 lunges +x/-y, 1 -x/-y, 2 -x/+y, 3 +x/+y; dir 1 and 3 flip the
    /// sprite, and dir 2 and 3 use the back-facing animations.
    /// </summary>
    private int dir;

    private float movespeed=0.05f;
    private int hopcount;

    private float deadframe = 1f;

    private int hitcount;
    private int dodgecooltime = 300;
    /// <summary>
    /// Counts down once per fighting tick; while it is above zero, a collision deals damage instead
    /// of starting a dodge.
    /// </summary>
    private int dodgecooldown;
    private int dodgecount;

    private FXPOOL fxpool;

    private bool jumpback;
    private int jumpbackcount;

    private int standcount;
    /// <summary>
    /// Ticks left before Walk re-plans even if nextpos has not been reached; set to 200 on each
    /// re-plan.
    /// </summary>
    private int turntime;
    /// <summary>
    /// Unit vector between this enemy and Turok: it points toward Turok when a lunge starts and
    /// away from it once a jump back is set up.
    /// </summary>
    private Vector2 attackd;
    private int count;
    private DinoAttack dinoattack;
    private int deadcount;
    /// <summary>
    /// Set to 2 after a tick with movement and decremented on still ticks, so Draw keeps the walk
    /// animation through one still tick before switching to standing.
    /// </summary>
    private int walktime;
    private int standtime;
    private bool standing;

    private bool reappear;
    public bool strong;

    public fx attackfxprefab;
    public fx attackfxupprefab;
    private fx attackfxup;
    private fx attackfx;
    public ObjectFall spearprefab;
    private ObjectFall spear;
    private Color drawcolor;
    private PolygonCollider2D pcol;
    public AudioClip[] sounds;
    private AudioSource source;
    private SpriteRenderer shadesr;
    private Animator drawa;

    //temp vector 3
    private Vector3 TPos(float x,float y,float z)
    {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }
    /// <summary>
    /// Shared buffer behind TPos; because Vector3 is a struct, each caller gets its own copy and
    /// the field is free for the next call.
    /// </summary>
    private Vector3 tpos;

    /// <summary>
    /// Set by a poisoned arrow; it makes the hit flash cyan instead of red and is cleared when the
    /// flash ends.
    /// </summary>
    private bool poisoned;

    //temp vector2
    private Vector2 TempV(float x, float y)
    {
        tempv.x = x;
        tempv.y = y;
        return tempv;
    }
    /// <summary>
    /// Buffer behind TempV, also written directly as scratch by several methods, so its value does
    /// not carry meaning across calls.
    /// </summary>
    private Vector2 tempv;

    /// <summary>
    /// Overrides starting stats for difficulty levels 1 to 3; any other level keeps the field
    /// defaults (hp 100, movespeed 0.05, dodgecooltime 300) and leaves the hit box damage
    /// unchanged. It writes dinoattack.damage, so it must run after Awake has created dinoattack;
    /// Start calls it there.
    /// </summary>
    private void Difficulty()
    {
        if(Global.difficultylevel==1)
        {
            hp = 10;
            movespeed = 0.05f;
            dinoattack.damage = 1;
            dodgecooltime = 860;
        }
        else if(Global.difficultylevel==2)
        {
            hp = 10;
            movespeed = 0.07f;
            dinoattack.damage = 2;
            dodgecooltime = 500;
        }
        else if(Global.difficultylevel==3)
        {
            hp = 10;
            movespeed = 0.09f;
            dinoattack.damage = 3;
            dodgecooltime = 360;

        }
        // The strong variant adds to the level values, e.g. level 2 strong gives hp 12 and
        // movespeed 0.11.
        if(strong)
        {
            hp += 2;
            movespeed += 0.04f;
        }
    }

    public Mist mist;
    /// <summary>
    /// Creates the companion objects and the reusable effects, leaving each effect inactive until
    /// it is used.
    /// </summary>
    private void Awake()
    {
        //sound
        source = GetComponent<AudioSource>();

        //dinoform
        form = transform;
        sr = GetComponent<SpriteRenderer>();

        // The body's own color is captured before the body is set to Global.invisible; Start gives
        // the captured color to the drawing sprite, which is what shows the enemy.
        drawcolor = sr.color;
        X = form.position.x;
        Y = form.position.y;
        sr.color = Global.invisible;

        pcol = GetComponent<PolygonCollider2D>();

        //instantiate extra sprites
        shade = Instantiate(shadow);
        // shade and draw are created without a parent, so MoveY and Draw copy the position onto
        // them, and Remove, Add and OnDestroy handle them explicitly.
        draw = Instantiate(drawer);
        //set them to same coords
        drawsr = draw.GetComponent<SpriteRenderer>();

        //set sprite depth in y axis
        shadesr = shade.GetComponent<SpriteRenderer>();
        // Depth sort by y, so lower on screen draws in front, e.g. y = 2 gives order -120 and y =
        // -1 gives 60.
        sr.sortingOrder = (int)(form.position.y*-60f);
        shade.transform.position = form.position;
        draw.transform.position = form.position;
        drawsr.sortingOrder = sr.sortingOrder;
        shadesr.sortingOrder = sr.sortingOrder;

        attackfx = Instantiate(attackfxprefab);
        attackfx.gameObject.SetActive(false);
        attackfxup = Instantiate(attackfxupprefab);
        attackfxup.gameObject.SetActive(false);
        // One hit box is reused for every lunge; Attacking activates it, resets it and repositions
        // it each tick.
        dinoattack = Instantiate(attackprefab); //turok hit detection
        dinoattack.gameObject.SetActive(false);
        spear = Instantiate(spearprefab);
        spear.RandSpeed(0.1f);
        spear.gameObject.SetActive(false);
    }

    /// <summary>
    /// The companions and effects were instantiated separately, so they are destroyed here along
    /// with the enemy; the null checks skip any that are already gone.
    /// </summary>
    private void OnDestroy()
    {
        Destroy(shade);
        Destroy(draw);
        if(attackfx!=null)
        {
            Destroy(attackfx.gameObject);
        }
        if(attackfxup!=null)
        {
            Destroy(attackfxup.gameObject);
        }
        if(dinoattack!=null)
        {
            Destroy(dinoattack.gameObject);
        }
        if(spear!=null)
        {
            Destroy(spear.gameObject);
        }
    }

    // Use this for initialization
    private void Start ()
    {
        fxpool = FindObjectOfType<FXPOOL>();

        drawa = draw.GetComponent<Animator>();

        // The drawing animator never advances on its own; Draw chooses each frame with
        // Animator.Play and a normalized time.
        drawa.speed = 0;

        turok = FindObjectOfType<Turok>();

        // The starting target equals the spawn position, so the first Walk tick is already within
        // 0.5 of it and re-plans at once.
        nextpos = TempV(X, Y);

        //jump start
        jumpwait = Random.Range(10, 20);

        Difficulty();
        drawsr.color = drawcolor;
    }
    /// <summary>
    /// Hides the enemy together with its shadow and drawing; Add reverses this, activating the body
    /// first.
    /// </summary>
    public void Remove()
    {
        draw.gameObject.SetActive(false);
        shade.gameObject.SetActive(false);
        this.gameObject.SetActive(false);
    }
    public void Add()
    {
        this.gameObject.SetActive(true);
        shade.gameObject.SetActive(true);
        draw.gameObject.SetActive(true);
    }
    //make jump higher or lower
    private void Jumping()
    {
        // One tick of a hop: jumpheight rises by jumpvel while gravity removes 0.03 per tick. From
        // the 0.2 set in DecideJump, the sprite peaks near 0.77 after 7 ticks and is back on the
        // ground on tick 15, while the body slides jx, jy each tick.
        jumpheight += jumpvel;
        jumpvel -= 0.03f;
        // Whenever the sprite is on the ground, the enemy lunges if Turok is within Manhattan
        // distance 17 and the bearing from Turok to the enemy is within 0.15 radians of one of
        // four fixed angles, one per quadrant; the matched angle picks the dir that lunges back
        // toward Turok.
        if (jumpheight <= 0f)
        {
            jumpheight = 0f;

            tempv.x = X - turok.X;
            tempv.y = Y - turok.Y;
            tempv.Normalize();
            var ang = Mathf.Atan2(tempv.y, tempv.x);

            if (Mathf.Abs(X - turok.X)+Mathf.Abs(Y - turok.Y) < 17f)
            {           
                if (Mathf.Abs(ang - -2.57f) < 0.15)
                {
                    attacking = true;
                    dir = 3;
                }
                else if (Mathf.Abs(ang - 2.6f) < 0.15)
                {
                    attacking = true;
                    dir = 0;
                }
                else if (Mathf.Abs(ang - -0.54f) < 0.15)
                {
                    attacking = true;
                    dir = 2;
                }
                else if (Mathf.Abs(ang - 0.47f) < 0.15)
                {
                    attacking = true;
                    dir = 1;
                }
            }
        }
        // The ground slide applies every tick, airborne or not.
        MoveX(jx);
       MoveY(jy);
    }
    /// <summary>
    /// Advances the death animation one frame every 6 ticks, from 1 to 10, and then stops; at frame
    /// 10 the collider becomes a trigger, so it no longer blocks other colliders.
    /// </summary>
    private void Dead()
    {
        if (deadframe < 10)
        {
            deadcount += 1;
            if (deadcount > 5)
            {
                deadcount = 0;
                deadframe += 1;
                //end of animation
                if (deadframe == 10)
                {
                    pcol.isTrigger = true;
                }
            }
        }
    }
    /// <summary>
    /// Plays the hide animation forward one frame every 7 ticks. When hideframe would pass 3, about
    /// 21 ticks in, any lunge or jump back is cancelled, the body teleports and Reappear takes
    /// over.
    /// </summary>
    private void Dodge()
    {
        dodgecount += 1;
        if (dodgecount > 6)
        {
            dodgecount = 0;
            hideframe += 1;
            if (hideframe > 3)
            {
                hideframe = 3;

                attacking = false;
                attackcount = 0;
                attackframe = 1;

                jumpback = false;
                jumpbackcount = 0;
                jumpbackframe = 1;

                // The teleport has a Manhattan length of 5 with random signs, e.g. r1 = 2 moves 2
                // along x and 3 along y.
                var r = 5;
                var r1 = Random.Range(0, 5);
                r -= r1;
                var r2 = r;
                if (Random.Range(0, 2) == 0)
                    MoveX(r1);
                else
                    MoveX(-r1);
                if (Random.Range(0, 2) == 0)
                    MoveY(r2);
                else
                    MoveY(-r2);

                dodge = false;
                reappear = true;
            }
        }
    }
    /// <summary>
    /// Runs the hide animation backward one frame every 7 ticks, from 3 to 1, then hands control
    /// back to the lower-priority states.
    /// </summary>
    private void Reappear()
    {
        dodgecount += 1;
        if (dodgecount > 6)
        {
            dodgecount = 0;
            hideframe -= 1;
            if (hideframe < 1)
            {
                hideframe = 1;
                reappear = false;
            }
        }
    }
    /// <summary>
    /// Recoil: hitframe steps from 1 to 5 every 6 ticks. Past 5 the lunge is dropped and a jump
    /// back away from Turok starts, so a completed recoil ends in retreat.
    /// </summary>
    private void Hit()
    {
        hitcount += 1;
        if (hitcount > 5)
        {
            hitcount = 0;
            hitframe += 1;
            if (hitframe > 5)
            {
                hit = false;
                hitframe = 1f;

                attacking = false;
                attackcount = 0;
                attackframe = 1;

                SetupJumpBack();
            }
        }
    }
    /// <summary>
    /// Three phases keyed on attackframe. Frames 1 to 4 wind up, advancing every 5 ticks and
    /// restarting the slash effect at each step. Frame 5 is the lunge. Frames 6 to 8 recover every
    /// 5 ticks, after which the enemy stands.
    /// </summary>
    private void Attacking()
    {
        if(attackframe<5)
        {
            attackcount += 1;
            if(attackcount>4)
            {
                attackcount = 0;
                attackframe += 1;
                if(attackframe==5)
                {
                    Global.PlaySound(source, sounds[0], 0.2f);
                }
                // Each frame step reloads the lunge speed, so frame 5 always starts at 0.3.
                attackspeed = startattackspeed;
                // Slash effect: dir 2 and 3 use the upward effect and dir 0 and 1 the other one;
                // flip mirrors it for dir 3 and dir 0.
                if(dir>=2)
                {
                    attackfxup.gameObject.SetActive(true);
                    if(dir==2)
                    attackfxup.flip = false;
                    else
                    attackfxup.flip = true;

                    attackfxup.Reset();
                   attackfxup.SetPos(X, Y, sr.sortingOrder);
                }
               else
                {
                    attackfx.gameObject.SetActive(true);
                    if(dir==1)
                    attackfx.flip = false;
                    else
                    attackfx.flip = true;
                    attackfx.Reset();
                    attackfx.SetPos(X, Y, sr.sortingOrder);
                }
            }
        }
        else if(attackframe==5)
        {
            // While the lunge is still fast (above 0.1, about the first 20 ticks), the hit box is
            // placed one unit to the side and yratio above or below the body, on the side that dir
            // moves toward.
            if(attackspeed>0.1f)
            {
                dinoattack.gameObject.SetActive(true);
                dinoattack.Reset();
                if(dir==0)
                {
                    dinoattack.SetPos(X+1f, Y - yratio, 0);
                }
                else if(dir==1)
                {        dinoattack.SetPos(X-1f, Y - yratio, 0);
                }
                else if (dir == 2)
                {
                    dinoattack.SetPos(X - 1f, Y + yratio, 0);
                }
                else if (dir == 3)
                {
                    dinoattack.SetPos(X + 1f, Y + yratio, 0);
                }
            }
            // Speed drops 0.01 per tick, so the lunge lasts about 30 ticks and covers roughly
            // 0.29+0.28+…+0.01 ≈ 4.35 units in x, and 0.625 times that in y.
            attackspeed -= 0.01f;
            if(attackspeed>0f)
            {
                if(dir==0)
                {
                    MoveX(attackspeed);
                    MoveY(-attackspeed *yratio);
                }
                else if(dir==1)
                {
                    MoveX(-attackspeed);
                    MoveY(-attackspeed * yratio);
                }
                else if(dir==2)
                {
                    MoveX(-attackspeed);
                    MoveY(attackspeed * yratio);
                }
                else if(dir==3)
                {
                    MoveX(attackspeed);
                    MoveY(attackspeed * yratio);
                }
            }
            else
            {
                attackframe += 1;
            }
        }
        else
        {
            // Recovery: once frame 8 is passed, the enemy stands for a while before jumping back.
            attackcount += 1;
            if (attackcount > 4)
            {
                attackcount = 0;
                attackframe += 1;
                if (attackframe > 8)
                {
                    attacking = false;
                    attackcount = 0;
                    attackframe = 1;

                    standing = true;
                    standtime = 0;
                }
            }
        }
    }
    /// <summary>
    /// Hop planning. When within 1.8 of nextpos, a new target is chosen 3 to 5 units from Turok
    /// (integer Random.Range excludes 6), at the current bearing jittered by -0.3 to 0.27 radians.
    /// </summary>
    private void DecideJump()
    {
        if (Mathf.Abs(X-nextpos.x) + Mathf.Abs(Y-nextpos.y) < 1.8f)
        {
            tempv.x = X - turok.X;
            tempv.y = Y - turok.Y;
            tempv.Normalize();

            var ang = Mathf.Atan2(tempv.y, tempv.x);
            ang += Random.Range(-10, 10) * 0.03f;

            tempv.x = Mathf.Cos(ang);
            tempv.y = Mathf.Sin(ang);
            var r = Random.Range(3, 6);

            nextpos.x = turok.X + tempv.x * r;
            nextpos.y = turok.Y + tempv.y * r;
        }
        // jumpwait counts ticks to the next hop: the first three hops are each followed by a
        // one-tick wait, and every fourth hop by a long wait of 30 to 59 ticks.
        if (jumpwait > 0)
        {
            jumpwait -= 1;
            if (jumpwait <= 0f)
            {
                hopcount += 1;
                if (hopcount > 3)
                {
                    hopcount = 0;
                    jumpwait = Random.Range(30, 60); //long wait
                }   
                else
                    jumpwait = 1; //small wait

                // Launch with an upward speed of 0.2 and a ground slide of 0.12 per tick toward
                // nextpos.
                jumpvel = 0.2f;
                jumpheight = 0f;
                tempv.x = nextpos.x - X;
                tempv.y = nextpos.y - Y;
                tempv.Normalize();

                jx = tempv.x * jumpspeed;
                jy = tempv.y * jumpspeed;
            }
            // Facing changes only when Turok is more than 1 unit off on both axes; otherwise dir
            // is kept.
            if (Y < turok.Y-1f)
            {
                if (X < turok.X - 1f)
                {
                    dir = 3;
                }
                else if (X > turok.X + 1f)
                    dir = 2;
            }
            else if (Y > turok.Y + 1f)
            {
                if (X < turok.X - 1f)
                {
                    dir = 0;
                }
                else if (X > turok.X + 1f)
                    dir = 1;
            }
        }

       
                }

    /// <summary>
    /// attackd points from Turok to the enemy, which is the retreat direction. dir is chosen so the
    /// enemy keeps facing Turok, e.g. an enemy up and right of Turok gets dir 1, whose lunge
    /// direction is -x/-y.
    /// </summary>
    private void SetupJumpBack()
    {
        //jump back after attacking
        attackd.x = X - turok.X;
        attackd.y = Y - turok.Y;
        attackd.Normalize();

        if (attackd.x > 0f)
        {
            if (attackd.y > 0f)
            {
                dir = 1;
            }
            else
                dir = 2;
        }
        else if (attackd.y > 0f)
        {
            dir = 0;
        }
        else
            dir = 3;


        jumpback = true;
        jumpbackframe = 1f;
        jumpbackcount = 0;
    }

    /// <summary>
    /// Jump-back frames step every 5 ticks; the body moves 0.17 per tick along attackd only during
    /// frames 3 to 5, which is 15 ticks or about 2.55 units.
    /// </summary>
    private void JumpBack()
    {
        float tx = 0f;
        float ty = 0f;

        jumpbackcount += 1;
        if (jumpbackcount > 4)
        {
            jumpbackcount = 0;
            jumpbackframe += 1;

            // At frame 7 the walk target is set to the landing spot, so Walk re-plans right after
            // the jump back ends at frame 8.
            if(jumpbackframe==7f)
            {
                nextpos.x = X;
                nextpos.y = Y;
            }
            else if (jumpbackframe > 7f)
            {
                jumpback = false;
                jumpbackframe = 1f;
            }
                
        }
        if (jumpbackframe > 2f && jumpbackframe < 6f)
        {
            tx = attackd.x * 0.17f;
            ty = attackd.y * 0.17f;
            MoveX(tx);
            MoveY(ty);
        }
    }

    /// <summary>
    /// Default behaviour. On arrival at nextpos, or when turntime expires, it either starts a lunge
    /// or picks a new target; otherwise it steps toward nextpos at movespeed and can still start a
    /// lunge on the way.
    /// </summary>
    private void Walk()
    {
        if (turntime > 0) turntime -= 1;

        float tx=0f;
        float ty=0f;

        //reached walk goal
        if (Mathf.Abs(nextpos.x - X) + Mathf.Abs(nextpos.y - Y) < 0.5f || (turntime <= 0 && !dead))
        {
            tempv.x = X - turok.X;
            tempv.y = Y - turok.Y;
            tempv.Normalize();

            var ang = Mathf.Atan2(tempv.y, tempv.x);
            var shoot = false;
            // The same four-angle test as in Jumping: the enemy lunges only along these diagonals,
            // within Manhattan distance 5 here and 6 while walking.
            if (Mathf.Abs(ang - -2.57f) < 0.15)
            {
                shoot = true;
            }
            else if (Mathf.Abs(ang - 2.6f) < 0.15)
            {
                shoot = true;
            }
            else if (Mathf.Abs(ang - -0.54f) < 0.15)
            {
                shoot = true;
            }
            else if (Mathf.Abs(ang - 0.47f) < 0.15)
            {
                shoot = true;
            }
            if (shoot&&Mathf.Abs(X-turok.X) + Mathf.Abs(Y-turok.Y) < 5f)
            {
                attacking = true;
                attackframe = 1;
                attackd.x = turok.X - X;
                attackd.y = turok.Y - Y;
                attackd.Normalize();
                // dir comes from the direction to Turok, e.g. Turok up and right (x > 0, y > 0)
                // gives dir 3, which lunges +x/+y.
                if (attackd.y > 0f)
                {
                    if (attackd.x > 0f)
                    {
                        dir = 3;
                    }
                    else
                        dir = 2;
                }
                else if (attackd.x > 0f)
                {
                    dir = 0;
                }
                else
                    dir = 1;

                count = 0;
                turntime = 200;
            }
            else
            {
                turntime = 200; //no micro turning
                //decide where to walk now
                tempv.x = X - turok.X;
                tempv.y = Y - turok.Y;
                tempv.Normalize();

                ang = Mathf.Atan2(tempv.y, tempv.x);
                // The new target lies 3 units from Turok at the current bearing jittered by -1.2
                // to 1.08 radians, so the enemy moves around Turok at that radius instead of
                // straight at it.
                ang += Random.Range(-10, 10) * 0.12f;

                tempv.x = Mathf.Cos(ang);
                tempv.y = Mathf.Sin(ang);
                var r = 3f;

                nextpos.x = turok.X + tempv.x * r;
                nextpos.y = turok.Y + tempv.y * r;
                if (X < turok.X - 1f)
                {
                    if (Y < turok.Y - 1f)
                    {
                        dir = 3;
                    }
                    else if (Y > turok.Y + 1f)
                        dir = 0;
                }
                else if (X > turok.X + 1f)
                {
                    if (Y < turok.Y - 1f)
                    {
                        dir = 2;
                    }
                    else if (Y > turok.Y + 1f)
                        dir = 1;
                }

            }


        }
        else //walk
        {
            var difx = nextpos.x - X;
            var dify = nextpos.y - Y;
            var tempv = TempV(difx, dify);
            tempv.Normalize();
            tx = tempv.x * movespeed;
            ty = tempv.y * movespeed;

            if (X < turok.X - 1f)
            {
                if (Y < turok.Y - 1f)
                {
                    dir = 3;
                }
                else if (Y > turok.Y + 1f)
                    dir = 0;
            }
            else if (X > turok.X + 1f)
            {
                if (Y < turok.Y - 1f)
                {
                    dir = 2;
                }
                else if (Y > turok.Y + 1f)
                    dir = 1;
            }
            // Walk frames cycle from 1 to 4, one step every 5 ticks, with a footstep sound on
            // frames 2 and 4.
            count += 1;
            if (count > 4)
            {
                count = 0;
                walkframe += 1;
                if (walkframe > 4)
                    walkframe = 1;
                if (walkframe == 2f||walkframe==4f)
                {
                    Global.PlaySound(source, sounds[2], 0.02f);
                }
                    
            }

            tempv.x = X - turok.X;
            tempv.y = Y - turok.Y;
            tempv.Normalize();

            var ang = Mathf.Atan2(tempv.y, tempv.x);
            var shoot = false;
            if (Mathf.Abs(ang - -2.57f) < 0.15)
            {
                shoot = true;
            }
            else if (Mathf.Abs(ang - 2.6f) < 0.15)
            {
                shoot = true;
            }
            else if (Mathf.Abs(ang - -0.54f) < 0.15)
            {
                shoot = true;
            }
            else if (Mathf.Abs(ang - 0.47f) < 0.15)
            {
                shoot = true;
            }
            if (shoot && Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 6f)
            {
                attacking = true;
                attackframe = 1;
                attackd.x = turok.X - X;
                attackd.y = turok.Y - Y;
                count = 0;
                attackd.Normalize();
                if (attackd.y > 0f)
                {
                    if (attackd.x > 0f)
                    {
                        dir = 3;
                    }
                    else
                        dir = 2;
                }
                else if (attackd.x > 0f)
                {
                    dir = 0;
                }
                else
                    dir = 1;
            }


        }

        MoveX(tx);
        MoveY(ty);

        if(tx!=0f||ty!=0f)
        {
            walktime = 2;
        }
        else if(walktime>0)
        {
            walktime -= 1;
        }
    }
    /// <summary>
    /// Pause after a lunge: the stand animation loops frames 1 to 6 every 5 ticks, and after 31
    /// ticks the enemy jumps back away from Turok.
    /// </summary>
    private void Standing()
    {
        standcount += 1;
        if (standcount > 4)
        {
            standcount = 0;
            standframe += 1;
            if (standframe > 6)
            {
                standframe = 1;
            }
        }

        standtime += 1;
        if(standtime>30)
        {
            standing = false;
            standtime = 0;

            SetupJumpBack();
        }
    }

    /// <summary>
    /// The if/else chain is the state priority: death overrides everything, and dodge and reappear
    /// override a hit. A flag left set lower in the chain resumes once the higher ones clear.
    /// </summary>
    private void FixedUpdate ()
    {
        if (!Global.gamepaused)
        {
            if (fight)
            {
                if (dodgecooldown > 0)
                    dodgecooldown -= 1;

                if (dead)
                    Dead();
                else
                if (dodge)
                    Dodge();
                else if (reappear)
                    Reappear();
                else if (hit)
                    Hit();
                else if (standing)
                    Standing();
                else if (jumpback)
                    JumpBack();
                else if (attacking)
                    Attacking();
                else
                {
                    Walk();
                }
                Draw();
            }

        }
    }

    /// <summary>
    /// Runs after the behaviour step each tick. It sets the flash color and facing, poses one
    /// animation, then moves the shadow and drawing onto the body. Its animation priority checks
    /// hit before dodge and reappear, unlike FixedUpdate.
    /// </summary>
    private void Draw()
    {
        // After a hit sets hittime to 5, the sprite tints red (cyan when poisoned) for 4 ticks,
        // then the fifth tick restores the color and clears poisoned.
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

        if (dir == 1 || dir == 3)
            drawsr.flipX = true;
        else
            drawsr.flipX = false;
        if(dead)
        {
            if (dir >= 2)
            {
                // With the animator frozen at speed 0, Play at frame/(frames+1) shows a single
                // frame, e.g. deadframe 10 gives 10/11.
                drawa.Play("misthiddendeathback", 0, deadframe / 11f);
            }
            else
            {
                drawa.Play("misthiddendeath", 0, deadframe / 11f);
            }
        }
        else if (hit)
        {
            if (dir >=2)
            {
                drawa.Play("misthiddenhitback", 0, hitframe / 6f);
            }
            else
            {
                drawa.Play("misthiddenhit", 0, hitframe / 6f);
            }
        }
        else if(dodge||reappear)
        {
            drawa.Play("misthiddenhide", 0, hideframe / 4f);
        }
        else if(standing)
        {
            if (dir>=2)
            {
                drawa.Play("misthiddenstandback", 0, standframe / 7f);
            }
            else
            {
                drawa.Play("misthiddenstand", 0, standframe / 7f);
            }
        }
        else if (jumpback)
        {
            if(dir>=2)
            {
                drawa.Play("misthiddendodgeback", 0, jumpbackframe / 8f);
            }
            else
            {
                drawa.Play("misthiddendodge", 0, jumpbackframe / 8f);
            }
        }
        else if (attacking)
        {
            if (dir >= 2)
            {
                drawa.Play("misthiddenattackback", 0, attackframe / 9f);
            }
            else
            {
                drawa.Play("misthiddenattack", 0, attackframe / 9f);
            }
        }
        else if(walktime>0)
        {
            if (dir >= 2)
            {
                drawa.Play("misthiddenwalkback", 0, walkframe / 5f);
            }
            else
            {
                drawa.Play("misthiddenwalk", 0, walkframe / 5f);
            }
        }
        else
        {
            if (dir >= 2)
            {
                drawa.Play("misthiddenstandback", 0, standframe / 7f);
            }
            else
            {
                drawa.Play("misthiddenstand", 0, standframe / 7f);
            }
        }

     

        // The shadow sorts 20 below the body. The drawing is lifted by jumpheight, which MoveY
        // does not apply, so this line is what shows a hop's height.
        shadesr.sortingOrder = sr.sortingOrder - 20;
        shade.transform.position = form.position;
        draw.transform.position = new Vector3(form.position.x, form.position.y + jumpheight, form.position.z);
        drawsr.sortingOrder = sr.sortingOrder;
    }

    /// <summary>
    /// All horizontal motion goes through here, keeping X equal to the transform's x.
    /// </summary>
    private void MoveX(float x)
    {
        form.position = new Vector3(form.position.x + x, form.position.y, form.position.z);
        X = form.position.x;
    }
    /// <summary>
    /// Also recomputes the depth order and snaps shade and draw to the body; Draw later adds
    /// jumpheight back onto the drawing.
    /// </summary>
    private void MoveY(float y)
    {
        form.position = new Vector3(form.position.x, form.position.y + y, form.position.z);
        sr.sortingOrder = (int)(form.position.y *-60f);
        Y = form.position.y;

        shade.transform.position = form.position;
        draw.transform.position = form.position;
    }

    /// <summary>
    /// Ignored once dead and while a hit flash runs (hittime &gt; 0), which gives about 5 ticks
    /// without further hits after each one.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!dead)
        {
            if (hittime <= 0)
            {
                // With the cooldown expired, any TurokAttack or Arrow starts a dodge instead of
                // dealing damage and restarts the cooldown, e.g. 500 ticks at difficulty 2; the
                // arrow itself is left untouched.
                if (dodgecooldown <= 0)
                {
                    if (collision.gameObject.tag == "TurokAttack")
                    {
                        dodge = true;
                        dodgecooldown = dodgecooltime;
                        Global.PlaySound(source, sounds[4], 0.1f);
                    }
                    else if (collision.gameObject.tag == "Arrow")
                    {
                        dodge = true;
                        dodgecooldown = dodgecooltime;
                        Global.PlaySound(source, sounds[4], 0.1f);
                    }
                }
                else if (collision.gameObject.tag == "TurokAttack")
                {
                    // The damage, the slash effect size and Turok.HitEnemy all use the attack's
                    // charge value.
                    TurokAttack t = collision.gameObject.GetComponent<TurokAttack>();
                    if (!t.hit)
                    {
                        fxpool.Slashfx(t.charge, X, Y + 1f, sr.sortingOrder + 1);
                        hp -= t.charge;
                        turok.shakecamera = 5;
                        hit = true;
                        turok.HitEnemy(t.charge);
                        hittime = 5;
                        // On death the tag is cleared, the reusable spear is dropped at the body,
                        // and Dead takes over in FixedUpdate.
                        if (hp <= 0)
                        {
                            dead = true;
                            this.gameObject.tag = "Untagged";
                            spear.gameObject.SetActive(true);
                            spear.SetPos(X, Y);
                            Global.PlaySound(source, sounds[1], 0.3f);
                        }
                        else
                        {
                            Global.PlaySound(source, sounds[3], 0.3f);
                        }
                    }
                }
                else if (collision.gameObject.tag == "Arrow")
                {
                    Arrow a = collision.gameObject.GetComponent<Arrow>();
                    if (!a.destroy && !a.hit)
                    {
                        hp -= a.strength;
                        if (a.poison)
                        {
                            poisoned = true;
                        }
                        hit = true;
                        hittime = 5;
                        // The arrow is marked spent through destroy, hit and hitenemy, which the
                        // check above reads to keep one arrow from hitting twice.
                        a.destroy = true;
                        a.hitenemy = true;
                        a.hit = true;
                        if (hp <= 0)
                        {
                            dead = true;
                            this.gameObject.tag = "Untagged";
                            spear.gameObject.SetActive(true);
                            spear.SetPos(X, Y);
                            Global.PlaySound(source, sounds[1], 0.3f);
                        }
                        else
                        {
                            Global.PlaySound(source, sounds[3], 0.3f);
                        }
                    }
                }
            }
        }
    }
}
