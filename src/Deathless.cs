/*
 * Drives a boss that moves over a four-by-four diamond of sixteen spots. It runs as a string-keyed
 * state machine: FixedUpdate advances it once per physics tick and then renders through Draw. Each
 * state method does one tick of work and writes the next value of gamestate, so the shared fields
 * row, col, dir, turndir, nextX/nextY and the frame counters carry all progress between ticks.
 * While covered, hits from TurokAttack and Arrow colliders bounce off; once uncovered they cost
 * hp, and lost hp raises run speed and the number of big jumps. The visible body, head and shadow
 * are spawned objects with frozen Animators, while this object keeps the colliders and the logical
 * position.
 */
using UnityEngine;

public class Deathless : MonoBehaviour
{
    public GameObject shadow;
    public GameObject drawer;
    public DinoAttack attackprefab;
    /// <summary>
    /// Both shockwave and shockwave2 are spawned from this prefab; the flip prefab backs
    /// shockwaveflip and shockwaveflip2, which Attack uses for dirs 0 and 2, the facings whose
    /// sprite is mirrored.
    /// </summary>
    public Shockwave waveprefab2;
    public Shockwave waveprefabflip;
   


    private Turok turok;
    private GameObject shade;
    private GameObject draw;
    private SpriteRenderer drawsr;
    private SpriteRenderer sr;
    /// <summary>
    /// These defaults only stand if Global.difficultylevel is not 1, 2 or 3, since each of those
    /// levels sets both values to 120; the ratio hp / maxhp feeds SetRunSpeed.
    /// </summary>
    public int hp = 1000;
    public int maxhp = 1000;
    /// <summary>
    /// Facing and collider index, 0 to 3: 0 steps row+1 (x up, y down), 1 steps col-1 (x and y
    /// down), 2 steps row-1 (x down, y up), 3 steps col+1 (x and y up). Dirs 2 and 3 use the back
    /// animations, and flip is true for 0 and 2.
    /// </summary>
    private int dir = 1;
    /// <summary>
    /// Name of the current state. FixedUpdate dispatches on it and each handler writes the next
    /// one; 'wait' has no branch, so until the value becomes 'start' the boss only draws, and
    /// nothing in this class writes 'start'.
    /// </summary>
    public string gamestate = "wait";

    
    /// <summary>
    /// Frame number for the turn animation (turnstartframe plus turnframe, divided by 9 in Draw)
    /// and for the covered death animation; the other animations read their own counters.
    /// </summary>
    private float framenum;

    /// <summary>
    /// Logical grid cell, with spot index row * 4 + col. Row 1, col 3 is spots[7], where Start
    /// places the body. Row becomes -1 after a leap off the grid, which Jump and Land test with row
    /// &lt; 0.
    /// </summary>
    private int row = 1;
    private int col = 3;

    /// <summary>
    /// Copies of transform.position, kept current by MoveX, MoveY and SetXY. Start reads them
    /// before moving, so the grid is laid out relative to where the object was placed.
    /// </summary>
    private float X;
    private float Y;
    /// <summary>
    /// Scales every y offset of the grid and of the run: one cell is spotdist in x and spotdist *
    /// 0.6 in y, so 3.72 across and about 2.23 up or down.
    /// </summary>
    private float xratio = 0.6f;

    private float spotdist = 3.72f;

    /// <summary>
    /// Set by OnCollisionEnter2D when a run hits Turok; Run reads it on arrival to end the chase
    /// with a roar.
    /// </summary>
    private bool hitturokwhilerunning;
    private bool dead;
    /// <summary>
    /// Ticks of hit tint left; every damaging hit sets 5 and Draw counts it down.
    /// </summary>
    private int hittime;

    /// <summary>
    /// Mirrors the sprites in Draw. During a turn it also picks the rotation sense: true steps dir
    /// up (0 to 1 to 2 to 3 to 0), false steps it down.
    /// </summary>
    private bool flip;

    private bool turning;

    private bool running;
    private float runframe = 1;
    private float runspeed = 0.15f;
    private int runcount;

    private bool attacking;

    private float attackframe = 1;
    private int attackcount;

    /// <summary>
    /// Sixteen world positions built in Start, indexed row * 4 + col.
    /// </summary>
    private Vector2[] spots;

    /// <summary>
    /// Target cell and its world point for the current run or jump; the movers step toward
    /// nextX/nextY and snap onto it once within one step.
    /// </summary>
    private int nextrow;
    private int nextcol;
    private float nextX;
    private float nextY;

    /// <summary>
    /// Turn timing: turncount counts ticks, turnframe alternates 0 and 1, and dir moves one quarter
    /// each time turnframe passes 1.
    /// </summary>
    private int turncount;
    private float turnframe;

    private int jumpcount;
    private float jumpframe;
    /// <summary>
    /// Visual height of the sprites above the ground; Draw raises only the sprites by it, and hits
    /// are taken only while it is 0.2 or less.
    /// </summary>
    private float jumpheight;
    /// <summary>
    /// Vertical speed of a jump, added to jumpheight and lowered by 0.1 each tick.
    /// </summary>
    private float jumpvel;

    private bool jumping;

    /// <summary>
    /// Ground speed of a jump along its direction; jxvel and jyvel are its absolute x and y parts.
    /// </summary>
    private float jumpspeed = 0.17f;
    private float jxvel;
    private float jyvel;

    /// <summary>
    /// Facing a turn is heading for, with the same 0 to 3 codes as dir.
    /// </summary>
    private int turndir;
    /// <summary>
    /// First frame of the turn animation for the current pair of dir and turndir.
    /// </summary>
    private int turnstartframe;

    /// <summary>
    /// True for a hop across the facing axis; Land follows it with an attack or another such hop.
    /// </summary>
    private bool sidejump;

    /// <summary>
    /// Decide counts decidewait up each tick and acts once it passes decidetime; a negative start
    /// lengthens the pause, which is how the stun is timed.
    /// </summary>
    private int decidewait;
    private int decidetime = 5;
    /// <summary>
    /// Assigned 1800 on regaining the cover but never read.
    /// </summary>
    private int cleantime = 300;

    private int roarcount;
    private float roarframe;
    private bool roaring;
    /// <summary>
    /// Set to 10 when a chase roar is chosen and lowered once per DecideTurn; Turn only starts a
    /// run while it is above 0.
    /// </summary>
    private int chasecount;
    /// <summary>
    /// Turns taken in the current chase; after the first one DecideTurn only runs straight until
    /// the grid edge.
    /// </summary>
    private int chaseturn;

    private int deadcount;
    private float deadframe = 1;
    /// <summary>
    /// While true, hits bounce off and FixedUpdate clears jumpintoblack every tick. Land sets it
    /// true after a leap off the grid; this class never sets it false.
    /// </summary>
    public bool covered = true;

    /// <summary>
    /// Side hops chained from one landing; Land allows at most three and Decide resets it.
    /// </summary>
    private int sidejumpcount;
    private FXPOOL fxpool;
    
    private bool hitwhileclean;
    
    /// <summary>
    /// Scene-assigned effects that Start hides and every landing on the grid reactivates and
    /// resets.
    /// </summary>
    public fx[] quakefx;

    
    /// <summary>
    /// Stand animation timing, shared by the standing and dizzy poses: frames 1 to 6, one every 5
    /// ticks.
    /// </summary>
    private int standcount;
    private float standframe = 1;
    /// <summary>
    /// Ticks spent in the looping part of the death; at 100 the rest of the death frames play.
    /// </summary>
    private int deadstandtime;
    /// <summary>
    /// Set when Decide stuns the boss. It steers movement toward row 0 and dir 2 so the boss ends
    /// with a leap off the grid, and it blocks direct jumps meanwhile.
    /// </summary>
    private bool jumpintoblack;
    /// <summary>
    /// Ticks waited at the edge before the leap.
    /// </summary>
    private int jumpblackcount;

    public fx deathfxprefab;
    private fx deathfx;
    public fx splasherprefab;
    private fx splasher;
    private Andar andar;
    public fx jumpfxprefab;
    private fx jumpfx;
    public fx landfxprefab;
    /// <summary>
    /// Four dust effects placed around each landing point.
    /// </summary>
    private fx[] landfxs;
    private Shockwave shockwave;
    private Shockwave shockwaveflip;
    private Shockwave shockwave2;
    private Shockwave shockwaveflip2;
    public GameObject drawheadprefab;
    private GameObject drawhead;
    /// <summary>
    /// Set by Draw when the chosen pose uses the separate head sprite; the end of Draw shows or
    /// hides the head object from it.
    /// </summary>
    private bool fronthead;
    private DinoAttack dinoattack;
    private bool dizzy;
    /// <summary>
    /// Attacks finished while uncovered; Decide stuns the boss on the third.
    /// </summary>
    private int headhitnum;
    /// <summary>
    /// Set after every attack, so Decide's next random choice becomes a direct jump unless
    /// jumpintoblack is set.
    /// </summary>
    private bool shouldjump;
    public AudioClip[] sounds;
    private AudioSource source;
    /// <summary>
    /// Decide reads and clears this flag and then starts the big jumps; this class never sets it
    /// true.
    /// </summary>
    public bool justcleaned;
    private int bigjumpnum;
    /// <summary>
    /// Big jumps per sequence, recomputed from hp in SetRunSpeed; bigjumpnum counts those already
    /// landed.
    /// </summary>
    private int numbigjumps = 1;
    private bool bigjump;
    /// <summary>
    /// Set when the big jumps end. Decide then always chooses a direct jump, Land turns toward
    /// Turok after it, and Turn goes straight into an attack; Decide clears it when the stun
    /// starts.
    /// </summary>
    private bool headslams;

   

    /// <summary>
    /// Needs at least four entries, because Awake spawns one diagonal shockwave from each of the
    /// first four.
    /// </summary>
    public Shockwave[] diagshockprefabs;
    private Shockwave[] diagshocks;

    /// <summary>
    /// Fades from 1 to 0 at the end of the death. Below 1 the head sprite is hidden, and at 0 Draw
    /// deactivates the boss.
    /// </summary>
    private float alpha = 1;

    public fx losecoverprefab;
    public fx losecoverbackprefab;
    private fx losecover;
    private fx losecoverback;
    /// <summary>
    /// Polled by FixedUpdate, which clears it and plays the cover-loss effect once through
    /// RemoveBlack.
    /// </summary>
    public bool removecover;

    /// <summary>
    /// Polygon colliders on this object. RefreshCollide enables only the one whose index equals
    /// dir, so any collider past index 3 is never enabled.
    /// </summary>
    private PolygonCollider2D[] collideshapes; 
    private SpriteRenderer drawheadsr;
    private Animator drawheada;
    private Animator drawa;

    private SpriteRenderer shadesr;
    private Vector3 tpos;

    private Color acolor = Color.white;

    /// <summary>
    /// Base run speed for the difficulty; SetRunSpeed adds the health term on top of it.
    /// </summary>
    private float startrunspeed = 0.15f;


    /// <summary>
    /// Damage a run deals to Turok on contact.
    /// </summary>
    private int rundamage = 10;
    /// <summary>
    /// Turns the hit tint cyan instead of red; Draw clears it when the tint ends.
    /// </summary>
    private bool poisoned;

    /// <summary>
    /// Fills the reused tpos field and returns it. Vector3 is a struct, so each caller receives its
    /// own copy and the field only serves as scratch space.
    /// </summary>
    Vector3 TPos(float x, float y, float z)
    {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }

    /// <summary>
    /// Same pattern as TPos for colours, using the acolor field.
    /// </summary>
    Color NColor(float nred, float ngreen, float nblue, float nalpha)
    {
        acolor.r = nred;
        acolor.g = ngreen;
        acolor.b = nblue;
        acolor.a = nalpha;
        return acolor;
    }
   

    /// <summary>
    /// Hides the boss and its body, shadow and head objects without destroying them; the effect and
    /// hitbox objects keep their state.
    /// </summary>
    public void Remove()
    {
        shade.gameObject.SetActive(false);
        draw.gameObject.SetActive(false);
        drawhead.gameObject.SetActive(false);
        gameObject.SetActive(false);
        
    }

    /// <summary>
    /// Ties speed and the big-jump count to lost health. With startrunspeed 0.2 and hp 60 of 120,
    /// runspeed = 0.2 + 0.5 * 0.07 = 0.235 and numbigjumps = (int)(1 + 2.5) = 3. Full health gives
    /// 0.2 and 1, and 0 hp gives 0.27 and 6.
    /// </summary>
    void SetRunSpeed()
    {
        runspeed = startrunspeed + (1 - (float)hp / maxhp) * 0.07f;
        numbigjumps = (int)(1 + (1 - (float)hp / maxhp) * 5);
    }

    /// <summary>
    /// Overwrites health, wait time, speeds and damage for levels 1 to 3, including the damage of
    /// the hitbox and all shockwave objects; any other level keeps the field defaults and 1000 hp.
    /// It writes to objects spawned in Awake, so it must run after Awake.
    /// </summary>
    void Difficulty()
    {
        //easy
        
        if (Global.difficultylevel == 1)
        {
            hp = 120;
            maxhp = 120;
            runspeed = 0.13f;
            ;
            dinoattack.damage = 3;
            decidetime = 15;
            startrunspeed = 0.13f;

            shockwave.damage = 10;
            shockwaveflip.damage = 10;
            shockwave2.damage = 10;
            shockwaveflip2.damage = 10;
            for (int i = 0; i < diagshocks.Length; i++)
            {
                diagshocks[i].damage = 10;
            }
            rundamage = 20;
        }

        //medium
        else if (Global.difficultylevel == 2)
        {
            hp = 120;
            maxhp = 120;
            runspeed = 0.17f;
            dinoattack.damage = 5;
            decidetime = 5;
            startrunspeed = 0.17f;

            shockwave.damage = 20;
            shockwaveflip.damage = 20;
            shockwave2.damage = 20;
            shockwaveflip2.damage = 20;
            for (int i = 0; i < diagshocks.Length; i++)
            {
                diagshocks[i].damage = 20;
            }
            rundamage = 30;
        }

        //hard
        else if (Global.difficultylevel == 3)
        {
            hp = 120;
            maxhp = 120;
            startrunspeed = 0.2f;
            runspeed = 0.2f;
            dinoattack.damage = 6;
            decidetime = 5;


            shockwave.damage = 20;
            shockwaveflip.damage = 20;
            shockwave2.damage = 20;
            shockwaveflip2.damage = 20;
            for (int i = 0; i < diagshocks.Length; i++)
            {
                diagshocks[i].damage = 20;
            }
            rundamage = 40;
        }

        // This replaces the runspeed values set just above with startrunspeed plus the health
        // term, which is 0 at full health.
        SetRunSpeed();
    }

    

   /// <summary>
   /// Spawns every helper object the boss reuses: effects, the landing and attack hitbox,
   /// shockwaves and cover-loss effects. Later code reactivates and resets these objects instead of
   /// spawning new ones; the four axis shockwaves are not hidden here.
   /// </summary>
   private void Awake()
    {
        deathfx = Instantiate(deathfxprefab);
        deathfx.gameObject.SetActive(false);
        splasher = Instantiate(splasherprefab);
        splasher.gameObject.SetActive(false);
        jumpfx = Instantiate(jumpfxprefab);
        jumpfx.gameObject.SetActive(false);
        landfxs = new fx[4];
        for (int i = 0; i < landfxs.Length; i++)
        {
            landfxs[i] = Instantiate(landfxprefab);
            // The first two dust effects are mirrored and the other two are not; Jump spreads all
            // four around the landing point.
            if (i < 2)
            {
                landfxs[i].flip = true;
            }
            landfxs[i].gameObject.SetActive(false);
        }

        shockwave = Instantiate(waveprefab2);
        shockwaveflip = Instantiate(waveprefabflip);
        shockwave2 = Instantiate(waveprefab2);
        shockwaveflip2 = Instantiate(waveprefabflip);
        dinoattack = Instantiate(attackprefab);

        dinoattack.gameObject.SetActive(false);

      
        diagshocks = new Shockwave[4];
        // Loops a fixed four times, so diagshockprefabs needs at least four entries.
        for (int i = 0; i < 4; i++)
        {
            diagshocks[i] = Instantiate(diagshockprefabs[i]);
            diagshocks[i].gameObject.SetActive(false);
        }

        losecover = Instantiate(losecoverprefab);
        losecoverback = Instantiate(losecoverbackprefab);
        losecover.gameObject.SetActive(false);
        losecoverback.gameObject.SetActive(false);
    }

    /// <summary>
    /// Gathers components and scene objects, spawns the body, head and shadow sprites, lays out the
    /// grid around the placed position, moves to spots[7] and applies the difficulty last.
    /// </summary>
    void Start()
    {
        source = GetComponent<AudioSource>();
        collideshapes = GetComponents<PolygonCollider2D>();
        fxpool = FindObjectOfType<FXPOOL>();
        gamestate = "wait";
        sr = GetComponent<SpriteRenderer>();
        andar = FindObjectOfType<Andar>();
        X = transform.position.x;
        Y = transform.position.y;
        // The object's own renderer gets Global.invisible as its colour; what shows is the spawned
        // draw object, which Draw keeps aligned with this transform.
        sr.color = Global.invisible;

        

        shade = Instantiate(shadow);
        shadesr = shade.GetComponent<SpriteRenderer>();
        draw = Instantiate(drawer);
        drawsr = draw.GetComponent<SpriteRenderer>();

        drawhead = Instantiate(drawheadprefab);
        drawheadsr = drawhead.GetComponent<SpriteRenderer>();

        // Lower y gives a higher sorting order, so things lower on screen draw in front; MoveY
        // adds 40 to the same formula.
        sr.sortingOrder = (int)(transform.position.y * -60);

        shade.transform.position = transform.position;
        draw.transform.position = transform.position;

        drawa = draw.GetComponent<Animator>();
        drawheada = drawhead.GetComponent<Animator>();

        // Speed 0 keeps both Animators from advancing on their own; Draw picks each frame with
        // Play and a normalized time.
        drawa.speed = 0;
        drawheada.speed = 0;

        turok = FindObjectOfType<Turok>();
        // Spot row * 4 + col lies at (X + spotdist * (row + col), Y + spotdist * xratio * (col -
        // row)). A column step goes right and up, a row step right and down. spots[0] is the
        // placed point, spots[15] is 6 * spotdist to its right, and spots[5] (row 1, col 1) is at
        // X + 7.44, Y.
        spots = new Vector2[16];
        spots[0].x = X;
        spots[0].y = Y;
        spots[1].x = X+ spotdist;
        spots[1].y = Y+ spotdist * xratio;
        spots[2].x = X + spotdist * 2;
        spots[2].y = Y + spotdist * 2 * xratio;
        spots[3].x = X + spotdist * 3;
        spots[3].y = Y + spotdist * 3 * xratio;
        spots[4].x = X + spotdist * 1;
        spots[4].y = Y - spotdist * 1 * xratio;
        spots[5].x = X + spotdist * 2;
        spots[5].y = Y+0;
        spots[6].x = X + spotdist * 3;
        spots[6].y = Y + spotdist * 1 * xratio;
        spots[7].x = X + spotdist * 4;
        spots[7].y = Y + spotdist * 2 * xratio;
        spots[8].x = X + spotdist * 2;
        spots[8].y = Y-spotdist*2 * xratio;
        spots[9].x = X + spotdist * 3;
        spots[9].y = Y-spotdist * 1 * xratio;
        spots[10].x = X + spotdist * 4;
        spots[10].y = Y+0;
        spots[11].x = X + spotdist * 5;
        spots[11].y = Y + spotdist * 1 * xratio;
        spots[12].x = X + spotdist * 3;
        spots[12].y = Y - spotdist * 3 * xratio;
        spots[13].x = X + spotdist * 4;
        spots[13].y = Y - spotdist * 2 * xratio;
        spots[14].x = X + spotdist * 5;
        spots[14].y = Y - spotdist * 1 * xratio;
        spots[15].x = X + spotdist * 6;
        spots[15].y = Y+0;

        // Matches the initial row 1, col 3.
        SetXY(spots[7].x,spots[7].y);


        
        for (int i = 0; i < quakefx.Length; i++)
        {
            quakefx[i].Depth();
            quakefx[i].SetAlpha(0.4f);
            quakefx[i].gameObject.SetActive(false);
        }

        // Runs after Awake has spawned the objects whose damage it sets.
        Difficulty();


    }



    /// <summary>
    /// Destroys the spawned sprite, effect, shockwave and hitbox objects. They were instantiated as
    /// separate objects and would otherwise outlive the boss; the scene-assigned quakefx are left
    /// alone.
    /// </summary>
    private void OnDestroy()
    {
        Destroy(shade);
        Destroy(draw);
        Destroy(drawhead);
        if (deathfx != null)
        {
            Destroy(deathfx.gameObject);
        }
        if (splasher != null)
        {
            Destroy(splasher.gameObject);
        }
        if (jumpfx != null)
        {
            Destroy(jumpfx.gameObject);
        }
        for (int i = 0; i < landfxs.Length; i++)
        {
            if (landfxs[i] != null)
            {
                Destroy(landfxs[i].gameObject);
            }
        }
        if (shockwave != null)
        {
            Destroy(shockwave.gameObject);
        }
        if (shockwave2 != null)
        {
            Destroy(shockwave2.gameObject);
        }
        if (shockwaveflip != null)
        {
            Destroy(shockwaveflip.gameObject);
        }
        if (shockwaveflip2 != null)
        {
            Destroy(shockwaveflip2.gameObject);
        }
        for (int i = 0; i < diagshocks.Length; i++)
        {
            if (diagshocks[i] != null)
            {
                Destroy(diagshocks[i].gameObject);
            }
        }
        if (losecover != null)
        {
            Destroy(losecover.gameObject);
        }
        if (losecoverback != null)
        {
            Destroy(losecoverback.gameObject);
        }
        if (dinoattack != null)
        {
            Destroy(dinoattack.gameObject);
        }

    }

    /// <summary>
    /// Only the collider for the current facing stays enabled, so each facing has its own outline.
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
    /// One tick of the quick turn back to dir 0 after a leap off the grid. It uses the same frame
    /// table as Turn, but advances a quarter every 8 ticks (turncount passes 3 twice) instead of
    /// every 14, and hands over to 'roar' on arrival. From dir 2 the table gives flip false, so dir
    /// goes 2 to 1 after 8 ticks, then 1 to 0 after 8 more.
    /// </summary>
    void TurnBack()
    {
        if (dir == turndir)
        {
            gamestate = "roar";
        }
        else
        {
            turning = true;
            // Picks the rotation sense for each pair. A half turn keeps one sense: from 1 to 3 it
            // goes down through 0, from 0 to 2 up through 1, from 3 to 1 up through 0, and from 2
            // to 0 down through 1. turnstartframe names the two animation frames for the current
            // quarter.
            if ((dir == 1 && (turndir == 0 || turndir == 3)))
            {
                turnstartframe = 1;
                flip = false;
            }
            else if ((dir == 1))
            {
                turnstartframe = 3;
                flip = true;
            }
            else if ((dir == 0 && turndir == 3))
            {
                turnstartframe = 3;
                flip = false;
            }
            else if ((dir == 0))
            {
                turnstartframe = 1;
                flip = true;
            }
            else if ((dir == 3 && turndir == 2))
            {
                turnstartframe = 5;
                flip = false;
            }

            else if ((dir == 3))
            {
                turnstartframe = 7;
                flip = true;
            }
            else if ((dir == 2 && (turndir == 1 || turndir == 0)))
            {
                turnstartframe = 7;
                flip = false;
            }
            else if ((dir == 2))
            {
                turnstartframe = 5;
                flip = true;
            }
            // framenum alternates between turnstartframe and the frame after it; Draw divides it
            // by 9.
            framenum = turnstartframe + turnframe;
            turncount++;
            if (turncount > 3)
            {
                turncount = 0;
                turnframe++;
                if (turnframe > 1)
                {
                    turnframe = 0;
                    if (flip == true)
                    {
                        dir++;
                        if (dir > 3)
                        {
                            dir = 0;
                        }
                    }
                    else
                    {
                        dir--;
                        if (dir < 0)
                        {
                            dir = 3;
                        }
                    }
                    // The table is read again after each quarter step, because a half turn changes
                    // the pair of dir and turndir halfway through.
                    if (dir == turndir)
                    {
                        gamestate = "roar";
                    }
                    else
                    {
                        if ((dir == 1 && (turndir == 0 || turndir == 3)))
                        {
                            turnstartframe = 1;
                            flip = false;
                        }
                        else if ((dir == 1))
                        {
                            turnstartframe = 3;
                            flip = true;
                        }
                        else if ((dir == 0 && turndir == 3))
                        {
                            turnstartframe = 3;
                            flip = false;
                        }
                        else if ((dir == 0))
                        {
                            turnstartframe = 1;
                            flip = true;
                        }
                        else if ((dir == 3 && turndir == 2))
                        {
                            turnstartframe = 5;
                            flip = false;
                        }

                        else if ((dir == 3))
                        {
                            turnstartframe = 7;
                            flip = true;
                        }
                        else if ((dir == 2 && (turndir == 1 || turndir == 0)))
                        {
                            turnstartframe = 7;
                            flip = false;
                        }
                        else if ((dir == 2))
                        {
                            turnstartframe = 5;
                            flip = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays the death. A boss facing away first turns to a front facing, then loops its first
    /// death frames for a while, then plays the rest of the fall and fades out.
    /// </summary>
    void Dead()
    {
        // Aiming at turndir 1 from dir 2 is one step down to 1. From dir 3 the table picks flip
        // true, so dir wraps to 0, which also ends this branch, since dir 0 or 1 is enough.
        if (dir > 1)
        {
            turndir = 1;
            turning = true;
            if ((dir == 1 && (turndir == 0 || turndir == 3)))
            {
                turnstartframe = 1;
                flip = false;
            }
            else if ((dir == 1))
            {
                turnstartframe = 3;
                flip = true;
            }
            else if ((dir == 0 && turndir == 3))
            {
                turnstartframe = 3;
                flip = false;
            }
            else if ((dir == 0))
            {
                turnstartframe = 1;
                flip = true;
            }
            else if ((dir == 3 && turndir == 2))
            {
                turnstartframe = 5;
                flip = false;
            }

            else if ((dir == 3))
            {
                turnstartframe = 7;
                flip = true;
            }
            else if ((dir == 2 && (turndir == 1 || turndir == 0)))
            {
                turnstartframe = 7;
                flip = false;
            }
            else if ((dir == 2))
            {
                turnstartframe = 5;
                flip = true;
            }
            framenum = turnstartframe + turnframe;
            turncount++;
            // Same 14-tick quarter step as Turn.
            if (turncount > 6)
            {
                turncount = 0;
                turnframe++;
                if (turnframe > 1)
                {
                    turnframe = 0;
                    if (flip == true)
                    {
                        dir++;
                        if (dir > 3)
                        {
                            dir = 0;
                        }
                    }
                    else
                    {
                        dir--;
                        if (dir < 0)
                        {
                            dir = 3;
                        }
                    }
                    if ((dir == 1 && (turndir == 0 || turndir == 3)))
                    {
                        turnstartframe = 1;
                        flip = false;
                    }
                    else if ((dir == 1))
                    {
                        turnstartframe = 3;
                        flip = true;
                    }
                    else if ((dir == 0 && turndir == 3))
                    {
                        turnstartframe = 3;
                        flip = false;
                    }
                    else if ((dir == 0))
                    {
                        turnstartframe = 1;
                        flip = true;
                    }
                    else if ((dir == 3 && turndir == 2))
                    {
                        turnstartframe = 5;
                        flip = false;
                    }

                    else if ((dir == 3))
                    {
                        turnstartframe = 7;
                        flip = true;
                    }
                    else if ((dir == 2 && (turndir == 1 || turndir == 0)))
                    {
                        turnstartframe = 7;
                        flip = false;
                    }
                    else if ((dir == 2))
                    {
                        turnstartframe = 5;
                        flip = true;
                    }
                }
            }
        }
        else
        {
            if (dir == 1)
            {
                flip = false;
            }
            else
            {
                flip = true;
            }
            turning = false;

            // deadframe advances every 6 ticks. Until deadstandtime reaches 100 it wraps from 4
            // back to 0, so frames 0 to 3 loop. After that it runs on to 9, and only then does it
            // reach frames 5 and 6, where the tag is cleared and the death sound and effect start.
            if (deadframe < 9)
            {
                deadstandtime++;
                deadcount++;
                if (deadcount > 5)
                {
                    deadcount = 0;
                    deadframe++;
                    if (deadframe == 5)
                    {
                        gameObject.tag = "Untagged";
                    }
                    if (deadframe == 6)
                    {
                        Global.PlaySound(source, sounds[1], 0.4f);
                        deathfx.gameObject.SetActive(true);
                        deathfx.flip = flip;
                        deathfx.Reset();
                        deathfx.SetPos(X, Y, sr.sortingOrder + 5);
                    }
                    if (deadstandtime < 100 && deadframe >3)
                    {
                        deadframe = 0;
                    }
                }
            }

            else
            {
                // Once frame 9 is reached, alpha drops 0.004 per tick, so the fade from 1 to 0
                // takes 250 ticks before Draw deactivates the boss.
                if (alpha > 0)
                {
                    shade.gameObject.SetActive(false);
                    alpha -= 0.004f;
                    if (alpha <= 0)
                    {
                        alpha = 0;
                        
                    }
                }

            }
        }
    }

    /// <summary>
    /// Clears every action flag, so Draw shows a standing or dizzy pose, and waits out decidetime
    /// before choosing; at decidetime 5 it acts on the sixth tick. A pending justcleaned comes
    /// first and starts the big jumps, then headslams forces a direct jump, and otherwise a random
    /// roll decides.
    /// </summary>
    void Decide()
    {
        attacking = false;
        turning = false;
        running = false;
        jumping = false;
        // The third attack finished while uncovered stuns the boss. The wait restarts at -180, so
        // about 186 ticks pass at decidetime 5, dizzy shows meanwhile, the big-jump cycle ends,
        // and jumpintoblack makes later moves head for the leap off the grid.
        if (!covered && headhitnum > 2)
        {
            decidewait = -180;
            headhitnum = 0;
            dizzy = true;
            Global.PlaySound(source, sounds[2], 0.4f);
            headslams = false;
            jumpintoblack = true;
        }
        decidewait++;
        if (decidewait > decidetime)
        {
            dizzy = false;
            decidewait = 0;
            attacking = false;
            running = false;
            sidejumpcount = 0;
            jumping = false;
            if (justcleaned)
            {
                justcleaned = false;
                gamestate = "beforebigjump";
                bigjumpnum = 0;

            }
            else if (headslams)
            {
                gamestate = "directjump";
            }
            else
            {
                // num is 0 to 99. On the four middle cells (rows and cols 1 and 2) the split is
                // 60% direct jump and 40% chase roar; elsewhere it is 10% jump, 30% roar and 60%
                // turn toward Turok. shouldjump forces the jump, and jumpintoblack blocks it:
                // every middle roll then becomes a roar, and at the edge a roll of 90 or more
                // becomes one.
                int num = Random.Range(0, 100);
                if ((row == 1 || row == 2) && (col == 1 || col == 2))
                {
                    if ((num >= 40 || shouldjump) && !jumpintoblack)
                    {
                        gamestate = "directjump";
                        shouldjump = false;
                    }
                    else
                    {
                        gamestate = "roar";
                        // A chase starts with a count of 10 and no turns taken; the flag for
                        // hitting Turok is cleared so a fresh contact can end it.
                        chasecount = 10;
                        hitturokwhilerunning = false;
                        chaseturn = 0;
                    }
                }
                else
                {
                    if ((num >= 90 || shouldjump) && !jumpintoblack)
                    {
                        gamestate = "directjump";
                        shouldjump = false;
                    }
                    else if (num >= 60)
                    {
                        gamestate = "roar";
                        chasecount = 10;
                        hitturokwhilerunning = false;
                        chaseturn = 0;
                    }
                    else
                    {
                        gamestate = "startturn";
                    }

                }
            }
        }
        if (dir == 1)
        {
            flip = false;
        }
        else if (dir == 0)
        {
            flip = true;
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

    /// <summary>
    /// Plans one cell of a chase. After the chase has turned once, it runs straight until facing
    /// the grid edge. Before that, it aims at the spot nearest Turok (or at row 0 in the same
    /// column while jumpintoblack is set) and picks a turndir. row and col change at once, before
    /// any turn or run has moved the body.
    /// </summary>
    void DecideTurn()
    {
        
        roaring = false;
        // Counts down once per planned cell; Turn reads it when a turn finishes.
        chasecount--;
        if (chaseturn >0)
        {
            //if facing a wall turn again
            if (dir == 0 && row == 3 || dir == 1 && col == 0 || dir == 2 && row == 0 || dir == 3 && col ==3)
            {
                chaseturn = 0;
                chasecount = 0;
                gamestate = "decide";
                // A stunned boss facing dir 2 on row 0 stands at the edge it leaps from, so it
                // waits for the leap instead of deciding again.
                if (jumpintoblack && dir == 2 && row == 0)
                {
                    gamestate = "beforejumpintoblack";
                    running = false;
                }

            }
            else
            {
                turndir = dir;
                if (turndir == 0)
                {
                    row++;
                }
                else if (turndir == 1)
                {
                    col--;
                }
                else if (turndir == 2)
                {
                    row--;
                }
                else if (turndir == 3)
                {
                    col++;
                }
                nextcol = col;
                nextrow = row;
                int spotnum = nextrow * 4 + nextcol;
                nextX = spots[spotnum].x;
                nextY = spots[spotnum].y;
                gamestate = "run";

            }

        }
        else
        {

            if (jumpintoblack)
            {
                nextrow = 0;
                nextcol = col;
            }
            else
            {
                // Nearest spot by Manhattan distance |dx| + |dy|, starting from a bound of 100. If
                // Turok is farther than that from every spot, spot 0 is used, and the strict test
                // keeps the lower index on ties.
                float closest = 100;
                int closestspot = 0;
                for (int i = 0; i < spots.Length; i++)
                {
                    if (Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y) < closest)
                    {
                        closest = Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y);
                        closestspot = i;
                    }
                }
                // Turns the spot index back into a cell: spot 9 gives col 1, row 2.
                nextcol = closestspot % 4;
                nextrow = closestspot / 4;
            }
            // For each facing, the boss keeps going if the target lies ahead on the facing axis,
            // reverses if it is behind on the same line, and picks a random side at the edge;
            // otherwise it turns toward the target's side. Example: dir 1 at row 1, col 2 with
            // Turok nearest spot 9 (row 2, col 1). The rows differ and col 2 > 1, so turndir stays
            // 1, col becomes 1 and the run goes to spot 5.
            if (dir == 0)
            {
                if (nextcol == col)
                {
                    if (nextrow < row)
                    {
                        turndir = 2;
                    }
                    else if (row < 3)
                    {
                        turndir = dir;
                    }
                    else
                    {
                        if (Random.Range(0, 100) >= 50)
                        {
                            turndir = 3;
                        }
                        else
                        {
                            turndir = 1;
                        }
                    }

                }
                else if (row < nextrow)
                {
                    turndir = dir;
                }
                else if (nextcol > col)
                {
                    turndir = 3;
                }
                else if (nextcol < col)
                {
                    turndir = 1;
                }
            }
            else if (dir == 1)
            {
                if (nextrow == row)
                {
                    if (nextcol > col)
                    {
                        turndir = 3;
                    }
                    else if (col > 0)
                    {
                        turndir = dir;
                    }
                    else
                    {
                        if (Random.Range(0, 100) >= 50)
                        {
                            turndir = 0;
                        }
                        else
                        {
                            turndir = 2;
                        }
                    }
                }
                else if (col > nextcol)
                {
                    turndir = dir;
                }
                else if (nextrow > row)
                {
                    turndir = 0;
                }
                else if (nextrow < row)
                {
                    turndir = 2;
                }
            }
            else if (dir == 2)
            {
                if (nextcol == col)
                {
                    if (nextrow > row)
                    {
                        turndir = 0;
                    }
                    else if (row > 0)
                    {
                        turndir = dir;
                    }
                    else
                    {
                        if (Random.Range(0, 100) >= 50)
                        {
                            turndir = 3;
                        }
                        else
                        {
                            turndir = 1;
                        }
                    }
                }
                else if (row > nextrow)
                {
                    turndir = dir;
                }
                else if (nextcol > col)
                {
                    turndir = 3;
                }
                else if (nextcol < col)
                {
                    turndir = 1;
                }
            }
            else if (dir == 3)
            {
                if (nextrow == row)
                {
                    if (nextcol < col)
                    {
                        turndir = 1;
                    }
                    else if (col < 3)
                    {
                        turndir = dir;
                    }
                    else
                    {
                        if (Random.Range(0, 100) >= 50)
                        {
                            turndir = 0;
                        }
                        else
                        {
                            turndir = 2;
                        }
                    }
                }
                else if (col < nextcol)
                {
                    turndir = dir;
                }
                else if (nextrow > row)
                {
                    turndir = 0;
                }
                else if (nextrow < row)
                {
                    turndir = 2;
                }
            }

            // A stunned boss on row 0 always aims for dir 2, the facing its leap needs.
            if (jumpintoblack && row == 0)
            {
                turndir = 2;
            }

            // Any turn marks the chase as turned, so later planning only runs straight.
            if (turndir != dir)
            {
                chaseturn++;
            }
            if (turndir == 0)
            {
                row++;
            }
            else if (turndir == 1)
            {
                col--;
            }
            else if (turndir == 2)
            {
                row--;
            }
            else if (turndir == 3)
            {
                col++;
            }
            // The clamp keeps the index in range when turndir points off the grid. For example,
            // turndir 2 on row 0 gives row -1, which is clamped back to 0, so the target is the
            // current spot and the run ends on its first tick.
            if (row > 3)
            {
                row = 3;
            }
            else if (row < 0)
            {
                row = 0;
            }
            if (col > 3)
            {
                col = 3;
            }
            else if (col < 0)
            {
                col = 0;
            }
            nextcol = col;
            nextrow = row;
            int spotnum = nextrow * 4 + nextcol;
            nextX = spots[spotnum].x;
            nextY = spots[spotnum].y;
            // row and col already name the new cell, so after a turn the run still has to cover
            // the distance from the old spot.
            if (turndir == dir)
            {
                gamestate = "run";
            }
            else
            {
                gamestate = "turn";
            }
        }
    }

    /// <summary>
    /// Plays frames 1 to 6 of the roar, one every 5 ticks, with sound and rumble on frame 2, then
    /// hands over to 'decideturn'. roarframe is reset to 1 on exit, so later roars start from frame
    /// 1.
    /// </summary>
    void Roar()
    {
        turning = false;
        roaring = true;
        roarcount++;
        if (roarcount > 4)
        {
            roarcount = 0;
            roarframe++;
            if (roarframe == 2)
            {
                Global.PlaySound(source, sounds[6], 0.4f);
                Global.Rumble(1, 16);
            }
            if (roarframe > 6)
            {
                roarframe = 1;
                gamestate = "decideturn";
            }
        }
        if (gamestate == "roar")
        {
            if (dir == 1)
            {
                flip = false;
                framenum = 1 + roarframe;
            }
            else if (dir == 0)
            {
                flip = true;
                framenum = 1 + roarframe;
            }
            else if (dir == 2)
            {
                flip = true;
                framenum = 3 + roarframe;
            }
            else if (dir == 3)
            {
                flip = false;
                framenum = 3 + roarframe;
            }
        }
    }

    /// <summary>
    /// Plans a one-cell hop across the facing axis toward Turok. It first moves at most one cell on
    /// each axis toward Turok's nearest spot, then undoes the part along the facing axis (row for
    /// dirs 0 and 2, col for 1 and 3). Example: dir 0 at row 1, col 1 with Turok nearest spot 11
    /// (row 2, col 3) gives row 2, col 2; the row goes back to 1, so the hop lands on spot 6.
    /// </summary>
    void BeforeSideJump()
    {
        float closest = 100;
        int closestspot = 0;
        //find what spot player is closest to
        for (int i = 0; i < spots.Length; i++)
        {
            if (Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y) < closest)
            {
                closest = Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y);
                closestspot = i;
            }
        }

        nextrow = closestspot / 4;
        nextcol = closestspot % 4;
        //if turok is to the right, will move right
        if (nextcol > col)
        {
            nextcol = col + 1;
        }
        //if turok is to left, will move left
        else if (nextcol < col)
        {
            nextcol = col - 1;
        }
        //if turok is above, will move up
        if (nextrow > row)
        {
            nextrow = row + 1;
        }
        //if turok is below, will move down
        else if (nextrow < row)
        {
            nextrow = row - 1;
        }
        if (dir == 0)
        {
            nextrow = row;
        }
        else if (dir == 1)
        {
            nextcol = col;
        }
        else if (dir == 2)
        {
            nextrow = row;
        }
        else if (dir == 3)
        {
            nextcol = col;
        }
        sidejump = true;
        int spotnum = nextrow * 4 + nextcol;
        nextX = spots[spotnum].x;
        nextY = spots[spotnum].y;
        gamestate = "beforejump";
        // Launch speed for a normal jump; BeforeBigJump uses 1.2.
        jumpvel = 0.7f;

        // The ground speed is split along the normalized direction, so the hop moves at jumpspeed
        // overall. Spot 5 to spot 6 is (3.72, 2.23), normalized (0.857, 0.514), so jxvel is about
        // 0.146 and jyvel about 0.087.
        Vector2 jumpv;
        jumpv.x = nextX - X;
        jumpv.y = nextY - Y;
        jumpv.Normalize();

        jxvel = Mathf.Abs(jumpv.x) * jumpspeed;
        jyvel = Mathf.Abs(jumpv.y) * jumpspeed;
        // When Turok is in line with the facing there is no sideways cell, so the boss attacks
        // where it stands instead of hopping.
        if (col == nextcol && row == nextrow)
        {
            
            gamestate = "attack";
            attackframe = 1;
            sidejump = false;
        }
        col = nextcol;
        row = nextrow;
    }

    /// <summary>
    /// One tick of a normal turn toward turndir, advancing a quarter every 14 ticks (turncount
    /// passes 6 twice). On arrival it picks what follows: an attack during head slams, a run while
    /// the chase count lasts, otherwise a side hop, or a fresh chase roar while still covered or
    /// heading for the leap.
    /// </summary>
    void Turn()
    {
        
        if (dir == turndir)
        {
            if (headslams)
            {
                gamestate = "attack";
                attackframe = 1;
            }
            else if (chasecount > 0)
            {
                gamestate = "run";
            }
            else
            {
                gamestate = "beforesidejump";
                if (covered || jumpintoblack)
                {
                    gamestate = "roar";
                    chasecount = 10;
                    hitturokwhilerunning = false;
                    chaseturn = 0;
                }
                
            }
        }
        else
        {
            turning = true;
            if ((dir == 1 && (turndir == 0 || turndir == 3)))
            {
                turnstartframe = 1;
                flip = false;
            }
            else if ((dir == 1))
            {
                turnstartframe = 3;
                flip = true;
            }
            else if ((dir == 0 && turndir == 3))
            {
                turnstartframe = 3;
                flip = false;
            }
            else if ((dir == 0))
            {
                turnstartframe = 1;
                flip = true;
            }
            else if ((dir == 3 && turndir == 2))
            {
                turnstartframe = 5;
                flip = false;
            }

            else if ((dir == 3))
            {
                turnstartframe = 7;
                flip = true;
            }
            else if ((dir == 2 && (turndir == 1 || turndir == 0)))
            {
                turnstartframe = 7;
                flip = false;
            }
            else if ((dir == 2))
            {
                turnstartframe = 5;
                flip = true;
            }
            framenum = turnstartframe + turnframe;
            turncount++;
            // Fourteen ticks per quarter: turnframe goes 0, 1, then wraps and dir moves.
            if (turncount > 6)
            {
                turncount = 0;
                turnframe++;
                if (turnframe > 1)
                {
                    turnframe = 0;
                    if (flip == true)
                    {
                        dir++;
                        if (dir > 3)
                        {
                            dir = 0;
                        }
                    }
                    else
                    {
                        dir--;
                        if (dir < 0)
                        {
                            dir = 3;
                        }
                    }
                    if (dir == turndir)
                    {
                        if (headslams)
                        {
                            gamestate = "attack";
                            attackframe = 1;
                        }
                        else if (chasecount > 0)
                        {
                            gamestate = "run";
                        }
                        else
                        {
                            
                            gamestate = "beforesidejump";
                            if (covered || jumpintoblack)
                            {
                                gamestate = "roar";
                                chasecount = 10;
                                hitturokwhilerunning = false;
                                chaseturn = 0;
                            }
                            
                            
                            
                        }
                    }
                    else
                    {
                        if ((dir == 1 && (turndir == 0 || turndir == 3)))
                        {
                            turnstartframe = 1;
                            flip = false;
                        }
                        else if ((dir == 1))
                        {
                            turnstartframe = 3;
                            flip = true;
                        }
                        else if ((dir == 0 && turndir == 3))
                        {
                            turnstartframe = 3;
                            flip = false;
                        }
                        else if ((dir == 0))
                        {
                            turnstartframe = 1;
                            flip = true;
                        }
                        else if ((dir == 3 && turndir == 2))
                        {
                            turnstartframe = 5;
                            flip = false;
                        }

                        else if ((dir == 3))
                        {
                            turnstartframe = 7;
                            flip = true;
                        }
                        else if ((dir == 2 && (turndir == 1 || turndir == 0)))
                        {
                            turnstartframe = 7;
                            flip = false;
                        }
                        else if ((dir == 2))
                        {
                            turnstartframe = 5;
                            flip = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plans a jump of at most one cell on each axis toward the spot nearest Turok, so it can cross
    /// both axes at once. From row 1, col 1 toward row 3, col 3 it lands on row 2, col 2. If Turok
    /// is nearest the current spot, the jump lands where it started.
    /// </summary>
    void DirectJump()
    {
        float closest = 100;
        int closestspot = 0;
        //find what spot player is closest to
        for (int i = 0; i < spots.Length; i++)
        {
            if (Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y) < closest)
            {
                closest = Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y);
                closestspot = i;
            }
        }

        nextrow = closestspot / 4;
        nextcol = closestspot % 4;
        //if turok is to the right, will move right
        if (nextcol > col)
        {
            nextcol = col + 1;
        }
        //if turok is to left, will move left
        else if (nextcol < col)
        {
            nextcol = col - 1;
        }
        //if turok is above, will move up
        if (nextrow > row)
        {
            nextrow = row + 1;
        }
        //if turok is below, will move down
        else if (nextrow < row)
        {
            nextrow = row - 1;
        }
        int spotnum = nextrow * 4 + nextcol;
        nextX = spots[spotnum].x;
        nextY = spots[spotnum].y;

        col = nextcol;
        row = nextrow;

        gamestate = "beforejump";
        jumpvel = 0.7f;

        Vector2 jumpv;
        jumpv.x = nextX - X;
        jumpv.y = nextY - Y;
        jumpv.Normalize();

        jxvel = Mathf.Abs(jumpv.x) * jumpspeed;
        jyvel = Mathf.Abs(jumpv.y) * jumpspeed;
    }

    /// <summary>
    /// Crouch before take-off: jumpframe steps every 5 ticks, and after frame 5 the jump starts
    /// with sound and dust. At that point every collider becomes a trigger, so the body no longer
    /// collides solidly while airborne.
    /// </summary>
    void BeforeJump()
    {
        jumping = true;
        turning = false;
        jumpcount++;
        // For a big jump, frame 2 is held until jumpcount passes 26, a wind-up of 27 ticks; every
        // other frame, and every frame of a normal jump, waits 5 ticks.
        if ((bigjump && ((jumpframe != 2 && jumpcount > 4) || jumpcount > 26)) || (bigjump == false && jumpcount > 4))
        {
            jumpcount = 0;
            jumpframe++;
            if (jumpframe > 5)
            {
                Global.PlaySound(source, sounds[4], 0.4f);
                jumpfx.gameObject.SetActive(true);
                jumpfx.Reset();
                jumpfx.SetPos(X, Y, sr.sortingOrder - 1);
                gamestate = "jump";
                for (int i = 0; i < collideshapes.Length; i++)
                {
                    collideshapes[i].isTrigger = true;
                }
            }
        }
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

    /// <summary>
    /// One tick of flight. jumpvel falls by 0.1 each tick, and x and y step toward the target by
    /// jxvel and jyvel, snapping once within one step. From 0.7 the height peaks near 2.8 after 7
    /// ticks and would return to 0 after about 15.
    /// </summary>
    void Jump()
    {
        jumpheight += jumpvel;
        jumpvel -= 0.1f;
        // A falling arc is held at its peak until the boss is within a Manhattan distance of 2 of
        // the target, so a jump that has further to travel still comes down on the spot.
        if (jumpvel < 0 && Mathf.Abs(X - nextX) + Mathf.Abs(Y - nextY) > 2)
        {
            jumpvel = 0;
        }
        
        if (X < nextX - jxvel)
        {
            MoveX(jxvel);
        }
        else if (X > nextX + jxvel)
        {
            MoveX(-jxvel);
        }
        else
        {
            MoveX(nextX - X);
        }
        if (Y < nextY - jyvel)
        {
            MoveY(jyvel);
        }
        else if (Y > nextY + jyvel)
        {
            MoveY(-jyvel);
        }
        else
        {
            MoveY(nextY - Y);
        }
        // The rising frames reach 7 at most, and frame 8 shows once the arc falls.
        if (jumpvel < 0)
        {
            jumpframe = 8;
        }
        else if (jumpframe < 7)
        {
            jumpcount++;
            if (jumpcount > 4)
            {
                jumpframe++;
            }
        }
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
        // Landing snaps to the exact spot, makes the colliders solid again, and fires the landing
        // hitbox and sound. Then it shakes the grid, or after a leap off the grid (row < 0) it
        // splashes instead.
        if (jumpheight <= 0)
        {
            
            MoveX(nextX - X);
            MoveY(nextY - Y);
            jumpheight = 0;
            gamestate = "land";
            jumpframe++;
            for (int i = 0; i < collideshapes.Length; i++)
            {
                collideshapes[i].isTrigger = false;
            }



            if (!dinoattack.gameObject.activeSelf)
            {
                dinoattack.gameObject.SetActive(true);
            }
            dinoattack.Reset();
            // The third argument is -1 here, while Attack passes the facing index.
            dinoattack.SetPos(X, Y, -1);
            Global.PlaySound(source, sounds[5], 0.4f);
            if (row >= 0)
            {
                
                for (int i = 0; i < landfxs.Length; i++)
                {
                    landfxs[i].gameObject.SetActive(true);
                    landfxs[i].Reset();
                    if (i == 0)
                    {
                        // Two puffs sit behind the boss, higher on screen and sorted one below it,
                        // and two sit in front, sorted one above.
                        landfxs[i].SetPos(X - 1.8f, Y + 1.2f, sr.sortingOrder - 1);
                    }
                    else if (i == 1)
                    {
                        landfxs[i].SetPos(X + 1.9f, Y - 1f, sr.sortingOrder + 1);
                    }
                    else if (i == 2)
                    {
                        landfxs[i].SetPos(X - 2.1f, Y - 1f, sr.sortingOrder + 1);
                    }
                    else if (i == 3)
                    {
                        landfxs[i].SetPos(X + 1.6f, Y + 1.2f, sr.sortingOrder - 1);
                    }

                }
                for (int i = 0; i < quakefx.Length; i++)
                {
                    quakefx[i].gameObject.SetActive(true);
                    quakefx[i].Reset();
                }
                // Turok is stunned only while on the ground; in the air it gets a camera shake
                // instead.
                if (turok.Jumpheight() <= 0)
                {
                    turok.GroundStun();
                }
                else
                {
                    turok.shakecamera = 10;
                }
                // Every landing on the grid calls Andar's GetHit with -1, where a run contact
                // passes dir.
                andar.GetHit(-1);
                
                // Only big jumps add the ring of shockwaves, and they pass a larger second
                // argument to Global.Rumble.
                if (bigjump)
                {
                    BigJumpShock();
                    Global.Rumble(1, 29);
                }
                else
                {
                    Global.Rumble(1, 15);
                }
            }
            else
            {
                Global.PlaySound(source, sounds[0], 0.4f);
                splasher.gameObject.SetActive(true);
                splasher.Reset();
                splasher.SetPos(X, Y, sr.sortingOrder + 5);
            }

        }
    }

    /// <summary>
    /// Plays landing frames 9 to 11, about one every 6 ticks on the grid or every 16 after a leap.
    /// jumping stays true from BeforeJump on, so Draw keeps using the jump animation. Afterwards
    /// the kind of jump decides the next state: big jumps count up into head slams, head-slam
    /// landings turn toward Turok, side hops attack, and a leap regains the cover.
    /// </summary>
    void Land()
    {
        // Cover returns partway through the splash, when the splash effect shows its frame 3.
        if (row < 0 && splasher.framenum == 3)
        {
            covered = true;
        }
        jumpcount++;
        if ((row >= 0 && jumpcount > 5) || jumpcount > 15)
        {
            jumpcount = 0;
            jumpframe++;
            if (jumpframe > 11)
            {
                // With numbigjumps 3 the boss makes three big jumps in a row, and BeforeBigJump
                // aims each one at Turok again.
                if (bigjump)
                {
                    bigjumpnum++;
                    if (bigjumpnum >= numbigjumps)
                    {
                        headslams = true;
                        bigjump = false;
                        gamestate = "decide";
                    }
                    else
                    {
                        gamestate = "beforebigjump";
                    }
                }
                else if (headslams)
                {
                    TurnHeadSlam();
                }
                else if (sidejump && row >=0)
                {
                    gamestate = "attack";
                    sidejump = false;
                    attackframe = 1;
                }
                else
                {
                    gamestate = "decide";
                    // The leap off the grid ends here: cover is back, so the boss turns quickly to
                    // dir 0 and then roars.
                    if (row < 0)
                    {
                        covered = true;
                        turndir = 0;
                        gamestate = "turnback";
                        attacking = false;
                        turning = false;
                        running = false;
                        jumping = false;
                        cleantime = 1800;
                        hitwhileclean = false;
                    }

                }
                jumpframe = 1;
            }
            else if (jumpframe > 9 && sidejumpcount < 3 && row >= 0 && bigjump == false)
            {
                if (jumpintoblack && dir == 2 && row == 0)
                {
                    gamestate = "beforejumpintoblack";
                    running = false;
                }
                else
                {
                    if (sidejump && !jumpintoblack)
                    {
                        float closest = 100;
                        int closestspot = 0;
                        //find what spot player is closest to
                        for (int i = 0; i < spots.Length; i++)
                        {
                            if (Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y) < closest)
                            {
                                closest = Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y);
                                closestspot = i;
                            }
                        }

                        nextcol = closestspot % 4;
                        nextrow = closestspot / 4;

                        if ((dir == 0 || dir == 2) && nextcol == col)
                        {

                        }
                        else if ((dir == 1 || dir == 3) && nextrow == row)
                        {

                        }
                        else
                        {
                            gamestate = "beforesidejump";
                            jumpframe = 1;
                            if (gamestate == "beforesidejump")
                            {
                                jumpframe = 2;
                                sidejumpcount++;
                            }
                        }

                    }
                }

            }
        }
        if (gamestate == "land")
        {
            if (dir == 0)
            {
                flip = true;
                framenum = 1 + jumpframe;
            }
            else if (dir == 1)
            {
                flip = false;
                framenum = 1 + jumpframe;
            }
            else if (dir == 2)
            {
                flip = true;
                framenum = 6 + jumpframe;
            }
            else if (dir == 3)
            {
                flip = false;
                framenum = 6 + jumpframe;
            }
        }
    }

    /// <summary>
    /// An attack where the boss stands, at 6 ticks for frame 1 and 5 for each later frame. On frame
    /// 4 the hitbox appears ahead of the facing with a shockwave and camera shake. After frame 8 an
    /// uncovered boss counts a head hit, holds frame 8 for drawing and returns to 'decide' with
    /// shouldjump set.
    /// </summary>
    void Attack()
    {
        turning = false;
        jumping = false;
        attacking = true;
        attackcount++;
        if ((attackframe == 1 && attackcount > 5) || (attackframe != 1 && attackcount > 4))
        {
            attackcount = 0;
            attackframe++;
            if (attackframe == 4)
            {
                if (!dinoattack.gameObject.activeSelf)
                {
                    dinoattack.gameObject.SetActive(true);
                }
                dinoattack.Reset();
                // Each offset puts the hitbox about one diagonal step ahead: dir 0 to the lower
                // right, 1 lower left, 2 upper left and 3 upper right, the same directions as the
                // grid steps.
                if (dir == 0)
                {
                    dinoattack.SetPos(X + 1.8f, Y - 2.1f * xratio, dir);
                }
                else if (dir == 1)
                {
                    dinoattack.SetPos(X - 2, Y - 1.8f * xratio, dir);
                }
                else if (dir == 2)
                {
                    dinoattack.SetPos(X - 2.1f, Y + 2 * xratio, dir);
                }
                else if (dir == 3)
                {
                    dinoattack.SetPos(X + 1.9f, Y + 2.1f * xratio, dir);
                }
                Global.Rumble(1, 19);
                // Dirs 0 and 2 have mirrored sprites and use the mirrored shockwave.
                if (dir == 0 || dir == 2)
                {
                    shockwaveflip.gameObject.SetActive(true);
                    shockwaveflip.Reset();
                    shockwaveflip.SetPos(dinoattack.transform.position.x, dinoattack.transform.position.y, dir);
                }
                else
                {
                    shockwave.gameObject.SetActive(true);
                    shockwave.Reset();
                    shockwave.SetPos(dinoattack.transform.position.x, dinoattack.transform.position.y, dir);
                }


                turok.shakecamera = 10;
            }
            else if (attackframe > 8)
            {
                if (!covered)
                {
                    headhitnum++;
                }
                gamestate = "decide";
                attackframe = 8;
                shouldjump = true;

            }
        }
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
    /// Moves toward nextX/nextY at runspeed in x and runspeed * xratio in y, snapping once within
    /// one step. A cell is spotdist by spotdist * xratio, so both axes arrive on the same tick, and
    /// at runspeed 0.15 one cell takes 25 ticks.
    /// </summary>
    void Run()
    {
        roaring = false;
        turning = false;
        attacking = false;
        running = true;
        runcount++;
        if (runcount > 4)
        {
            runcount = 0;
            runframe++;
            if (runframe == 2 || runframe == 5)
            {
                
                // The first argument passed to Global.Rumble is 0.1 * (10 - Manhattan distance to
                // Turok): 0.6 at distance 4, larger when closer and negative beyond 10.
                Global.Rumble(((10 - (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y))) * 0.1f), 5);
                if (runframe == 2)
                {
                    Global.PlaySound(source, sounds[7], 0.1f);
                }
                else
                {
                    Global.PlaySound(source, sounds[8], 0.1f);
                }
               


            }
            if (runframe > 6)
            {
                runframe = 1;
            }
        }
        if (X < nextX - runspeed)
        {
            MoveX(runspeed);
        }
        else if (X > nextX + runspeed)
        {
            MoveX(-runspeed);
        }
        else
        {
            MoveX(nextX - X);
        }
        if (Y < nextY - (runspeed * xratio))
        {
            MoveY(runspeed * xratio);
        }
        else if (Y > nextY + runspeed * xratio)
        {
            MoveY(-runspeed * xratio);
        }
        else
        {
            MoveY(nextY - Y);
        }
        if (dir == 1)
        {
            flip = false;
        }
        else if (dir == 0)
        {
            flip = true;
        }
        else if (dir == 3)
        {
            flip = false;
        }
        else if (dir == 2)
        {
            flip = true;
        }
        // The snaps leave the distance exactly 0 on arrival, so this is an exact-arrival test.
        if ((Mathf.Abs(X - nextX) + Mathf.Abs(Y - nextY)) <= 0)
        {
            if (jumpintoblack && dir == 2 && row == 0)
            {
                gamestate = "beforejumpintoblack";
                running = false;
            }
            else if (hitturokwhilerunning)
            {
                chasecount = 0;
                gamestate = "roar";
            }
            else
            {
               
                    gamestate = "decideturn";
                
            }
        }
        
    }

    /// <summary>
    /// Waits 61 ticks at the edge, then aims a leap 1.5 cells past row 0 in the dir 2 direction, x
    /// - 5.58 and y + 3.35 from the current spot. Setting row to -1 makes Jump and Land treat the
    /// landing as off the grid.
    /// </summary>
    void BeforeJumpBlack()
    {
        
        jumpblackcount++;
        if (jumpblackcount > 60)
        {
            jumpblackcount = 0;
            nextrow = row;
            nextcol = col;
            int spotnum = nextrow * 4 + nextcol;
            nextX = spots[spotnum].x - spotdist*1.5f;
            nextY = spots[spotnum].y + spotdist * 1.5f * xratio;
            col = nextcol;
            row = nextrow;
            gamestate = "beforejump";
            jumpvel = 0.7f;

            Vector2 jumpv;
            jumpv.x = nextX - X;
            jumpv.y = nextY - Y;
            jumpv.Normalize();

            jxvel = Mathf.Abs(jumpv.x) * jumpspeed;
            jyvel = Mathf.Abs(jumpv.y) * jumpspeed;
            row = -1;
        }
    }
    /// <summary>
    /// Runs on landing, before Land raises bigjumpnum, so bigjumpnum counts the big jumps already
    /// finished. The first, third and fifth big jumps (0, 2, 4) send four shockwaves along the grid
    /// axes from the same offsets Attack uses. The others send the four diagonal ones.
    /// </summary>
    void BigJumpShock()
    {
        if (bigjumpnum % 2 == 0)
        {
            for (int i = 0; i < 4; i++)
            {
                Shockwave shockitem;
                // Indices 0 and 2 take the mirrored copies, and the loop index doubles as the
                // direction passed to SetPos.
                if (i == 0 || i == 2)
                {
                    if (i == 0)
                    {
                        shockwaveflip.gameObject.SetActive(true);
                        shockwaveflip.Reset();
                        shockitem = shockwaveflip;
                    }
                    else
                    {
                        shockwaveflip2.gameObject.SetActive(true);
                        shockwaveflip2.Reset();
                        shockitem = shockwaveflip2;
                    }
                }
                else if (i == 1)
                {
                    shockwave.gameObject.SetActive(true);
                    shockwave.Reset();
                    shockitem = shockwave;
                }
                else
                {
                    shockwave2.gameObject.SetActive(true);
                    shockwave2.Reset();
                    shockitem = shockwave2;
                }

                if (i == 0)
                {
                    shockitem.SetPos(X + 1.8f, Y - 2.1f * xratio, i);
                }
                else if (i == 1)
                {
                    shockitem.SetPos(X - 2, Y - 1.8f * xratio, i);
                }
                else if (i == 2)
                {
                    shockitem.SetPos(X - 2.1f, Y + 2 * xratio, i);
                }
                else if (i == 3)
                {
                    shockitem.SetPos(X + 1.9f, Y + 2.1f * xratio, i);
                }
            }
        }
        else
        {
            //diagonal shockwaves
            for (int i = 0; i < 4; i++)
            {
                diagshocks[i].gameObject.SetActive(true);
                diagshocks[i].Reset();
                Shockwave shockitem = diagshocks[i];
                if (i == 0)
                {
                    // Diagonal waves take directions 4 to 7.
                    shockitem.SetPos(X - .5f, Y - 5 * xratio, i + 4);
                }
                else if (i == 1)
                {
                    shockitem.SetPos(X - 4, Y - 1, i + 4);
                }
                else if (i == 2)
                {

                    shockitem.SetPos(X - .5f, Y + 2 * xratio, i + 4);
                }
                else if (i == 3)
                {

                    shockitem.SetPos(X + 3.9f, Y - 1, i + 4);
                }

            }
        }
    }

    /// <summary>
    /// After a head-slam landing, faces Turok if the spot nearest Turok shares the boss's row or
    /// column; Turn then goes straight into an attack because headslams is set. If Turok is off
    /// both lines, 'decide' follows, and with headslams set that means another direct jump. On the
    /// boss's own spot turndir stays dir, so the attack starts at once.
    /// </summary>
    void TurnHeadSlam()
    {
        float closest = 100;
        int closestspot = 0;
        //find what spot player is closest to
        for (int i = 0; i < spots.Length; i++)
        {
            if (Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y) < closest)
            {
                closest = Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y);
                closestspot = i;
            }
        }

        int newcol = closestspot % 4;
        int newrow = closestspot / 4;

        if (newcol == col)
        {
            if (newrow > row)
            {
                turndir = 0;
            }
            else if (newrow < row)
            {
                turndir = 2;
            }
            else if (newcol > col)
            {
                turndir = 3;
            }
            else if (newcol < col)
            {
                turndir = 1;
            }
            else
            {
                turndir = dir;

            }
            gamestate = "turn";
        }
        else if (newrow == row)
        {
            if (newcol > col)
            {
                turndir = 3;
            }
            else if (newcol < col)
            {
                turndir = 1;
            }
            else if (newrow > row)
            {
                turndir = 0;
            }
            else if (newrow < row)
            {
                turndir = 2;
            }
            else
            {
                turndir = dir;
            }
            gamestate = "turn";
        }
        else
        {
            gamestate = "decide";
        }
    }

    /// <summary>
    /// Aims the big jump straight at the spot nearest Turok, however many cells away, with launch
    /// speed 1.2 and the long wind-up in BeforeJump; from 1.2 the peak is about 7.8. If that spot
    /// is the boss's own, the direction is zero, Vector2.Normalize leaves it zero, and the jump
    /// goes straight up.
    /// </summary>
    void BeforeBigJump()
    {
        bigjump = true;
        float closest = 100;
        int closestspot = 0;
        //find what spot player is closest to
        for (int i = 0; i < spots.Length; i++)
        {
            if (Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y) < closest)
            {
                closest = Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y);
                closestspot = i;
            }
        }

        nextrow = closestspot / 4;
        nextcol = closestspot % 4;
        int spotnum = nextrow * 4 + nextcol;
        nextX = spots[spotnum].x;
        nextY = spots[spotnum].y;


        col = nextcol;
        row = nextrow;
        gamestate = "beforejump";
        jumpvel = 1.2f;

        Vector2 jumpv;
        jumpv.x = nextX - X;
        jumpv.y = nextY - Y;
        jumpv.Normalize();

        jxvel = Mathf.Abs(jumpv.x) * jumpspeed;
        jyvel = Mathf.Abs(jumpv.y) * jumpspeed;
    }

    /// <summary>
    /// Plays the cover-loss effect once: the front version for dirs 0 and 1, the back version for 2
    /// and 3, mirrored like the body and sorted just above it.
    /// </summary>
    void RemoveBlack()
    {
        if (dir == 0)
        {
            losecover.gameObject.SetActive(true);
            losecover.flip = true;
            losecover.Reset();
            losecover.SetPos(X, Y, drawsr.sortingOrder + 1);
        }
        else if (dir == 1)
        {
            losecover.gameObject.SetActive(true);
            losecover.flip = false;
            losecover.Reset();
            losecover.SetPos(X, Y, drawsr.sortingOrder + 1);
        }
        else if (dir == 2)
        {
            losecoverback.gameObject.SetActive(true);
            losecoverback.flip = true;
            losecoverback.Reset();
            losecoverback.SetPos(X, Y, drawsr.sortingOrder + 1);
        }
        else if (dir == 3)
        {
            losecoverback.gameObject.SetActive(true);
            losecoverback.flip = false;
            losecoverback.Reset();
            losecoverback.SetPos(X, Y, drawsr.sortingOrder + 1);
        }


    }

    /// <summary>
    /// Runs one tick of the state machine and then Draw, with both skipped while Global.gamepaused
    /// is set. Only one handler runs per tick, so a state written by one handler takes effect on
    /// the next tick.
    /// </summary>
    private void FixedUpdate()
    {


        if (!Global.gamepaused)
        {
            RefreshCollide();
            if (removecover)
            {
                removecover = false;
                RemoveBlack();
            }
            // Cover cancels any pending leap on every tick.
            if (covered)
            {
                jumpintoblack = false;
            }


            // Death waits until the body is on the ground. Once hp is 0 or less, this forces
            // 'dead' on every tick, overriding whatever a handler wrote.
            if (hp <= 0 && jumpheight <= 0) 
            {
                hp = 0;
                dead = true;
                gamestate = "dead";
            }

            //walkout

            if (gamestate == "start")
            {
                gamestate = "walkout";
            }
           else if (gamestate == "dead")
            {
                Dead();
            }
            //moving to a new position to start
            else if (gamestate == "walkout")
            {
                // Opening move: face dir 1 and run from spots[7] to spots[5], two cells down-left
                // along row 1.
                dir = 1;
                nextrow = 1;
                nextcol = 1;
                int spotnum = nextrow * 4 + nextcol;
                nextX = spots[spotnum].x;
                nextY = spots[spotnum].y;
                col = nextcol;
                row = nextrow;
                gamestate = "run";
            }
            //decides what to do next
            else if (gamestate == "decide")
            {
                Decide();

            }
            else if (gamestate == "decideturn")
            {
                DecideTurn();
            }
            else if (gamestate == "turnback")
            {
                TurnBack();
            }
            else if (gamestate == "roar")
            {
                Roar();

            }
            else if (gamestate == "beforesidejump")
            {
                BeforeSideJump();
            }
            else if (gamestate == "startturn")
            {
                // Picks the facing from Turok's quadrant: right and above gives 3, right and below
                // 0, left and above 2, left and below 1. Equal x counts as left and equal y as
                // below.
                if (jumpintoblack)
                {
                    turndir = 2;
                }
                else if (turok.X > X)
                {
                    if (turok.Y > Y)
                    {
                        turndir = 3;
                    }
                    else
                    {
                        turndir = 0;
                    }
                }
                else
                {
                    if (turok.Y > Y)
                    {
                        turndir = 2;
                    }
                    else
                    {
                        turndir = 1;
                    }
                }
                gamestate = "turn";

            }
            else if (gamestate == "turn")
            {
                Turn();

            }
            else if (gamestate == "directjump")
            {
              
                    DirectJump();
                
            }
            else if (gamestate == "beforejump")
            {
                BeforeJump();
            }
            else if (gamestate == "jump")
            {
                Jump();

            }
            else if (gamestate == "land")
            {
                Land();

            }
            else if (gamestate == "attack")
            {
                Attack();
            }
            else if (gamestate == "run")
            {
                Run();
            }
            else if (gamestate == "beforejumpintoblack")
            {
                BeforeJumpBlack();
            }
            else if (gamestate == "beforebigjump")
            {
                BeforeBigJump();
            }

            Draw();

        }
    }

    /// <summary>
    /// Draws the current state on the spawned sprites, checking dead, turning, attacking, jumping,
    /// roaring and running in that order, then dizzy (uncovered only), then standing. Covered and
    /// uncovered use different animation sets. Front facings (dir 0 or 1) also show the separate
    /// head sprite, sorted far above the body.
    /// </summary>
    private void Draw()
    {
        // A hit sets hittime to 5: values 5 down to 2 tint red, or cyan when poisoned, and the
        // tick at 1 restores white and clears poisoned.
        if (hittime > 0)
        {
            if (hittime > 1)
            {
                if (poisoned)
                {
                    drawsr.color = Color.cyan;
                    drawheadsr.color = Color.cyan;
                }
                else
                {
                    drawsr.color = Color.red;
                    drawheadsr.color = Color.red;
                }
                
            }
            else
            {
                poisoned = false;
                drawsr.color = Color.white;
                drawheadsr.color = Color.white;
            }
            hittime--;
        }
        if (flip)
        {
            drawsr.flipX = true;
            drawheadsr.flipX = true;
        }
        else
        {
            drawsr.flipX = false;
            drawheadsr.flipX = false;
        }
        fronthead = false;
        if (covered)
        {
            if (dead)
            {
                drawa.Play("deathlessdeath", 0, framenum / 5);
                if (!drawhead.gameObject.activeSelf)
                {
                    drawhead.gameObject.SetActive(true);
                }
                drawheada.Play("deathhead", 0, framenum / 5);
                fronthead = true;
            }
            else if (turning)
            {
                drawa.Play("deathlessturn", 0, framenum / 9);
            }
            else if (attacking)
            {
                // Back-facing poses have no head sprite, so fronthead stays false and the head is
                // hidden at the end of Draw.
                if (dir >= 2)
                {
                    drawa.Play("deathlessattackback", 0, attackframe / 9);
                }
                else
                {
                    drawa.Play("deathlessattack", 0, attackframe / 9);
                    if (!drawhead.gameObject.activeSelf)
                    {
                        drawhead.gameObject.SetActive(true);
                    }
                    drawheada.Play("attackheadcover", 0, attackframe / 9);
                    fronthead = true;
                }


            }
            else if (jumping)
            {
                if (dir >= 2)
                {
                    drawa.Play("deathlessjumpback", 0, jumpframe / 12);
                }
                else
                {
                    drawa.Play("deathlessjump", 0, jumpframe / 12);
                    if (!drawhead.gameObject.activeSelf)
                    {
                        drawhead.gameObject.SetActive(true);
                    }
                    drawheada.Play("jumpheadcover", 0, jumpframe / 12);
                    fronthead = true;
                }


            }
            else if (roaring)
            {
                if (dir >= 2)
                {
                    drawa.Play("deathlessroarback", 0, roarframe / 7);
                }
                else
                {
                    drawa.Play("deathlessroar", 0, roarframe / 7);
                    if (!drawhead.gameObject.activeSelf)
                    {
                        drawhead.gameObject.SetActive(true);
                    }
                    drawheada.Play("roarheadcover", 0, roarframe / 7);
                    fronthead = true;
                }
            }
            else if (running)
            {
                if (dir >= 2)
                {
                    drawa.Play("deathlessrunback", 0, runframe / 7);
                }
                else
                {
                    drawa.Play("deathlessrun", 0, runframe / 7);
                    if (!drawhead.gameObject.activeSelf)
                    {
                        drawhead.gameObject.SetActive(true);
                    }
                    drawheada.Play("runheadcover", 0, runframe / 7);
                    fronthead = true;
                }
            }
            else
            {
                // Frames 1 to 6 of the standing pose, one every 5 ticks.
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
                if (dir >= 2)
                {
                    drawa.Play("deathlessstandback", 0, standframe / 7);
                }
                else
                {
                    drawa.Play("deathlessstand", 0, standframe / 7);
                    if (!drawhead.gameObject.activeSelf)
                    {
                        drawhead.gameObject.SetActive(true);
                    }
                    drawheada.Play("standheadcover", 0, standframe / 7);
                    fronthead = true;
                }
            }


        }
        else
        {
            if (dead)
            {

                // Only the uncovered death applies alpha to the sprite colours.
                drawsr.color = NColor(1,1,1,alpha);
                drawheadsr.color = NColor(1, 1, 1, alpha);
                if (turning)
                {
                    drawa.Play("deathlessturnclean", 0, framenum / 9);
                }
                else
                {
                    if (!drawhead.gameObject.activeSelf)
                    {
                        drawhead.gameObject.SetActive(true);
                    }
                    drawa.Play("deathlessdeathclean", 0, deadframe / 10);
                    drawheada.Play("deathhead", 0, deadframe / 10);
                    fronthead = true;
                }
            }
            else if (turning)
            {
                drawa.Play("deathlessturnclean", 0, framenum / 9);
            }
            else if (attacking)
            {
                if (dir >= 2)
                {
                    drawa.Play("deathlessattackbackclean", 0, attackframe / 9);
                }
                else
                {
                    if (!drawhead.gameObject.activeSelf)
                    {
                        drawhead.gameObject.SetActive(true);
                    }
                    drawa.Play("deathlessattackclean", 0, attackframe / 9);
                    drawheada.Play("attackhead", 0, attackframe / 9);
                    fronthead = true;
                }


            }
            else if (jumping)
            {
                if (dir >= 2)
                {
                    drawa.Play("deathlessjumpbackclean", 0, jumpframe / 12);
                }
                else
                {
                    if (!drawhead.gameObject.activeSelf)
                    {
                        drawhead.gameObject.SetActive(true);
                    }
                    drawa.Play("deathlessjumpclean", 0, jumpframe / 12);
                    drawheada.Play("jumphead", 0, jumpframe / 12);
                    fronthead = true;
                }


            }
            else if (roaring)
            {

                if (dir >= 2)
                {
                    drawa.Play("deathlessroarbackclean", 0, roarframe / 7);
                }
                else
                {
                    if (!drawhead.gameObject.activeSelf)
                    {
                        drawhead.gameObject.SetActive(true);
                    }
                    drawa.Play("deathlessroarclean", 0, roarframe / 7);
                    drawheada.Play("roarhead", 0, roarframe / 7);
                    fronthead = true;
                }
            }
            else if (running)
            {
                if (dir >= 2)
                {
                    drawa.Play("deathlessrunbackclean", 0, runframe / 7);
                }
                else
                {
                    if (!drawhead.gameObject.activeSelf)
                    {
                        drawhead.gameObject.SetActive(true);
                    }
                    drawa.Play("deathlessrunclean", 0, runframe / 7);

                    drawheada.Play("runhead", 0, runframe / 7);
                    fronthead = true;
                }
            }
            else if (dizzy)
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
                if (dir >= 2)
                {
                    drawa.Play("deathlessdizzyback", 0, standframe / 7);
                }
                else
                {
                    if (!drawhead.gameObject.activeSelf)
                    {
                        drawhead.gameObject.SetActive(true);
                    }
                    drawa.Play("deathlessdizzy", 0, standframe / 7);

                    drawheada.Play("dizzyhead", 0, standframe / 7);
                    fronthead = true;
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
                    {
                        standframe = 1;

                    }
                }
                if (dir >= 2)
                {
                    drawa.Play("deathlessstandbackclean", 0, standframe / 7);
                }
                else
                {
                    if (!drawhead.gameObject.activeSelf)
                    {
                        drawhead.gameObject.SetActive(true);
                    }
                    drawa.Play("deathlessstandclean", 0, standframe / 7);
                    drawheada.Play("standhead", 0, standframe / 7);
                    fronthead = true;
                }
            }
           
        }
        // The body sorts with the logical object, the head 120 above it and the shadow 10 below.
        drawsr.sortingOrder = sr.sortingOrder;
        drawheadsr.sortingOrder = sr.sortingOrder + 120;
        shadesr.sortingOrder = sr.sortingOrder - 10;
        // The sprites rise by jumpheight while the shadow and this object's colliders stay on the
        // ground.
        draw.transform.position = TPos(transform.position.x, transform.position.y + jumpheight, transform.position.z);
        drawhead.transform.position = TPos(transform.position.x, transform.position.y + jumpheight, transform.position.z);
        shade.transform.position = transform.position;
        if (fronthead)
        {
            if (!drawhead.gameObject.activeSelf)
            {
                drawhead.gameObject.SetActive(true);
            }
        }
        else
        {
            if (drawhead.gameObject.activeSelf)
            {
                drawhead.gameObject.SetActive(false);
            }
        }

        // The head is hidden for the whole fade.
        if (alpha < 1)
        {
            if (drawhead.gameObject.activeSelf)
            {
                drawhead.gameObject.SetActive(false);
            }
        }
        
        // At the end of the fade the boss, body and shadow are deactivated; an inactive object
        // gets no further FixedUpdate calls.
        if (alpha <= 0)
        {
            shade.gameObject.SetActive(false);
            draw.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }
    }

    void MoveX(float x)
    {
        transform.position = TPos(transform.position.x + x, transform.position.y, transform.position.z);
        X = transform.position.x;
    }

    /// <summary>
    /// Moves vertically and re-sorts by the new y: sortingOrder = y * -60 + 40, so at y = -2 it is
    /// 160, and lower on screen draws in front.
    /// </summary>
    void MoveY(float y)
    {
        transform.position = TPos(transform.position.x, transform.position.y + y, transform.position.z);
        sr.sortingOrder = (int)(transform.position.y * -60 + 40);
        Y = transform.position.y;
    }

    /// <summary>
    /// Places the body exactly; its sort order leaves out the +40 that MoveY adds, until the next
    /// MoveY.
    /// </summary>
    void SetXY(float x, float y)
    {
        transform.position =TPos(x, y, transform.position.z);
        X = transform.position.x;
        sr.sortingOrder = (int)(transform.position.y * -60);
        Y = transform.position.y;
    }

    /// <summary>
    /// Takes hits only while alive and within 0.2 of the ground. When covered, a TurokAttack
    /// bounces Turok back and is marked spent, and an arrow breaks. When uncovered, both cost hp,
    /// recompute run speed from the new hp and start the hit tint.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!dead && jumpheight <= 0.2f)
        {
            if (collision.gameObject.tag == "TurokAttack")
            {

                TurokAttack turokattack = collision.gameObject.GetComponent<TurokAttack>();
                // hit marks an attack as already spent; in this method only the covered branch
                // sets it.
                if (turokattack.hit == false)
                {
                    if (!covered)
                    {
                        fxpool.Slashfx(turokattack.charge, X, Y + 1, sr.sortingOrder + 1);
                        

                        // hp can drop below 0 here; FixedUpdate clamps it to 0 once the body is on
                        // the ground.
                        hp -= turokattack.charge;
                        
                        SetRunSpeed();
                        turok.shakecamera = 5;
                        turok.HitEnemy(turokattack.charge);
                        hittime = 5;
                        hitwhileclean = true;
                        Global.PlaySound(source, sounds[3], 0.4f);
                    }
                    else
                    {
                        turok.AttackBounce();
                        turokattack.hit = true;
                    }
                    




                }
            }
            else if (collision.gameObject.tag == "Arrow")
            {

                Arrow arrow = collision.gameObject.GetComponent<Arrow>();
                if (arrow.destroy == false && arrow.hit == false)
                {
                    if (!covered)
                    {


                        hp -= arrow.strength;
                        if (arrow.poison)
                        {
                            poisoned = true;
                            // A poison arrow deals 2 less than its strength and switches the tint
                            // to cyan.
                            hp += 2;
                        }
                        SetRunSpeed();
                        hittime = 5;
                        arrow.destroy = true;
                        arrow.hitenemy = true;
                        arrow.hit = true;
                        hitwhileclean = true;
                        Global.PlaySound(source, sounds[3], 0.4f);

                    }
                    else
                    {
                        arrow.broken = true;
                        arrow.destroy = true;
                    }
                }


            }
        }
    }
        /// <summary>
        /// Contact damage applies only while running. Turok loses rundamage and is knocked along
        /// dir unless its hittime is still above 0, and the hit ends the chase at the next arrival.
        /// Touching Andar calls its GetHit with dir.
        /// </summary>
        private void OnCollisionEnter2D(Collision2D collision)
        {
        if (!dead && running)
        {
            if (collision.gameObject.tag == "Turok")
            {

                Turok turok = collision.gameObject.GetComponent<Turok>();

                if (turok.hittime <= 0)
                {
                    turok.hp -= rundamage;
                    turok.getHit(dir, 0.1f);
                    hitturokwhilerunning = true;
                }

            }
            else if (collision.gameObject.tag == "Andar")
            {
                Andar andar = collision.gameObject.GetComponent<Andar>();
                andar.GetHit(dir);
            }
        }
    }
    }
