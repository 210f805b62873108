/*
 * Drives a companion that follows the Turok player along a chain of waypoints, wanders in a battle
 * area, shoots pooled arrows at nearby enemies, and reacts to hits, jumps, climbs and water. Each
 * unpaused FixedUpdate first chooses movement (BattleMode, or RunningTo and FollowTurok), then
 * starts any requested jump or shot, then runs one state method picked by priority, and finally
 * Draw turns the chosen frame into an Animator pose. Flags such as jump, shootbow and hit are set
 * by triggers or callers and consumed by FixedUpdate. MoveX, MoveY and SetPosAndDir keep the
 * cached X and Y equal to the transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;
using UnityEngine.SceneManagement;

/// <summary>
/// Holds the logic, collider and audio. Its own SpriteRenderer is made invisible in Awake. The
/// visible pose is shown on the separate draw object, which is raised by jumpheight, above the
/// shade object, which stays on the ground.
/// </summary>
public class Andar : MonoBehaviour {
    private Turok turok;
    public RuntimeAnimatorController[] animations;
    /// <summary>
    /// Target point for RunningTo and BattleMode, written by Runto and SetPosAndDir. Setting it to
    /// the current position makes the next RunningTo call stop at once, because the distance is
    /// then below its threshold.
    /// </summary>
    public Vector2 nextpos;
    /// <summary>
    /// While true, FixedUpdate calls RunningTo instead of FollowTurok. RunningTo clears it on
    /// arrival, on timeout, or on reaching the followed player.
    /// </summary>
    public bool runningto;
    protected SpriteRenderer sr;
    public GameObject shadow;
    public GameObject drawer;
    protected GameObject shade;
    protected GameObject draw;
    private SpriteRenderer drawsr;
    private SpriteRenderer shadesr;
    private Animator drawa;
    private Animator anim;
    private PolygonCollider2D pcol;
    private FXPOOL fxpool;
    /// <summary>
    /// Waypoints the follower walks between, indexed by andarposnum; the level branches in
    /// FollowTurok step through them by index order.
    /// </summary>
    public GameObject[] andarpositions;
    /// <summary>
    /// Index of the waypoint currently targeted; SetAndarNum leaves it at -1 when no waypoint lies
    /// within a Manhattan distance of 300 of the player.
    /// </summary>
    public int andarposnum;

    public Arrow arrowprefab;
    private Arrow[] arrowpool;

    public int goodvotes;
    public int badvotes=1;

    public SpeechBubble spbubble;
    public float X;
    public float Y;
    /// <summary>
    /// Makes RunningTo move at 0.3 of runspeed with no 300-tick timeout, and selects the walk-in
    /// gait in Running and Draw.
    /// </summary>
    public bool walkingin;

    private bool running;
    /// <summary>
    /// Tick counters and frame numbers for the looping animations: each counter advances its frame
    /// every 5 ticks (6 for walking in), and the frame wraps back to 1 at the end of its cycle.
    /// </summary>
    private int runcount;
    private int walkcount;
    private int battlewalkcount;
    private int standcount;
    private float runframe=1.0f;
    private float walkframe = 1.0f;
    private float battlewalkframe = 1.0f;
    private float standframe = 1.0f;

    private float framenum = 1.0f;
    /// <summary>
    /// Units moved per tick while running, applied along the normalized direction, so the whole
    /// step is 0.1 long in any direction.
    /// </summary>
    private float runspeed = 0.1f;
    /// <summary>
    /// Sideways step per tick while airborne; the vertical part is scaled by yratio, and by a
    /// further 1.6 for downward jumps.
    /// </summary>
    private float jumpspeed = 0.05f;
    /// <summary>
    /// Facing in four diagonals, set from the movement vector: 0 is right and down, 1 left and
    /// down, 2 left and up, 3 right and up. Dirs 0 and 3 draw unflipped, 1 and 2 flipped, and 2 and
    /// 3 use the back-facing frame range. Climbing uses 4 and 6, and arrows and JumpDown zones
    /// compare against dir * 2.
    /// </summary>
    public int dir;
    private bool flip;
    private bool jump;
    public bool jumping;
    public bool highjump;
    private float jumpframe = 1.0f;
    /// <summary>
    /// jumpvel is added to jumpheight each tick and then reduced by gravity. jumpheight only
    /// offsets the draw object; the transform and collider stay on the ground line.
    /// </summary>
    private float jumpvel;
    private float jumpheight;
    private int jumpcount;
    /// <summary>
    /// Set once the landing frame has been held; only then does reaching height 0 end the jump.
    /// </summary>
    private bool landjump;
    public bool followturok;
    /// <summary>
    /// Counts ticks between FollowTurok decisions. A decision runs once it exceeds 60, and after a
    /// run is issued it is set to 60, so the next decision comes on the first FollowTurok call
    /// after arrival.
    /// </summary>
    private int followwait;
    /// <summary>
    /// Set when RunningTo stops next to the player. The next FollowTurok decision then keeps the
    /// current waypoint index, and clears the flag.
    /// </summary>
    private bool ranintoturok;
    private bool hit;
    /// <summary>
    /// Ticks spent in the hit reaction; the reaction ends after 31 ticks.
    /// </summary>
    private int hitcount;
    public bool shootbow;
    private int bowcount;
    private bool shootingbow;
    private int runningtotime;
    public bool knockout;
    public bool dead;
    private int deadcount;
    private float deadframe = 1.0f;
    /// <summary>
    /// Ticks to wait before picking a new random battle point; drawn from 40 to 79.
    /// </summary>
    private int battlemovewait;
    public bool dontattack;
    public bool battlemode;
    /// <summary>
    /// Centre of the battle area. Targets are picked -10 to 9 steps of battlesize away from it, so
    /// with the default 0.3 the offsets run from -3.0 to 2.7 on each axis.
    /// </summary>
    public float battlemidx;
    public float battlemidy;
    public float battlesize = 0.3f;

    public bool fallinwater;
    public bool inwater;

    /// <summary>
    /// Vertical scale for diagonal steps in jumps, hits and climbs; for example a downward jump
    /// step is 0.05 * 1.6 * 0.625 = 0.05.
    /// </summary>
    private float yratio = 0.625f;

    public fx splashback;
    public fx splashfront;

    AudioSource source;
    public AudioClip[] sounds;

    public int levelnum;

    public bool vinetrap;

    public bool sprint;

    public fx runfx;
    public fx jumpfx;
    public fx landfx;

    public int votenum;

    /// <summary>
    /// Direction code of the climb spot being touched, in the doubled scheme. RunningTo starts a
    /// climb only when dir equals climbdir / 2 in integer division, so 4 needs dir 2 and 6 needs
    /// dir 3.
    /// </summary>
    public int climbdir = -1;

    /// <summary>
    /// Ticks during which followwait is frozen after bumping into the player; RunningTo sets it to
    /// 60.
    /// </summary>
    int ranintoturokcount;

    public bool touchingclimb;
    bool climbing;
    private float climbframe = 1f;
    private int climbcount;

    public bool illwaithere;

    /// <summary>
    /// Counts level 4 decisions past waypoint 80, so that the index moves only on every third
    /// decision.
    /// </summary>
    private int slowfollowcount;

    public SpeechBubble bubbleprefab;

    public bool trappedbylizardmen;

    public PolygonCollider2D polycol;

    private void Awake()
    {
        // Cached hidden colour, reused in Climbing to hide the shadow partway through a climb.
        invisible = Global.invisible;
        runvector.x = 0;
        runvector.y = 0;
        polycol = GetComponent<PolygonCollider2D>();
        source = GetComponent<AudioSource>();
        turok = FindObjectOfType<Turok>();
        sr = GetComponent<SpriteRenderer>();
        X = transform.position.x;
        Y = transform.position.y;
        // The object's own sprite is hidden; only the draw instance is seen.
        sr.color = Global.invisible;
        // Shadow and drawn sprite are created as separate root objects, so Add, Remove, Draw and
        // OnDestroy handle them alongside this object.
        shade = Instantiate(shadow);
        draw = Instantiate(drawer);
        drawsr = draw.GetComponent<SpriteRenderer>();
        shadesr = shade.GetComponent<SpriteRenderer>();
        // Depth sort from screen height: order = y * -60, so y = 2 gives -120 and y = -1 gives 60,
        // and characters lower on screen draw in front.
        sr.sortingOrder = (int)(transform.position.y * -60);
        shade.transform.position = transform.position;
        draw.transform.position = transform.position;
        drawa = draw.GetComponent<Animator>();
        // Animator speed 0 freezes playback, so Draw picks every frame itself by normalized time.
        drawa.speed = 0;
        badvotes = 0;
        goodvotes = 0;
        nextpos.x = X;
        nextpos.y = Y;
        votenum = 0;
        // One speech bubble per instance, hidden until used; FixedUpdate hides it again once it
        // reports done.
        spbubble = Instantiate(bubbleprefab);
        spbubble.Remove();
        pcol = GetComponent<PolygonCollider2D>();
        // Thirty arrows are created up front and hidden; GetArrow hands them out.
        arrowpool = new Arrow[30];
        for (int i = 0; i < arrowpool.Length; i++)
        {
            arrowpool[i] = Instantiate(arrowprefab);
            arrowpool[i].Remove();
        }
        anim = draw.GetComponent<Animator>();
        drawsr = draw.GetComponent<SpriteRenderer>();
        // Snow footprints are pooled only when a prefab is assigned; snow then enables the
        // SnowPrint calls in Running.
        if (snowprintprefab != null)
        {
            snow = true;
            snowprintpool = new FootPrint[35];
            for (int i = 0; i < snowprintpool.Length; i++)
            {
                snowprintpool[i] = Instantiate(snowprintprefab);
                snowprintpool[i].gameObject.SetActive(false);
            }
        }
        // Splash effects stay inactive until FallInWater places them.
        splashingfront = Instantiate(splashfront);
        splashingback = Instantiate(splashback);
        splashingfront.gameObject.SetActive(false);
        splashingback.gameObject.SetActive(false);
    }
    private void Start()
    {
        fxpool = FindObjectOfType<FXPOOL>();
    }
    /// <summary>
    /// Shows this object together with its separate shadow and drawn sprite.
    /// </summary>
    public void Add()
    {
        gameObject.SetActive(true);
        shade.gameObject.SetActive(true);
        draw.gameObject.SetActive(true);
    }
    /// <summary>
    /// Hides the shadow and drawn sprite along with this object. They are not its children, so
    /// deactivating this object alone would leave them visible.
    /// </summary>
    public void Remove()
    {
        shade.gameObject.SetActive(false);
        draw.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns the first inactive arrow after Reset and Add. When all 30 are active, it takes over
    /// a random active one instead.
    /// </summary>
    private Arrow GetArrow()
    {
        Arrow a = null;
        for (int i = 0; i < arrowpool.Length; i++)
        {
            if (!arrowpool[i].gameObject.activeSelf)
            {
                arrowpool[i].Reset();
                arrowpool[i].Add();
                a = arrowpool[i];
                // Setting i to the length ends the loop after the first free arrow.
                i = arrowpool.Length;
            }
        }
        if (a == null)
        {
            // Integer Random.Range excludes its upper bound, so this picks an index from 0 to 28.
            int num = UnityEngine.Random.Range(0, arrowpool.Length - 1);
            a = arrowpool[num];
            a.Reset();
            a.Add();
        }
        return a;
    }

    FootPrint[] snowprintpool;
    /// <summary>
    /// Places the first inactive footprint at the given point with this object's current sort
    /// order. If all 35 are in use, no print is made.
    /// </summary>
    private void SnowPrint(float x, float y)
    {
        for (int i = 0; i < snowprintpool.Length; i++)
        {
            if (!snowprintpool[i].gameObject.activeSelf)
            {
                snowprintpool[i].New(x, y);
                snowprintpool[i].Order(sr.sortingOrder);
                i = snowprintpool.Length;
            }
        }
    }
    public FootPrint snowprintprefab;
    private bool snow;
    Vector2 runvector;
    /// <summary>
    /// Takes one step toward nextpos per call and decides when the run ends. Checked in order, it
    /// may start a climb, stop beside a followed player, run with a wider tolerance while the
    /// player is in long grass, or run normally.
    /// </summary>
    private void RunningTo()
    {
        // A climb starts only at ground height while facing the climb spot. climbframe starts at
        // 0, so the first Climbing advance shows frame 1, and the collider becomes a trigger for
        // the whole climb.
        if (touchingclimb && jumpheight <= 0 && dir == (climbdir / 2))
        {
            climbing = true;
            climbcount = 0;
            climbframe = 0;
            dir = climbdir;
            pcol.isTrigger = true;
        }
        else if (followturok && Mathf.Abs(turok.X - X) + Mathf.Abs(turok.Y - Y) < 1.8f)
        {
            // Within a Manhattan distance of 1.8 of the player the run is cancelled in place.
            // Runto with the current position followed by clearing runningto leaves nextpos here,
            // and the 60-tick ranintoturokcount holds off the next FollowTurok decision.
            ranintoturokcount = 60;
            runvector.x = X;
            runvector.y = Y;
            Runto(runvector);
            followwait = 60;
            runningto = false;
            runningtotime = 0;
            ranintoturok = true;
        }
        else if (turok.inlonggrass > 0)
        {
            // With the player in long grass, the run ends 2 units short of the target rather than
            // 1, and always times out after 300 ticks.
            runningtotime++;
            if (Mathf.Abs(X - nextpos.x) + Mathf.Abs(Y - nextpos.y) > 2f && runningtotime < 300)
            {
                if (!jumping)
                {
                    Vector2 tempdir;
                    tempdir.x = nextpos.x - X;
                    tempdir.y = nextpos.y - Y;
                    tempdir.Normalize();
                    // Steps pause while airborne, because Jumping moves the character itself, but
                    // the timeout keeps counting.
                    MoveX(tempdir.x * runspeed);
                    MoveY(tempdir.y * runspeed);
                    running = true;
                    // Direction choice: x >= 0 and y > 0 gives 3, any other x >= 0 gives 0, x < 0
                    // and y > 0 gives 2, otherwise 1. A straight-down or zero vector therefore
                    // faces 0.
                    if (tempdir.x >= 0)
                    {
                        if (tempdir.y > 0)
                        {
                            dir = 3;
                        }
                        else
                        {
                            dir = 0;
                        }
                    }
                    else if (tempdir.y > 0)
                    {
                        dir = 2;
                    }
                    else
                    {
                        dir = 1;
                    }
                }
            }
            else
            {
                runningto = false;
                runningtotime = 0;
            }

        }
        else
        {
            runningtotime++;
            // Normal runs stop within Manhattan distance 1 of the target, or after 300 ticks
            // unless walking in.
            if (Mathf.Abs(X - nextpos.x) + Mathf.Abs(Y - nextpos.y) > 1f)
            {
                if (runningtotime < 300 || walkingin)
                {
                    if (!jumping)
                    {
                        Vector2 tempdir;
                        tempdir.x = nextpos.x - X;
                        tempdir.y = nextpos.y - Y;
                        tempdir.Normalize();
                        // Walking in moves at 0.3 of runspeed, 0.03 units per tick.
                        if (walkingin)
                        {
                            MoveX(tempdir.x * runspeed * 0.3f);
                            MoveY(tempdir.y * runspeed * 0.3f);
                        }
                        else
                        {
                            MoveX(tempdir.x * runspeed);
                            MoveY(tempdir.y * runspeed);
                        }
                        running = true;
                        if (tempdir.x >= 0)
                        {
                            if (tempdir.y > 0)
                            {
                                dir = 3;
                            }
                            else
                            {
                                dir = 0;
                            }
                        }
                        else if (tempdir.y > 0)
                        {
                            dir = 2;
                        }
                        else
                        {
                            dir = 1;
                        }
                    }
                }
                else
                {
                    runningto = false;
                    runningtotime = 0;
                }
            }
            else
            {
                runningto = false;
                runningtotime = 0;
            }
        }

    }

    /// <summary>
    /// Points andarposnum at the waypoint nearest the player by Manhattan distance, without moving.
    /// Only a strictly smaller distance replaces the best, so on a tie the lower index is kept.
    /// </summary>
    public void SetAndarNum()
    {
        int bestnum = -1;
        float temp = 300;
        for (int i = 0; i < andarpositions.Length; i++)
        {
            float dist = Mathf.Abs(turok.X - andarpositions[i].transform.position.x) + Mathf.Abs(turok.Y - andarpositions[i].transform.position.y);
            if (dist < temp)
            {
                bestnum = i;
                temp = dist;
            }
        }
        andarposnum = bestnum;
    }

    /// <summary>
    /// Pushes followwait past 60, so the next FollowTurok call makes a decision at once.
    /// </summary>
    public void RunClose()
    {
        followwait = 61;
    }


    Vector2 tempv;
    /// <summary>
    /// Called each tick while following and not already running. It counts followwait, and each
    /// time that passes 60 it finds the waypoint nearest the player, moves andarposnum toward it
    /// under per-level rules, starts a run there (or straight at the player in long grass) and
    /// looks for an enemy to shoot.
    /// </summary>
    private void FollowTurok()
    {
        // After bumping into the player the counter stays frozen for ranintoturokcount ticks; it
        // also holds still during a climb.
        if (ranintoturokcount > 0)
        {
            ranintoturokcount--;
        }
        else if (!climbing)
        {
            followwait++;
        }
        if (followwait > 60)
        {
            followwait = 0;
            int newandarnum = -1;
            float temp = 300;
            // Nearest waypoint to the player, found by the same search as SetAndarNum.
            for (int i = 0; i < andarpositions.Length; i++)
            {
                float dist = Mathf.Abs(turok.X - andarpositions[i].transform.position.x) + Mathf.Abs(turok.Y - andarpositions[i].transform.position.y);
                if (dist < temp)
                {
                    newandarnum = i;
                    temp = dist;
                }
            }
            // Most level rules below move andarposnum by one index per decision, so the follower
            // walks the chain in index order. Jumps straight to a new index happen only where a
            // branch assigns it outright.
            if (newandarnum != andarposnum && !ranintoturok)
            {
                if (levelnum == 1)
                {
                    // Level 1: when the player reaches waypoint 48 or 49, a follower below 48 goes
                    // straight to 48.
                    if (newandarnum >= 48 && newandarnum < 50 && andarposnum < 48)
                    {
                        andarposnum = 48;
                    }
                    else if (andarposnum >= 45 && newandarnum < 3)
                    {
                        // Indices 45 to 47 and 0 to 2 are treated as neighbours: from 47 the next
                        // step wraps to 0, and from 0 a player past 45 wraps the index back to 47.
                        if (andarposnum == 47)
                        {
                            andarposnum = 0;
                        }
                        else
                        {
                            andarposnum++;
                        }
                    }
                    else if (andarposnum == 0 && newandarnum > 45)
                    {
                        andarposnum = 47;
                    }
                    else if (andarposnum > 1 && andarposnum < 6)
                    {
                        // From index 2 to 5, step one index toward the target.
                        if (newandarnum > andarposnum)
                        {
                            andarposnum++;
                        }
                        else
                        {
                            andarposnum--;
                        }
                    }
                    else if (andarposnum > 48 || (andarposnum <= 47 && andarposnum >= 20))
                    {
                        // Above 48, or from 20 to 47, also step one index at a time.
                        if (newandarnum > andarposnum)
                        {
                            andarposnum++;
                        }
                        else
                        {
                            andarposnum--;
                        }
                    }
                    else if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 9f)
                    {
                        // Elsewhere, within Manhattan distance 9 of the player, or when more than
                        // 8 indices apart, the index jumps straight to the new one; otherwise it
                        // steps by one.
                        andarposnum = newandarnum;
                    }
                    else if (Mathf.Abs(andarposnum - newandarnum) > 8)
                    {
                        andarposnum = newandarnum;
                    }
                    else if (newandarnum > andarposnum)
                    {
                        andarposnum++;
                    }
                    else if (newandarnum < andarposnum && andarposnum > 0)
                    {
                        andarposnum--;
                    }
                }
                else if (levelnum == 3)
                {
                    // Level 3: below index 4 and from 11 up the index steps by one, and a follower
                    // under 10 is first raised to 10 when the player is at 11 or above. For
                    // indices 4 to 10 the new index is taken directly.
                    if (newandarnum < 4)
                    {
                        if (newandarnum > andarposnum)
                        {
                            andarposnum++;
                        }
                        else if (newandarnum < andarposnum)
                        {
                            andarposnum--;
                        }
                    }
                    else if (newandarnum >= 11)
                    {
                        if (andarposnum < 10)
                        {
                            andarposnum = 10;
                        }
                        if (newandarnum > andarposnum)
                        {
                            andarposnum++;
                        }
                        else if (newandarnum < andarposnum)
                        {
                            andarposnum--;
                        }
                    }
                    else
                    {
                        andarposnum = newandarnum;
                    }
                }
                else if (levelnum == 4)
                {
                    // Level 4: crossing between waypoints 10 and 11 teleports the follower onto
                    // the boundary waypoint, facing 0, with SetPosAndDir instead of walking.
                    if (newandarnum >= 11 && andarposnum < 11)
                    {
                        andarposnum = 11;
                        SetPosAndDir(andarpositions[andarposnum].transform.position.x, andarpositions[andarposnum].transform.position.y, 0);
                    }
                    else if (newandarnum <= 10 && andarposnum > 10)
                    {
                        andarposnum = 10;
                        SetPosAndDir(andarpositions[andarposnum].transform.position.x, andarpositions[andarposnum].transform.position.y, 0);
                    }
                    else if (newandarnum > 80)
                    {
                        // With the player past waypoint 80, a follower still below 80 is placed at
                        // 80 by JumpToAndarPos; from there it steps one index every third
                        // decision.
                        if (andarposnum < 80)
                        {
                            andarposnum = 80;
                            JumpToAndarPos(80);
                        }
                        else
                        {
                            slowfollowcount++;
                            if (slowfollowcount > 2)
                            {
                                slowfollowcount = 0;
                                if (newandarnum > andarposnum)
                                {
                                    andarposnum++;
                                }
                                else if (newandarnum < andarposnum)
                                {
                                    andarposnum--;
                                }
                            }
                        }
                    }
                    else if (andarposnum < 10)
                    {
                        if (newandarnum > andarposnum)
                        {
                            andarposnum++;
                        }
                        else if (newandarnum < andarposnum)
                        {
                            andarposnum--;
                        }
                    }
                    else
                    {
                        andarposnum = newandarnum;
                    }
                }
                else if (levelnum == 6)
                {
                    // Level 6: waypoint 30 acts as a gate. The player at 30, or a follower at 30
                    // or beyond while the player is below 30, sets the index to 30. Above 16 the
                    // index steps by one, and below that the distance rules match level 1.
                    if (andarposnum >= 30 && newandarnum < 30)
                    {
                        andarposnum = 30;
                    }
                    else if (newandarnum == 30)
                    {
                        andarposnum = 30;
                    }
                    else if (andarposnum > 16)
                    {
                        if (newandarnum > andarposnum)
                        {
                            andarposnum++;
                        }
                        else
                        {
                            andarposnum--;
                        }
                    }
                    else if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 9f)
                    {
                        andarposnum = newandarnum;
                    }
                    else if (Mathf.Abs(andarposnum - newandarnum) > 8)
                    {
                        andarposnum = newandarnum;
                    }
                    else if (newandarnum > andarposnum)
                    {
                        andarposnum++;
                    }
                    else if (newandarnum < andarposnum && andarposnum > 0)
                    {
                        andarposnum--;
                    }
                }
            }
            // The bump flag suppresses only this one decision.
            ranintoturok = false;
            // In long grass the follower runs straight at the player; otherwise it runs to the
            // chosen waypoint when the index is valid. RunningTo is called at once, so movement
            // starts this tick.
            if (turok.inlonggrass > 0)
            {
                runvector.x = turok.transform.position.x;
                runvector.y = turok.transform.position.y;
                Runto(runvector);
                followwait = 60;
                RunningTo();
            }
            else if (andarposnum >= 0 && andarposnum < andarpositions.Length)
            {
                runvector.x = andarpositions[andarposnum].transform.position.x;
                runvector.y = andarpositions[andarposnum].transform.position.y;
                Runto(runvector);
                followwait = 60;
                RunningTo();
            }
            // Enemy scan: objects tagged Enemy within Manhattan distance 10, skipping any whose y
            // scale is exactly 0.95.
            if (!dontattack)
            {
                GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
                int shootdir = -1;
                for (int i = 0; i < enemies.Length; i++)
                {
                    if (Mathf.Abs(enemies[i].transform.position.x - X) + Mathf.Abs(enemies[i].transform.position.y - Y) < 10)
                    {
                        if (enemies[i].transform.localScale.y != 0.95f)
                        {
                            // tempv points from the enemy to the follower, so its angle tells
                            // which diagonal the enemy lies on, within 0.15 rad: near -2.57 the
                            // enemy is up and right (dir 3), near 2.6 down and right (dir 0), near
                            // -0.54 up and left (dir 2), near 0.47 down and left (dir 1).
                            tempv.x = X - enemies[i].transform.position.x;
                            tempv.y = Y - enemies[i].transform.position.y;
                            tempv.Normalize();
                            float ang = Mathf.Atan2(tempv.y, tempv.x);
                            if (Mathf.Abs(ang - -2.57f) < 0.15)
                            {
                                shootdir = 3;
                            }
                            else if (Mathf.Abs(ang - 2.6f) < 0.15)
                            {
                                shootdir = 0;
                            }
                            else if (Mathf.Abs(ang - -0.54f) < 0.15)
                            {
                                shootdir = 2;
                            }
                            else if (Mathf.Abs(ang - 0.47f) < 0.15)
                            {
                                shootdir = 1;
                            }
                        }
                    }
                }
                // The last matching enemy in the list sets the direction. FixedUpdate turns
                // shootbow into a shot later in the same tick, unless a jump is pending then.
                if (shootdir != -1)
                {
                    shootbow = true;
                    dir = shootdir;
                }
            }
        }

    }


    /// <summary>
    /// Wanders around the battle centre instead of following. It walks toward nextpos at two-thirds
    /// run speed, pauses, then picks a fresh random point. On 9 ticks in 100 on average it also
    /// looks for an enemy to shoot.
    /// </summary>
    private void BattleMode()
    {
        if (Mathf.Abs(X - nextpos.x) + Mathf.Abs(Y - nextpos.y) > 1f)
        {
            runningtotime++;
            // If the target is not reached within 100 ticks, the follower stops and waits out
            // battlemovewait before picking a new point; runningtotime is reset only when a new
            // point is picked.
            if (runningtotime > 100)
            {
                battlemovewait--;
                if (battlemovewait <= 0)
                {
                    runningtotime = 0;
                    runningtotime = 0;
                    battlemovewait = UnityEngine.Random.Range(40, 80);
                    nextpos.x = battlemidx + UnityEngine.Random.Range(-10, 10) * battlesize;
                    nextpos.y = battlemidy + UnityEngine.Random.Range(-10, 10) * battlesize;
                }
            }
            else
            {
                // While walking, the wait is kept at least 40, so each arrival is followed by a
                // pause of 40 or more ticks.
                if (battlemovewait < 40)
                {
                    battlemovewait = 40;
                }
                if (!jumping)
                {
                    Vector2 tempdir;
                    tempdir.x = nextpos.x - X;
                    tempdir.y = nextpos.y - Y;
                    tempdir.Normalize();
                    // runspeed / 1.5 is about 0.067 units per tick.
                    MoveX(tempdir.x * (runspeed / 1.5f));
                    MoveY(tempdir.y * (runspeed / 1.5f));
                    running = true;
                    if (tempdir.x >= 0)
                    {
                        if (tempdir.y > 0)
                        {
                            dir = 3;
                        }
                        else
                        {
                            dir = 0;
                        }
                    }
                    else if (tempdir.y > 0)
                    {
                        dir = 2;
                    }
                    else
                    {
                        dir = 1;
                    }
                }
            }
        }
        else
        {
            battlemovewait--;
            if (battlemovewait <= 0)
            {
                runningtotime = 0;
                battlemovewait = UnityEngine.Random.Range(40, 80);
                nextpos.x = battlemidx + UnityEngine.Random.Range(-10, 10) * battlesize;
                nextpos.y = battlemidy + UnityEngine.Random.Range(-10, 10) * battlesize;
            }
        }
        // Same diagonal test as in FollowTurok, but within distance 12 and without the scale
        // check.
        if (!dontattack && UnityEngine.Random.Range(0, 100) > 90)
        {
            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
            int shootdir = -1;
            for (int i = 0; i < enemies.Length; i++)
            {
                if (Mathf.Abs(enemies[i].transform.position.x - X) + Mathf.Abs(enemies[i].transform.position.y - Y) < 12)
                {
                    tempv.x = X - enemies[i].transform.position.x;
                    tempv.y = Y - enemies[i].transform.position.y;
                    tempv.Normalize();
                    float ang = Mathf.Atan2(tempv.y, tempv.x);
                    if (Mathf.Abs(ang - -2.57f) < 0.15)
                    {
                        shootdir = 3;
                    }
                    else if (Mathf.Abs(ang - 2.6f) < 0.15)
                    {
                        shootdir = 0;
                    }
                    else if (Mathf.Abs(ang - -0.54f) < 0.15)
                    {
                        shootdir = 2;
                    }
                    else if (Mathf.Abs(ang - 0.47f) < 0.15)
                    {
                        shootdir = 1;
                    }
                }
            }
            if (shootdir != -1)
            {
                shootbow = true;
                dir = shootdir;
            }
        }
    }

    /// <summary>
    /// Advances the climb every 6 ticks through frames 1 to 12 and hides the shadow from frame 6.
    /// After frame 12 it restores the shadow and the solid collider and moves the character to the
    /// top: 0.45 left for dir 4 or right for dir 6, and 2.7 * 0.625 = 1.6875 up. Starting from
    /// frame 0, the whole climb takes 13 * 6 = 78 ticks.
    /// </summary>
    private void Climbing()
    {
        climbcount++;
        if (climbcount >= 6)
        {
            climbcount = 0;
            climbframe++;
            if (climbframe > 12f)
            {
                climbing = false;
                climbframe = 1f;
                pcol.isTrigger = false;
                shadesr.color = Color.white;
            }
            else if (climbframe == 6f)
            {
                shadesr.color = invisible;
            }
        }
        if (climbing)
        {
            framenum = climbframe;
            if (dir == 4)
            {
                flip = false;
            }
            else
            {
                flip = true;
            }
        }
        else
        {
            if (dir == 4)
            {
                SetPosAndDir(X - 0.45f, Y + 2.7f * yratio, 4);
            }
            else if (dir == 6)
            {
                SetPosAndDir(X + 0.45f, Y + 2.7f * yratio, 6);
            }
        }
    }

    Vector3 shadescale = new Vector3();
    /// <summary>
    /// Runs the airborne arc and its animation. Height rises by jumpvel, which starts at 0.15 and
    /// drops 0.01 per tick (0.007 for highjump). A normal jump peaks near 1.2 units after 15 ticks,
    /// when the shadow scale is 1 - 1.2 / 3 = 0.6. The jump ends only after the landing frame has
    /// been held and the height is back at 0.
    /// </summary>
    private void Jumping()
    {
        if (jumpframe > 0)
        {
            jumpheight += jumpvel;
            // Height is clamped at 0, so the figure rests on the ground while the landing frame
            // plays.
            if (jumpheight < 0f)
            {
                jumpheight = 0f;
            }
            if (highjump)
            {
                jumpvel -= .007f;
            }
            else
            {
                jumpvel -= .01f;
            }
            shadescale.x = 1f - (jumpheight / 3);
            shadescale.y = 1f - (jumpheight / 3);
            shadescale.z = 1f;
            shade.transform.localScale = shadescale;
            if (jumpheight <= 0f && landjump)
            {
                jumping = false;
                jumpheight = 0f;
                pcol.isTrigger = false;
            }
            // The whole jump also travels along the facing diagonal: 0.05 per tick sideways, plus
            // 0.05 down or 0.03125 up.
            if (dir == 0)
            {
                MoveX(jumpspeed);
                MoveY(-jumpspeed * 1.6f * yratio);
            }
            else if (dir == 1)
            {
                MoveX(-jumpspeed);
                MoveY(-jumpspeed * 1.6f * yratio);
            }
            else if (dir == 2)
            {
                MoveX(-jumpspeed);
                MoveY(jumpspeed * yratio);
            }
            else if (dir == 3)
            {
                MoveX(jumpspeed);
                MoveY(jumpspeed * yratio);
            }
            JumpZ(jumpheight);
        }
        if (jumping)
        {
            // Frames 1 and 5 are each held for 5 ticks. Dust plays on the first tick of frame 1,
            // and when frame 5 finishes, the landing dust plays and landjump is set.
            if (jumpframe == 1f || jumpframe == 5f)
            {
                if (jumpframe == 1f && jumpcount == 0)
                {
                    fxpool.Jumpfx(X, Y, sr.sortingOrder);
                }
                jumpcount++;
                if (jumpcount > 4)
                {
                    jumpcount = 0;
                    if (jumpframe == 1f)
                    {
                        jumpframe = 2f;
                    }
                    else
                    {
                        jumpframe = 5f;
                        landjump = true;
                        fxpool.Landfx(X, Y, sr.sortingOrder);
                    }
                }
            }
            else if (jumpvel > .05f)
            {
                // Between those, the frame follows vertical speed: 2 while rising faster than
                // 0.05, 3 near the peak, 4 while falling, and 5 once height is 0.
                jumpframe = 2f;
            }
            else if (jumpvel > -.05f)
            {
                jumpframe = 3f;
            }
            else if (jumpheight > 0)
            {
                jumpframe = 4f;
            }
            else
            {
                jumpframe = 5f;
            }
            // Back-facing dirs 2 and 3 use frames 6 to 10.
            if (dir == 0)
            {
                flip = false;
                framenum = jumpframe;
            }
            else if (dir == 1)
            {
                flip = true;
                framenum = jumpframe;
            }
            else if (dir == 2)
            {
                flip = true;
                framenum = jumpframe + 5;
            }
            else if (dir == 3)
            {
                flip = false;
                framenum = jumpframe + 5;
            }
        }
    }
    private fx splashingfront;
    private fx splashingback;
    /// <summary>
    /// Plays the fall, drawn flipped at deadframe + 7, until deadframe reaches 5. Then both
    /// splashes are placed, the collider becomes a trigger and inwater switches to the water loop.
    /// </summary>
    private void FallInWater()
    {
        if (!inwater)
        {
            deadcount++;
            if (deadcount > 4)
            {
                deadcount = 0;
                deadframe++;
                if (deadframe == 5f)
                {
                    splashingback.gameObject.SetActive(true);
                    // The back splash sorts 5 below the character and the front splash 125 above,
                    // both 0.2 right of and below its position.
                    splashingback.SetPos(X + 0.2f, Y - 0.2f, sr.sortingOrder - 5);
                    splashingfront.gameObject.SetActive(true);
                    splashingfront.SetPos(X + 0.2f, Y - 0.2f, sr.sortingOrder + 125);
                    pcol.isTrigger = true;
                    inwater = true;
                    deadframe = 0;
                }
            }
            if (inwater)
            {
                flip = false;
                framenum = 0f;
            }
            else
            {
                framenum = deadframe + 7f;
                flip = true;
            }
        }
        else
        {
            // In the water, the frame loops from 1 to 5, changing every 5 ticks.
            deadcount++;
            if (deadcount > 4)
            {
                deadcount = 0;
                deadframe++;
                if (deadframe > 5f)
                {
                    deadframe = 1f;
                }
            }
            framenum = deadframe;
        }

    }
    /// <summary>
    /// Advances the death frame every 5 ticks until it reaches 7, then stops updating framenum so
    /// the last pose holds. FixedUpdate sets deadframe to 0 when a knockout death starts.
    /// Back-facing dirs add 7.
    /// </summary>
    private void Dead()
    {
        if (deadframe < 7f)
        {
            deadcount++;
            if (deadcount > 4)
            {
                deadcount = 0;
                deadframe++;
            }
            if (dir == 0)
            {
                framenum = deadframe;
                flip = false;
            }
            else if (dir == 1)
            {
                framenum = deadframe;
                flip = true;
            }
            else if (dir == 2)
            {
                framenum = deadframe + 7f;
                flip = true;
            }
            else if (dir == 3)
            {
                framenum = deadframe + 7f;
                flip = false;
            }
        }
    }
    /// <summary>
    /// Pushes the character 0.01 per tick, vertical part scaled by yratio, for 31 ticks. It shows
    /// frame 2 or 4 while hit, then switches to 1 or 3 on the tick the reaction ends.
    /// </summary>
    private void Hit()
    {
        float hitspeed = 0.01f;
        float hitx = 0;
        float hity = 0;
        // Push by facing: dir 0 moves left and up, 1 up, 2 right and up, 3 right only.
        if (dir == 0)
        {
            hitx = -hitspeed;
            hity = hitspeed * yratio;
        }
        else if (dir == 1)
        {
            hitx = 0;
            hity = hitspeed * yratio;
        }
        else if (dir == 2)
        {
            hitx = hitspeed;
            hity = hitspeed * yratio;
        }
        else if (dir == 3)
        {
            hitx = hitspeed;
            hity = 0 * yratio;
        }
        MoveX(hitx);
        MoveY(hity);
        hitcount++;
        if (hitcount > 30)
        {
            hit = false;
        }
        if (hit)
        {
            if (dir == 0)
            {
                framenum = 2f;
                flip = false;
            }
            else if (dir == 1)
            {
                framenum = 2f;
                flip = true;
            }
            else if (dir == 2)
            {
                framenum = 4f;
                flip = true;
            }
            else if (dir == 3)
            {
                framenum = 4f;
                flip = false;
            }
        }
        else
        {
            if (dir == 0)
            {
                flip = false;
                framenum = 1f;
            }
            else if (dir == 1)
            {
                flip = true;
                framenum = 1f;
            }
            else if (dir == 2)
            {
                flip = true;
                framenum = 3f;
            }
            else if (dir == 3)
            {
                flip = false;
                framenum = 3f;
            }
        }
    }
    private float bowframe = 1;
    /// <summary>
    /// Advances the shot every 5 ticks through frames 1 to 12 and releases an arrow on frame 11.
    /// After frame 12 the shot ends. Back-facing dirs use frames 13 to 24.
    /// </summary>
    private void Bow()
    {
        bowcount++;
        if (bowcount > 4)
        {
            bowcount = 0;
            bowframe++;
            if (bowframe == 11)
            {
                Arrow a = GetArrow();
                a.andararrow = true;
                // Arrows take the doubled direction code, dir * 2; the release sound is the first
                // clip in sounds.
                a.Direction(X, Y, dir * 2, 40, 1);
                a.UpdateStrength();
                Global.PlaySound(source, sounds[0], 0.3f);
            }
            if (bowframe > 12f)
            {
                bowframe = 1f;
                shootingbow = false;
            }
        }
        if (shootingbow)
        {
            if (dir == 0)
            {
                flip = false;
                framenum = bowframe;
            }
            else if (dir == 1)
            {
                flip = true;
                framenum = bowframe;
            }
            else if (dir == 2)
            {
                flip = true;
                framenum = bowframe + 12;
            }
            else if (dir == 3)
            {
                flip = false;
                framenum = bowframe + 12;
            }
        }
    }

    /// <summary>
    /// Animates movement in one of three gaits chosen by state. Each gait leaves snow footprints on
    /// two frames of its cycle, offset 0.1 to either side.
    /// </summary>
    private void Running()
    {
        // Battle walk: frames 1 to 8 every 5 ticks. Draw reads battlewalkframe directly and picks
        // the front or back clip by dir.
        if (battlemode)
        {
            battlewalkcount++;
            if (battlewalkcount > 4)
            {
                battlewalkcount = 0;
                battlewalkframe++;
                if (battlewalkframe == 2)
                {
                    if (snow)
                    {
                        SnowPrint(X + 0.1f, Y);
                    }
                }
                else if (battlewalkframe == 5)
                {
                    if (snow)
                    {
                        SnowPrint(X - 0.1f, Y);
                    }
                }
                if (battlewalkframe > 8)
                {
                    battlewalkframe = 1;
                }
            }
            if (dir == 0 || dir == 3)
            {
                flip = false;
            }
            else
            {
                flip = true;
            }
        }
        else if (walkingin)
        {
            // Walking in: frames 1 to 6 every 6 ticks, read by Draw from walkframe.
            walkcount++;
            if (walkcount > 5)
            {
                walkcount = 0;
                walkframe++;
                if (walkframe == 2)
                {
                    if (snow)
                    {
                        SnowPrint(X + 0.1f, Y);
                    }
                }
                else if (walkframe == 5)
                {
                    if (snow)
                    {
                        SnowPrint(X - 0.1f, Y);
                    }
                }
                if (walkframe > 6)
                {
                    walkframe = 1;
                }
            }
            if (dir == 0 || dir == 3)
            {
                flip = false;
            }
            else
            {
                flip = true;
            }
        }
        else
        {
            // Normal run: frames 1 to 6 every 5 ticks, with dust on frames 3 and 6; back-facing
            // dirs use frames 7 to 12.
            runcount++;
            if (runcount > 4)
            {
                runcount = 0;
                runframe++;
                if (runframe == 3f)
                {
                    fxpool.Runfx(X + 0.1f, Y, sr.sortingOrder);
                    if (snow)
                    {
                        SnowPrint(X + 0.1f, Y);
                    }
                }
                else if (runframe == 6f)
                {
                    fxpool.Runfx(X - 0.1f, Y, sr.sortingOrder);
                    if (snow)
                    {
                        SnowPrint(X - 0.1f, Y);
                    }
                }
                if (runframe > 6f)
                {
                    runframe = 1f;
                }
            }
            if (dir == 0)
            {
                flip = false;
                framenum = runframe;
            }
            else if (dir == 1)
            {
                flip = true;
                framenum = runframe;
            }
            else if (dir == 2)
            {
                flip = true;
                framenum = runframe + 6;
            }
            else if (dir == 3)
            {
                flip = false;
                framenum = runframe + 6;
            }
        }
    }
    /// <summary>
    /// Loops idle frames 1 to 6, advancing every 5 ticks; back-facing dirs use frames 7 to 12.
    /// </summary>
    private void Standing()
    {
        standcount++;
        if (standcount > 4)
        {
            standcount = 0;
            standframe++;
            if (standframe > 6)
            {
                standframe = 1;
            }
        }
        if (dir == 0)
        {
            flip = false;
            framenum = standframe;
        }
        else if (dir == 1)
        {
            flip = true;
            framenum = standframe;
        }
        else if (dir == 2)
        {
            flip = true;
            framenum = standframe + 6;
        }
        else if (dir == 3)
        {
            flip = false;
            framenum = standframe + 6;
        }
    }

    public bool slowwalk;

    private void FixedUpdate()
    {
        if (!Global.gamepaused)
        {
            // A pending knockout turns the hit into death and restarts the death animation.
            if (hit && knockout)
            {
                dead = true;
                deadframe = 0;
                deadcount = 0;
                knockout = false;
                hit = false;
            }
            if (spbubble && spbubble.done)
            {
                spbubble.Remove();
            }
            // running is recomputed every tick; only the movement methods below set it.
            running = false;
            // No movement decisions are made while hit, dead, falling into water, climbing or
            // shooting.
            if (hit || dead || fallinwater || climbing)
            {

            }
            else if (!shootingbow)
            {
                if (battlemode)
                {
                    BattleMode();
                }
                else
                {
                    if (runningto)
                    {
                        RunningTo();
                    }
                    // FollowTurok runs only when no run is in progress. If RunningTo above has
                    // just ended a run, FollowTurok can decide in the same tick.
                    if (followturok && !runningto)
                    {
                        FollowTurok();
                    }
                }
            }
            // A pending jump wins over a pending shot. The shot flag stays set, and the shot
            // starts on a later tick.
            if (jump)
            {
                // The collider stays a trigger for the whole jump; Jumping makes it solid again on
                // landing.
                pcol.isTrigger = true;
                jump = false;
                jumpvel = 0.15f;
                jumping = true;
                jumpframe = 1f;
                jumpcount = 0;
                landjump = false;
            }
            else if (shootbow)
            {
                shootbow = false;
                shootingbow = true;
                bowcount = 0;
                bowframe = 1f;
            }
            // Exactly one state method runs, in this priority, updating the frame fields and flip
            // that Draw reads.
            if (climbing)
            {
                Climbing();
            }
            else if (jumping)
            {
                Jumping();
            }
            else if (fallinwater)
            {
                FallInWater();
            }
            else if (dead)
            {
                Dead();
            }
            else if (hit)
            {
                Hit();
            }
            else if (shootingbow)
            {
                Bow();
            }
            else if (running)
            {
                Running();
            }
            else
            {
                Standing();
            }
            Draw();
        }
    }

    int hittime;
    /// <summary>
    /// Shows this tick's pose by playing the matching Animator state at normalized time frame /
    /// count; for example, run frame 9 gives 9 / 13, about 0.69. It then puts the drawn sprite
    /// jumpheight above the transform, the shadow on it, and refreshes the sort orders.
    /// </summary>
    private void Draw()
    {
        // hittime counts down the 15 ticks after GetHit during which dino attacks are ignored.
        if (hittime > 0)
        {
            hittime--;
        }
        if (vinetrap)
        {
            // Being vine-trapped overrides every other state with one fixed pose.
            anim.Play("andarvinetrapped", 0, (0.66666666666f));
            drawsr.flipX = false;
        }
        else
        {
            if (climbing)
            {
                anim.Play("andarclimb", 0, (climbframe / 13f));
                drawsr.flipX = flip;
            }
            else if (jumping)
            {
                anim.Play("andarjump", 0, (framenum / 11f));
                drawsr.flipX = flip;
            }
            else if (inwater)
            {
                // inwater is tested before dead and fallinwater, so the water loop replaces the
                // fall clip once the splash happens.
                anim.Play("andarwaternew", 0, (framenum / 7f));
                drawsr.flipX = flip;
            }
            else if (dead || fallinwater)
            {
                anim.Play("andardeath", 0, (framenum / 15f));
                drawsr.flipX = flip;
            }
            else if (hit)
            {
                anim.Play("andarhit", 0, (framenum / 5f));
                drawsr.flipX = flip;
            }
            else if (shootingbow)
            {
                anim.Play("andarshoot", 0, (framenum / 25f));
                drawsr.flipX = flip;
            }
            else if (running)
            {
                if (battlemode)
                {
                    // Dirs 0 and 1 use the front walk clips; 2 and 3 use the back clips.
                    if (dir < 2)
                    {
                        anim.Play("andarwalk", 0, (battlewalkframe / 9f));
                    }
                    else
                    {
                        anim.Play("andarwalkback", 0, (battlewalkframe / 9f));
                    }
                    drawsr.flipX = flip;
                }
                else if (walkingin)
                {
                    if (dir < 2)
                    {
                        anim.Play("andarwalkin", 0, (walkframe / 7f));
                    }
                    else
                    {
                        anim.Play("andarwalkinback", 0, (walkframe / 7f));
                    }
                    drawsr.flipX = flip;
                }
                else
                {
                    anim.Play("andarrun", 0, (framenum / 13f));
                    drawsr.flipX = flip;
                }
            }
            else
            {
                anim.Play("andarstand", 0, (framenum / 13f));
                drawsr.flipX = flip;
            }
        }
        // drawsr and shadesr take sr.sortingOrder as last set, by the previous Draw or by
        // SetPosAndDir; it is refreshed just below.
        if (vinetrap)
        {
            drawsr.sortingOrder = sr.sortingOrder + 20;
            shadesr.sortingOrder = sr.sortingOrder - 19;
        }
        else
        {
            drawsr.sortingOrder = sr.sortingOrder;
            shadesr.sortingOrder = sr.sortingOrder - 10;
        }
        shade.transform.position = transform.position;
        Vector3 temppos = new Vector3();
        temppos.x = transform.position.x;
        temppos.y = transform.position.y + jumpheight;
        temppos.z = transform.position.z;
        draw.transform.position = temppos;
        // A character trapped by lizardmen sorts 70 higher than its height alone gives.
        sr.sortingOrder = (int)(transform.position.y * -60);
        if (trappedbylizardmen)
        {
            sr.sortingOrder += 70;
        }
    }
    /// <summary>
    /// Starts a run; RunningTo carries it out on later ticks.
    /// </summary>
    public void Runto(Vector2 runpos)
    {
        runningto = true;
        nextpos = runpos;
    }
    Color invisible;
    /// <summary>
    /// Moves the transform and keeps the cached X in step; the shadow and drawn sprite catch up in
    /// Draw.
    /// </summary>
    public void MoveX(float x)
    {
        Vector3 movepos = new Vector3();
        movepos.x = transform.position.x + x;
        movepos.y = transform.position.y;
        movepos.z = transform.position.z;
        transform.position = movepos;
        X = transform.position.x;
    }
    public void MoveY(float y)
    {
        Vector3 movepos = new Vector3();
        movepos.x = transform.position.x;
        movepos.y = transform.position.y + y;
        movepos.z = transform.position.z;
        transform.position = movepos;
        Y = transform.position.y;
    }
    /// <summary>
    /// Raises only the drawn sprite z above the transform; the collider and shadow stay on the
    /// ground line.
    /// </summary>
    private void JumpZ(float z)
    {
        Vector3 movepos = new Vector3();
        movepos.x = transform.position.x;
        movepos.y = transform.position.y + z;
        movepos.z = transform.position.z;
        draw.transform.position = movepos;
    }
    /// <summary>
    /// Routes trigger contacts. Attacks call GetHit, while Log and matching JumpDown zones request
    /// a jump that the next FixedUpdate starts.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "DinoAttack")
        {
            DinoAttack dinoa = collision.gameObject.GetComponent<DinoAttack>();
            // Each dino attack object lands at most once, through its hit flag, and none land
            // while hittime is above 0.
            if (!dinoa.hit && hittime <= 0)
            {
                if (dinoa.low)
                {
                    // Low attacks miss when the drawn sprite is more than 0.2 above the ground.
                    if (jumpheight > 0.2f)
                    {
                        return;
                    }
                }
                dinoa.hit = true;
                GetHit(dinoa.dir);
            }
        }
        else if (collision.gameObject.tag == "TurokAttack")
        {
            TurokAttack ta = collision.gameObject.GetComponent<TurokAttack>();
            // A player attack always lands: its charge is reported to the player, the player's
            // shakecamera is set to 5, and this character takes the hit.
            turok.HitEnemy(ta.charge);
            turok.shakecamera = 5;
            GetHit(ta.dir);
        }
        else if (collision.gameObject.tag == "Log")
        {
            if (!jumping)
            {
                jump = true;
            }
        }
        else if (collision.gameObject.tag == "JumpDown")
        {
            JumpDown j = collision.gameObject.GetComponent<JumpDown>();
            // A JumpDown zone triggers only when its direction code equals dir * 2, that is, when
            // facing its way.
            if (j.dir == dir * 2)
            {
                if (!jumping)
                {
                    jump = true;
                }
            }
        }
    }

    /// <summary>
    /// Repeats the JumpDown check while inside the zone, so turning to face it later still starts a
    /// jump.
    /// </summary>
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "JumpDown")
        {
            JumpDown j = collision.gameObject.GetComponent<JumpDown>();
            if (j.dir == dir * 2)
            {
                if (!jumping)
                {
                    jump = true;
                }
            }
        }
    }

    /// <summary>
    /// Logs met while the collider is solid request a jump the same way as in the trigger case.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Log")
        {
            if (!jumping)
            {
                jump = true;
            }
        }
    }
    /// <summary>
    /// Teleports at once: sets the transform, cached X and Y, the shadow and drawn sprite with
    /// their sort orders, and the facing, without waiting for Draw.
    /// </summary>
    public void SetPosAndDir(float x, float y, int d)
    {
        Vector3 movepos = new Vector3();
        movepos.x = x;
        movepos.y = y;
        movepos.z = transform.position.z;
        transform.position = movepos;
        sr.sortingOrder = (int)(transform.position.y * -60);
        Y = transform.position.y;
        X = transform.position.x;
        shade.transform.position = transform.position;
        draw.transform.position = transform.position;
        drawsr.sortingOrder = sr.sortingOrder;
        shadesr.sortingOrder = sr.sortingOrder - 10;
        dir = d;
        // nextpos is reset here, so a run in progress ends on its next RunningTo call.
        nextpos.x = X;
        nextpos.y = Y;
    }

    /// <summary>
    /// Starts the hit reaction: 15 ticks of immunity to dino attacks, any bow shot cancelled, and
    /// the second clip in sounds played.
    /// </summary>
    public void GetHit(int d)
    {
        hittime = 15;
        hit = true;
        hitcount = 0;
        shootingbow = false;
        bowcount = 0;
        bowframe = 1;
        Global.PlaySound(source, sounds[1], 0.3f);
        // Attack direction maps to the reverse diagonal: 0 gives 2, 1 gives 3, 2 gives 0, 3 gives
        // 1; any other value keeps the current dir.
        if (d == 0)
        {
            dir = 2;
        }
        else if (d == 1)
        {
            dir = 3;
        }
        else if (d == 2)
        {
            dir = 0;
        }
        else if (d == 3)
        {
            dir = 1;
        }
    }


    /// <summary>
    /// The shadow, drawn sprite, bubble, arrows, footprints and splashes were instantiated as
    /// separate objects, so they are destroyed here; otherwise they would stay in the scene.
    /// </summary>
    private void OnDestroy()
    {
        Destroy(shade);
        Destroy(draw);
        if (spbubble)
        {
            Destroy(spbubble.gameObject);
        }
        for (int i = 0; i < arrowpool.Length; i++)
        {
            if (arrowpool[i] != null)
            {
                Destroy(arrowpool[i].gameObject);
            }
        }
        if (snowprintpool != null)
        {
            for (int i = 0; i < snowprintpool.Length; i++)
            {
                if (snowprintpool[i] != null)
                {
                    Destroy(snowprintpool[i].gameObject);
                }
            }
        }
        if (splashingback != null)
        {
            Destroy(splashingback.gameObject);
        }
        if (splashingfront != null)
        {
            Destroy(splashingfront.gameObject);
        }
    }

    /// <summary>
    /// Same effect as JumpZ, but public: it raises only the drawn sprite. The next Draw resets it
    /// to the transform plus jumpheight, so the lift lasts only until that call.
    /// </summary>
    public void Flyup(float z)
    {
        Vector3 movepos = new Vector3();
        movepos.x = transform.position.x;
        movepos.y = transform.position.y + z;
        movepos.z = transform.position.z;
        draw.transform.position = movepos;
    }

    /// <summary>
    /// Sets the waypoint. Only when it lies more than 15 Manhattan units away does it teleport to 3
    /// left and 4 above the waypoint and request a jump starting 8 units high. FixedUpdate does not
    /// reset jumpheight, so the figure drops in from above. When the waypoint is nearer, nothing
    /// moves and the next run walks there.
    /// </summary>
    private void JumpToAndarPos(int num)
    {
        andarposnum = num;
        if (Mathf.Abs(X - andarpositions[andarposnum].transform.position.x) + Mathf.Abs(Y - andarpositions[andarposnum].transform.position.y) > 15f)
        {
            SetPosAndDir(andarpositions[andarposnum].transform.position.x - 3f, andarpositions[andarposnum].transform.position.y + 4f, 0);
            jump = true;
            jumpheight = 8;
        }
    }
}
