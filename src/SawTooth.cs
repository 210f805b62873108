/*
 * Moves a swimming enemy around the raft on an ellipse, sends it charging across the raft to bite
 * at set points, and plays a death arc when a Turok attack or arrow touches it. Each unpaused
 * FixedUpdate runs one of Dead, Circling or Attacking, then enables the collider for the current
 * heading and has Draw set the animation frame. The body's own sprite is invisible. A separate
 * drawer sprite and a shadow follow it, placed by MoveY, and the drawer's Animator is stopped so
 * Draw selects frames by normalized time. Every object made in Awake belongs to this enemy and is
 * destroyed with it.
 */
using UnityEngine;

public class SawTooth : MonoBehaviour
{
    /// <summary>
    /// Cached transform; every move writes through it and then copies the result into X and Y.
    /// </summary>
    protected Transform form;

    protected Animator anim;
    protected SpriteRenderer sr;
    protected float numframes = 32;
    protected string animationstring = "sawtooth";
    public GameObject shadow;
    public GameObject drawer;
    public DinoAttack attackprefab;
    protected Turok turok;
    private Raft raft;
    protected GameObject shade;
    protected GameObject draw;
    private SpriteRenderer drawsr;
    public fx splashfront;
    public fx splashback;
    private fx splashf;
    private fx splashb;
    /// <summary>
    /// Swim frame index: Circling yields values from about 1 to 17 and Setpos yields 18 to 25; Draw
    /// divides it by 17 for the swim clip.
    /// </summary>
    protected float framenum;

    /// <summary>
    /// Cached copy of the transform position, refreshed by MoveX, MoveY and Setpos; the state
    /// methods read these instead of the transform.
    /// </summary>
    protected float X, Y;

    /// <summary>
    /// Hit flash countdown in ticks: Draw tints the sprite red while it is above zero, and
    /// OnTriggerEnter2D ignores new hits until it reaches zero.
    /// </summary>
    private int hittime;

    /// <summary>
    /// Angle in radians of the current waypoint on the ellipse around the raft; it is wrapped by
    /// subtracting 6.28319 when it exceeds that value.
    /// </summary>
    private float rad;

    private bool circling = true;
    private float circlespeed = .14f;
    private float attackspeed = .1f;
    private float hitspeed = .13f;
    private Vector2 circlevel;
    private float movex;
    private float movey;
    /// <summary>
    /// Vertical share of a diagonal step: a diagonal at speed .1 moves .1 in x and .0625 in y.
    /// </summary>
    private float yratio = .625f;
    /// <summary>
    /// Last compass code chosen by Setpos (0 southeast, 1 south, 2 southwest, 3 west, 4 northwest,
    /// 5 north, 6 northeast, 7 east); Dead reads hitdir with the same codes.
    /// </summary>
    private int moved;

    private bool attacking;
    private int attackcount;
    private int attackframe;
    /// <summary>
    /// Attack heading: 0, 2, 4 or 6. It picks the collider (attackdir / 2), the charge direction
    /// and the sprite flip, and values above 2 pick the back-facing clips.
    /// </summary>
    private int attackdir;
    /// <summary>
    /// Attack stage: 0 dive toward the raft, 1 rise, 2 bite with the hitbox placed, 3 submerge and
    /// return to circling.
    /// </summary>
    private int attackphase;
    /// <summary>
    /// Which of three adjacent start windows began the attack (3, 2 or 1); it sets how far rad
    /// jumps when the attack ends.
    /// </summary>
    private int attackpos;
    private float diveframe = 1;
    /// <summary>
    /// Ticks left before Circling may start another attack; Attacking holds it at 100.
    /// </summary>
    private int circletime;
    private bool flip;
    protected Vector2 nextpos;

    public bool dead = false;
    private int hitdir;
    private int deadcount;
    private float vel;
    /// <summary>
    /// Vertical offset of the drawer sprite during the death arc; MoveY adds it to the drawer's y
    /// while the shadow stays at the body.
    /// </summary>
    private float height;
    private int count;
    private FXPOOL fxpool;

    private AudioSource source;
    public AudioClip[] sounds;

    private Animator danimator;
    private SpriteRenderer dspriterenderer;
    private SpriteRenderer shaderenderer;

    private float deadframe;
    private DinoAttack dinoattack;
    private Color invisible;
    private Color visible;


    private bool destroy;

    public fx bounceeffectprefab;
    private fx[] bounceeffects;
    private PolygonCollider2D[] collideshapes;

    public bool dontattack;

    private SpriteRenderer shadesr;
    private Animator drawa;
    private Vector3 tpos;
    private Vector2 tempv;

    /// <summary>
    /// Writes into one reused field and returns it; Vector3 is a struct, so the caller gets a copy
    /// and no new object is built.
    /// </summary>
    private Vector3 TPos(float x, float y, float z)
    {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }

    /// <summary>
    /// Same reuse as TPos, for Vector2.
    /// </summary>
    private Vector2 TempV(float x, float y)
    {
        tempv.x = x;
        tempv.y = y;
        return tempv;
    }

    /// <summary>
    /// Level 1 slows circling and sets the bite hitbox's damage to 0; levels 2 and 3 deal 1 damage,
    /// and level 3 circles fastest. Any other level keeps speed .14 and the prefab's damage. This
    /// must run after dinoattack is instantiated.
    /// </summary>
    private void Difficulty()
    {
        if (Global.difficultylevel == 1)
        {
            // Easy
            circlespeed = .1f;
            dinoattack.damage = 0;
        }
        else if (Global.difficultylevel == 2)
        {
            circlespeed = .14f;
            dinoattack.damage = 1;
        }
        else if (Global.difficultylevel == 3)
        {
            circlespeed = .16f;
            dinoattack.damage = 1;
        }
    }

    /// <summary>
    /// Builds the shadow, drawer, attack hitbox, splashes and bounce effects as separate objects,
    /// starting with all but the shadow and drawer inactive. The body's own sprite is made
    /// invisible, so only the drawer is seen.
    /// </summary>
    void Awake()
    {
        fxpool = FindObjectOfType<FXPOOL>();
        source = GetComponent<AudioSource>();
        form = transform;
        sr = GetComponent<SpriteRenderer>();
        X = form.position.x;
        Y = form.position.y;
        invisible = Global.invisible;
        visible = Color.white;
        sr.color = invisible;
        shade = Object.Instantiate(shadow);
        draw = Object.Instantiate(drawer);
        drawsr = draw.GetComponent<SpriteRenderer>();
        shadesr = shade.GetComponent<SpriteRenderer>();
        // Lower y draws in front: y 2.5 gives order -150, and y -1 gives 60.
        sr.sortingOrder = (int)(form.position.y * -60f);
        draw.transform.position = form.position;
        drawa = draw.GetComponent<Animator>();
        // With the Animator stopped, each Play call in Draw shows exactly the frame at the
        // normalized time it is given.
        drawa.speed = 0;
        shadesr.color = invisible;
        turok = FindObjectOfType<Turok>();
        raft = FindObjectOfType<Raft>();
        // Start replaces this with a point on the raft's ellipse.
        nextpos = TempV(X, Y);
        circlevel.x = 1;
        circlevel.y = 1;
        circlevel.Normalize();

        dinoattack = Object.Instantiate(attackprefab);
        dinoattack.gameObject.SetActive(false);
        dspriterenderer = draw.GetComponent<SpriteRenderer>();
        shaderenderer = shade.GetComponent<SpriteRenderer>();
        danimator = draw.GetComponent<Animator>();
        splashf = Object.Instantiate(splashfront);
        splashb = Object.Instantiate(splashback);
        splashf.gameObject.SetActive(false);
        splashb.gameObject.SetActive(false);
        // Pool of three bounce effects; BounceEffect reuses inactive ones instead of instantiating
        // new ones.
        bounceeffects = new fx[3];
        for (int i = 0; i < 3; i++)
        {
            bounceeffects[i] = Object.Instantiate(bounceeffectprefab);
            bounceeffects[i].gameObject.SetActive(false);
        }
        Difficulty();
    }

    /// <summary>
    /// Destroys every object Awake instantiated; the null checks skip any that are already gone.
    /// </summary>
    void OnDestroy()
    {
        Object.Destroy(shade);
        Object.Destroy(draw);
        if (dinoattack != null)
        {
            Object.Destroy(dinoattack.gameObject);
        }
        if (splashf != null)
        {
            Object.Destroy(splashf.gameObject);
        }
        if (splashb != null)
        {
            Object.Destroy(splashb.gameObject);
        }
        for (int i = 0; i < bounceeffects.Length; i++)
        {
            if (bounceeffects[i] != null)
            {
                Object.Destroy(bounceeffects[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Hides the body, shadow and drawer without destroying them; Add shows all three again.
    /// FixedUpdate performs the same three deactivations when the death ends.
    /// </summary>
    public void Remove()
    {
        draw.gameObject.SetActive(false);
        shade.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    public void Add()
    {
        gameObject.SetActive(true);
        shade.gameObject.SetActive(true);
        draw.gameObject.SetActive(true);
    }

    /// <summary>
    /// With rad still 0, the first waypoint is 10 units right of the raft at its height, the same
    /// point the ellipse in Circling gives for angle 0.
    /// </summary>
    private void Start()
    {
        nextpos.x = raft.X + Mathf.Cos(rad) * 10;
        nextpos.y = raft.Y + Mathf.Sin(rad) * 10;
        // RefreshCollide indexes these by attackdir / 2, so their component order matters.
        collideshapes = GetComponents<PolygonCollider2D>();
    }

    /// <summary>
    /// Enables only the collider at index attackdir / 2 (0 for heading 0, 3 for heading 6) and
    /// disables the rest. attackdir keeps its last attack value while circling, so that collider
    /// stays on.
    /// </summary>
    private void RefreshCollide()
    {
        for (int i = 0; i < collideshapes.Length; i++)
        {
            if (i == attackdir / 2)
            {
                collideshapes[i].enabled = true;
            }
            else
            {
                collideshapes[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// Plays the bounce sound and spawns at most one effect, one sorting step behind the body; if
    /// all three effects are active, none appears.
    /// </summary>
    private void BounceEffect()
    {
        Global.PlaySound(source, sounds[0], .4f);
        for (int i = 0; i < bounceeffects.Length; i++)
        {

            if (!bounceeffects[i].gameObject.activeSelf)
            {
                bounceeffects[i].gameObject.SetActive(true);
                bounceeffects[i].Reset();
                bounceeffects[i].SetPos(X, Y, sr.sortingOrder - 1);
                // Ends the loop after the first inactive effect is used.
                i = bounceeffects.Length;
            }
        }
    }

    /// <summary>
    /// One tick of the death: the drawer sprite arcs up and falls back while the body drifts in the
    /// hit direction. On landing, the splashes play and destroy is set.
    /// </summary>
    private void Dead()
    {
        // deadcount only serves to give the launch speed once, on the first dead tick.
        if (deadcount < 1)
        {
            deadcount++;
            vel = .2f;
        }
        // Height gains .2, .19, .18 and so on each tick, so after n ticks it is .2n - .005n(n-1).
        // It peaks at about 2.1 near tick 20 and returns to zero around tick 41.
        height += vel;
        vel -= .01f;
        // Keeps the facing of the last attack, with headings 2 and 6 mirrored.
        if (attackdir == 0)
        {
            flip = false;
        }
        else if (attackdir == 2)
        {
            flip = true;
        }
        else if (attackdir == 4)
        {
            flip = false;
        }
        else if (attackdir == 6)
        {
            flip = true;
        }

        // deadframe cycles 1, 2, 3 every five ticks; Draw plays it as 0.25 to 0.75 of the death
        // clip.
        count++;
        if (count > 4)
        {
            count = 0;
            deadframe++;
            if (deadframe > 3)
            {
                deadframe = 1;
            }
        }
        // The back splash draws five orders behind the body and the front splash five in front, so
        // the body sits between them. FixedUpdate acts on destroy after this tick's Draw.
        if (height <= 0)
        {
            splashb.gameObject.SetActive(true);
            splashb.Reset();
            splashb.SetPos(X, Y, sr.sortingOrder - 5);
            splashf.gameObject.SetActive(true);
            splashf.Reset();
            splashf.SetPos(X, Y, sr.sortingOrder + 5);
            Global.PlaySound(source, sounds[4], .8f);
            destroy = true;
        }
        // movements
        if (hitdir == 0)
        {
            movex = hitspeed;
            movey = -hitspeed * yratio;
        }
        else if (hitdir == 1)
        {
            movex = 0;
            movey = -hitspeed;
        }
        else if (hitdir == 2)
        {
            movex = -hitspeed;
            movey = -hitspeed * yratio;
        }
        else if (hitdir == 3)
        {
            movex = -hitspeed;
            movey = 0;
        }
        else if (hitdir == 4)
        {
            movex = -hitspeed;
            movey = hitspeed * yratio;
        }
        else if (hitdir == 5)
        {
            movex = 0;
            movey = hitspeed;
        }
        else if (hitdir == 6)
        {
            movex = hitspeed;
            movey = hitspeed * yratio;
        }
        else //7 &8
        {
            movex = hitspeed;
            movey = 0;
        }
        // hitdir uses the same compass codes as moved in Setpos, so the body drifts along the blow
        // by hitspeed per axis, with y scaled by yratio on diagonals. Any code other than 0 to 6
        // drifts east.
        MoveX(movex);
        MoveY(movey);
    }

    /// <summary>
    /// Swims toward nextpos and moves the waypoint along the ellipse each time it is reached; at
    /// fixed angles it may start an attack.
    /// </summary>
    private void Circling()
    {
        if (circletime > 0)
        {
            circletime--;
        }
        flip = false;
        // Far from the waypoint, as after an attack's rad jump, the swim clip holds frame 6.
        // Between .5 and 3.5 away, the previous frame is kept.
        if (Mathf.Abs(X - nextpos.x) + Mathf.Abs(Y - nextpos.y) > 3.5f)
        {
            framenum = 6;
        }
        if (Mathf.Abs(X - nextpos.x) + Mathf.Abs(Y - nextpos.y) < .5f)
        {
            // A step of .025 rad moves the target at most .25 in x and .125 in y along the
            // ellipse.
            rad += .025f;
            if (rad > 6.28319)
            {
                rad -= 6.28319f;
            }
            // Cos and sin at radius 5, with the x offset then doubled, give an ellipse of x radius
            // 10 and y radius 5 around the raft; rad 1.57 puts the waypoint 5 above it.
            nextpos.x = raft.X + Mathf.Cos(rad) * 5;
            nextpos.y = raft.Y + Mathf.Sin(rad) * 5;
            nextpos.x += nextpos.x - raft.X;
            // The clamped step is worked out here only to choose the facing frame; the same step
            // is worked out again and applied below.
            if (X < nextpos.x - circlespeed)
            {
                movex = circlespeed;
            }
            else if (X > nextpos.x + circlespeed)
            {
                movex = -circlespeed;
            }
            else
            {
                movex = nextpos.x - X;
            }
            if (Y < nextpos.y - circlespeed)
            {
                movey = circlespeed;
            }
            else if (Y > nextpos.y + circlespeed)
            {
                movey = -circlespeed;
            }
            else
            {
                movey = nextpos.y - Y;
            }
            Vector2 dir;
            dir.x = movex;
            dir.y = movey;
            dir.Normalize();
            Vector2 from;
            from.x = 1;
            from.y = 0;
            // SignedAngle is in [-180, 180], so ang runs 0 to 360, and framenum = 16 - ang/22 + 7,
            // wrapped by 16, plus 1. Moving right gives ang 180 and 16 - 8.18 + 7 + 1 = 15.82;
            // moving up gives ang 270 and 11.73.
            float ang = Vector2.SignedAngle(from, dir);
            ang += 180;
            framenum = 16 - ang / 22;

            framenum += 7;

            if (framenum >= 16)
            {
                framenum -= 16;
            }
            framenum += 1;
            // now attack
            if (circletime <= 0 && !dontattack)
            {
                // Random.Range(0, 100) returns 0 to 99, so above 94 is a 5 in 100 chance; it is
                // rolled only when rad is inside that window.
                if (rad >= 2 && rad <= 2.1 && Random.Range(0, 100) > 94)
                {
                    circling = false;
                    attacking = true;
                    {
                        attackcount = 0;
                        attackframe = 1;
                        attackdir = 0;
                        attackpos = 3;
                        attackphase = 0;
                    }
                }
                else if (rad >= 2.2 && rad <= 2.3 && Random.Range(0, 100) > 94)
                {
                    circling = false;
                    attacking = true;
                    {
                        attackcount = 0;
                        attackframe = 1;
                        attackdir = 0;
                        attackphase = 0;
                        attackpos = 2;
                    }
                }
                else if (rad >= 2.4 && rad <= 2.5 && Random.Range(0, 100) > 94)
                {
                    circling = false;
                    attacking = true;
                    {
                        attackcount = 0;
                        attackframe = 1;
                        attackdir = 0;
                        attackphase = 0;
                        attackpos = 1;
                    }
                }
                else if (rad >= 3.8 && rad <= 3.9 && Random.Range(0, 100) > 94)
                {
                    circling = false;
                    attacking = true;
                    {
                        attackcount = 0;
                        attackframe = 1;
                        attackdir = 6;
                        attackphase = 0;
                        attackpos = 3;
                    }
                }
                else if (rad >= 4 && rad <= 4.1 && Random.Range(0, 100) > 94)
                {
                    circling = false;
                    attacking = true;
                    {
                        attackcount = 0;
                        attackframe = 1;
                        attackdir = 6;
                        attackphase = 0;
                        attackpos = 2;
                    }
                }
                else if (rad >= 4.2 && rad <= 4.3 && Random.Range(0, 100) > 94)
                {
                    circling = false;
                    attacking = true;
                    {
                        attackcount = 0;
                        attackframe = 1;
                        attackdir = 6;
                        attackphase = 0;
                        attackpos = 1;
                    }
                }
                else if (rad >= 5.25 && rad <= 5.35 && Random.Range(0, 100) > 94)
                {
                    circling = false;
                    attacking = true;
                    {
                        attackcount = 0;
                        attackframe = 1;
                        attackdir = 4;
                        attackphase = 0;
                        attackpos = 3;
                    }
                }
                else if (rad >= 5.5 && rad <= 5.6 && Random.Range(0, 100) > 94)
                {
                    circling = false;
                    attacking = true;
                    {
                        attackcount = 0;
                        attackframe = 1;
                        attackdir = 4;
                        attackphase = 0;
                        attackpos = 2;
                    }
                }
                else if (rad >= 5.7 && rad <= 5.8 && Random.Range(0, 100) > 94)
                {
                    circling = false;
                    attacking = true;
                    {
                        attackcount = 0;
                        attackframe = 1;
                        attackdir = 4;
                        attackphase = 0;
                        attackpos = 1;
                    }
                }
                else if (rad >= .75 && rad <= .85 && Random.Range(0, 100) > 94)
                {
                    circling = false;
                    attacking = true;
                    {
                        attackcount = 0;
                        attackframe = 1;
                        attackdir = 2;
                        attackphase = 0;
                        attackpos = 3;
                    }
                }
                else if (rad >= .95 && rad <= 1.05 && Random.Range(0, 100) > 94)
                {
                    circling = false;
                    attacking = true;
                    {
                        attackcount = 0;
                        attackframe = 1;
                        attackdir = 2;
                        attackphase = 0;
                        attackpos = 2;
                    }
                }
                else if (rad >= 1.2 && rad <= 1.3 && Random.Range(0, 100) > 94)
                {
                    circling = false;
                    attacking = true;
                    {
                        attackcount = 0;
                        attackframe = 1;
                        attackdir = 2;
                        attackphase = 0;
                        attackpos = 1;
                    }
                }

                // Reset whenever the cooldown has run out and a waypoint is reached, whether or
                // not an attack began.
                diveframe = 1;
            }
        }
        // Steps at most circlespeed on each axis and snaps onto the waypoint once within that
        // distance: at .14, a target 1 unit right gives a step of .14, and one .05 away gives .05.
        if (X < nextpos.x - circlespeed)
        {
            movex = circlespeed;
        }
        else if (X > nextpos.x + circlespeed)
        {
            movex = -circlespeed;
        }
        else
        {
            movex = nextpos.x - X;
        }
        if (Y < nextpos.y - circlespeed)
        {
            movey = circlespeed;
        }
        else if (Y > nextpos.y + circlespeed)
        {
            movey = -circlespeed;
        }
        else
        {
            movey = nextpos.y - Y;
        }
        MoveX(movex);
        MoveY(movey);
    }

    /// <summary>
    /// Runs every tick of an attack. The phase logic advances frames, while the final block moves
    /// the body in a straight line along attackdir in every phase, so it charges across the raft.
    /// </summary>
    private void Attacking()
    {
        // Holding the cooldown at 100 makes Circling wait 100 ticks after the attack ends before
        // rolling again.
        circletime = 100;
        if (attackphase == 0)
        {
            attackframe = 0;
            // Dive frames advance from 1 to 3, one every four ticks.
            if (diveframe < 3)
            {
                count++;
                if (count > 3)
                {
                    count = 0;
                    diveframe++;
                }
            }
            // The rise starts within Manhattan distance 7.5 of the raft for headings 2 and 6, and
            // within 6.5 for headings 0 and 4.
            if (attackdir == 6)
            {
                if (Mathf.Abs(X - raft.X) + Mathf.Abs(Y - raft.Y) < 7.5)
                {
                    attackphase = 1;
                }
            }
            else if (attackdir == 2)
            {
                if (Mathf.Abs(X - raft.X) + Mathf.Abs(Y - raft.Y) < 7.5)
                {
                    attackphase = 1;
                }
            }
            else if (Mathf.Abs(X - raft.X) + Mathf.Abs(Y - raft.Y) < 6.5)
            {
                attackphase = 1;
            }
            if (attackphase == 1)
            {
                Global.PlaySound(source, sounds[3], .4f);
            }
        }
        else if (attackphase == 1)
        {
            // Rise: attackframe goes 0 to 3 at one frame per four ticks, then the bite begins and
            // the shadow becomes visible.
            if (attackframe < 3)
            {
                attackcount++;
                if (attackcount > 3)
                {
                    attackcount = 0;
                    attackframe++;
                    if (attackframe >= 3)
                    {
                        attackphase = 2;
                        shaderenderer.color = visible;
                    }
                }
            }
        }
        else if (attackphase == 2)
        {
            // Every four ticks the frame advances, and the hitbox is activated, reset and placed
            // at the body's position before this tick's move. Frames stop at 16.
            attackcount++;
            if (attackcount > 3)
            {
                attackcount = 0;
                attackframe++;
                dinoattack.gameObject.SetActive(true);
                dinoattack.Reset();
                dinoattack.SetPos(X, Y, attackdir);
                // Frames 7 and 11 each play the bounce sound and effect.
                if (attackframe == 7 || attackframe == 11)
                {
                    BounceEffect();
                }
                if (attackframe >= 16)
                {
                    attackframe = 16;
                }
            }
            // The bite holds frame 16 until the body is at least 3.5 (Manhattan) from the raft;
            // then it submerges and the shadow hides.
            if (attackframe == 16 && Mathf.Abs(X - raft.X) + Mathf.Abs(Y - raft.Y) >= 3.5)
            {
                attackphase = 3;
                attackframe = 16;
                shaderenderer.color = invisible;
            }
        }
        else if (attackphase == 3)
        {
            // Submerge: frames 17 to 22 at four ticks each, playing sounds[2] at 17.
            attackcount++;
            if (attackcount > 3)
            {
                attackcount = 0;
                attackframe++;
                if (attackframe == 17)
                {
                    Global.PlaySound(source, sounds[2], .4f);
                }
                if (attackframe >= 22)
                {
                    attacking = false;
                    // On leaving, rad jumps by a fixed amount per heading and start window. For
                    // example, heading 0 from the 2.0 window gives 2.0 - 2.7 = -0.7, a waypoint
                    // below and to the right of the raft, along the charge's heading.
                    if (attackdir == 6)
                    {
                        if (attackpos == 3)
                        {
                            rad -= 2.5f;
                        }
                        else if (attackpos == 1)
                        {
                            rad += 2.9f;
                        }
                        else
                        {
                            rad += 3.4f;
                        }
                    }
                    else if (attackdir == 4)
                    {
                        if (attackpos == 3)
                        {
                            rad -= 2.7f;
                        }
                        else if (attackpos == 1)
                        {
                            rad += 2.6f;
                        }
                        else
                        {
                            rad += 3.1f;
                        }
                    }
                    else
                    {
                        if (attackpos == 3)
                        {
                            rad -= 2.7f;
                        }
                        else if (attackpos == 1)
                        {
                            rad += 2.8f;
                        }
                        else
                        {
                            rad += 3.1f;
                        }
                    }
                    if (rad > 6.28319)
                    {
                        rad -= 6.28319f;
                    }
                    // Same ellipse formula as in Circling.
                    nextpos.x = raft.X + Mathf.Cos(rad) * 5;
                    nextpos.y = raft.Y + Mathf.Sin(rad) * 5;
                    nextpos.x += nextpos.x - raft.X;
                    circling = true;
                }
            }
        }
        // Headings at speed .1: 0 moves right and down, 2 left and down, 4 left and up, 6 right
        // and up. Headings 2 and 6 flip the sprite.
        if (attackdir == 0)
        {
            movex = attackspeed;
            movey = -attackspeed * yratio;
            flip = false;
        }
        else if (attackdir == 2)
        {
            movex = -attackspeed;
            movey = -attackspeed * yratio;
            flip = true;
            // On the tick attacking turns off, framenum gets a value per heading (20, 22 or 24);
            // heading 0 leaves it unchanged.
            if (!attacking)
            {
                framenum = 20;
            }
        }
        else if (attackdir == 6)
        {
            movex = attackspeed;
            movey = attackspeed * yratio;
            flip = true;
            if (!attacking)
            {
                framenum = 24;
            }
        }
        else if (attackdir == 4)
        {
            movex = -attackspeed;
            movey = attackspeed * yratio;
            flip = false;
            if (!attacking)
            {
                framenum = 22;
            }
        }
        MoveX(movex);
        MoveY(movey);
    }

    /// <summary>
    /// Nothing moves or animates while the game is paused. The state order is dead, then circling,
    /// then attacking, so a hit overrides either.
    /// </summary>
    void FixedUpdate()
    {
        if (!Global.gamepaused)
        {
            if (dead)
            {
                Dead();
            }
            else if (circling)
            {
                Circling();
            }
            else if (attacking)
            {
                Attacking();
            }
            // The collider and drawing are refreshed on every unpaused tick, including the tick
            // the death ends.
            RefreshCollide();
            Draw();
            // Set only by Dead on landing; the enemy is hidden after this tick's Draw, not
            // destroyed.
            if (destroy)
            {
                destroy = false;
                shade.gameObject.SetActive(false);
                draw.gameObject.SetActive(false);
                gameObject.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Pushes this tick's state to the drawer: hit tint, flip, then one Animator.Play at a
    /// normalized time, because the Animator's speed is 0.
    /// </summary>
    void Draw()
    {
        // hittime 5 gives four red ticks, then white on the tick it reaches zero.
        if (hittime > 0)
        {
            hittime--;
            if (hittime > 0)
            {
                dspriterenderer.color = Color.red;
            }
            else
            {
                dspriterenderer.color = Color.white;
            }
        }
        if (flip)
        {
            dspriterenderer.flipX = true;

        }
        else
        {
            dspriterenderer.flipX = false;
        }
        if (dead)
        {
            if (attackdir > 2)
            {
                // Headings above 2 (4 and 6) use the back-facing clips.
                danimator.Play("sawtoothdeathback", 0, deadframe / 4f);
            }
            else
            {
                danimator.Play("sawtoothdeath", 0, deadframe / 4f);

            }
        }
        else if (attacking)
        {

            if (attackphase == 0)
            {
                if (attackdir == 2 || attackdir == 6)
                {
                    dspriterenderer.flipX = true;
                }
                else
                {
                    dspriterenderer.flipX = false;
                }
                // Dive frames 1 to 3 map to 1/7 to 3/7 of the clip for front headings and 4/7 to
                // 6/7 for back headings.
                if (attackdir > 2)
                {
                    danimator.Play("sawtoothdive", 0, (diveframe + 3) / 7);

                }
                else
                {
                    danimator.Play("sawtoothdive", 0, diveframe / 7);
                }

            }
            else
            {
                if (attackdir > 2)
                {
                    // attackframe runs 0 to 22 over 23 slots of the attack clip.
                    danimator.Play("sawtoothattackback", 0, (attackframe / 23f));

                }
                else
                {
                    danimator.Play("sawtoothattack", 0, (attackframe / 23f));

                }
            }
        }
        else
        {
            if (circling)
            {
                danimator.Play("sawtoothswim", 0, (framenum / 17f));

            }
        }
        dspriterenderer.sortingOrder = sr.sortingOrder;
        // The drawer shares the body's order. The shadow sits 60 orders lower, the amount one unit
        // of y changes under the y * -60 rule.
        shaderenderer.sortingOrder = sr.sortingOrder - 60;
    }
    /// <summary>
    /// Teleports the body and drawer, then picks a facing frame from the step toward nextpos, with
    /// hysteresis between straight and diagonal facings. The shadow is not moved here; the next
    /// MoveY places it.
    /// </summary>
    public void Setpos(float x, float y)
    {
        form.position = TPos(x, y, form.position.z);
        sr.sortingOrder = (int)(form.position.y * -60f);
        Y = form.position.y;
        X = form.position.x;
        draw.transform.position = form.position;

        if (X < nextpos.x - circlespeed)
        {
            movex = circlespeed;
        }
        else if (X > nextpos.x + circlespeed)
        {
            movex = -circlespeed;
        }
        else
        {
            movex = nextpos.x - X;
        }
        if (Y < nextpos.y - circlespeed)
        {
            movey = circlespeed;
        }
        else if (Y > nextpos.y + circlespeed)
        {
            movey = -circlespeed;
        }
        else
        {
            movey = nextpos.y - Y;
        }
        // w and h reduce to |movex| / (|movex| + |movey|) and |movey| / (|movex| + |movey|), the
        // horizontal and vertical shares of the step. If both steps are zero they are NaN, every
        // test below fails and moved keeps its value.
        float w = 1 / ((Mathf.Abs(movex) + Mathf.Abs(movey)) / Mathf.Abs(movex));
        float h = 1 / ((Mathf.Abs(movex) + Mathf.Abs(movey)) / Mathf.Abs(movey));
        // Keeping a straight facing needs a share above .75, but entering one needs .85. Example:
        // movex .14 and movey .03 give w .82, which keeps east if moved was 7 but otherwise falls
        // through to northeast (6).
        if (((moved == 7 || moved == 3) && w > .75) || (moved != 7 && moved != 3 && w > .85))
        {
            // horizontal
            if (movex > 0)
            {
                //  east
                moved = 7;
            }
            else
            {
                // west
                moved = 3;
            }
        }
        else if (((moved == 5 || moved == 1) && h > .75) || (moved != 5 && moved != 1 && h > .85))
        {
            // vertical
            if (movey > 0)
            {
                //  north
                moved = 5;
            }
            else
            {
                // south
                moved = 1;
            }
        }
        else if (movex > 0 && movey < 0)
        {
            // southeast
            moved = 0;
        }
        else if (movex > 0 && movey > 0)
        {
            // northeast
            moved = 6;
        }
        else if (movex < 0 && movey < 0)
        {
            // southwest
            moved = 2;
        }
        else if (movex < 0 && movey > 0)
        {
            // northwest
            moved = 4;
        }
        // Facing frames 18 to 25, one per compass code.
        framenum = 18 + moved;
    }
    /// <summary>
    /// Moves only x. The shadow and drawer are placed in MoveY, so callers run MoveX before MoveY.
    /// </summary>
    void MoveX(float x)
    {
        form.position = TPos(form.position.x + x, form.position.y, form.position.z);
        X = form.position.x;
    }
    /// <summary>
    /// Moves y, re-sorts by the new y, and brings the shadow and drawer to the final position,
    /// including x from any earlier MoveX in the tick.
    /// </summary>
    void MoveY(float y)
    {
        form.position = TPos(form.position.x, form.position.y + y, form.position.z);
        sr.sortingOrder = (int)(form.position.y * -60f);
        Y = form.position.y;
        shade.transform.position = form.position;
        // The drawer is lifted by height, so during the death arc the sprite rises while the
        // shadow stays at the body.
        draw.transform.position = TPos(form.position.x, form.position.y + height, form.position.z);
    }
    /// <summary>
    /// A Turok attack or arrow kills the enemy on contact, unless the hit flash is running or the
    /// attack or arrow is already marked hit. hitdir is copied from the blow for the drift in Dead.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == ("TurokAttack") && hittime <= 0)
        {
            TurokAttack ta = collision.gameObject.GetComponent<TurokAttack>();
            if (!ta.hit)
            {
                fxpool = FindObjectOfType<FXPOOL>();
                hittime = 5;
                dead = true;
                Global.PlaySound(source, sounds[1], .2f);
                hitdir = ta.dir;
                // Melee hits shake the camera and report the attack's charge; arrows report half
                // their strength.
                turok.shakecamera = 5;
                turok.HitEnemy(ta.charge);
            }
        }
        if (collision.gameObject.tag == ("Arrow") && hittime <= 0)
        {
            Arrow a = collision.gameObject.GetComponent<Arrow>();
            if (!a.hit)
            {
                hittime = 5;
                // Marks the arrow as hit, so the !a.hit test above rejects it on any later
                // contact, and sets its destroy flag.
                a.hitenemy = true;
                a.hit = true;
                a.destroy = true;
                dead = true;
                Global.PlaySound(source, sounds[1], .2f);
                hitdir = a.direction;
                turok.HitEnemy(a.strength / 2);
            }
        }
    }
}
