/*
 * Drives a boss enemy that laps a diamond-shaped track of four diagonal legs, charges across it
 * when the Turok object enters one of its detection triggers, crashes into walls and takes heavy
 * damage only while stunned there. Each FixedUpdate first runs one pattern method chosen by
 * pattern, which advances step and sets only flags (running, turning, hitwall, dead, battlecry)
 * plus rundir, turndir and rundistance. A second dispatch then calls Running, Turning, HitWall or
 * Dead, which turn those flags into this tick's movex and movey and the animation counters. MoveX
 * and MoveY apply the motion, and Draw then steps a separate drawer sprite whose Animator is
 * frozen. Awake builds the pools of effects, hitboxes and triggers, and Start must run Difficulty
 * after it because Difficulty edits those hitboxes.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Most fields below are counters that advance once per FixedUpdate, so every duration in this
/// class is counted in fixed ticks. The pattern methods and the action methods talk to each other
/// only through these shared fields.
/// </summary>
public class ThreeHorn : MonoBehaviour {
    /// <summary>
    /// Position inside the current pattern's sequence. Each pattern gives the values its own
    /// meaning. A hand-over between patterns sets step 1, so the next pattern first waits for the
    /// pending turn to end and then changes rundir.
    /// </summary>
    protected int step = -1;
    public RuntimeAnimatorController[] animations;
    protected Transform form;
    protected Animator anim;
    protected SpriteRenderer sr;
    public GameObject shadow;
    public GameObject drawer;
    protected Turok turok;
    protected GameObject shade;
    protected GameObject draw;
    /// <summary>
    /// Turn animation frame, set by Turning from turndir and turnframe and read by Draw as framenum
    /// / 17; it stays between 1 and 16.
    /// </summary>
    protected float framenum;
    /// <summary>
    /// Run animation frame, cycled 1 to 6 by Running; frames 2 and 5 fire footsteps, dust and
    /// rumble.
    /// </summary>
    protected float runframe = 1;
    public DinoAttack[] attackprefab;

    private SpriteRenderer drawsr;
    /// <summary>
    /// Cached copy of the transform position, refreshed by MoveX and MoveY. Corner tests, trigger
    /// placement and effect placement read these instead of the transform.
    /// </summary>
    public float X, Y;
    /// <summary>
    /// Per-tick distance of the current action; Running, HitWall and Turning each overwrite it
    /// before use, so its initial value only matters until the first action runs.
    /// </summary>
    protected float movespeed = .05f;
    protected float runspeed = .3f;
    /// <summary>
    /// Corner X bounds of the track; Start replaces both from the spawn point (startpos.x - 9.3 and
    /// startpos.x - 19.1), so these initial numbers never take effect.
    /// </summary>
    protected float middle = -8.7f;
    protected float left = -17.7f;
    protected int dir = 0;
    public Vector2 startpos;
    /// <summary>
    /// Cooldown before a sighted Turok leads to a roar and hyper charge. Attack and AttackReverse
    /// drain it by 5 on each lap tick, so 300 lasts 60 ticks.
    /// </summary>
    protected int attacktime = 300;
    /// <summary>
    /// Hit cooldown in ticks. Damage sets it to 5 and Draw counts it down, tinting the drawer red
    /// while it is above zero; most damage paths require it to have run out.
    /// </summary>
    protected int hittime = 0;
    protected bool stand = false;
    /// <summary>
    /// Selects the movement method FixedUpdate calls: -1 Attack, -2 AttackReverse, 0 StartSpiral, 1
    /// ZigZag, 2 Insideout, 3 ReverseZigZag; any other value leaves the boss idle.
    /// </summary>
    protected int pattern = -2;
    protected int runcount = 0;
    /// <summary>
    /// Distance left on the current leg or wall recoil. Running and HitWall subtract their per-tick
    /// speed and clamp the final step, so it reaches exactly 0, which the patterns test with &lt;=
    /// 0.
    /// </summary>
    protected float rundistance = 0;
    protected int count = 0;
    /// <summary>
    /// Diagonal travel direction from 0 to 3: in Running 0 is +x -y, 1 is -x -y, 2 is -x +y and 3
    /// is +x +y. It also indexes dinoattack and the enabled polygon collider, so it must stay in 0
    /// to 3.
    /// </summary>
    protected int rundir = 2;
    protected bool running = false;
    /// <summary>
    /// Turn code read by Turning: a positive k turns from direction k into k + 1 (3 wraps to 0), -k
    /// turns from k into k - 1, and 10 is the reverse turn out of direction 0 into 3, since -0
    /// could not be told apart from 0.
    /// </summary>
    protected int turndir = 0;
    protected bool turning = false;
    protected int turncount = 0;
    protected int turnframe = 0;
    protected bool flip = false;
    protected int zigcount = 0;
    /// <summary>
    /// True while the wall crash runs. HitWall then takes over movement, Draw shows the crash clip,
    /// and the collision handlers only apply their large damage while it is set.
    /// </summary>
    protected bool hitwall = false;
    /// <summary>
    /// Four detection zones, made in Awake and moved onto the body each tick. Their turokhit flags
    /// make the lap patterns break off into a charge and are cleared whenever a new leg starts.
    /// </summary>
    public Trigger[] triggersprefab;
    protected List<Trigger> triggers;
    public bool dead = false;
    /// <summary>
    /// Tick counter and frame (0 to 10) of the wall crash; HitWall steps the frame every 6 ticks
    /// and only starts the recoil once the frame holds at 10.
    /// </summary>
    private int hitwallcount = 0;
    private int hitwallframe = 0;
    /// <summary>
    /// While true, FixedUpdate runs only Roar and pauses the pattern. It starts true, so the first
    /// tick after the intro begins a roar.
    /// </summary>
    private bool battlecry = true;
    private float cryframe = 1;
    private float standframe = 1;
    /// <summary>
    /// stuckamount counts how often the crash loops back from frame 10 to 8. The loop repeats until
    /// the count passes stucknum, which Difficulty lowers on higher levels to shorten the stun.
    /// </summary>
    private int stuckamount = 0;
    private int stucknum = 9;
    /// <summary>
    /// Terms of the run speed formula in FixedUpdate; speedmulti is how much speed is gained
    /// between full and zero health.
    /// </summary>
    private float startspeed = .3f;
    private float speedmulti = .1f;
    private int deadcount = 0;
    private int deadframe = 0;

    public int hp = 100;
    public int maxhp = 100;
    protected int attackpattern = 1;
    private int crycount = 0;
    /// <summary>
    /// Set by a sighting that comes with a roar. It adds speedmulti to run speed, and while it
    /// holds, the next sighting after the cooldown goes for the longer 9.3 charge into a wall. Step
    /// 5 of the lap patterns clears it.
    /// </summary>
    private bool hyper = false;
    public AudioClip[] sounds;
    private AudioSource source;
    /// <summary>
    /// While true, FixedUpdate only pins the opening leg values and re-syncs the visuals. It is
    /// public, and this class never sets it to false.
    /// </summary>
    public bool Intro=true;
    private FXPOOL fxpool;
    private float movex, movey;
    /// <summary>
    /// newdir is the direction a finished turn leads into. justturned makes Draw pick the run clip
    /// for newdir on the tick the turn ends, before rundir itself changes.
    /// </summary>
    private bool justturned = false;
    private int newdir;

    /// <summary>
    /// Effect pools: run dust comes from two pools of six and turn dust from two pools of three.
    /// The charge, death and wall-hit effects are single objects that are restarted on each use.
    /// </summary>
    public fx runfxprefab;
    private fx[] runfxs;
    public fx runbackfxprefab;
    private fx[] runbackfxs;
    
    public fx chargefxprefab;
    private fx chargefx;
    public fx chargebackfxprefab;
    private fx chargebackfx;

    public fx turnfxprefab;
    public fx turnbackfxprefab;
    private fx[] turnfxs;
    private fx[] turnbackfxs;
    public fx deathfxprefab;
    private fx deathfx;
    public fx wallhitfxprefab;
    public fx wallhit2fxprefab;
    public fx wallhit3fxprefab;
    public fx wallhit4fxprefab;
    private fx wallhit;
    private fx wallhitb;
    private fx wallhit2;
    private fx wallhit3;
    private fx wallhit3b;
    private fx wallhit4;

    /// <summary>
    /// Attack hitboxes. Indices 0 to 3 follow rundir while running, and index 4 is armed near the
    /// end of each turn.
    /// </summary>
    private  DinoAttack[] dinoattack;
    /// <summary>
    /// Makes Dead play its opening sound, shake and rumble only once.
    /// </summary>
    private bool deadhit = false;
    /// <summary>
    /// Ticks to stand still after a wall recoil. While above zero, FixedUpdate skips the pattern
    /// and Draw holds the wall-hit clip at frame 8 of 11.
    /// </summary>
    private int unstucktime;
    /// <summary>
    /// Body colliders; RefreshCollide keeps only the one at index rundir enabled.
    /// </summary>
    private PolygonCollider2D[] collideshapes;
    private CameraControl camerac;
    private SpriteRenderer shadesr;
    private Animator drawa;
    /// <summary>
    /// Scratch vectors reused by TPos and TempV to build positions.
    /// </summary>
    private Vector3 tpos;
    private Vector2 tempv;

    /// <summary>
    /// Fills the scratch vector and returns it. Vector3 is a struct, so the caller receives a copy
    /// and the field can be overwritten by the next call straight away.
    /// </summary>
    Vector3 TPos(float x, float y, float z)
    {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }
    Vector2 TempV(float x, float y)
    {
        tempv.x = x;
        tempv.y = y;
        return tempv;
    }
    /// <summary>
    /// Overrides health, the damage of all five attack hitboxes and the speed and stun terms for
    /// levels 1, 2 and 3; any other level keeps the field values. It writes into dinoattack, so it
    /// needs Awake to have filled that array first, which is why Start calls it last.
    /// </summary>
    void Difficulty()
    {
        if (Global.difficultylevel == 1)
        {
            hp = 60;
            maxhp = hp;
            for (int i = 0; i < 5; i++)
            {
                dinoattack[i].damage = 1;
            }
            // Level 1 gets the slowest start and smallest speed gain, and the longest stun because
            // stucknum is 9; level 2 uses 0.26, 0.08 and 7.
            startspeed = .2f;
            stucknum = 9;
            speedmulti = .05f;
        }
        if (Global.difficultylevel == 2)
        {
            hp = 60;
            maxhp = hp;
            for (int i = 0; i < 5; i++)
            {
                dinoattack[i].damage = 1;
            }
            startspeed = .26f;
            stucknum = 7;
            speedmulti = .08f;
        }
        if (Global.difficultylevel == 3)
        {
            hp = 60;
            maxhp = hp;
            for (int i = 0; i < 5; i++)
            {
                dinoattack[i].damage = 3;
            }
            // Level 3 also triples hitbox damage to 3; here run speed spans 0.24 at full health up
            // to 0.34 at zero.
            startspeed = .34f;
            stucknum = 5;
            speedmulti = .1f;
        }
    }
    /// <summary>
    /// Creates every pooled object up front and deactivates the effects and hitboxes, so play only
    /// toggles and repositions them; the triggers stay active. The prefab arrays need at least four
    /// triggers and five attacks.
    /// </summary>
    void Awake()
    {
        triggers = new List<Trigger>();
        Trigger trig = Instantiate(triggersprefab[0]);
        Trigger trigb = Instantiate(triggersprefab[1]);
        Trigger trigc = Instantiate(triggersprefab[2]);
        Trigger trigd = Instantiate(triggersprefab[3]);
        triggers.Add(trig);
        triggers.Add(trigb);
        triggers.Add(trigc);
        triggers.Add(trigd);

        dinoattack = new DinoAttack[5];

        for (int i = 0; i < 5; i++)
        {
            dinoattack[i] = Instantiate(attackprefab[i]);
            dinoattack[i].gameObject.SetActive(false);
        }
        // Six dust objects per pool. When all six are still active, RunEffect simply shows no new
        // dust.
        runfxs = new fx[6];
        for (int i = 0; i < runfxs.Length; i++)
        {
            runfxs[i] = Instantiate(runfxprefab);
            runfxs[i].gameObject.SetActive(false);
        }
        runbackfxs = new fx[6];
        for (int i = 0; i < runbackfxs.Length; i++)
        {
            runbackfxs[i] = Instantiate(runbackfxprefab);
            runbackfxs[i].gameObject.SetActive(false);
        }
        chargefx = Instantiate(chargefxprefab);
        chargefx.gameObject.SetActive(false);
        chargebackfx = Instantiate(chargebackfxprefab);
        chargebackfx.gameObject.SetActive(false);

        turnfxs = new fx[3];
        for (int i = 0; i < turnfxs.Length; i++)
        {
            turnfxs[i] = Instantiate(turnfxprefab);
            turnfxs[i].gameObject.SetActive(false);
        }
        turnbackfxs = new fx[3];
        for (int i = 0; i < turnbackfxs.Length; i++)
        {
            turnbackfxs[i] = Instantiate(turnbackfxprefab);
            turnbackfxs[i].gameObject.SetActive(false);
        }
        deathfx = Instantiate(deathfxprefab);
        deathfx.gameObject.SetActive(false);
        // wallhit and wallhitb share one prefab, as do wallhit3 and wallhit3b, so WallHitEffect
        // can show two copies of the same burst at once.
        wallhit = Instantiate(wallhitfxprefab);
        wallhitb = Instantiate(wallhitfxprefab);
        wallhit2 = Instantiate(wallhit2fxprefab);
        wallhit3 = Instantiate(wallhit3fxprefab);
        wallhit3b = Instantiate(wallhit3fxprefab);
        wallhit4 = Instantiate(wallhit4fxprefab);
        wallhit.gameObject.SetActive(false);
        wallhitb.gameObject.SetActive(false);
        wallhit2.gameObject.SetActive(false);
        wallhit3.gameObject.SetActive(false);
        wallhit3b.gameObject.SetActive(false);
        wallhit4.gameObject.SetActive(false);

    }
    // Use this for initialization
    void Start () {        
        camerac = FindObjectOfType<CameraControl>();
        collideshapes = GetComponents<PolygonCollider2D>();
        transform.position = TPos(transform.position.x-.4f,transform.position.y+1, 0);
        fxpool = FindObjectOfType<FXPOOL>();
        rundir = 2;
        source = GetComponent<AudioSource>();
        form = transform;
        sr = GetComponent<SpriteRenderer>();
        X = form.position.x;
        Y = form.position.y;
        // The body renderer still provides the sortingOrder that Draw and all effects read; the
        // frames that are seen come from the drawer instance.
        sr.color = Global.invisible;
        shade = Instantiate(shadow);
        draw = Instantiate(drawer);
        drawsr = draw.GetComponent<SpriteRenderer>();
        shadesr = shade.GetComponent<SpriteRenderer>();
        // Depth from height: order = (int)(y * -60), so y = 1.25 gives -75 and y = -2 gives 120,
        // drawing lower objects in front. MoveY repeats this after each move.
        sr.sortingOrder = (int)(form.position.y * (-60));
        shade.transform.position = form.position;
        draw.transform.position = form.position;
        drawa = draw.GetComponent<Animator>();
        // The drawer's Animator is frozen, so Draw selects every frame by calling Play with a
        // normalized time.
        drawa.speed = 0;
        turok = FindObjectOfType<Turok>();
        dir = 0;
        startpos.x = form.position.x;
        startpos.y = form.position.y;
        // Corner positions: middle lies 9.3 to the left of the start and left lies 19.1 to the
        // left. Attack and AttackReverse snap onto these, or onto middle - 1.1 and start-relative
        // points, when a leg overshoots.
        middle = startpos.x - 9.3f;
        left = startpos.x - 19.1f;
        // The fight begins in AttackReverse; the Intro branch of FixedUpdate has already set
        // rundir 1 and step 3 for it.
        pattern = -2;
        Difficulty();
    }
    /// <summary>
    /// Destroys the objects made with Instantiate, which are separate root objects and would
    /// otherwise outlive the boss. The null checks skip any that were destroyed elsewhere.
    /// </summary>
    void OnDestroy()
    {
        Destroy(shade);
        Destroy(draw);
        for (int i = 0; i < triggers.Count; i++)
        {
            if(triggers[i]!=null)
            Destroy(triggers[i].gameObject);
        }
        for (int i = 0; i < dinoattack.Length; i++)
        {
            if (dinoattack[i] != null)
                Destroy(dinoattack[i].gameObject);
        }
        for (int i = 0; i < runfxs.Length; i++)
        {
            if (runfxs[i] != null)
                Destroy(runfxs[i].gameObject);
        }
        for (int i = 0; i < runbackfxs.Length; i++)
        {
            if (runbackfxs[i] != null)
                Destroy(runbackfxs[i].gameObject);
        }
        if (chargefx != null)
            Destroy(chargefx.gameObject);
        if (chargebackfx != null)
            Destroy(chargebackfx.gameObject);
        for (int i = 0; i < turnfxs.Length; i++)
        {
            if (turnfxs[i] != null)
                Destroy(turnfxs[i].gameObject);
        }
        for (int i = 0; i < turnbackfxs.Length; i++)
        {
            if (turnbackfxs[i] != null)
                Destroy(turnbackfxs[i].gameObject);
        }
        if (deathfx != null)
            Destroy(deathfx.gameObject);
        if (wallhit != null)
            Destroy(wallhit.gameObject);
        if (wallhitb != null)
            Destroy(wallhitb.gameObject);
        if (wallhit2 != null)
            Destroy(wallhit2.gameObject);
        if (wallhit3 != null)
            Destroy(wallhit3.gameObject);
        if (wallhit3b != null)
            Destroy(wallhit3b.gameObject);
        if (wallhit4 != null)
            Destroy(wallhit4.gameObject);
    }
    /// <summary>
    /// Zig-zag route: a turn into direction 3 and a 3.7 leg, then alternating long 8.7 legs in
    /// directions 1 and 3 joined by 1.35 side-steps in direction 0. Steps 3 to 10 run twice. Every
    /// run step waits for Running to drain rundistance, and every turn step waits for Turning to
    /// clear turning.
    /// </summary>
    void ZigZag()
    {
        if (step == -1)
        {
            // Step -1 is accepted and becomes 0, which then runs in the same call because the next
            // test is a separate if.
            step = 0;
        }
        if (step == 0)
        {
            stand = false;
            running = false;
            turndir = 2;
            turnframe = 0;
            turning = true;
            step++;
            zigcount = 0;
        }
        else if (step == 1)
        {
            if (turning == false)
            {
                step++;
                rundistance = 3.7f;
            }
        }
        else if (step == 2)
        {
            running = true;
            rundir = 3;
            if (rundistance <= 0)
            {
                running = false;
                turndir = 3;
                turnframe = 0;
                turning = true;
                step++;
            }
        }
        else if (step == 3)
        {
            if (turning == false)
            {
                step++;
                rundistance = 1.35f;
            }
        }
        else if (step == 4)
        {
            running = true;
            rundir = 0;
            if (rundistance <= 0)
            {
                running = false;
                turndir = 0;
                turnframe = 0;
                turning = true;
                step++;
            }
        }
        else if (step == 5)
        {
            if (turning == false)
            {
                step++;
                rundistance = 8.7f;
            }
        }
        else if (step == 6)
        {
            running = true;
            rundir = 1;
            if (rundistance <= 0)
            {
                running = false;
                turndir = -1;
                turnframe = 0;
                turning = true;
                step++;
            }
        }
        else if (step == 7)
        {
            if (turning == false)
            {
                step++;
                rundistance = 1.35f;
            }
        }
        else if (step == 8)
        {
            running = true;
            rundir = 0;
            if (rundistance <= 0)
            {
                running = false;
                turndir = 10;
                turnframe = 0;
                turning = true;
                step++;
            }
        }
        else if (step == 9)
        {
            if (turning == false)
            {
                step++;
                rundistance = 8.7f;
                // On the second pass the closing leg is lengthened from 8.7 to 9.5.
                if (zigcount == 1)
                {
                    rundistance = 9.5f;
                }
            }
        }
        else if (step == 10)
        {
            running = true;
            rundir = 3;
            if (rundistance <= 0)
            {
                running = false;
                turndir = 3;
                turnframe = 0;
                turning = true;
                // Jumping back to step 3 repeats the side-step and long-leg sequence; zigcount
                // tells the passes apart.
                step = 3;
                zigcount++;
                if (zigcount > 1)
                {
                    // After the second pass the body is put back on the spawn point, with the turn
                    // just started cancelled. The crash then begins with 0.6 of recoil in
                    // direction 3, and zero health becomes death only here.
                    form.position = TPos(startpos.x, startpos.y, form.position.z);
                    turning = false;
                    step = 11;
                    rundistance = .6f;
                    if (hp <= 0)
                    {
                        dead = true;
                    }
                }
            }
        }
        else if (step == 11)
        {
            hitwall = true;
            rundir = 3;
            if (rundistance <= 0)
            {
                hitwall = false;
                // Hands over to AttackReverse at step 1, which waits for this turn and then lowers
                // rundir.
                pattern = -2;
                step = 1;
                turndir = 10;
                turnframe = 0;
                turning = true;
                rundir = 3;
                hitwall = false;
                hitwallframe = 0;
                zigcount = 0;
            }
        }
    }
    /// <summary>
    /// Mirror of ZigZag: a -2 turn into direction 1, then 8.7 legs in directions 1 and 3 joined by
    /// 1.35 side-steps in direction 0, with steps 3 to 10 run twice. It has no branch for step -1,
    /// so it has to be entered at step 0. Unlike ZigZag it neither returns to the spawn point nor
    /// checks health before the crash.
    /// </summary>
    void ReverseZigZag()
    {
        if (step == 0)
        {
            stand = false;
            running = false;
            turndir = -2;
            turnframe = 0;
            turning = true;
            step++;
            zigcount = 0;
        }
        else if (step == 1)
        {
            if (turning == false)
            {
                step++;
                rundistance = 8.7f;
            }
        }
        else if (step == 2)
        {
            running = true;
            rundir = 1;
            if (rundistance <= 0)
            {
                running = false;
                turndir = -1;
                turnframe = 0;
                turning = true;
                step++;
            }
        }
        else if (step == 3)
        {
            if (turning == false)
            {
                step++;
                rundistance = 1.35f;
            }
        }
        else if (step == 4)
        {
            running = true;
            rundir = 0;
            if (rundistance <= 0)
            {
                running = false;
                turndir = 10;
                turnframe = 0;
                turning = true;
                step++;
            }
        }
        else if (step == 5)
        {
            if (turning == false)
            {
                step++;
                rundistance = 8.7f;
            }
        }
        else if (step == 6)
        {
            running = true;
            rundir = 3;
            if (rundistance <= 0)
            {
                running = false;
                turndir = 3;
                turnframe = 0;
                turning = true;
                step++;
            }
        }
        else if (step == 7)
        {
            if (turning == false)
            {
                step++;
                rundistance = 1.35f;
            }
        }
        else if (step == 8)
        {
            running = true;
            rundir = 0;
            if (rundistance <= 0)
            {
                running = false;
                turndir = 0;
                turnframe = 0;
                turning = true;
                step++;
            }
        }
        else if (step == 9)
        {
            if (turning == false)
            {
                step++;
                rundistance = 8.7f;
                if (zigcount == 1)
                {
                    rundistance = 9.5f;
                }
            }
        }
        else if (step == 10)
        {
            running = true;
            rundir = 1;
            if (rundistance <= 0)
            {
                running = false;
                turndir = -1;
                turnframe = 0;
                turning = true;
                step = 3;
                zigcount++;
                if (zigcount > 1)
                {
                    turning = false;
                    step = 11;
                    // The crash recoil here is 0.8 in direction 1, longer than the 0.6 used by
                    // ZigZag and the lap patterns.
                    rundistance = .8f;
                }
            }
        }
        else if (step == 11)
        {
            hitwall = true;
            rundir = 1;
            if (rundistance <= 0)
            {
                // Leaves through Attack with a forward turn, which fits Attack's rundir++ in its
                // step 1.
                pattern = -1;
                step = 1;
                turndir = 1;
                turnframe = 0;
                turning = true;
                rundir = 1;
                hitwall = false;
                hitwallframe = 0;
                zigcount = 0;
            }
        }
    }
    /// <summary>
    /// Spiral route after a 100-tick wait at step -1. The legs shrink (9.3, 8.7, 8.7, 6.2, 6.2,
    /// 3.8, 3.7, 1.3, 1.2) and each ends in a forward turn, so direction cycles 1, 2, 3, 0. A final
    /// 4.3 leg in direction 2 runs straight into a crash without turning.
    /// </summary>
    void StartSpiral()
    {
        if (step == -1)
        {
            // count is reset when the last leg ends, so entering this pattern again at step -1
            // waits another 100 ticks.
            count++;
            if (count > 100)
            {
                rundistance = 9.3f;
                step = 0;
                stand = false;
            }
        }
        else if (step == 0)
        {
            running = true;
            rundir = 1;
            if (rundistance <= 0)
            {
                running = false;
                turndir = 1;
                turnframe = 0;
                turning = true;
                step++;
            }
        }
        else if (step == 1)
        {
            if (turning == false)
            {
                step++;
                rundistance = 8.7f;
            }
        }
        else if (step == 2)
        {
            running = true;
            rundir = 2;
            if (rundistance <= 0)
            {
                running = false;
                turndir = 2;
                turnframe = 0;
                turning = true;
                step++;
            }
        }

        else if (step == 3)
        {
            if (turning == false)
            {
                step++;
                rundistance = 8.7f;
            }
        }
        else if (step == 4)
        {
            running = true;
            rundir = 3;
            if (rundistance <= 0)
            {
                running = false;
                turndir = 3;
                turnframe = 0;
                turning = true;
                step++;
            }
        }

        else if (step == 5)
        {
            if (turning == false)
            {
                step++;
                rundistance = 6.2f;
            }
        }
        else if (step == 6)
        {
            running = true;
            rundir = 0;
            if (rundistance <= 0)
            {
                running = false;
                turndir = 0;
                turnframe = 0;
                turning = true;
                step++;
            }
        }

        else if (step == 7)
        {
            if (turning == false)
            {
                step++;
                rundistance = 6.2f;
            }
        }
        else if (step == 8)
        {
            running = true;
            rundir = 1;
            if (rundistance <= 0)
            {
                running = false;
                turndir = 1;
                turnframe = 0;
                turning = true;
                step++;
            }
        }

        else if (step == 9)
        {
            if (turning == false)
            {
                step++;
                rundistance = 3.8f;
            }
        }
        else if (step == 10)
        {
            running = true;
            rundir = 2;
            if (rundistance <= 0)
            {
                running = false;
                turndir = 2;
                turnframe = 0;
                turning = true;
                step++;
            }
        }
        else if (step == 11)
        {
            if (turning == false)
            {
                step++;
                rundistance = 3.7f;
            }
        }
        else if (step == 12)
        {
            running = true;
            rundir = 3;
            if (rundistance <= 0)
            {
                running = false;
                turndir = 3;
                turnframe = 0;
                turning = true;
                step++;
            }
        }

        else if (step == 13)
        {
            if (turning == false)
            {
                step++;
                rundistance = 1.3f;
            }
        }
        else if (step == 14)
        {
            running = true;
            rundir = 0;
            if (rundistance <= 0)
            {
                running = false;
                turndir = 0;
                turnframe = 0;
                turning = true;
                step++;
            }
        }

        else if (step == 15)
        {
            if (turning == false)
            {
                step++;
                rundistance = 1.2f;
            }
        }
        else if (step == 16)
        {
            running = true;
            rundir = 1;
            if (rundistance <= 0)
            {
                running = false;
                turndir = 1;
                turnframe = 0;
                turning = true;
                step++;
            }
        }
        else if (step == 17)
        {
            if (turning == false)
            {
                step++;
                rundistance = 4.3f;
            }
        }
        else if (step == 18)
        {
            running = true;

            rundir = 2;

            if (rundistance <= 0)
            {
                running = false;
                step++;
                count = 0;
                rundistance = .6f;

                // Zero health becomes death only at the end of this leg. Dead then outranks
                // hitwall in FixedUpdate and Draw, so the crash that follows shows the death clip
                // instead.
                if (hp <= 0)
                {
                    dead = true;
                }
            }
        }
        else if (step == 19)
        {
            hitwall = true;
            rundir = 2;
            if (rundistance <= 0)
            {
                // Leaves through Attack with a forward turn 2, matching Attack's rundir++ from 2
                // to 3.
                pattern = -1;
                step = 1;
                turndir = 2;
                turnframe = 0;
                turning = true;
                rundir = 2;
                hitwall = false;
                hitwallframe = 0;
            }
        }
    }
    /// <summary>
    /// Route entered at step -5 that mixes forward and reverse turns. After four short legs (2.5,
    /// 3.8, 2.7, 1.3) the legs grow (3.8, 3.8, 6.2, 6.3, 8.7, 8.7, 9.5), and the last one, in
    /// direction 2, ends in a crash with 0.8 recoil. Any step below -5 matches no branch and leaves
    /// the boss idle.
    /// </summary>
    void Insideout()
    {
        if (step == -5)
        {
            running = false;
            turndir = -3;
            turnframe = 0;
            turning = true;
            step = -4;
        }
        else if (step == -4)
        {
            if (turning == false)
            {
                step = -3;
                rundistance = 2.5f;
            }
        }
        else if (step == -3)
        {
            running = true;
            rundir = 2;
            if (rundistance <= 0)
            {
                running = false;
                turndir = -2;
                turnframe = 0;
                turning = true;
                step = -2;
            }
        }

        else if (step == -2)
        {
            if (turning == false)
            {
                step = -1;
                rundistance = 3.8f;
            }
        }
        else if (step == -1)
        {
            running = true;
            rundir = 1;
            if (rundistance <= 0)
            {
                running = false;
                turndir = 1;
                turnframe = 0;
                turning = true;
                step = 0;
            }
        }

        else if (step == 0)
        {
            if (turning == false)
            {
                step = 1;
                rundistance = 2.7f;
            }
        }
        else if (step == 1)
        {
            running = true;
            rundir = 2;
            if (rundistance <= 0)
            {
                running = false;
                turndir = -2;
                turnframe = 0;
                turning = true;
                step = 2;
            }
        }

        else if (step == 2)
        {
            if (turning == false)
            {
                step = 3;
                rundistance = 1.3f;
            }
        }
        else if (step == 3)
        {
            running = true;
            rundir = 1;
            if (rundistance <= 0)
            {
                running = false;
                turndir = -1;
                turnframe = 0;
                turning = true;
                step = 4;
            }
        }

        else if (step == 4)
        {
            if (turning == false)
            {
                step = 5;
                rundistance = 3.8f;
            }
        }
        else if (step == 5)
        {
            running = true;
            rundir = 0;
            if (rundistance <= 0)
            {
                running = false;
                turndir = 10;
                turnframe = 0;
                turning = true;
                step = 6;
            }
        }

        else if (step == 6)
        {
            if (turning == false)
            {
                step = 7;
                rundistance = 3.8f;
            }
        }
        else if (step == 7)
        {
            running = true;
            rundir = 3;
            if (rundistance <= 0)
            {
                running = false;
                turndir = -3;
                turnframe = 0;
                turning = true;
                step = 8;
            }
        }
        else if (step == 8)
        {
            if (turning == false)
            {
                step = 9;
                rundistance = 6.2f;
            }
        }
        else if (step == 9)
        {
            running = true;
            rundir = 2;
            if (rundistance <= 0)
            {
                running = false;
                turndir = -2;
                turnframe = 0;
                turning = true;
                step = 10;
            }
        }
        else if (step == 10)
        {
            if (turning == false)
            {
                step = 11;
                rundistance = 6.3f;
            }
        }
        else if (step == 11)
        {
            running = true;
            rundir = 1;
            if (rundistance <= 0)
            {
                running = false;
                turndir = -1;
                turnframe = 0;
                turning = true;
                step = 12;
            }

        }

        else if (step == 12)
        {
            if (turning == false)
            {
                step = 13;
                rundistance = 8.7f;
            }
        }
        else if (step == 13)
        {
            running = true;
            rundir = 0;
            if (rundistance <= 0)
            {
                running = false;
                turndir = 10;
                turnframe = 0;
                turning = true;
                step = 14;
            }
        }
        else if (step == 14)
        {
            if (turning == false)
            {
                step = 15;
                rundistance = 8.7f;
            }
        }
        else if (step == 15)
        {
            running = true;
            rundir = 3;
            if (rundistance <= 0)
            {
                running = false;
                turndir = -3;
                turnframe = 0;
                turning = true;
                step = 16;
            }
        }
        else if (step == 16)
        {
            if (turning == false)
            {
                step = 17;
                rundistance = 9.5f;
            }
        }
        else if (step == 17)
        {
            running = true;
            rundir = 2;

            if (rundistance <= 0)
            {
                running = false;
                step = 18;

                rundistance = .8f;

                // As in the other routes, zero health is only acted on once the final leg ends.
                if (hp <= 0)
                {
                    dead = true;
                }
            }
        }
        else if (step == 18)
        {
            hitwall = true;
            rundir = 2;
            if (rundistance <= 0)
            {
                // Leaves through AttackReverse with the reverse turn -2, matching its rundir--
                // from 2 to 1.
                pattern = -2;
                step = 1;
                turndir = -2;
                turnframe = 0;
                turning = true;
                rundir = 2;
                hitwall = false;
                hitwallframe = 0;
            }
        }
    }
    /// <summary>
    /// Forward lap in direction order 1, 2, 3, 0. Step 0 runs a leg until X passes that leg's
    /// corner, then snaps onto it and turns. If the trigger watched on that leg reports Turok first
    /// while health is above zero, it turns early and goes to step 2. Step 1 waits for any turn,
    /// clears all triggers and advances rundir. Step 2 picks a plain 8.7 charge (step 3) or, once
    /// the cooldown is over, a longer charge into a wall (steps 4 and 5).
    /// </summary>
    void Attack()
    {
        if (step == -1)
        {
            rundir = 1;
            step = 0;
            stand = false;
            // A corner-to-corner leg spans 8.7 in X (for example from middle - 1.1 down to left),
            // below this budget of 15, so on the lap the X bounds end the leg rather than
            // rundistance.
            rundistance = 15;
        }

        else if (step == 0)
        {
            if (attacktime > 0)
            {
                attacktime -= 5;
            }
            running = true;
            if (rundir == 1)
            {
                // Passing middle ends this leg. Snapping removes the overshoot of up to one tick's
                // speed, so every turn starts from the same point.
                if (X < middle)
                {
                    form.position = TPos(middle, form.position.y, form.position.z);
                    step = 1;
                    turning = true;
                    turnframe = 0;
                    turndir = 1;
                    running = false;
                }
                else if (triggers[1].turokhit == true && hp > 0)
                {
                    step = 2;
                    turning = true;
                    turnframe = 0;
                    turndir = 1;
                    running = false;
                }
            }
            if (rundir == 2)
            {
                if (X < left)
                {
                    // On this lap only the corners at the end of directions 2 and 3 turn zero
                    // health into death.
                    if (hp <= 0)
                    {
                        dead = true;
                    }
                    form.position = TPos(left, form.position.y, form.position.z);
                    step = 1;
                    turning = true;
                    turnframe = 0;
                    turndir = 2;
                    running = false;
                }
                else if (triggers[2].turokhit == true && hp > 0)
                {
                    step = 2;
                    turning = true;
                    turnframe = 0;
                    turndir = 2;
                    running = false;
                }
            }
            if (rundir == 3)
            {
                if (X > middle - 1.1f)
                {
                    if (hp <= 0)
                    {
                        dead = true;
                    }
                    form.position = TPos(middle - 1.1f, form.position.y, form.position.z);
                    step = 1;
                    turning = true;
                    turnframe = 0;
                    turndir = 3;
                    running = false;
                }
                else if (triggers[3].turokhit == true && hp > 0)
                {
                    step = 2;
                    turning = true;
                    turnframe = 0;
                    turndir = 3;
                    running = false;
                }
            }
            if (rundir == 0)
            {
                if (X > startpos.x - .6f)
                {
                    // This corner also snaps Y to startpos.y + 0.4, so every lap restarts from the
                    // same point in both axes.
                    form.position = TPos(startpos.x - .6f, startpos.y + .4f, form.position.z);
                    step = 1;
                    turning = true;
                    turnframe = 0;
                    turndir = 0;
                    running = false;
                }
                else if (triggers[0].turokhit == true && hp > 0)
                {
                    step = 2;
                    turning = true;
                    turnframe = 0;
                    turndir = 0;
                    running = false;
                }
            }
        }
        else if (step == 1)
        {
            if (turning == false)
            {
                step = 0;
                rundistance = 15;
                for (int i = 0; i < triggers.Count; i++)
                {
                    triggers[i].turokhit = false;
                }
                // The new rundir equals the newdir of a forward turn (k to k + 1), so running
                // continues in the direction the turn animation ended in.
                rundir++;
                if (rundir > 3)
                {
                    rundir = 0;
                }
            }
        }
        else if (step == 2)
        {
            if (turning == false)
            {
                if (attacktime <= 0)
                {
                    // When already hyper, or at full health where (maxhp - hp) * 2 would be 0, the
                    // boss goes straight for the 9.3 wall charge; the roar plays only if it was
                    // not yet hyper.
                    if (hyper || hp == maxhp)
                    {
                        if (hyper == false)
                        {
                            battlecry = true;
                        }
                        hyper = true;
                        step = 4;
                        rundistance = 9.3f;
                        rundir++;
                        if (rundir > 3)
                        {
                            rundir = 0;
                        }
                    }
                    else
                    {
                        battlecry = true;
                        hyper = true;
                        step = 3;
                        rundistance = 8.7f;
                        rundir++;
                        if (rundir > 3)
                        {
                            rundir = 0;
                        }
                        // The cooldown grows with damage taken: with maxhp 60 and hp 45 it is (60
                        // - 45) * 2 = 30, which drains in 6 lap ticks.
                        attacktime = (maxhp - hp) * 2;
                    }
                }
                else
                {
                    // Before the cooldown runs out, a sighting only gives a plain 8.7 charge in
                    // the next direction, with no roar.
                    step = 3;
                    rundistance = 8.7f;
                    rundir++;
                    if (rundir > 3)
                    {
                        rundir = 0;
                    }
                }
            }
        }
        else if (step == 3)
        {
            running = true;
            if (rundistance <= 0)
            {
                running = false;
                turning = true;
                turnframe = 0;
                // Random.Range(0, 100) yields 0 to 99, so values 51 to 99, 49 in 100, keep the
                // forward lap. The rest switch to AttackReverse with a reverse turn, which its
                // step 1 follows by lowering rundir.
                if (Random.Range(0, 100) > 50)
                {
                    turndir = rundir;
                }
                else
                {
                    pattern = -2;
                    if (rundir == 0)
                    {
                        turndir = 10;
                    }
                    else
                    {
                        turndir = -rundir;
                    }
                }
                step = 1;
            }
        }
        else if (step == 4)
        {
            running = true;
            if (rundistance <= 0)
            {
                step = 5;
                rundistance = .6f;
                running = false;
                // Draw checks turning before hitwall, so turning has to be false for the crash
                // frames to show.
                turning = false;
            }
        }
        else if (step == 5)
        {
            hitwall = true;
            // hyper ends once the boss is at the wall, and the next tick's run speed falls back to
            // the normal formula.
            hyper = false;
            if (rundistance <= 0)
            {
                hitwall = false;
                step = 1;
                if (rundir == 0)
                {
                    turndir = 10;
                }
                else
                {
                    turndir = -rundir;
                }

                pattern = -2;
                turnframe = 0;
                turning = true;
                hitwall = false;
                hitwallframe = 0;
                // Resets the cooldown and holds the boss still for 20 ticks before the reverse
                // turn starts moving it.
                attacktime = 300;
                unstucktime = 20;
            }
        }

    }
    /// <summary>
    /// Mirror of Attack that laps in direction order 2, 1, 0, 3, using reverse turns and rundir--.
    /// Legs 1, 2, 3 and 0 watch triggers 3, 0, 1 and 2. Zero health becomes death at the corners
    /// ending directions 2 and 3, and the corner after direction 3 snaps to (startpos.x - 0.7,
    /// startpos.y - 0.3).
    /// </summary>
    void AttackReverse()
    {
        if (step == -1)
        {
            rundir = 2;
            step = 0;
            stand = false;
            // Same leg budget as in Attack; the X bounds end the lap legs.
            rundistance = 15;
        }

        else if (step == 0)
        {
            if (attacktime > 0)
            {
                attacktime -= 5;
            }
            running = true;
            if (rundir == 1)
            {
                if (X < left)
                {
                    form.position = TPos(left, form.position.y, form.position.z);
                    step = 1;
                    turning = true;
                    turnframe = 0;
                    turndir = -1;
                    running = false;
                }
                else if (triggers[3].turokhit == true && hp > 0)
                {
                    step = 2;
                    turning = true;
                    turnframe = 0;
                    turndir = -1;
                    running = false;
                }
            }
            if (rundir == 2)
            {
                if (X < middle)
                {
                    if (hp <= 0)
                    {
                        dead = true;
                    }
                    form.position = TPos(middle, form.position.y, form.position.z);
                    step = 1;
                    turning = true;
                    turnframe = 0;
                    turndir = -2;
                    running = false;
                }
                else if (triggers[0].turokhit == true && hp > 0)
                {
                    step = 2;
                    turning = true;
                    turnframe = 0;
                    turndir = -2;
                    running = false;
                }
            }
            if (rundir == 3)
            {
                if (X > startpos.x - .7f)
                {
                    if (hp <= 0)
                    {
                        dead = true;
                    }
                    form.position = TPos(startpos.x - .7f, startpos.y - .3f, form.position.z);
                    step = 1;
                    turning = true;
                    turnframe = 0;
                    turndir = -3;
                    running = false;
                }
                else if (triggers[1].turokhit == true && hp > 0)
                {
                    step = 2;
                    turning = true;
                    turnframe = 0;
                    turndir = -3;
                    running = false;
                }
            }
            if (rundir == 0)
            {
                if (X > middle - 1.1f)
                {
                    form.position = TPos(middle - 1.1f, form.position.y, form.position.z);
                    step = 1;
                    turning = true;
                    turnframe = 0;
                    turndir = 10;
                    running = false;
                }
                else if (triggers[2].turokhit == true && hp > 0)
                {
                    step = 2;
                    turning = true;
                    turnframe = 0;
                    turndir = 10;
                    running = false;
                }
            }
        }
        else if (step == 1)
        {
            if (turning == false)
            {
                step = 0;
                rundistance = 15;
                for (int i = 0; i < triggers.Count; i++)
                {
                    triggers[i].turokhit = false;
                }
                // The new rundir matches the newdir of a reverse turn (k to k - 1, with 10 taking
                // 0 to 3).
                rundir--;
                if (rundir < 0)
                {
                    rundir = 3;
                }
            }
        }
        else if (step == 2)
        {
            if (turning == false)
            {
                if (attacktime <= 0)
                {
                    if (hyper || hp == maxhp)
                    {
                        if (hyper == false)
                        {
                            battlecry = true;
                        }
                        hyper = true;
                        step = 4;
                        rundistance = 9.3f;
                        rundir--;
                        if (rundir < 0)
                        {
                            rundir = 3;
                        }
                    }
                    else
                    {
                        battlecry = true;
                        hyper = true;
                        step = 3;
                        rundistance = 8.7f;
                        rundir--;
                        if (rundir < 0)
                        {
                            rundir = 3;
                        }
                        attacktime = (maxhp - hp) * 2;
                    }
                }
                else
                {
                    step = 3;
                    rundistance = 8.7f;
                    rundir--;
                    if (rundir < 0)
                    {
                        rundir = 3;
                    }
                }
            }
        }
        else if (step == 3)
        {
            running = true;
            if (rundistance <= 0)
            {
                running = false;
                turning = true;
                turnframe = 0;
                // The split is mirrored from Attack: 49 in 100 keep the reverse lap with a reverse
                // turn, and the rest hand over to Attack with a forward turn.
                if (Random.Range(0, 100) > 50)
                {
                    if (rundir == 0)
                    {
                        turndir = 10;
                    }
                    else
                    {
                        turndir = -rundir;
                    }
                }
                else
                {
                    turndir = rundir;
                    pattern = -1;
                }
                step = 1;
            }
        }
        else if (step == 4)
        {
            running = true;
            if (rundistance <= 0)
            {
                step = 5;
                rundistance = .6f;
                running = false;
                turning = false;
            }
        }
        else if (step == 5)
        {
            hyper = false;
            hitwall = true;
            if (rundistance <= 0)
            {
                hitwall = false;
                step = 1;
                // Leaves the wall with a forward turn into Attack, the opposite of Attack's own
                // exit into this pattern.
                turndir = rundir;
                pattern = -1;
                turnframe = 0;
                turning = true;
                hitwall = false;
                hitwallframe = 0;
                attacktime = 300;
                unstucktime = 20;
            }
        }
    }
    /// <summary>
    /// Plays a footstep (sounds[6] on run frame 2, sounds[7] otherwise) and places one dust puff
    /// from the first inactive pooled object. Directions 2 and 3 use the back pool, drawn 5 orders
    /// in front of the body; 0 and 1 use the front pool, drawn 5 behind.
    /// </summary>
    void RunEffect()
    {
        if (runframe == 2)
        {
            Global.PlaySound(GetComponent<AudioSource>(), sounds[6], .1f);
        }
        else {
            Global.PlaySound(GetComponent<AudioSource>(), sounds[7], .1f);
        }
        if (rundir > 1)
        {
            for (int i = 0; i < runbackfxs.Length; i++)
            {
                if (runbackfxs[i].gameObject.activeSelf == false)
                {
                    runbackfxs[i].gameObject.SetActive(true);
                    if (rundir == 2)
                    {
                        runbackfxs[i].flip = true;
                    }
                    else
                    {
                        runbackfxs[i].flip = false;
                    }
                    runbackfxs[i].Reset();
                    if (rundir == 2)
                    {
                        if (runframe == 2)
                        {
                            // On frame 2 the puff sits 2 units behind the direction of travel, and
                            // on frame 5 under the body; the same holds in each branch below.
                            runbackfxs[i].SetPos(X + 2, Y - 1, sr.sortingOrder + 5);
                        }
                        else
                        {
                            runbackfxs[i].SetPos(X, Y - 1, sr.sortingOrder + 5);
                        }
                    }
                    else
                    {
                        if (runframe == 2)
                        {
                            runbackfxs[i].SetPos(X - 2, Y - 1, sr.sortingOrder + 5);
                        }
                        else
                        {
                            runbackfxs[i].SetPos(X, Y - 1, sr.sortingOrder + 5);
                        }
                    }
                    // Setting i to the length ends the loop once one object has been used.
                    i = runbackfxs.Length;
                }
            }
        }
        else
        {
            for (int i = 0; i < runfxs.Length; i++)
            {
                if (runfxs[i].gameObject.activeSelf == false)
                {
                    runfxs[i].gameObject.SetActive(true);
                    if (rundir == 0)
                    {
                        runfxs[i].flip = true;
                    }
                    else
                    {
                        runfxs[i].flip = false;
                    }
                    runfxs[i].Reset();
                    if (rundir == 0)
                    {
                        if (runframe == 2)
                        {
                            runfxs[i].SetPos(X - 2, Y + .1f, sr.sortingOrder - 5);
                        }
                        else
                        {
                            runfxs[i].SetPos(X, Y + .1f, sr.sortingOrder - 5);
                        }
                    }
                    else
                    {
                        if (runframe == 2)
                        {
                            runfxs[i].SetPos(X + 2, Y + .1f, sr.sortingOrder - 5);
                        }
                        else
                        {
                            runfxs[i].SetPos(X, Y + .1f, sr.sortingOrder - 5);
                        }
                    }
                    i = runfxs.Length;
                }
            }
        }

    }
    /// <summary>
    /// Restarts the single charge effect on the body. Directions 2 and 3 use the back prefab drawn
    /// in front of the body, and the flip mirrors it for each side.
    /// </summary>
    void ChargeEffect()
    {
        if (rundir > 1)
        {
            chargebackfx.gameObject.SetActive(true);
            if (rundir == 3)
            {
                chargebackfx.flip = false;
            }
            else
            {
                chargebackfx.flip = true;
            }
            chargebackfx.Reset();
            chargebackfx.SetPos(X, Y, sr.sortingOrder + 5);
        }
        else
        {
            chargefx.gameObject.SetActive(true);
            if (rundir == 0)
            {
                chargefx.flip = false;
            }
            else
            {
                chargefx.flip = true;
            }
            chargefx.Reset();
            chargefx.SetPos(X, Y, sr.sortingOrder - 5);
        }

    }
    /// <summary>
    /// Pooled dust for a turn. Codes 0 and 1 use the front pool unflipped at body depth, -1 and 10
    /// the same pool flipped and 10 orders behind. Every other code uses the back pool, unflipped
    /// for 2 and 3 and flipped for -2 and -3.
    /// </summary>
    void TurnEffect()
    {
        if (turndir == 0 || turndir == 1)
        {
            for (int i = 0; i < turnfxs.Length; i++)
            {
                if (turnfxs[i].gameObject.activeSelf == false)
                {
                    turnfxs[i].gameObject.SetActive(true);
                    turnfxs[i].flip = false;
                    turnfxs[i].Reset();
                    turnfxs[i].SetPos(X, Y, sr.sortingOrder);
                    i = turnfxs.Length;
                }
            }
        }
        else if (turndir == -1 || turndir == 10)
        {
            for (int i = 0; i < turnfxs.Length; i++)
            {
                if (turnfxs[i].gameObject.activeSelf == false)
                {
                    turnfxs[i].gameObject.SetActive(true);
                    turnfxs[i].flip = true;
                    turnfxs[i].Reset();
                    turnfxs[i].SetPos(X, Y, sr.sortingOrder - 10);
                    i = turnfxs.Length;
                }
            }
        }
        else
        {
            for (int i = 0; i < turnbackfxs.Length; i++)
            {
                if (turnbackfxs[i].gameObject.activeSelf == false)
                {
                    turnbackfxs[i].gameObject.SetActive(true);
                    if (turndir == 3 || turndir == 2)
                    {
                        turnbackfxs[i].flip = false;
                    }
                    else
                    {
                        turnbackfxs[i].flip = true;
                    }
                    turnbackfxs[i].Reset();
                    turnbackfxs[i].SetPos(X, Y, sr.sortingOrder - 10);
                    i = turnbackfxs.Length;
                }
            }
        }
    }
    /// <summary>
    /// Places the single death effect 1 below the body and 1 to the side: left and flipped when
    /// rundir is 3, right otherwise.
    /// </summary>
    void DeadEffect()
    {
        deathfx.gameObject.SetActive(true);
        if (rundir == 3)
        {
            deathfx.flip = true;
        }
        else
        {
            deathfx.flip = false;
        }
        deathfx.Reset();
        if (rundir == 3)
        {
            deathfx.SetPos(X-1, Y-1, sr.sortingOrder+5);
        }
        else
        {
            deathfx.SetPos(X+1, Y-1, sr.sortingOrder + 5);
        }
    }
    /// <summary>
    /// Shows a three-part burst. Directions 0 and 1 use wallhit3, wallhit3b and wallhit4, mirrored
    /// per side, and 2 and 3 use wallhit, wallhitb and wallhit2. A new call restarts the same
    /// objects instead of adding more.
    /// </summary>
    void WallHitEffect()
    {
        if (rundir == 0)
        {
            wallhit3.gameObject.SetActive(true);
            wallhit3b.gameObject.SetActive(true);
            wallhit4.gameObject.SetActive(true);
            wallhit3.flip = true;
            wallhit3b.flip= true;
            wallhit4.flip = true;
            wallhit3.Reset();
            wallhit3b.Reset();
            wallhit4.Reset();
            wallhit3.SetPos(X+.5f, Y-.5f, sr.sortingOrder + 5);
            wallhit3b.SetPos(X + 2, Y, sr.sortingOrder - 5);
            wallhit4.SetPos(X + 1, Y+1.5f, sr.sortingOrder + 15);
        }
        else if (rundir == 1)
        {
            wallhit3.gameObject.SetActive(true);
            wallhit3b.gameObject.SetActive(true);
            wallhit4.gameObject.SetActive(true);
            wallhit3.flip = false;
            wallhit3b.flip = false;
            wallhit4.flip = false;
            wallhit3.Reset();
            wallhit3b.Reset();
            wallhit4.Reset();
            wallhit3.SetPos(X-.5f, Y - .5f, sr.sortingOrder + 5);
            wallhit3b.SetPos(X -2, Y, sr.sortingOrder - 5);
            wallhit4.SetPos(X - 1, Y + 1.5f, sr.sortingOrder + 15);
        }
        else if (rundir == 2)
        {
            wallhit.gameObject.SetActive(true);
            wallhitb.gameObject.SetActive(true);
            wallhit2.gameObject.SetActive(true);
            wallhit.flip = false;
            wallhitb.flip = false;
            wallhit2.flip = false;
            wallhit.Reset();
            wallhitb.Reset();
            wallhit2.Reset();
            wallhit.SetPos(X, Y + 3, sr.sortingOrder - 5);
            wallhitb.SetPos(X - 3, Y + 1, sr.sortingOrder + 5);
            wallhit2.SetPos(X - 1.5f, Y + 3.1f, sr.sortingOrder + 5);
        }
        else if (rundir == 3)
        {
            wallhit.gameObject.SetActive(true);
            wallhitb.gameObject.SetActive(true);
            wallhit2.gameObject.SetActive(true);
            wallhit.flip = true;
            wallhitb.flip = true;
            wallhit2.flip = true;
            wallhit.Reset();
            wallhitb.Reset();
            wallhit2.Reset();
            wallhit.SetPos(X, Y+3, sr.sortingOrder - 5);
            wallhitb.SetPos(X + 3, Y+1, sr.sortingOrder + 5);
            wallhit2.SetPos(X + 1.5f, Y + 3.1f, sr.sortingOrder + 5);
        }
    }
    /// <summary>
    /// Steps cryframe every 7 ticks. Frame 2 plays the roar with camera shake and rumble, and
    /// passing frame 6 ends the roar with the charge effect, so a full roar lasts 6 x 7 = 42 ticks.
    /// Facing is taken from rundir the same way as in Running.
    /// </summary>
    void Roar()
    {

        crycount++;
        if (crycount > 6)
        {
            crycount = 0;
            cryframe++;
            if (cryframe > 6)
            {
                cryframe = 1;
                battlecry = false;
                ChargeEffect();
            }
            else if (cryframe == 2)
            {
                Global.PlaySound(GetComponent<AudioSource>(), sounds[3], .9f);
                camerac.Shake(15);
                Global.Rumble(1, 15);
            }
        }
        if (rundir == 0)
        {
            flip = true;
        }
        else if (rundir == 1)
        {
            flip = false;
        }
        else if (rundir == 2)
        {
            flip = false;
        }
        else if (rundir == 3)
        {
            flip = true;
        }
    }
    /// <summary>
    /// Plays the death hit once, then steps deadframe every 5 ticks up to 8, which takes 40 ticks,
    /// with a second shake, sound and the death effect at frame 6. After frame 8 nothing changes,
    /// and Draw keeps showing 8/9 of the death clip.
    /// </summary>
    void Dead()
    {
        if (deadhit == false)
        {
            deadhit = true;
            Global.PlaySound(GetComponent<AudioSource>(), sounds[1], .3f);
            turok.shakecamera = 10;
            Global.Rumble(1, 9);
        }
            if (deadframe < 8)
            {
            deadcount++;
            if (deadcount > 4)
            {
                deadcount = 0;
                deadframe++;
                if (deadframe == 6)
                {
                    turok.shakecamera = 10;
                    Global.Rumble(.5f, 9);
                    DeadEffect();

                    Global.PlaySound(GetComponent<AudioSource>(), sounds[4], .3f);
                }
            }
            if (rundir == 3)
            {
                flip = true;
            }
            else
            {
                flip = false;
            }
        }
    }
    /// <summary>
    /// Two phases. While hitwallframe is below 10 the boss is pinned and the frame steps every 6
    /// ticks, with the impact burst, sound and shake on frame 1. Once frame 10 holds, the boss
    /// recoils at 0.05 per tick, opposite to the way Running moves for the same rundir, until
    /// rundistance is used up.
    /// </summary>
    void HitWall()
    {
        if (hitwallframe < 10)
        {
            hitwallcount++;
            if (hitwallcount > 5)
            {
                hitwallcount = 0;
                hitwallframe++;
                if (hitwallframe == 1)
                {
                    WallHitEffect();
                    Global.PlaySound(GetComponent<AudioSource>(), sounds[1], .3f);
                    turok.shakecamera = 10;
                    Global.Rumble(1, 13);
                }
                // Reaching frame 10 loops back to frame 8 until stuckamount passes stucknum. With
                // stucknum 5 that is 6 loops of 12 ticks, so the boss stays pinned for 60 + 72 =
                // 132 ticks. stuckamount is then reset for the next crash.
                if (hitwallframe > 9)
                {
                    if (stuckamount > stucknum)
                    {
                        stuckamount = 0;
                    }
                    else
                    {
                        stuckamount++;
                        hitwallframe = 8;
                        Global.PlaySound(GetComponent<AudioSource>(), sounds[2], .05f);
                    }
                }
            }

            if (rundir == 0)
            {
                flip = true;
            }
            else if (rundir == 1)
            {
                flip = false;
            }
            else if (rundir == 2)
            {
                flip = false;
            }
            else if (rundir == 3)
            {
                flip = true;
            }
        }
        else
        {
            movespeed = .05f;
            // The last recoil step is clamped so rundistance lands exactly on 0; a recoil of 0.6
            // takes about 12 ticks.
            if (rundistance < movespeed)
            {
                movespeed = rundistance;
            }
            rundistance -= movespeed;
            if (rundir == 0)
            {
                movex = -1f * movespeed;
                movey = 1f * movespeed;
            }
            else if (rundir == 1)
            {
                movex = 1f * movespeed;
                movey = 1f * movespeed;
            }
            else if (rundir == 2)
            {
                movex = 1f * movespeed;
                movey = -1f * movespeed;
            }
            else if (rundir == 3)
            {
                movex = -1f * movespeed;
                movey = -1f * movespeed;

            }
        }
    }
    /// <summary>
    /// Steps the run frame every 3 ticks (1 to 6), firing dust and footsteps on frames 2 and 5. It
    /// moves movespeed along the diagonal for rundir, clamped so the leg stops exactly when
    /// rundistance reaches 0. Each tick it also re-arms the hitbox for the current direction at the
    /// body position.
    /// </summary>
    void Running()
    {
        runcount++;
        if (runcount > 2)
        {
            runcount = 0;
            runframe++;
            if (runframe == 2 || runframe == 5)
            {
                RunEffect();
                // The rumble's first argument falls with Manhattan distance to Turok: at distance
                // 2 it is (10 - 2) x 0.08 = 0.64, and from 7 on there is no rumble.
                if ((Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y)) < 7)
                {
                    Global.Rumble((10-(Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y)))*.08f, 5);
                }
            }
            if (runframe > 6)
            {
                runframe = 1;
            }
        }

        movespeed = runspeed;

        if (rundistance < movespeed)
        {
            movespeed = rundistance;
        }
        // X and Y each change by movespeed, so rundistance measures travel along either axis
        // before MoveY's 0.6 vertical scale.
        rundistance -= movespeed;
        if (rundir == 0)
        {
            movex = 1f * movespeed;
            movey = -1f * movespeed;
            flip = true;
        }
        else if (rundir == 1)
        {
            movex = -1f * movespeed;
            movey = -1f * movespeed;
            flip = false;
        }
        else if (rundir == 2)
        {
            movex = -1f * movespeed;
            movey = 1f * movespeed;
            flip = false;
        }
        else if (rundir == 3)
        {
            movex = 1f * movespeed;
            movey = 1f * movespeed;
            flip = true;
        }
        dinoattack[rundir].gameObject.SetActive(true);
        dinoattack[rundir].Reset();
        dinoattack[rundir].SetPos(X, Y, 0);
        dinoattack[rundir].dir = rundir;
    }
    /// <summary>
    /// Starting from turncount 0, a turn lasts 12 ticks: turnframe steps every 3 ticks and the turn
    /// ends when it passes 3. During the first 11 ticks the body slides 0.1 per tick along one
    /// axis, 1.1 in X or 0.66 in Y after MoveY's scale, and framenum picks one of four four-frame
    /// groups. On the final tick it records newdir and the final facing.
    /// </summary>
    void Turning()
    {
        turncount++;
        if (turncount > 2)
        {
            turncount = 0;
            turnframe++;
            if (turnframe == 2)
            {
                Global.PlaySound(GetComponent<AudioSource>(), sounds[0], .1f);
                TurnEffect();
            }
            if (turnframe > 3)
            {
                turnframe = 0;
                turning = false;
            }
        }
        if (turning == true)
        {
            movespeed = .2f;
            if (turndir == 0)
            {
                movey = -movespeed/2;
                flip = false;
                // Frame groups start at 1 for codes 0 and -1, 5 for 10 and 1, 9 for 2 and -3, and
                // 13 for -2 and 3. For example, turndir 2 at turnframe 3 gives framenum 12, drawn
                // as 12/17.
                framenum = 1 + turnframe;
            }
            else if (turndir == 10)
            {
                movex = movespeed/2;
                flip = true;
                framenum = 5 + turnframe;
            }
            else if (turndir == 1)
            {
                movex = -movespeed/2;
                flip = false;
                framenum = 5 + turnframe;
            }
            else if (turndir == -1)
            {
                movey = -movespeed/2;
                flip = true;
                framenum = 1 + turnframe;
            }
            else if (turndir == 2)
            {
                movey = movespeed/2;
                flip = false;
                framenum = 9 + turnframe;
            }
            else if (turndir == -2)
            {
                movex = -movespeed/2;
                flip = true;
                framenum = 13 + turnframe;
            }
            else if (turndir == 3)
            {
                movex = movespeed/2;
                flip = false;
                framenum = 13 + turnframe;
            }
            else if (turndir == -3)
            {
                movey = movespeed/2;
                flip = true;
                framenum = 9 + turnframe;
            }
        }
        else
        {

            // Codes k map to newdir k + 1 and codes -k to k - 1, with 10 going to 3; the patterns
            // then set rundir to the same value in their step 1.
            justturned = true;
            if (turndir == 0)
            {
                flip = false;
                newdir = 1;
            }
            else if (turndir == 10)
            {
                flip = true;
                newdir = 3;
            }
            else if (turndir == 1)
            {
                flip = false;
                newdir = 2;
            }
            else if (turndir == -1)
            {
                flip = true;
                newdir = 0;
            }
            else if (turndir == 2)
            {
                flip = true;
                newdir = 3;
            }
            else if (turndir == -2)
            {
                flip = false;
                newdir = 1;
            }
            else if (turndir == 3)
            {
                flip = true;
                newdir = 0;
            }
            else if (turndir == -3)
            {
                flip = false;
                newdir = 2;
            }
        }
        // turnframe is only 3 during ticks 9 to 11 of a turn and is reset to 0 on its last tick,
        // so the turn hitbox is armed for 3 ticks.
        if (turnframe > 2)
        {
            dinoattack[4].gameObject.SetActive(true);
            dinoattack[4].Reset();
            dinoattack[4].SetPos(X, Y, 0);
            dinoattack[4].dir = newdir;
        }
    }
    /// <summary>
    /// Enables only the collider at index rundir and disables the rest, so the body outline follows
    /// the current direction.
    /// </summary>
    void RefreshCollide()
    {
        for (int i = 0; i < collideshapes.Length; i++)
        {
            if (i == rundir)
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
    /// One game tick, skipped entirely while the game is paused. The priority runs intro, then the
    /// post-wall hold, then the roar, then a pattern step followed by one action; triggers,
    /// colliders and drawing are refreshed in every case.
    /// </summary>
    void FixedUpdate () {
        if (Global.gamepaused == false)
        {
            if (Intro)
            {
                // During the intro the opening leg values are re-applied each tick, and MoveY(0)
                // only re-syncs depth, drawer and shadow with the transform.
                rundir = 1;
                step = 3;
                rundistance = 8.7f;
                MoveY(0);
            }else
            if (unstucktime > 0)
            {
                unstucktime--;
            }
            else if (battlecry)
            {
                Roar();
            }
            else
            {
                // Speed rises as health falls: at level 3 (startspeed 0.34, speedmulti 0.1) it is
                // 0.24 at full health and 0.29 at half, and hyper adds 0.1, giving 0.34 and 0.39.
                // The float cast avoids integer division, which would give 0 for any hp below
                // maxhp.
                runspeed = startspeed - ((float)hp / maxhp) * speedmulti;
                if (hyper)
                {
                    runspeed = startspeed + speedmulti - ((float)hp / maxhp) * speedmulti;
                }
                // The motion is cleared each tick so only the action run below moves the body, and
                // a pattern step that only waits leaves it still.
                movex = 0;
                movey = 0;
                if (pattern == -1)
                {
                    Attack();
                }
                else if (pattern == -2)
                {
                    AttackReverse();
                }
                else if (pattern == 0)
                {
                    StartSpiral();
                }
                else if (pattern == 1)
                {
                    ZigZag();
                }
                else if (pattern == 2)
                {
                    Insideout();
                }
                else if (pattern == 3)
                {
                    ReverseZigZag();
                }
                // Only one action runs per tick, in the priority dead, hitwall, running, turning.
                if (dead)
                {
                    Dead();
                }
                else if (hitwall)
                {
                    HitWall();
                }
                else if (running)
                {
                    Running();
                }
                else if (turning)
                {
                    Turning();
                }
                // Vertical motion is scaled by 0.6, which flattens the diagonals. MoveY comes last
                // because only it carries the drawer and shadow along with the body.
                MoveX(movex);
                MoveY(movey * .6f);

            }
            for (int i = 0; i < triggers.Count; i++)
            {
                triggers[i].Setpos(X, Y);
            }
            RefreshCollide();
            Draw();
        }
    }

    /// <summary>
    /// Chooses the drawer's clip and frame in the priority dead, post-wall hold, turning, hitwall,
    /// roar, intro, just turned, run. Because the Animator is frozen, each Play call with a
    /// normalized time shows one fixed frame; hitwallframe 8, for example, is 8/11 of the wall-hit
    /// clip. Directions 2 and 3 use the clips named with back.
    /// </summary>
    void Draw()
    {
        // hittime counts down here once per tick: the drawer is red while it stays above zero and
        // returns to white on the tick it reaches zero.
        if (hittime > 0)
        {
            hittime--;
            if (hittime > 0)
            {
                drawsr.color = Color.red;
            }
            else
            {
                drawsr.color = Color.white;
            }
        }
        if (flip)
        {
            drawsr.flipX = true;
        }
        else
        {
            drawsr.flipX = false;
        }
        if (dead)
        {
            drawa.Play("threehorndeath", 0, (deadframe / 9f));
        }
        else if (unstucktime > 0)
        {
            // During the hold the facing comes straight from rundir, flipped for 3 and 0, and
            // overrides flip.
            if (rundir == 3 || rundir == 0)
            {
                drawsr.flipX = true;
            }
            else
            {
                drawsr.flipX = false;
            }
            if (rundir >= 2)
            {
                drawa.Play("threehornwallhitback", 0, (8 / 11f));
            }
            else
            {
                drawa.Play("threehornwallhit", 0, (8 / 11f));
            }
        }
        else
        if (turning)
        {
            drawa.Play("threehornturn", 0, (framenum / 17f));
        }
        else
        if (hitwall)
        {
            if (rundir >= 2)
            {

                drawa.Play("threehornwallhitback", 0, (hitwallframe / 11f));
            }
            else
            {

                drawa.Play("threehornwallhit", 0, (hitwallframe / 11f));
            }
        }
        else if (battlecry)
        {
            if (rundir >= 2)
            {
                drawa.Play("threehornroarback", 0, (cryframe / 7f));
            }
            else
            {
                drawa.Play("threehornroar", 0, (cryframe / 7f));
            }
        }
        else if (Intro)
        {
            // standframe is never changed in this class, so the intro holds frame 1/7 of the stand
            // clip.
            drawa.Play("threehornstand", 0, (standframe / 7f));
        }
        else
        if (justturned)
        {
            // Consumed at once, so the newdir clip shows for exactly one tick before rundir
            // catches up.
            justturned = false;
            if (newdir >= 2)
            {
                drawa.Play("threehornrunback", 0, (runframe / 7f));
            }
            else
            {
                drawa.Play("threehornrun", 0, (runframe / 7f));
            }
        }
        else if (rundir >= 2)
        {
            drawa.Play("threehornrunback", 0, (runframe / 7f));
        }
        else
        {
            drawa.Play("threehornrun", 0, (runframe / 7f));
        }

        // The drawer takes the body's depth, and the shadow sits 20 orders behind it.
        drawsr.sortingOrder = sr.sortingOrder;
        shadesr.sortingOrder = sr.sortingOrder - 20;
    }
    /// <summary>
    /// Moves only the transform; the drawer and shadow follow on the next MoveY call.
    /// </summary>
    void MoveX(float x)
    {
        form.position = TPos(form.position.x + x , form.position.y, form.position.z);
        X = form.position.x;
    }
    /// <summary>
    /// Applies vertical motion, recomputes the depth from the new y and moves the drawer and shadow
    /// onto the body.
    /// </summary>
    void MoveY(float y)
    {
        form.position = TPos(form.position.x, form.position.y + y, form.position.z);
        sr.sortingOrder = (int)(form.position.y * (-60));
        Y = form.position.y;
        draw.transform.position = TPos(form.position.x, form.position.y, form.position.z);
        shade.transform.position = draw.transform.position;
    }
    /// <summary>
    /// Damage from trigger hits. While hitwall is set, a TurokAttack removes ta.charge and an arrow
    /// its strength, and both are reported to Turok. Otherwise each hit removes only 1, and only
    /// when hittime has run out. Health is clamped at 0 here, while death itself waits for the
    /// patterns to reach a corner.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (hittime <= 5 && hitwall)
        {
            
            if (collision.gameObject.tag == "TurokAttack")
            {
                TurokAttack ta = collision.gameObject.GetComponent<TurokAttack>();
                // ta.hit marks the swing as spent, so a single swing cannot be counted twice.
                if (ta.hit == false)
                {
                    fxpool.Slashfx(ta.charge, X, Y + 1, sr.sortingOrder + 1);
                    hp -= ta.charge;
                    ta.hit = true;
                    turok.HitEnemy(ta.charge);
                    hittime = 5;
                    if (hp <= 0)
                    {
                        hp = 0;
                    }
                }
            }
            else if (collision.gameObject.tag == "Arrow")
            {
                Arrow a = collision.gameObject.GetComponent<Arrow>();
                if (a.destroy == false && a.hit == false)
                {
                    a.hit = true;
                    a.hitenemy = true;
                    a.destroy = true;
                    if (hittime <= 50 && hitwall)
                    {
                        hp -= a.strength;
                        // Turok is credited with half the arrow's strength, while a melee hit
                        // above credits the full charge.
                        turok.HitEnemy(a.strength / 2);
                        hittime = 5;
                        if (hp <= 0)
                        {
                            hp = 0;
                        }
                    }
                }
            }
        }
        else
        {
            // Outside the wall window an arrow is always used up, even when hittime blocks the
            // damage.
            if (collision.gameObject.tag == "Arrow")
            {
               
                Arrow a = collision.gameObject.GetComponent<Arrow>();
                if (a.destroy == false && a.hit == false)
                {
                    a.hit = true;
                    a.destroy = true;
                    if (hittime <= 0)
                    {
                        hp -= 1;
                        hittime = 5;
                        if (hp <= 0)
                        {
                            hp = 0;
                        }
                    }
                }
            }
            // Here a TurokAttack is only marked spent when it actually deals damage, so a swing
            // blocked by hittime can still hit later.
            if (collision.gameObject.tag == "TurokAttack")
            {
                TurokAttack ta = collision.gameObject.GetComponent<TurokAttack>();
                if (ta.hit == false)
                {
                    if (hittime <= 0)
                    {
                        hp -= 1;
                        ta.hit = true;
                        hittime = 5;
                        if (hp <= 0)
                        {
                            hp = 0;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Rules for solid collisions. A live arrow is always flagged for destruction and a TurokAttack
    /// is marked spent whenever hittime has run out, but health drops only while hitwall is set: 10
    /// for an arrow and 5 for a TurokAttack.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "Arrow")
        {
            Arrow a = coll.gameObject.GetComponent<Arrow>();
            if (a.destroy == false && a.hit == false)
            {
                a.destroy = true;

                if (hittime <= 0 && hitwall)
                {
                    hp -= 10;
                    hittime = 5;
                }
            }
        }
        else if (coll.gameObject.tag == "TurokAttack")
        {

            if (hittime <= 0)
            {
                TurokAttack ta = coll.gameObject.GetComponent<TurokAttack>();
                if (ta.hit == false)
                {
                    ta.hit = true;

                    if (hitwall)
                    {
                        hp -= 5;
                        hittime = 5;
                    }
                }
            }
        }
    }
}
