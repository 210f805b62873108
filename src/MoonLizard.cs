/*
 * Drives a boss lizard that patrols a 5-by-4 isometric grid of spots, charges faster when it sees
 * the player or is hit, and lunges when its attack trigger touches the player. FixedUpdate runs a
 * string state machine (walkout, run, nextturn, turning, attack) on each unpaused tick. Run moves
 * toward the next spot and hands off to NextTurn on arrival or to Attack on contact, and Turning
 * and Attack return to run when their frame counters finish. The object's own sprite is hidden; a
 * spawned drawer, whose Animator is frozen and scrubbed frame by frame in Draw, and a spawned
 * shadow follow its position and sort order. Hits handled in OnTriggerEnter2D lower hp, raise the
 * charge speed through SetFastSpeed and start a 200-tick charge.
 */
using UnityEngine;

public class MoonLizard : MonoBehaviour
{
    /// <summary>
    /// Ratio of the y step to the x step along both grid axes. Every diagonal move scales its y
    /// speed by it, so x and y reach a spot on the same tick. One cell is 3.71 across and 3.71 *
    /// .598 ≈ 2.22 up or down.
    /// </summary>
    float xratio = .598f;
    public GameObject shadow;
    public GameObject drawer;

    public DinoAttack attackprefab;

    Turok turok;

    GameObject shade;

    GameObject draw;
    SpriteRenderer drawsr;

    SpriteRenderer sr;

    /// <summary>
    /// Frame index fed to the turn and death clips in Draw. Turns use 1 to 32, four 8-frame
    /// segments, and death uses 1 or 2.
    /// </summary>
    float framenum;

    /// <summary>
    /// Cached copy of the transform position, kept in step by MoveX, MoveY and SetXY; movement and
    /// distance checks read these.
    /// </summary>
    float X;
    float Y;

    public int hp = 1500;
    public int maxhp = 1500;
    bool dead;
    /// <summary>
    /// Ticks of hit tint left. Draw tints while it is above 1 and restores white on the last tick.
    /// </summary>
    int hittime;
    bool flip;

    /// <summary>
    /// Travel and facing direction on the grid: 0 steps row up, 1 steps column down, 2 steps row
    /// down, 3 steps column up. It also selects the active collider, the clips and the effect set.
    /// </summary>
    int dir = 1;
    /// <summary>
    /// Direction of the see trigger that last detected the player, or -1. ClearSee resets it before
    /// each leg and NextTurn reads it.
    /// </summary>
    int seedir = -1;
    bool turning;
    bool running;
    bool attacking;

    /// <summary>
    /// Current state for FixedUpdate. No branch there handles "wait", so the lizard only stands and
    /// animates until the value becomes "start", which nothing in this class assigns.
    /// </summary>
    public string gamestate = "wait";

    float acceleration = .01f;
    float deceleration = .01f;
    float standframe = 1;

    /// <summary>
    /// Grid spot positions, indexed row * 5 + col. Awake rebuilds the array, so values set in the
    /// Inspector are replaced.
    /// </summary>
    public Vector2[] spots;

    /// <summary>
    /// row/col hold the cell being approached and nextrow/nextcol the chosen target. Each method
    /// that changes them leaves the two pairs equal.
    /// </summary>
    int row = 2;
    int col = 4;
    int nextrow = 2;
    int nextcol = 4;
    /// <summary>
    /// Distance between neighbouring spots along x; the y distance is this times xratio.
    /// </summary>
    float spotdist = 3.71f;
    float nextX;
    float nextY;

    /// <summary>
    /// Speeds in world units per tick. runspeed is the patrol speed, fastrunspeed is the charge
    /// speed recomputed by SetFastSpeed, and faststartspeed is the charge speed at full health, set
    /// by Difficulty.
    /// </summary>
    float runspeed = .03f;
    float fastrunspeed = .2f;
    float faststartspeed = .1f;
    /// <summary>
    /// Accumulates currentspeed * 14 on each Run tick. Each time it passes 4 the run animation
    /// advances one frame, so faster movement animates faster.
    /// </summary>
    float runcount;
    int runframe;

    float attackframe = 1;
    /// <summary>
    /// Trigger kept ahead of the lizard; Run starts an attack when it reports touchingturok.
    /// </summary>
    public Trigger attacktrigger;
    int attackcount;

    /// <summary>
    /// Direction chosen by NextTurn; Turning copies it into dir when the turn finishes.
    /// </summary>
    int nextdir;
    int turncount;
    float turnframe = 1;
    float turnspeed = .04f;

    FXPOOL fxpool;

    /// <summary>
    /// Ticks of charge mode left; while it is positive, Run accelerates toward fastrunspeed and
    /// spawns running dust. Any hit sets it to 200, and CheckSee sets it to 300 or 40.
    /// </summary>
    int fasttime;

    /// <summary>
    /// Detection triggers indexed by the direction they cover. NextTurn treats the index of a
    /// triggered one as a direction to take.
    /// </summary>
    public Trigger[] seetriggers;

    /// <summary>
    /// Speed used for this tick's movement, eased toward a target speed in Run and Attack.
    /// </summary>
    float currentspeed;

    /// <summary>
    /// Countdown that starts at 20 when the lizard touches a live LizardMen. Run applies the
    /// reversal while it equals 20, and the remaining ticks block another reversal.
    /// </summary>
    int turnaround;
    int standcount;

    DinoAttack attack;

    public fx jmpfxprefab;
    public fx jmpfxbackprefab;
    public fx rnfxprefab;
    public fx rnfxbackprefab;
    public fx wlkfxprefab;
    public fx wlkfxbackprefab;

    AudioSource source;
    public AudioClip[] sounds;

    /// <summary>
    /// One jump effect for each facing group, plus pools of five walk and run effects for front
    /// (dir 0, 1) and back (dir 2, 3) facing. An inactive entry is free for reuse.
    /// </summary>
    fx jmpfx;
    fx jmpfxback;
    fx[] rnfxs;
    fx[] rnfxsback;
    fx[] wlkfxs;
    fx[] wlkfxsback;

    SpriteRenderer shadesr;

    Animator drawa;
    Vector3 tpos;
    Vector2 tempv;

    /// <summary>
    /// Set by a poison arrow so that Draw tints cyan instead of red; cleared when the tint ends.
    /// </summary>
    bool poisoned;

    /// <summary>
    /// Fills the shared tpos field and returns it. Vector3 is a struct, so the caller gets a copy
    /// and later calls do not alter earlier results.
    /// </summary>
    Vector3 TPos(float x, float y, float z)
    {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }

    Vector2 TempV(float x, float y) { tempv.x = x; tempv.y = y; return tempv; }

    /// <summary>
    /// Overrides hp, damage and charge start speed for levels 1 to 3, then recomputes fastrunspeed.
    /// Any other level keeps the 1500 hp and the .2 fast speed from the field defaults. Example at
    /// level 2: hp 80 of 80 gives fastrunspeed = .1 + 0 * .15 = .1.
    /// </summary>
    void Difficulty()
    {
        if (Global.difficultylevel == 1)
        {
            hp = 60;
            maxhp = 60;
            attack.damage = 1;
            faststartspeed = .06f;
            SetFastSpeed();
        }
        else if (Global.difficultylevel == 2)
        {
            hp = 80;
            maxhp = 80;
            attack.damage = 3;
            faststartspeed = .1f;
            SetFastSpeed();
        }
        else if (Global.difficultylevel == 3)
        {
            hp = 80;
            maxhp = 80;
            attack.damage = 3;
            faststartspeed = .12f;
            SetFastSpeed();
        }
    }

    void Awake()
    {
        source = GetComponent<AudioSource>();

        // Spawned hit box, shown during attack frames 3 to 5. Difficulty later writes its damage,
        // so it must exist first.
        attack = Instantiate(attackprefab);
        attack.hiteveryone = true;

        fxpool = FindObjectOfType<FXPOOL>();

        gamestate = "wait";

        sr = GetComponent<SpriteRenderer>();

        // The placement position becomes spot 0 (row 0, col 0), the origin of the grid built
        // below.
        X = transform.position.x;
        Y = transform.position.y;

        // The object's own renderer is hidden and the spawned drawer shows the lizard. sr still
        // supplies the sort order that Draw copies.
        sr.color = Global.invisible;

        shade = Instantiate(shadow);
        draw = Instantiate(drawer);
        drawsr = draw.GetComponent<SpriteRenderer>();
        shadesr = shade.GetComponent<SpriteRenderer>();

        // Sort order falls as y rises (y * -60), so sprites lower on screen draw in front; y = -2
        // gives 120.
        sr.sortingOrder = (int)(transform.position.y * -60);

        shade.transform.position = transform.position;
        draw.transform.position = transform.position;

        drawa = draw.GetComponent<Animator>();
        // Speed 0 freezes playback. Draw picks each frame itself by calling Play with a normalized
        // time.
        drawa.speed = 0;

        turok = FindObjectOfType<Turok>();


        // The grid is w columns by h rows. Index i maps to column i % w and row i / w, the same
        // row * 5 + col used elsewhere, so w has to stay 5 to match.
        int w = 5;
        int h = 4;

        spots = new Vector2[w * h];
        for (int i = 0; i < w * h; i++)
        {
            int o = i % w;
            int j = i / w;


            // Each column step adds spotdist to x and spotdist * xratio to y. Each row step adds
            // spotdist to x and subtracts spotdist * xratio from y. Example: i = 7 is col 2, row
            // 1, so x = X + 7.42 + 3.71 = X + 11.13 and y ≈ Y + 4.437 - 2.219 = Y + 2.22.
            spots[i].x = X + (spotdist * o) + (spotdist * j);
            spots[i].y = Y + (spotdist * xratio * o) - (spotdist * xratio * j);
        }

        // Starts on spot 14, which is row 2, col 4, the spot Walkout also targets. Its position is
        // x = X + 14.84 + 7.42 = X + 22.26 and y ≈ Y + 8.874 - 4.437 = Y + 4.44.
        SetXY(spots[14].x, spots[14].y);

        jmpfx = Instantiate(jmpfxprefab);
        jmpfx.gameObject.SetActive(false);

        jmpfxback = Instantiate(jmpfxbackprefab);
        jmpfxback.gameObject.SetActive(false);

        // Five of each effect are spawned inactive. Run reuses the first inactive one, so at most
        // five run effects of one kind show at once.
        wlkfxs = new fx[5];
        wlkfxsback = new fx[5];
        rnfxs = new fx[5];
        rnfxsback = new fx[5];

        for (int i = 0; i < 5; i++)
        {
            wlkfxs[i] = Instantiate(wlkfxprefab);
            wlkfxs[i].gameObject.SetActive(false);
            wlkfxsback[i] = Instantiate(wlkfxbackprefab);
            wlkfxsback[i].gameObject.SetActive(false);
            rnfxs[i] = Instantiate(rnfxprefab);
            rnfxs[i].gameObject.SetActive(false);
            rnfxsback[i] = Instantiate(rnfxbackprefab);
            rnfxsback[i].gameObject.SetActive(false);
        }

        // Called last because it writes attack.damage and needs the attack object created above.
        Difficulty();
    }

    PolygonCollider2D[] collideshapes;
    /// <summary>
    /// The colliders are fetched here and read by RefreshCollide on every FixedUpdate.
    /// </summary>
    void Start()
    {
        collideshapes = GetComponents<PolygonCollider2D>();
    }

    /// <summary>
    /// The shadow, drawer, attack box and effects are separate scene objects, so they are destroyed
    /// along with the lizard. The null checks skip any that are already gone, since Unity's
    /// equality reports destroyed objects as null.
    /// </summary>
    private void OnDestroy()
    {
        Destroy(shade);
        Destroy(draw);
        if (attack != null)
            Destroy(attack.gameObject);

        if (jmpfx != null)
            Destroy(jmpfx.gameObject);
        if (jmpfxback != null)
            Destroy(jmpfxback.gameObject);


        for (int i = 0; i < wlkfxs.Length; i++)
        {
            if (wlkfxs[i] != null)
                Destroy(wlkfxs[i].gameObject);
        }
        for (int i = 0; i < wlkfxsback.Length; i++)
        {
            if (wlkfxsback[i] != null)
                Destroy(wlkfxsback[i].gameObject);
        }
        for (int i = 0; i < rnfxs.Length; i++)
        {
            if (rnfxs[i] != null)
                Destroy(rnfxs[i].gameObject);
        }
        for (int i = 0; i < rnfxsback.Length; i++)
        {
            if (rnfxsback[i] != null)
                Destroy(rnfxsback[i].gameObject);
        }
    }

    /// <summary>
    /// Enables only the collider whose index equals dir, so the hit shape follows facing. The order
    /// of the PolygonCollider2D components on the object therefore maps to directions 0 to 3.
    /// </summary>
    void RefreshCollide()
    {
        for (int i = 0; i < collideshapes.Length; i++)
        {
            if (i == dir)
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
    /// Called when a leg ends. It forgets the last sighting and moves every see trigger to the spot
    /// just reached. NextTurn runs on the following tick and calls CheckSee, so only detections
    /// registered after this move count.
    /// </summary>
    void ClearSee()
    {
        seedir = -1;
        for (int i = 0; i < seetriggers.Length; i++)
        {
            seetriggers[i].turokhit = false;
            seetriggers[i].Setpos(nextX, nextY);
        }
    }

    /// <summary>
    /// Reads every trigger except the one behind the lizard (0 and 2, 1 and 3 are opposites), so a
    /// sighting behind never sets seedir. A triggered one sets seedir to its index, and the last
    /// such index wins. It also sets fasttime to 300 when not charging, or to 40 when already
    /// charging.
    /// </summary>
    void CheckSee()
    {
        for (int i = 0; i < seetriggers.Length; i++)
        {
            if (dir == 0 && i != 2 || dir == 1 && i != 3 || dir == 2 && i != 0 || dir == 3 && i != 1)
            {
                if (seetriggers[i].turokhit)
                {
                    if (fasttime <= 0)
                    {
                        fasttime = 300;
                    }
                    else
                    {
                        fasttime = 40;
                    }
                    seedir = i;
                }
            }
        }
    }

    /// <summary>
    /// Entry leg from "start": faces direction 1 and targets row 2, col 4, the spot Awake placed it
    /// on. Run therefore reports arrival at once, and NextTurn makes the first real choice.
    /// </summary>
    void Walkout()
    {
        dir = 1;
        nextrow = 2;
        nextcol = 4;
        nextX = spots[nextrow * 5 + nextcol].x;
        nextY = spots[nextrow * 5 + nextcol].y;

        col = nextcol;
        row = nextrow;

        gamestate = "run";
    }

    /// <summary>
    /// Chooses the next direction at the spot just reached, then makes the cell one step along it
    /// the target. For each dir it handles the edge ahead first, then the side edges, then open
    /// cells. Where a branch tests seedir, a match decides; otherwise the pick is random among that
    /// branch's options. The opposite of dir is never offered, and for any row and col on the grid
    /// the offered directions stay on the 5-by-4 grid.
    /// </summary>
    void NextTurn()
    {
        CheckSee();

        // Facing row-increasing, row 3 is the wall ahead, so only sideways turns are allowed
        // there, and at the corners only one.
        if (dir == 0)
        {
            if (row == 3)
            {
                if (col == 0)
                {
                    nextdir = 3;
                }
                else if (col == 4)
                {
                    nextdir = 1;
                }
                else
                {
                    if (seedir == 3)
                    {
                        nextdir = 3;
                    }
                    else if (seedir == 1)
                    {
                        nextdir = 1;
                    }
                    else
                    {
                        // The integer Range(0, 100) returns 0 to 99, so >= 50 is an even split.
                        if (UnityEngine.Random.Range(0, 100) >= 50)
                            nextdir = 3;
                        else
                            nextdir = 1;
                    }
                }
            }
            else if (col == 0)
            {
                if (seedir == 0)
                {
                    nextdir = 0;
                }
                else if (seedir == 3)
                {
                    nextdir = 3;
                }
                else
                {
                    if (UnityEngine.Random.Range(0, 100) >= 50)
                        nextdir = 3;
                    else
                        nextdir = 0;
                }
            }
            else if (col == 4)
            {
                if (seedir == 0)
                {
                    nextdir = 0;
                }
                else
                {
                    if (seedir == 1)
                    {
                        nextdir = 1;
                    }
                    else
                    {
                        if (UnityEngine.Random.Range(0, 100) >= 50)
                            nextdir = 1;
                        else
                            nextdir = 0;
                    }
                }
            }
            else
            {
                if (seedir == 3)
                {
                    nextdir = 3;
                }
                else if (seedir == 1)
                {
                    nextdir = 1;
                }
                else if (seedir == 0)
                {
                    nextdir = 0;
                }
                else
                {
                    // Three-way split: 0 to 32 (33%), 33 to 65 (33%), 66 to 99 (34%).
                    int r = UnityEngine.Random.Range(0, 100);
                    if (r < 33)
                        nextdir = 0;
                    else if (r < 66)
                        nextdir = 1;
                    else
                        nextdir = 3;
                }
            }
        }
        else if (dir == 1)
        {
            if (col == 0)
            {
                if (row == 0)
                {
                    nextdir = 0;
                }
                else if (row == 3)
                {
                    nextdir = 2;
                }
                else
                {
                    if (seedir == 0)
                    {
                        nextdir = 0;
                    }
                    else if (seedir == 2)
                    {
                        nextdir = 2;
                    }
                    else
                    {
                        if (UnityEngine.Random.Range(0, 100) >= 50)
                            nextdir = 0;
                        else
                            nextdir = 2;
                    }
                }
            }
            else if (row == 0)
            {
                if (seedir == 0)
                {
                    nextdir = 0;
                }
                else if (seedir == 1)
                {
                    nextdir = 1;
                }
                else
                {
                    if (UnityEngine.Random.Range(0, 100) >= 50)
                        nextdir = 0;
                    else
                        nextdir = 1;
                }
            }
            else if (row == 3)
            {
                if (seedir == 1)
                {
                    nextdir = 1;
                }
                else
                {
                    if (seedir == 2)
                    {
                        nextdir = 2;
                    }
                    else
                    {
                        if (UnityEngine.Random.Range(0, 100) >= 50)
                            nextdir = 2;
                        else
                            nextdir = 1;
                    }
                }
            }
            else
            {
                if (seedir == 0)
                {
                    nextdir = 0;
                }
                else if (seedir == 2)
                {
                    nextdir = 2;
                }
                else if (seedir == 0)
                {
                    nextdir = 0;
                }
                else
                {
                    int r = UnityEngine.Random.Range(0, 100);
                    if (r < 33)
                        nextdir = 1;
                    else if (r < 66)
                        nextdir = 2;
                    else
                        nextdir = 0;
                }
            }
        }
        else if (dir == 2)
        {
            if (row == 0)
            {
                if (col == 0)
                {
                    nextdir = 3;
                }
                else if (col == 4)
                {
                    nextdir = 1;
                }
                else
                {
                    if (seedir == 3)
                    {
                        nextdir = 3;
                    }
                    else if (seedir == 1)
                    {
                        nextdir = 1;
                    }
                    else
                    {
                        if (UnityEngine.Random.Range(0, 100) >= 50)
                            nextdir = 3;
                        else
                            nextdir = 1;
                    }
                }
            }
            else if (col == 0)
            {
                if (seedir == 3)
                {
                    nextdir = 3;
                }
                else if (seedir == 2)
                {
                    nextdir = 2;
                }
                else
                {
                    if (UnityEngine.Random.Range(0, 100) >= 50)
                        nextdir = 3;
                    else
                        nextdir = 2;
                }
            }
            else if (col == 4)
            {
                if (seedir == 1)
                {
                    nextdir = 1;
                }
                else if (seedir == 2)
                {
                    nextdir = 2;
                }
                else
                {
                    if (UnityEngine.Random.Range(0, 100) >= 50)
                        nextdir = 1;
                    else
                        nextdir = 2;
                }
            }
            else
            {
                if (seedir == 1)
                {
                    nextdir = 1;
                }
                else if (seedir == 2)
                {
                    nextdir = 2;
                }
                else if (seedir == 3)
                {
                    nextdir = 3;
                }
                else
                {
                    int r = UnityEngine.Random.Range(0, 100);
                    if (r < 33)
                        nextdir = 2;
                    else if (r < 66)
                        nextdir = 1;
                    else
                        nextdir = 3;
                }
            }
        }
        else if (dir == 3)
        {
            if (col == 4)
            {
                if (row == 0)
                {
                    nextdir = 0;
                }
                else if (row == 3)
                {
                    nextdir = 2;
                }
                else
                {
                    if (seedir == 0)
                    {
                        nextdir = 0;
                    }
                    else if (seedir == 2)
                    {
                        nextdir = 2;
                    }
                    else
                    {
                        if (UnityEngine.Random.Range(0, 100) >= 50)
                            nextdir = 0;
                        else
                            nextdir = 2;
                    }
                }
            }
            else if (row == 0)
            {
                if (seedir == 0)
                {
                    nextdir = 0;
                }
                else if (seedir == 3)
                {
                    nextdir = 3;
                }
                else
                {
                    if (UnityEngine.Random.Range(0, 100) >= 50)
                        nextdir = 0;
                    else
                        nextdir = 3;
                }
            }
            else if (row == 3)
            {
                if (seedir == 2)
                {
                    nextdir = 2;
                }
                else if (seedir == 2)
                {
                    nextdir = 2;
                }
                else
                {
                    if (UnityEngine.Random.Range(0, 100) >= 50)
                        nextdir = 2;
                    else
                        nextdir = 3;
                }
            }
            else
            {
                if (seedir == 0)
                {
                    nextdir = 0;
                }
                else if (seedir == 2)
                {
                    nextdir = 2;
                }
                else if (seedir == 3)
                {
                    nextdir = 3;
                }
                else
                {
                    int r = UnityEngine.Random.Range(0, 100);
                    if (r < 33)
                        nextdir = 3;
                    else if (r < 66)
                        nextdir = 2;
                    else
                        nextdir = 0;
                }
            }
        }

        // Both branches step the target one cell along nextdir, which equals dir here. Going
        // straight returns to run. A change of direction goes through turning, which updates dir
        // when the clip ends.
        if (nextdir == dir)
        {
            if (dir == 0)
            {
                nextrow++;
            }
            else if (dir == 1)
            {
                nextcol--;
            }
            else if (dir == 2)
            {
                nextrow--;
            }
            else if (dir == 3)
            {
                nextcol++;
            }

            // The target index is row * 5 + col, matching how Awake laid out spots.
            nextX = spots[nextrow * 5 + nextcol].x;
            nextY = spots[nextrow * 5 + nextcol].y;

            col = nextcol;
            row = nextrow;

            gamestate = "run";
        }
        else
        {
            if (nextdir == 0)
            {
                nextrow++;
            }
            else if (nextdir == 1)
            {
                nextcol--;
            }
            else if (nextdir == 2)
            {
                nextrow--;
            }
            else if (nextdir == 3)
            {
                nextcol++;
            }

            nextX = spots[nextrow * 5 + nextcol].x;
            nextY = spots[nextrow * 5 + nextcol].y;

            col = nextcol;
            row = nextrow;

            gamestate = "turning";
        }
    }

    /// <summary>
    /// Advances turnframe every third tick: turncount counts 1, 2, 3 and then resets. After eight
    /// advances, 24 ticks, turnframe passes 8 and dir becomes nextdir. While still turning, offset
    /// 0, 8, 16 or 24 selects a segment of the 32-frame clip, flip mirrors it, and the body drifts
    /// .04 per tick along one axis.
    /// </summary>
    void Turning()
    {
        turning = true;
        turncount++;

        if (turncount > 2)
        {
            turncount = 0;
            turnframe++;
            if (turnframe > 8)
            {
                dir = nextdir;
                turnframe = 1;
                gamestate = "run";
            }
        }
        // Checked again because the block above may have just ended the turn; on that tick no turn
        // frame or drift is applied.
        if (gamestate == "turning")
        {
            if (dir == 0)
            {
                if (nextdir == 1)
                {
                    flip = true;
                    framenum = turnframe;
                    MoveY(-turnspeed);
                }
                else if (nextdir == 3)
                {
                    flip = false;
                    framenum = 8 + turnframe;
                    MoveX(turnspeed);
                }
            }
            else if (dir == 1)
            {
                if (nextdir == 0)
                {
                    flip = false;
                    framenum = turnframe;
                    MoveY(-turnspeed);
                }
                else if (nextdir == 2)
                {
                    flip = true;
                    framenum = 8 + turnframe;
                    MoveX(-turnspeed);
                }
            }
            else if (dir == 2)
            {
                if (nextdir == 1)
                {
                    flip = false;
                    framenum = 24 + turnframe;
                    MoveX(-turnspeed);
                }
                else if (nextdir == 3)
                {
                    flip = true;
                    framenum = 16 + turnframe;
                    MoveY(turnspeed);
                }
            }
            else if (dir == 3)
            {
                if (nextdir == 2)
                {
                    flip = false;
                    framenum = 16 + turnframe;
                    MoveY(turnspeed);
                }
                else if (nextdir == 0)
                {
                    flip = true;
                    framenum = 24 + turnframe;
                    MoveX(turnspeed);
                }
            }
        }
    }

    /// <summary>
    /// Runs one tick of the lunge. Speed decays by .01 per tick and drops to 0 once it is at or
    /// below .04. Frame 3 raises it to at least .25, so the lizard surges forward and then slides
    /// to a stop.
    /// </summary>
    void Attack()
    {
        if (currentspeed > .04f)
        {
            currentspeed -= .01f;
        }
        else
        {
            currentspeed = 0;
        }
        // When facing the grid edge, the lizard only finishes moving onto the current target.
        // Otherwise, each time the target is reached within .1 on both axes, the target moves one
        // cell further along dir. A lunge can therefore carry across several spots until speed
        // runs out or the edge is reached.
        if (dir == 0 && row == 3 || dir == 1 && col == 0 || dir == 2 && row == 0 || dir == 3 && col == 4)
        {
            if (X < nextX - currentspeed)
            {
                MoveX(currentspeed);
            }
            else if (X > nextX + currentspeed)
            {
                MoveX(-currentspeed);
            }
            else
            {
                MoveX(nextX - X);
            }

            if (Y < nextY - (currentspeed * xratio))
            {
                MoveY(currentspeed * xratio);
            }
            else if (Y > nextY + (currentspeed * xratio))
            {
                MoveY(-currentspeed * xratio);
            }
            else
            {
                MoveY(nextY - Y);
            }
        }
        else
        {
            if (X < nextX - currentspeed)
            {
                MoveX(currentspeed);
            }
            else if (X > nextX + currentspeed)
            {
                MoveX(-currentspeed);
            }
            else
            {
                MoveX(nextX - X);
            }

            if (Y < nextY - (currentspeed * xratio))
            {
                MoveY(currentspeed * xratio);
            }
            else if (Y > nextY + (currentspeed * xratio))
            {
                MoveY(-currentspeed * xratio);
            }
            else
            {
                MoveY(nextY - Y);
            }

            if (Mathf.Abs(X - nextX) < .1f && Mathf.Abs(Y - nextY) < .1f)
            {
                if (dir == 0)
                {
                    row++;
                }
                else if (dir == 1)
                {
                    col--;
                }
                else if (dir == 2)
                {
                    row--;
                }
                else if (dir == 3)
                {
                    col++;
                }
                nextcol = col;
                nextrow = row;
                nextX = spots[nextrow * 5 + nextcol].x;
                nextY = spots[nextrow * 5 + nextcol].y;
            }
        }

        attacking = true;
        attackcount++;
        // attackframe advances every sixth tick, so the whole attack, from frame 1 to 9, is eight
        // advances or 48 ticks.
        if (attackcount > 5)
        {
            attackcount = 0;
            attackframe++;
            // Frames 3 to 5 strike: the hit box is activated, reset and placed ahead of the lizard
            // on each of them.
            if (attackframe > 2 && attackframe < 6)
            {
                // Frame 3 starts the lunge with the jump sound and the speed boost. It also places
                // a dust effect 10 sort orders behind when facing front (dir 0, 1), or 10 in front
                // when facing back.
                if (attackframe == 3)
                {
                    Global.PlaySound(source, sounds[3], .3f);
                    if (dir < 2)
                    {
                        jmpfx.gameObject.SetActive(true);
                        if (dir == 0)
                        {
                            jmpfx.flip = true;
                        }
                        else
                        {
                            jmpfx.flip = false;
                        }
                        jmpfx.Reset();
                        if (dir == 0)
                        {
                            jmpfx.SetPos(X, Y, sr.sortingOrder - 10);
                        }
                        else
                        {
                            jmpfx.SetPos(X, Y, sr.sortingOrder - 10);
                        }
                    }
                    else
                    {
                        jmpfxback.gameObject.SetActive(true);
                        if (dir == 2)
                        {
                            jmpfxback.flip = true;
                        }
                        else
                        {
                            jmpfxback.flip = false;
                        }
                        jmpfxback.Reset();
                        if (dir == 2)
                        {
                            jmpfxback.SetPos(X, Y, sr.sortingOrder + 10);
                        }
                        else
                        {
                            jmpfxback.SetPos(X, Y, sr.sortingOrder + 10);
                        }
                    }
                    if (currentspeed < .25f)
                    {
                        currentspeed = .25f;
                    }
                }
                else if (attackframe == 5)
                {
                    Global.PlaySound(source, sounds[0], .6f);
                }
                attack.gameObject.SetActive(true);
                attack.Reset();
                if (dir == 0)
                {
                    attack.SetPos(X + 1.5f, Y - .8f, dir);
                }
                else if (dir == 1)
                {
                    attack.SetPos(X - 1.6f, Y - .8f, dir);
                }
                else if (dir == 2)
                {
                    attack.SetPos(X - 1.8f, Y + 1f, dir);
                }
                else if (dir == 3)
                {
                    attack.SetPos(X + 1.8f, Y + 1f, dir);
                }
            }
            else if (attackframe > 8)
            {
                // Frame 9 ends the attack: the trigger is put back ahead, the state returns to
                // run, and Run clears attacking on its next tick.
                if (dir == 0)
                {
                    flip = true;
                    attacktrigger.Setpos(X + 2.2f, Y - 2.2f * xratio);
                }
                else if (dir == 1)
                {
                    flip = false;
                    attacktrigger.Setpos(X - 2.2f, Y - 2.2f * xratio);
                }
                else if (dir == 2)
                {
                    flip = true;
                    attacktrigger.Setpos(X - 2.2f, Y + 2.2f * xratio);
                }
                else if (dir == 3)
                {
                    flip = false;
                    attacktrigger.Setpos(X + 2.2f, Y + 2.2f * xratio);
                }
                gamestate = "run";
                attackframe = 1;
            }
        }
        // Keeps the sprite mirrored to match dir while the attack lasts: directions 0 and 2 are
        // flipped, 1 and 3 are not.
        if (gamestate == "attack")
        {
            if (dir == 0)
            {
                flip = true;
            }
            else if (dir == 1)
            {
                flip = false;
            }
            else if (dir == 2)
            {
                flip = true;
            }
            else if (dir == 3)
            {
                flip = false;
            }
        }
    }

    /// <summary>
    /// Charge speed grows as health falls, from faststartspeed up to .15 more at zero hp. The float
    /// cast keeps hp / maxhp out of integer division. Example: faststartspeed .1 with hp 40 of 80
    /// gives .1 + .5 * .15 = .175.
    /// </summary>
    void SetFastSpeed()
    {
        fastrunspeed = faststartspeed + ((1 - ((float)hp / maxhp)) * .15f);
    }

    void Run()
    {

        // A reversal requested in OnTriggerEnter2D is applied on the first Run tick while the
        // counter is still 20. dir flips to its opposite and the target steps back one cell along
        // the new direction; the other 19 ticks only count down.
        if (turnaround > 0)
        {
            if (turnaround == 20)
            {
                if (dir == 0)
                {
                    dir = 2;
                    nextrow -= 1;
                    row = nextrow;
                }
                else if (dir == 1)
                {
                    dir = 3;
                    nextcol += 1;
                    col = nextcol;
                }
                else if (dir == 2)
                {
                    dir = 0;
                    nextrow += 1;
                    row = nextrow;
                }
                else if (dir == 3)
                {
                    dir = 1;
                    nextcol -= 1;
                    col = nextcol;
                }

                nextX = spots[nextrow * 5 + nextcol].x;
                nextY = spots[nextrow * 5 + nextcol].y;
            }
            turnaround--;
        }
        turning = false;
        attacking = false;
        running = true;
        // While charging, speed climbs by .01 per tick and then holds at fastrunspeed, snapping
        // down to it if a lunge left it higher. Otherwise it eases toward runspeed .03 from either
        // side. Example after an attack at .25 with no charge: it drops .01 per tick to about .04,
        // then snaps to .03.
        if (fasttime > 0)
        {
            fasttime--;
            if (currentspeed < fastrunspeed - acceleration)
            {
                currentspeed += acceleration;
            }
            else
            {
                currentspeed = fastrunspeed;
            }
        }
        else
        {
            if (currentspeed < runspeed - acceleration)
            {
                currentspeed += acceleration;
            }
            else if (currentspeed > runspeed + deceleration)
            {
                currentspeed -= deceleration;
            }
            else
            {
                currentspeed = runspeed;
            }
        }

        // Fixed offset of the dust effects from the lizard's position.
        float y = .5f;
        // Example: at runspeed .03, runcount gains .42 per tick, so a frame advances every 10
        // ticks. At .2 it gains 2.8 and advances every second tick. The reset to 0 drops any
        // excess.
        runcount += currentspeed * 14;
        if (runcount > 4)
        {
            runcount = 0;
            runframe++;

            if (runframe == 2)
            {
                Global.PlaySound(source, sounds[4], .3f);
            }
            else if (runframe == 3)
            {
                Global.PlaySound(source, sounds[5], .3f);
            }
            else if (runframe == 5)
            {
                Global.PlaySound(source, sounds[6], .3f);
            }
            else if (runframe == 6)
            {
                Global.PlaySound(source, sounds[7], .3f);
            }

            // Frames 2 and 5 are footfalls. Rumble strength is (10 - Manhattan distance to the
            // player) * .06, so a distance of 4 gives .36. While charging, one free run effect is
            // placed beside the stepping foot.
            if (runframe == 2 || runframe == 5)
            {
                Global.Rumble((10 - (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y))) * .06f, 5);

                if (fasttime > 0)
                {
                    if (dir < 2)
                    {
                        for (int i = 0; i < rnfxs.Length; i++)
                        {
                            if (!rnfxs[i].gameObject.activeSelf)
                            {
                                rnfxs[i].gameObject.SetActive(true);
                                if (dir == 0)
                                {
                                    rnfxs[i].flip = true;
                                }
                                else
                                {
                                    rnfxs[i].flip = false;
                                }
                                rnfxs[i].Reset();
                                if (dir == 0)
                                {
                                    if (runframe == 2)
                                    {
                                        rnfxs[i].SetPos(X - .5f - y, Y + y, sr.sortingOrder - 10);
                                    }
                                    else
                                    {
                                        rnfxs[i].SetPos(X + .5f - y, Y + y, sr.sortingOrder - 10);
                                    }
                                }
                                else
                                {
                                    if (runframe == 2)
                                    {
                                        rnfxs[i].SetPos(X - .5f + y, Y + y, sr.sortingOrder - 10);
                                    }
                                    else
                                    {
                                        rnfxs[i].SetPos(X + .5f + y, Y + y, sr.sortingOrder - 10);
                                    }
                                }
                                // Setting i to the length ends the loop after the first free
                                // effect; if all five are active, none is spawned.
                                i = rnfxs.Length;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < rnfxsback.Length; i++)
                        {
                            if (!rnfxsback[i].gameObject.activeSelf)
                            {
                                rnfxsback[i].gameObject.SetActive(true);
                                if (dir == 2)
                                {
                                    rnfxsback[i].flip = true;
                                }
                                else
                                {
                                    rnfxsback[i].flip = false;
                                }
                                rnfxsback[i].Reset();
                                if (dir == 3)
                                {
                                    if (runframe == 2)
                                    {
                                        rnfxsback[i].SetPos(X - .5f - y, Y - y, sr.sortingOrder + 10);
                                    }
                                    else
                                    {
                                        rnfxsback[i].SetPos(X + .5f - y, Y - y, sr.sortingOrder + 10);
                                    }
                                }
                                else
                                {
                                    if (runframe == 2)
                                    {
                                        rnfxsback[i].SetPos(X - .5f + y, Y - y, sr.sortingOrder + 10);
                                    }
                                    else
                                    {
                                        rnfxsback[i].SetPos(X + .5f + y, Y - y, sr.sortingOrder + 10);
                                    }
                                }
                                i = rnfxsback.Length;
                            }
                        }
                    }
                }
            }

            // runframe cycles 1 to 6, and Draw shows it as runframe / 7 of the run clip.
            if (runframe > 6)
            {
                runframe = 1;
            }
        }

        // Steps each axis toward the target, by currentspeed on x and currentspeed * xratio on y,
        // and snaps the last partial step. A cell spans 3.71 by about 2.22, so both axes need the
        // same number of steps and arrive together, about 124 ticks at .03.
        if (X < nextX - currentspeed)
        {
            MoveX(currentspeed);
        }
        else if (X > nextX + currentspeed)
        {
            MoveX(-currentspeed);
        }
        else
        {
            MoveX(nextX - X);
        }

        if (Y < nextY - (currentspeed * xratio))
        {
            MoveY(currentspeed * xratio);
        }
        else if (Y > nextY + (currentspeed * xratio))
        {
            MoveY(-currentspeed * xratio);
        }
        else
        {
            MoveY(nextY - Y);
        }

        // The attack trigger rides 2.2 units ahead along dir, with y scaled by xratio, so it
        // detects the player in front.
        if (dir == 0)
        {
            flip = true;
            attacktrigger.Setpos(X + 2.2f, Y - 2.2f * xratio);
        }
        else if (dir == 1)
        {
            flip = false;
            attacktrigger.Setpos(X - 2.2f, Y - 2.2f * xratio);
        }
        else if (dir == 2)
        {
            flip = true;
            attacktrigger.Setpos(X - 2.2f, Y + 2.2f * xratio);
        }
        else if (dir == 3)
        {
            flip = false;
            attacktrigger.Setpos(X + 2.2f, Y + 2.2f * xratio);
        }

        // Arrival is judged by Manhattan distance under .9, before the spot is fully reached. On
        // the same tick, arrival takes priority over starting an attack.
        if ((Mathf.Abs(X - nextX) + Mathf.Abs(Y - nextY)) < .9f)
        {
            gamestate = "nextturn";
            ClearSee();
        }
        else if (attacktrigger.touchingturok)
        {
            gamestate = "attack";
        }
    }

    /// <summary>
    /// Paused ticks skip all logic and drawing. A dead lizard only sets a death frame, 1 for front
    /// facing and 2 for back, so it stops moving. Collider choice and drawing still run on every
    /// unpaused tick.
    /// </summary>
    private void FixedUpdate()
    {
        if (!Global.gamepaused)
        {
            if (dead)
            {
                if (dir == 0)
                {
                    flip = true;
                    framenum = 1;
                }
                else if (dir == 1)
                {
                    flip = false;
                    framenum = 1;
                }
                else if (dir == 2)
                {
                    flip = true;
                    framenum = 2;
                }
                else if (dir == 3)
                {
                    flip = false;
                    framenum = 2;
                }
            }
            else
            {
                // "start" only moves on to walkout; each state method then sets the next state
                // itself.
                if (gamestate == "start")
                {
                    gamestate = "walkout";
                }
                else if (gamestate == "walkout")
                {
                    Walkout();
                }
                else if (gamestate == "nextturn")
                {
                    NextTurn();
                }
                else if (gamestate == "turning")
                {
                    Turning();
                }
                else if (gamestate == "attack")
                {
                    Attack();
                }
                else if (gamestate == "run")
                {
                    Run();
                }
            }

            RefreshCollide();

            Draw();
        }
    }

    /// <summary>
    /// Hit tint: hittime 3 tints for two ticks and 5 for four, then one tick restores white and
    /// clears poisoned.
    /// </summary>
    void Draw()
    {
        if (hittime > 0)
        {
            if (hittime > 1)
            {
                if (poisoned)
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

        // Clip priority is dead, turning, attacking, running, then standing. Turning, Attack and
        // Run set the flags, and Run clears the first two.
        if (dead)
        {
            // Each normalized time divides a frame number by a per-clip constant (3, 33, 9, 7) to
            // pick one frame of a frozen clip.
            drawa.Play("moonlizarddeath", 0, framenum / 3f);
        }
        else if (turning)
        {
            drawa.Play("moonlizardturn", 0, framenum / 33f);
        }
        else if (attacking)
        {
            if (dir >= 2)
            {
                drawa.Play("moonlizardattackback", 0, attackframe / 9f);
            }
            else
            {
                drawa.Play("moonlizardattack", 0, attackframe / 9f);
            }
        }
        else if (running)
        {
            if (dir >= 2)
            {
                drawa.Play("moonlizardrunback", 0, runframe / 7f);
            }
            else
            {
                drawa.Play("moonlizardrun", 0, runframe / 7f);
            }
        }
        else
        {
            // Standing frames advance every fifth tick and cycle 1 to 6. Only dir 3 uses the back
            // stand clip, held on one frame.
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
            if (dir > 2)
            {
                drawa.Play("moonlizardstandback", 0, 1 / 3f);
            }
            else
            {
                drawa.Play("moonlizardstand", 0, standframe / 7f);
            }
        }

        // The drawer matches the hidden sprite's depth and the shadow sits 10 orders behind. Both
        // are moved onto the lizard every tick.
        drawsr.sortingOrder = sr.sortingOrder;
        shadesr.sortingOrder = sr.sortingOrder - 10;

        draw.transform.position = transform.position;
        shade.transform.position = transform.position;
    }

    /// <summary>
    /// Moves along x and refreshes the cached X. Sort order depends only on y, so it is left alone
    /// here.
    /// </summary>
    void MoveX(float x)
    {
        transform.position = TPos(transform.position.x + x, transform.position.y, transform.position.z);
        X = transform.position.x;
    }
    /// <summary>
    /// Moves along y and recomputes the sort order from the new y before caching Y.
    /// </summary>
    void MoveY(float y)
    {
        transform.position = TPos(transform.position.x, transform.position.y + y, transform.position.z);
        sr.sortingOrder = (int)(transform.position.y * -60);
        Y = transform.position.y;
    }

    /// <summary>
    /// Places the lizard directly, updating both cached coordinates and the sort order.
    /// </summary>
    void SetXY(float x, float y)
    {
        transform.position = TPos(x, y, transform.position.z);

        X = transform.position.x;
        sr.sortingOrder = (int)(transform.position.y * -60);
        Y = transform.position.y;
    }

    /// <summary>
    /// Hides the lizard together with its drawer and shadow without destroying them.
    /// </summary>
    public void Remove()
    {
        draw.gameObject.SetActive(false);
        shade.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Reacts only while alive. Player attacks and arrows deal damage and restart a 200-tick
    /// charge; contact with another enemy can trigger a reversal.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!dead)
        {
            if (collision.gameObject.tag == "TurokAttack")
            {
                TurokAttack ta = collision.gameObject.GetComponent<TurokAttack>();
                if (!ta.hit)
                {
                    // Both branches apply the same damage. The only difference is the tint length:
                    // 3 when already charging, 5 otherwise.
                    if (fasttime > 0)
                    {

                        fxpool.Slashfx(ta.charge, X, Y + 1, sr.sortingOrder + 1);
                        {
                            // Damage equals the attack's charge. At 0 or below, hp is clamped to 0
                            // and the lizard dies with sound 1; otherwise the charge speed is
                            // recomputed for the lower health. Example at level 2, hp 80, charge
                            // 30: hp becomes 50 and fastrunspeed = .1 + .375 * .15 ≈ .156.
                            hp -= ta.charge;
                            if (hp <= 0)
                            {
                                hp = 0;
                                dead = true;
                                Global.PlaySound(source, sounds[1], .3f);
                            }
                            else
                            {
                                SetFastSpeed();
                                Global.PlaySound(source, sounds[2], .3f);
                            }
                            turok.shakecamera = 5;
                            turok.HitEnemy(ta.charge);
                            hittime = 3;
                            fasttime = 200;
                        }
                    }
                    else
                    {
                        fxpool.Slashfx(ta.charge, X, Y + 1, sr.sortingOrder + 1);
                        {
                            hp -= ta.charge;
                            if (hp <= 0)
                            {
                                hp = 0;
                                dead = true;
                                Global.PlaySound(source, sounds[1], .3f);
                            }
                            else
                            {
                                SetFastSpeed();
                                Global.PlaySound(source, sounds[2], .3f);
                            }
                            turok.shakecamera = 5;
                            turok.HitEnemy(ta.charge);
                            hittime = 5;
                            fasttime = 200;
                        }
                    }
                }
            }
            else if (collision.gameObject.tag == "Arrow")
            {
                Arrow arrow = collision.gameObject.GetComponent<Arrow>();
                // Arrows already destroyed or already hit are ignored. A counted arrow is flagged
                // destroy, hitenemy and hit, and poison switches the tint to cyan. Arrows play no
                // sound, spawn no slash effect and do not shake the camera.
                if (!arrow.destroy && !arrow.hit)
                {
                    if (fasttime > 0)
                    {
                        {
                            hp -= arrow.strength;
                            if (arrow.poison)
                            {
                                poisoned = true;
                            }
                            hittime = 3;
                            arrow.destroy = true;
                            arrow.hitenemy = true;
                            arrow.hit = true;
                            if (hp <= 0)
                            {
                                hp = 0;
                                dead = true;
                            }
                            else
                            {
                                SetFastSpeed();
                            }
                            fasttime = 200;
                        }
                    }
                    else
                    {
                        {
                            hp -= arrow.strength;
                            if (arrow.poison)
                            {
                                poisoned = true;
                            }
                            hittime = 5;
                            arrow.destroy = true;
                            arrow.hitenemy = true;
                            arrow.hit = true;
                            if (hp <= 0)
                            {
                                hp = 0;
                                dead = true;
                            }
                            else
                            {
                                SetFastSpeed();
                            }
                            fasttime = 200;
                        }
                    }
                }
            }
            else if (collision.gameObject.tag == "Enemy")
            {
                // Bumping into a live LizardMen schedules a reversal; while turnaround is still
                // counting down, further contacts are ignored.
                LizardMen lm = collision.gameObject.GetComponent<LizardMen>();
                if (!lm.dead)
                {
                    if (turnaround <= 0)
                    {
                        turnaround = 20;
                    }
                }
            }
        }
    }
}
