/*
 * Runs a boss enemy on a 4x4 diamond of cells through a state machine keyed by a string, advancing
 * one state per FixedUpdate and then drawing the result on separate body, head and shadow objects.
 * Decide picks the next action: a direct jump, a roar followed by a chase, or a turn toward the
 * player followed by side hops and a bite. Each state method advances its own frame counter and
 * sets gamestate for the next step. Every movement method shares row, col and dir and reads its
 * target from spots at index row * 4 + col. Draw chooses the animation from the flags the states
 * set, and the trigger and collision handlers deal damage in both directions.
 */
using UnityEngine;

/// <summary>
/// Each boss creates its companion objects (shadow, body drawer, head, attack hitbox, two
/// shockwaves, jump and landing effects) as separate scene objects, so it hides them in Remove and
/// destroys them in OnDestroy.
/// </summary>
public class NewKillerHonker : MonoBehaviour
{
    public GameObject shadow;
    public GameObject drawer;
    public DinoAttack attackprefab;
    public Shockwave waveprefab2;
    public Shockwave waveprefabflip;
    public fx jumpeffectprefab;
    public fx landeffectprefab;
    private fx jumpeffect;
    private fx[] landeffects;
    private Shockwave shockwave1;
    private Shockwave shockwave2;
    private Turok turok;

    /// <summary>
    /// Instances of the shadow, drawer and head prefabs created in Start; the cached renderers and
    /// animators below belong to them.
    /// </summary>
    private GameObject shade;
    private GameObject draw;
    private SpriteRenderer drawsr;
    private SpriteRenderer sr;
    /// <summary>
    /// Slope of the grid diagonals: one cell step moves spotdist in x and spotdist * 0.6 in y. Run
    /// moves y at runspeed * xratio so that both axes finish a one-cell step together.
    /// </summary>
    private float xratio = 0.6f;
    public int hp = 500;
    public int maxhp = 500;
    private float framenum;
    private float X;
    private float Y;
    /// <summary>
    /// Facing, and the direction of each step: 0 is row + 1, 1 is col - 1, 2 is row - 1, 3 is col +
    /// 1. Facings 0 and 2 draw mirrored, and 2 and 3 use the back-facing clips.
    /// </summary>
    private int dir = 1;
    /// <summary>
    /// Chooses the state method that FixedUpdate calls. "wait" matches no branch, so until
    /// gamestate is set to "start" or another handled state, the boss only redraws each step.
    /// </summary>
    public string gamestate = "wait";
    private bool hitturokwhilerunning;
    private bool dead;
    private int hittime;
    private bool turning;
    private bool running;
    private bool attacking;

    /// <summary>
    /// Sixteen cell centres measured from the spawn point. Cell (row, col) sits at X + spotdist *
    /// (row + col), Y + spotdist * xratio * (col - row), so the spawn point itself is cell (0, 0).
    /// </summary>
    private Vector2[] spots;
    /// <summary>
    /// Cell the boss occupies or is heading to. Movement methods assign the target here before the
    /// run or jump starts.
    /// </summary>
    private int row = 1;
    private int col = 3;
    private float spotdist = 2.48f;

    private float runframe = 1f;
    /// <summary>
    /// Target cell and its world position; Run and Jump step toward these values and snap onto
    /// them.
    /// </summary>
    private int nextrow;
    private int nextcol;
    private float nextX;
    private float nextY;
    /// <summary>
    /// Per-step x speed while running; SetRunSpeed rewrites it from startrunspeed and the remaining
    /// hp.
    /// </summary>
    private float runspeed = 0.25f;
    private int runcount;

    private float attackframe = 1f;
 
    private int attackcount;
    private int nextdir;

    private float turnframe = 1f;
    private int turncount;

    private float jumpframe = 1f;
    private int jumpcount;
    private float jumpspeed = 0.3f;
    /// <summary>
    /// Height of the drawn body above the ground. The transform stays on the ground, and Draw adds
    /// this height to the body and head but not to the shadow.
    /// </summary>
    private float jumpheight;
    /// <summary>
    /// Added to jumpheight on each Jump step and then reduced by 0.1; DirectJump and BeforeSideJump
    /// start it at 0.7.
    /// </summary>
    private float jumpvel;
    private bool jumping;
    /// <summary>
    /// Constant per-step horizontal speeds for the current jump: jumpspeed split along the
    /// normalized direction to the target cell.
    /// </summary>
    private float jxvel;
    private float jyvel;
    /// <summary>
    /// True until the first run ends. The collider stays a trigger through the entry walk and
    /// becomes solid only when that run finishes.
    /// </summary>
    private bool firstwalkin = true;
    /// <summary>
    /// Facing that Turn rotates dir toward, one quarter step at a time.
    /// </summary>
    private int turndir;
    private int turnstartframe;
    /// <summary>
    /// Marks the current jump as a sideways hop, which ends in a bite or another hop instead of a
    /// new decision.
    /// </summary>
    private bool sidejump;
    /// <summary>
    /// Counts Decide steps up to decidetime; the dizzy check sets it negative to stretch the pause.
    /// </summary>
    private int decidewait;
    private int decidetime = 60;

    private float roarframe = 1f;
    private int roarcount;
    private bool roaring;
    /// <summary>
    /// Chase budget: a roar decision sets it to 10 and each DecideTurn lowers it by one. At zero or
    /// below, a needed turn leads to a side jump instead of a run.
    /// </summary>
    private int chasecount;
    /// <summary>
    /// Turns taken in the current chase. Once it is positive, DecideTurn stops steering and runs
    /// straight to the grid edge.
    /// </summary>
    private int chaseturn;

    private float deadframe = 1f;
    private int deadcount;
    /// <summary>
    /// Side hops chained since the last decision; Land stops chaining at 3.
    /// </summary>
    private int sidejumpcount;
    private DinoAttack dinoattack;
    private PolygonCollider2D pcol;
    private int standcount;
    /// <summary>
    /// Direction of the current quarter turn. True steps dir upward (0 to 1 to 2 to 3 to 0), false
    /// steps it downward, and Draw mirrors the turn sprite by this flag.
    /// </summary>
    private bool turnflip;
    private FXPOOL fxpool;
    /// <summary>
    /// Fixed steps spent in the current run; after 120 the run ends even if the target was not
    /// reached.
    /// </summary>
    private int runningtime;

    private float startrunspeed = 0.15f;
    private float standframe = 1f;
    public GameObject drawheadprefab;
    private GameObject drawhead;
    /// <summary>
    /// Set in Draw when the current clip has a matching front head clip; the head object is visible
    /// only while this is true.
    /// </summary>
    private bool fronthead = false;
    private bool dizzy;
    /// <summary>
    /// Counts finished bites. Decide makes the boss dizzy once this exceeds twice the difficulty
    /// level, then clears it.
    /// </summary>
    private int headhitnum = 0;
    /// <summary>
    /// Set after every bite, so the next decision is a direct jump whatever the random roll.
    /// </summary>
    private bool shouldjump;
    private float attackmovespeed = 0.2f;
    private AudioSource source;
    public AudioClip[] sounds;
    private int dizzytime = 60;
    private SpriteRenderer drawheadsr;
    private Animator drawa;
    private Animator drawheada;
    private SpriteRenderer shadesr;
    private Vector3 tpos = new Vector3();
    /// <summary>
    /// Multiplier on the 10 hp the player loses when the running boss collides with them.
    /// </summary>
    private int extradamage = 1;
    private bool poisoned = false;
    private Vector3 ttpos;
    private Vector2 tempv;

    /// <summary>
    /// Fills the reused ttpos field and returns its value, so every position write goes through one
    /// field.
    /// </summary>
    private Vector3 TPos(float x, float y, float z)
    {
        ttpos.x = x;
        ttpos.y = y;
        ttpos.z = z;
        return ttpos;
    }

    private Vector3 tpos2 = new Vector3();

    private Vector2 TempV(float x, float y)
    {
        tempv.x = x;
        tempv.y = y;
        return tempv;
    }

    /// <summary>
    /// Sets hp, speeds, damage values, decision delay and dizzy length from Global.difficultylevel,
    /// then derives runspeed. It writes into dinoattack and both shockwaves, so it needs Awake to
    /// have created them. Any other level keeps the field defaults, including 500 hp. At level 3
    /// the later assignments leave both shockwaves at 20.
    /// </summary>
    private void Difficulty()
    {
        if (Global.difficultylevel == 1)
        {
            hp = 120;
            maxhp = 120;
            runspeed = 0.15f;
            startrunspeed = 0.15f;
            dinoattack.damage = 1;
            decidetime = 30;
            dizzytime = 100;
            extradamage = 1;
            shockwave1.damage = 0;
            shockwave2.damage = 0;
        }
        else if (Global.difficultylevel == 2)
        {
            hp = 120;
            maxhp = 120;
            runspeed = 0.2f;
            dinoattack.damage = 2;
            decidetime = 15;
            startrunspeed = 0.2f;
            dizzytime = 60;
            extradamage = 2;
            shockwave1.damage = 10;
            shockwave2.damage = 10;
        }
        else if (Global.difficultylevel == 3)
        {
            hp = 120;
            maxhp = 120;
            runspeed = 0.22f;
            dinoattack.damage = 3;
            decidetime = 5;
            shockwave1.damage = 10;
            shockwave2.damage = 10;
            startrunspeed = 0.22f;
            dizzytime = 30;
            extradamage = 3;
            shockwave1.damage = 20;
            shockwave2.damage = 20;
        }
        SetRunSpeed();
    }

    /// <summary>
    /// Hides the shadow, body and head objects together with the boss, since they are separate
    /// objects and would otherwise stay visible.
    /// </summary>
    public void Remove()
    {
        shade.gameObject.SetActive(false);
        draw.gameObject.SetActive(false);
        drawhead.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Creates the hitbox, both shockwaves, the take-off effect and four landing effects once, all
    /// inactive. The state methods later activate, Reset and reposition these same instances.
    /// </summary>
    private void Awake()
    {
        dinoattack = Instantiate<DinoAttack>(attackprefab);
        dinoattack.gameObject.SetActive(false);
        shockwave1 = Instantiate<Shockwave>(waveprefab2);
        shockwave2 = Instantiate<Shockwave>(waveprefabflip);
        shockwave2.gameObject.SetActive(false);
        shockwave1.gameObject.SetActive(false);
        jumpeffect = Instantiate<fx>(jumpeffectprefab);
        jumpeffect.gameObject.SetActive(false);
        landeffects = new fx[4];
        for (int i = 0; i < landeffects.Length; i++)
        {
            landeffects[i] = Instantiate<fx>(landeffectprefab);
            landeffects[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Gets components and the player reference, creates the visual companions, builds the cell
    /// grid from the spawn point, places the boss off the grid and then applies the difficulty
    /// settings.
    /// </summary>
    void Start()
    {
        source = GetComponent<AudioSource>();
        fxpool = FindObjectOfType<FXPOOL>();
        gamestate = "wait";
        pcol = GetComponent<PolygonCollider2D>();
        sr = GetComponent<SpriteRenderer>();
        X = transform.position.x;
        Y = transform.position.y;
        // The root sprite is kept invisible but still supplies the sortingOrder that Draw copies
        // to the visible objects.
        sr.color = Global.invisible;
        shade = Instantiate(shadow);
        draw = Instantiate(drawer);
        drawsr = draw.GetComponent<SpriteRenderer>();
        drawhead = Instantiate(drawheadprefab);

        drawa = draw.GetComponent<Animator>();

        // Lower screen positions get higher sorting orders, so nearer objects draw on top: y = 2
        // gives -120, and y = -1 gives 60.
        sr.sortingOrder = (int)(transform.position.y * -60f);
        shade.transform.position = transform.position;
        draw.transform.position = transform.position;
        drawhead.transform.position = transform.position;
        // Animator speed 0 stops playback; Draw picks each frame by calling Play with a normalized
        // time.
        drawa.speed = 0;
        drawhead.GetComponent<Animator>().speed = 0;
        drawheada = drawhead.GetComponent<Animator>();
        drawheadsr = drawhead.GetComponent<SpriteRenderer>();
        drawa = draw.GetComponent<Animator>();
        drawsr = draw.GetComponent<SpriteRenderer>();
        shadesr = shade.GetComponent<SpriteRenderer>();
        tpos = new Vector3();
        tpos2 = new Vector3();

        turok = FindObjectOfType<Turok>();
        spots = new Vector2[16];
        spots[0].x = X;
        spots[0].y = Y;
        spots[1].x = X + spotdist;
        spots[1].y = Y + spotdist * xratio;
        spots[2].x = X + spotdist * 2;
        spots[2].y = Y + spotdist * 2 * xratio;
        spots[3].x = X + spotdist * 3;
        spots[3].y = Y + spotdist * 3 * xratio;
        spots[4].x = X + spotdist * 1;
        spots[4].y = Y - spotdist * 1 * xratio;
        spots[5].x = X + spotdist * 2;
        spots[5].y = Y + 0;
        spots[6].x = X + spotdist * 3;
        spots[6].y = Y + spotdist * 1 * xratio;
        spots[7].x = X + spotdist * 4;
        spots[7].y = Y + spotdist * 2 * xratio;
        spots[8].x = X + spotdist * 2;
        spots[8].y = Y - spotdist * 2 * xratio;
        spots[9].x = X + spotdist * 3;
        spots[9].y = Y - spotdist * 1 * xratio;
        spots[10].x = X + spotdist * 4;
        spots[10].y = Y + 0;
        spots[11].x = X + spotdist * 5;
        spots[11].y = Y + spotdist * 1 * xratio;
        spots[12].x = X + spotdist * 3;
        spots[12].y = Y - spotdist * 3 * xratio;
        spots[13].x = X + spotdist * 4;
        spots[13].y = Y - spotdist * 2 * xratio;
        spots[14].x = X + spotdist * 5;
        spots[14].y = Y - spotdist * 1 * xratio;
        spots[15].x = X + spotdist * 6;
        spots[15].y = Y + 0;
        pcol.isTrigger = true;
        dir = 3;
        // spots[13] is cell (3, 1). Moving back two col steps gives cell (3, -1), which is off the
        // grid and two col + 1 steps from the cell Walkout targets.
        SetXY(spots[13].x - spotdist * 2, spots[13].y - spotdist * 2 * xratio);
        runspeed = 0.15f;
        // runspeed is reset here, then recomputed by SetRunSpeed inside Difficulty.
        Difficulty();
    }

    /// <summary>
    /// The companions were created with Instantiate as independent objects, so they must be
    /// destroyed here along with the boss.
    /// </summary>
    void OnDestroy()
    {
        Destroy(shade);
        Destroy(draw);
        if (drawhead != null)
        {
            Destroy(drawhead);
        }
        if (dinoattack != null)
        {
            Destroy(dinoattack.gameObject);
        }
        if (shockwave1 != null)
        {
            Destroy(shockwave1.gameObject);
        }
        if (shockwave2 != null)
        {
            Destroy(shockwave2.gameObject);
        }
        if (jumpeffect != null)
        {
            Destroy(jumpeffect.gameObject);
        }
        for (int i = 0; i < landeffects.Length; i++)
        {
            if (landeffects[i] != null)
            {
                Destroy(landeffects[i].gameObject);
            }
        }
    }    

    /// <summary>
    /// Runs faster as hp falls: startrunspeed + (1 - hp / maxhp) * 0.07, with the division done in
    /// floats. With startrunspeed 0.2 and maxhp 120, full hp gives 0.2, hp 60 gives 0.235 and hp 0
    /// gives 0.27.
    /// </summary>
    private void SetRunSpeed()
    {
        float temphp = hp;
        float tempmaxhp = maxhp;
        runspeed = startrunspeed + (1f - temphp / tempmaxhp) * 0.07f;
    }

    /// <summary>
    /// Shows four dust effects around the landing point. The two placed higher (y + 1) sort just
    /// behind the boss, the two lower ones just in front, and effects 0 and 2 are mirrored.
    /// </summary>
    private void LandEffects()
    {
        for (int i = 0; i < landeffects.Length; i++)
        {
            landeffects[i].gameObject.SetActive(true);
            if (i == 0 || i == 2)
            {
                landeffects[i].flip = true;
            }
            landeffects[i].Reset();
        }
        landeffects[0].SetPos(X - 1f, Y + 1f, sr.sortingOrder - 1);
        landeffects[1].SetPos(X - 1.3f, Y - 0.7f, sr.sortingOrder + 1);
        landeffects[2].SetPos(X + 1.3f, Y - 0.7f, sr.sortingOrder + 1);
        landeffects[3].SetPos(X + 1f, Y + 1f, sr.sortingOrder - 1);
    }

    /// <summary>
    /// Advances the death clip one frame every five steps and holds it at frame 9; the sound and
    /// rumble play once, when frame 2 begins.
    /// </summary>
    private void Dead()
    {
        if (deadframe < 9)
        {
            deadcount++;
            if (deadcount > 4)
            {
                deadcount = 0;
                deadframe++;
                if (deadframe == 2)
                {
                    Global.PlaySound(source, sounds[8], 0.3f);
                    Global.Rumble(0.5f, 9);
                }
            }
        }
    }

    /// <summary>
    /// Sets up the entry run toward cell (3, 1), index 13, facing col + 1. As in every run, row and
    /// col take the target cell at once.
    /// </summary>
    private void Walkout()
    {
        dir = 3;
        nextrow = 3;
        nextcol = 1;
        nextX = spots[nextrow * 4 + nextcol].x;
        nextY = spots[nextrow * 4 + nextcol].y;
        col = nextcol;
        row = nextrow;
        gamestate = "run";
        pcol.isTrigger = true;
    }

    /// <summary>
    /// Idle step between actions. It clears every action flag so Draw shows standing or dizzy,
    /// waits until decidewait exceeds decidetime, then rolls 0..99 to pick the next state.
    /// </summary>
    private void Decide()
    {
        attacking = false;
        turning = false;
        running = false;
        jumping = false;
        // Example at difficulty 2: the fifth bite makes headhitnum 5, which exceeds 4, so
        // decidewait becomes -180. With decidetime 15, the boss stays dizzy for 196 steps before
        // it decides again.
        if (headhitnum > Global.difficultylevel * 2)
        {
            decidewait = -120;
            decidewait -= dizzytime;
            headhitnum = 0;
            dizzy = true;
            Global.PlaySound(source, sounds[7], 0.6f);
        }
        decidewait++;
        if (decidewait > decidetime)
        {
            dizzy = false;
            decidewait = 0;
            attacking = false;
            attackframe = 1;
            
            running = false;
            sidejumpcount = 0;
            jumping = false;
            int temprand = Random.Range(0, 100);
            // On the inner cells (rows and cols 1 and 2), a roll of 0..59 roars and chases and
            // 60..99 jumps. On edge cells, 0..69 turns toward the player, 70..89 roars and 90..99
            // jumps. shouldjump forces the jump in every case.
            if (row == 1 || row == 2)
            {
                if (col == 1 || col == 2)
                {
                    if (temprand >= 60 || shouldjump)
                    {
                        gamestate = "directjump";
                        shouldjump = false;
                    }
                    else
                    {
                        gamestate = "roar";
                        chasecount = 10;
                        hitturokwhilerunning = false;
                        chaseturn = 0;
                    }
                }
                else
                {
                    if (temprand >= 90 || shouldjump)
                    {
                        gamestate = "directjump";
                        shouldjump = false;
                    }
                    else if (temprand >= 70)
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
            else
            {
                if (temprand >= 90 || shouldjump)
                {
                    gamestate = "directjump";
                    shouldjump = false;
                }
                else if (temprand >= 70)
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

    /// <summary>
    /// Picks the next step of a roar chase. Once a turn has been taken it only continues straight;
    /// before that, it steers one cell or one turn at a time toward the cell nearest the player.
    /// </summary>
    private void DecideTurn()
    {
        roaring = false;
        chasecount--;
        if (chaseturn > 0)
        {
            // Facing 0 at row 3, 1 at col 0, 2 at row 0 or 3 at col 3 means the next step would
            // leave the grid, so the chase ends and Decide takes over.
            if ((dir == 0 && row == 3) || (dir == 1 && col == 0) || (dir == 2 && row == 0) || (dir == 3 && col == 3))
            {
                chaseturn = 0;
                chasecount = 0;
                gamestate = "decide";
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
                int tempspot = nextrow * 4 + nextcol;
                nextX = spots[tempspot].x;
                nextY = spots[tempspot].y;
                gamestate = "run";
            }
        }
        else
        {
            // Nearest cell to the player by |dx| + |dy|. If every cell is 100 or more away, cell 0
            // remains the pick.
            float closest = 100f;
            int closestnum = 0;
            for (int i = 0; i < spots.Length; i++)
            {
                if (Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y) < closest)
                {
                    closest = Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y);
                    closestnum = i;
                }
            }
            // Converts the index back to a cell: index 13 gives col 1, row 3.
            nextcol = closestnum % 4;
            nextrow = closestnum / 4;
            // For each facing: keep going while the player's cell lies ahead on this axis, and
            // turn back or sideways when it lies behind or to one side. At the edge, with the
            // player in the same line, a random roll picks either side.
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
                    else if (Random.Range(0,100) >= 50)
                    {
                        turndir = 3;
                    }
                    else
                    {
                        turndir = 1;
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
                    else if (Random.Range(0, 100) >= 50)
                    {
                        turndir = 0;
                    }
                    else
                    {
                        turndir = 2;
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
                    else if (Random.Range(0, 100) >= 50)
                    {
                        turndir = 3;
                    }
                    else
                    {
                        turndir = 1;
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
                    else if (Random.Range(0, 100) >= 50)
                    {
                        turndir = 0;
                    }
                    else
                    {
                        turndir = 2;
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
            // When chase steps remain, the target cell is still chosen below, and Turn ends in a
            // run to it.
            if (turndir != dir)
            {
                chaseturn++;
                // With no chase steps left, Turn side-jumps, and that jump starts from the cell
                // the boss stands on.
                if (chasecount <= 0)
                {
                    gamestate = "turn";
                    return;
                }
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
            // Clamping keeps the index inside 0..15 when a random sideways turn at a corner points
            // off the grid. For example, facing 0 at (3, 3) with turn 3 gives col 4, which is
            // clamped back to 3, so the target becomes the current cell.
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
            int tempspot = nextrow * 4 + nextcol;
            nextX = spots[tempspot].x;
            nextY = spots[tempspot].y;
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
    /// Plays roar frames 1 to 6, one every six steps, with the sound and rumble when frame 2
    /// begins. It then resets the frame and hands control to DecideTurn.
    /// </summary>
    private void Roar()
    {
        roaring = true;
        roarcount++;
        if (roarcount > 5)
        {
            roarcount = 0;
            roarframe++;
            if (roarframe > 6)
            {
                roarframe = 1;
                gamestate = "decideturn";
            }
            else if (roarframe == 2)
            {
                Global.PlaySound(source, sounds[0], 0.8f);
                Global.Rumble(1, 20);
            }
        }
    }

    /// <summary>
    /// Picks a hop toward the player of at most one cell per axis, then cancels the part along the
    /// facing axis so the hop is purely sideways. If no movement is left, the boss bites from where
    /// it stands. The target cell is committed before take-off.
    /// </summary>
    private void BeforeSideJump()
    {
        float closest = 100f;
        int closestnum = 0;
        for (int i = 0; i < spots.Length; i++)
        {
            if (Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y) < closest)
            {
                closest = Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y);
                closestnum = i;
            }
        }
        nextcol = closestnum % 4;
        nextrow = closestnum / 4;

        // Limits the hop to one cell per axis: with the player nearest (3, 3) and the boss at (1,
        // 1), the target is (2, 2).
        if (nextcol > col)
        {
            nextcol = col + 1;
        }
        else if (nextcol < col)
        {
            nextcol = col - 1;
        }
        if (nextrow > row)
        {
            nextrow = row + 1;
        }
        else if (nextrow < row)
        {
            nextrow = row - 1;
        }
        // Facings 0 and 2 move along rows, so only col may change; facings 1 and 3 move along
        // cols, so only row may change.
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
        int tempspot = nextrow * 4 + nextcol;
        nextX = spots[tempspot].x;
        nextY = spots[tempspot].y;
        gamestate = "beforejump";
        jumpvel = 0.7f;
        Vector2 temp2;
        temp2.x = nextX - X;
        temp2.y = nextY - Y;
        temp2.Normalize();
        // Example: a hop from (1, 1) to (1, 2) spans spotdist in x and 0.6 * spotdist in y.
        // Normalized, that is about (0.857, 0.514), giving jxvel 0.257 and jyvel 0.154.
        jxvel = Mathf.Abs(temp2.x) * jumpspeed;
        jyvel = Mathf.Abs(temp2.y) * jumpspeed;
        if (col == nextcol && row == nextrow)
        {
            gamestate = "attack";
            sidejump = false;
        }
        col = nextcol;
        row = nextrow;
    }

    /// <summary>
    /// Picks the facing whose diagonal points into the player's quadrant: right and above gives 3,
    /// right and below 0, left and above 2, left and below 1.
    /// </summary>
    private void StartTurn()
    {
        if (turok.X > X)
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

    /// <summary>
    /// Rotates dir one quarter at a time until it matches turndir, then runs if chase steps remain
    /// and side-jumps otherwise. turnframe counts 0 and then 1 before each quarter step, one frame
    /// every seven steps.
    /// </summary>
    private void Turn()
    {
        if (dir == turndir)
        {
            if (chasecount > 0)
            {
                gamestate = "run";
            }
            else
            {
                gamestate = "beforesidejump";
            }
        }
        else
        {
            turning = true;
            // This choice of direction makes a 90-degree turn one quarter step and a 180-degree
            // turn two, through a fixed middle facing: 1 to 3 via 0, 0 to 2 via 1, 3 to 1 via 0,
            // and 2 to 0 via 1.
            if ((dir == 1 && (turndir == 0 || turndir == 3))) 
            {
                turnstartframe = 1;
                turnflip = false;
            }
            else if (dir == 1)
            {
                turnstartframe = 3;
                turnflip = true;
            }
            else if ((dir == 0 && turndir == 3))
            {
                turnstartframe = 3;
                turnflip = false;
            }
            else if (dir == 0)
            {
                turnstartframe = 1;
                turnflip = true;
            }
            else if ((dir == 3 && turndir == 2))
            {
                turnstartframe = 5;
                turnflip = false;
            }
            else if (dir == 3)
            {
                turnstartframe = 7;
                turnflip = true;
            }
            else if ((dir == 2 && (turndir == 1 || turndir == 0)))
            {
                turnstartframe = 7;
                turnflip = false;
            }
            else if (dir == 2)
            {
                turnstartframe = 5;
                turnflip = true;
            }
            // Frame of the turn clip, which Draw reads as framenum / 9.
            framenum = turnstartframe + turnframe;
            turncount++;
            if (turncount > 6)
            {
                turncount = 0;
                turnframe++;
                if (turnframe > 1)
                {
                    turnframe = 0;
                    // After each quarter step, the same table as above sets the frame range and
                    // direction for the new dir.
                    if (turnflip)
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
                        if (chasecount > 0)
                        {
                            gamestate = "run";
                        }
                        else
                        {
                            gamestate = "beforesidejump";
                        }
                    }
                    else
                    {
                        if ((dir == 1 && (turndir == 0 || turndir == 3)))
                        {
                            turnstartframe = 1;
                            turnflip = false;
                        }
                        else if (dir == 1)
                        {
                            turnstartframe = 3;
                            turnflip = true;
                        }
                        else if ((dir == 0 && turndir == 3))
                        {
                            turnstartframe = 3;
                            turnflip = false;
                        }
                        else if (dir == 0)
                        {
                            turnstartframe = 1;
                            turnflip = true;
                        }
                        else if ((dir == 3 && turndir == 2))
                        {
                            turnstartframe = 5;
                            turnflip = false;
                        }
                        else if (dir == 3)
                        {
                            turnstartframe = 7;
                            turnflip = true;
                        }
                        else if ((dir == 2 && (turndir == 1 || turndir == 0)))
                        {
                            turnstartframe = 7;
                            turnflip = false;
                        }
                        else if (dir == 2)
                        {
                            turnstartframe = 5;
                            turnflip = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Works like BeforeSideJump but keeps both axes, so the hop may be diagonal. It also jumps in
    /// place when the nearest cell is the current one.
    /// </summary>
    private void DirectJump()
    {
        float closest = 100f;
        int closestnum = 0;
        for (int i = 0; i < spots.Length; i++)
        {
            if (Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y) < closest)
            {
                closest = Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y);
                closestnum = i;
            }
        }
        nextcol = closestnum % 4;
        nextrow = closestnum / 4;

        if (nextcol > col)
        {
            nextcol = col + 1;
        }
        else if (nextcol < col)
        {
            nextcol = col - 1;
        }
        if (nextrow > row)
        {
            nextrow = row + 1;
        }
        else if (nextrow < row)
        {
            nextrow = row - 1;
        }

        int tempspot = nextrow * 4 + nextcol;
        nextX = spots[tempspot].x;
        nextY = spots[tempspot].y;
        col = nextcol;
        row = nextrow;
        gamestate = "beforejump";
        jumpvel = 0.7f;
        Vector2 temp2;
        temp2.x = nextX - X;
        temp2.y = nextY - Y;
        temp2.Normalize();
        jxvel = Mathf.Abs(temp2.x) * jumpspeed;
        jyvel = Mathf.Abs(temp2.y) * jumpspeed;
    }

    /// <summary>
    /// Crouch before take-off. It advances jumpframe every six steps; past frame 3 the boss leaves
    /// the ground with its collider as a trigger, and the take-off effect and sound play.
    /// </summary>
    private void BeforeJump()
    {
        jumping = true;
        turning = false;
        jumpcount++;
        if (jumpcount > 5)
        {
            jumpcount = 0;
            jumpframe++;
            if (jumpframe > 3)
            {
                gamestate = "jump";
                pcol.isTrigger = true;
                jumpeffect.gameObject.SetActive(true);
                jumpeffect.Reset();
                jumpeffect.SetPos(X, Y, sr.sortingOrder - 1);
                Global.PlaySound(source, sounds[3], 0.5f);
            }
        }
        if (dir == 0)
        {
            framenum = 1f + jumpframe;
        }
        else if (dir == 1)
        {
            framenum = 1f + jumpframe;
        }
        else if (dir == 2)
        {
            framenum = 10f + jumpframe;
        }
        else if (dir == 3)
        {
            framenum = 10f + jumpframe;
        }
    }

    /// <summary>
    /// One air step. It adds the vertical speed to the height, moves a fixed amount toward the
    /// target on each axis and snaps once within one step, picks the frame, and on touching down
    /// starts Land.
    /// </summary>
    private void Jump()
    {
        jumpheight += jumpvel;
        jumpvel -= 0.1f;
        // While falling and still more than 2 (|dx| + |dy|) from the target, the vertical speed is
        // held at 0. Example: a diagonal jump from (1, 1) to (2, 2) spans 4.96 in x at 0.3 per
        // step. When the fall starts, about 2.86 remains, so the boss holds at the top for three
        // steps until it is under 2.
        if (jumpvel < 0)
        {
            if (Mathf.Abs(X - nextX) + Mathf.Abs(Y - nextY) > 2f)
            {
                jumpvel = 0;
            }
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
        // Rising frames advance every five steps up to frame 7; every falling step shows frame 8.
        if (jumpvel < 0)
        {
            jumpframe = 8;
        }
        else if (jumpframe < 7)
        {
            jumpcount++;
            if (jumpcount > 4)
            {
                jumpcount = 0;
                jumpframe++;
            }
        }
        if (dir == 0)
        {
            framenum = 1f + jumpframe;
        }
        else if (dir == 1)
        {
            framenum = 1f + jumpframe;
        }
        else if (dir == 2)
        {
            framenum = 10f + jumpframe;
        }
        else if (dir == 3)
        {
            framenum = 10f + jumpframe;
        }

        // Landing makes the collider solid again, activates dinoattack at the landing point with
        // -1 as its direction argument and sets jumpframe to 9 for Land.
        if (jumpheight <= 0)
        {
            jumpheight = 0;
            gamestate = "land";
            jumpframe++;
            pcol.isTrigger = false;
            dinoattack.gameObject.SetActive(true);
            dinoattack.Reset();
            dinoattack.SetPos(X, Y, -1);
            LandEffects();
            Global.PlaySound(source, sounds[4], 0.8f);
            Global.Rumble(1, 15);
        }
    }

    /// <summary>
    /// Plays recovery frames 9 to 11, one every six steps, then bites after a side hop or returns
    /// to Decide. On frames 10 and 11, a side hop may chain into another.
    /// </summary>
    private void Land()
    {
        
        jumpcount++;
        if (jumpcount > 5)
        {
            jumpcount = 0;
            jumpframe++;
            if (jumpframe > 11)
            {
                if (sidejump)
                {
                    gamestate = "attack";
                    sidejump = false;
                }
                else
                {
                    gamestate = "decide";
                }
                jumpframe = 1;
            }
            else if (jumpframe > 9 && sidejumpcount < 3)
            {
                if (sidejump)
                {
                    float closest = 100f;
                    int closestnum = 0;
                    for (int i = 0; i < spots.Length; i++)
                    {
                        if (Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y) < closest)
                        {
                            closest = Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y);
                            closestnum = i;
                        }
                    }
                    nextcol = closestnum % 4;
                    nextrow = closestnum / 4;

                    // With the player's nearest cell in the boss's line (same col when facing 0 or
                    // 2, same row when facing 1 or 3), there is no new hop and the landing runs on
                    // into the bite.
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

    /// <summary>
    /// Plays bite frames 1 to 8, one every six steps. Frame 4 places the hitbox 1 in x and 0.6 in y
    /// ahead along dir, plus a shockwave. After frame 8 the bite is counted and control returns to
    /// Decide, which resets attackframe when it next decides.
    /// </summary>
    private void Attack()
    {
        turning = false;
        jumping = false;
        attacking = true;
        attackcount++;
        if (attackcount > 5)
        {
            attackcount = 0;
            attackframe++;
            if (attackframe == 4)
            {
                Global.PlaySound(source, sounds[5], 0.8f);
                dinoattack.gameObject.SetActive(true);
                Global.Rumble(1, 15);
                dinoattack.Reset();
                if (dir == 0)
                {
                    dinoattack.SetPos(X + 1f, Y - 1f * xratio, dir);
                }
                else if (dir == 1)
                {
                    dinoattack.SetPos(X - 1f, Y - 1f * xratio, dir);
                }
                else if (dir == 2)
                {
                    dinoattack.SetPos(X - 1f, Y + 1f * xratio, dir);
                }
                else if (dir == 3)
                {
                    dinoattack.SetPos(X + 1f, Y + 1f * xratio, dir);
                }
                // shockwave2 serves facings 0 and 2, and shockwave1 serves 1 and 3; each is placed
                // relative to the hitbox just positioned.
                Shockwave tempwave;
                if (dir == 0 || dir == 2)
                {
                    tempwave = shockwave2;
                    tempwave.gameObject.SetActive(true);
                    tempwave.Reset();
                    if (dir == 0)
                    {
                        tempwave.SetPos(dinoattack.transform.position.x + 0.7f, dinoattack.transform.position.y - 0.3f, dir);
                    }
                    else
                    {
                        tempwave.SetPos(dinoattack.transform.position.x - 0.45f, dinoattack.transform.position.y + 0.5f, dir);
                    }
                }
                else
                {
                    tempwave = shockwave1;
                    tempwave.gameObject.SetActive(true);
                    tempwave.Reset();
                    if (dir == 1)
                    {
                        tempwave.SetPos(dinoattack.transform.position.x - 0.6f, dinoattack.transform.position.y - 0.4f, dir);
                    }
                    else
                    {
                        tempwave.SetPos(dinoattack.transform.position.x + 0.6f, dinoattack.transform.position.y + 0.4f, dir);
                    }
                }
            }
            else if (attackframe > 8)
            {
                attackframe = 8;
                headhitnum++;
                gamestate = "decide";
                shouldjump = true;
            }
        }
    }

    /// <summary>
    /// Moves toward the target cell while looping run frames 1 to 6. It ends on arrival or after
    /// 120 steps: if the player was hit on the way it roars, otherwise DecideTurn picks the next
    /// step.
    /// </summary>
    private void Run()
    {
        roaring = false;
        turning = false;
        attacking = false;
        running = true;
        runcount++;
        if (runcount > 5)
        {
            runcount = 0;
            runframe++;
            if (runframe > 6)
            {
                runframe = 1;
            }
            // Footfall rumble grows as the player gets closer: 5 units away (|dx| + |dy|) gives
            // (10 - 5) * 0.08 = 0.4.
            if (runframe == 2 || runframe == 5)
            {
                Global.Rumble((10f - (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y))) * 0.08f, 5);
                if (runframe == 2)
                {
                    Global.PlaySound(source, sounds[1], 0.3f);
                }
                else
                {
                    Global.PlaySound(source, sounds[2], 0.3f);
                }
            }
        }
        // Each axis moves a fixed step and then snaps onto nextX or nextY once within one step,
        // which lets the arrival test below compare the distance with 0.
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
        if (Y < nextY - runspeed * xratio)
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
        if (dir == 0)
        {
            framenum = 1f + runframe;
        }
        else if (dir == 1)
        {
            framenum = 1f + runframe;
        }
        else if (dir == 2)
        {
            framenum = 7f + runframe;
        }
        else if (dir == 3)
        {
            framenum = 7f + runframe;
        }
        runningtime++;
        // After a hit during the run, chasecount is set to 0, so when DecideTurn follows the roar
        // and steering needs a turn, the boss side-jumps instead of running.
        if (Mathf.Abs(X - nextX) + Mathf.Abs(Y - nextY) <= 0 || runningtime > 120)
        {
            runningtime = 0;
            if (firstwalkin)
            {
                firstwalkin = false;
                pcol.isTrigger = false;
            }
            if (hitturokwhilerunning)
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
    /// Each physics step runs at most one state method and then Draw; nothing advances while
    /// Global.gamepaused is set.
    /// </summary>
    void FixedUpdate()
    {
        if (!Global.gamepaused)
        {
            // The dead state is entered only once jumpheight is 0 or below, so a jump in progress
            // finishes first.
            if (hp <= 0 && jumpheight <= 0f)
            {
                hp = 0;
                dead = true;
                gamestate = "dead";
            }
            if (gamestate == "start")
            {
                gamestate = "walkout";
            }
            else if (gamestate == "dead")
            {
                Dead();
            }
            else if (gamestate == "walkout")
            {
                Walkout();
            }
            else if (gamestate == "decide")
            {
                Decide();
            }
            else if (gamestate == "decideturn")
            {
                DecideTurn();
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
                StartTurn();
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
            Draw();
        }
    }

    /// <summary>
    /// Applies the hit tint and mirroring, plays the clip for the highest-priority flag (dead,
    /// turning, attacking, jumping, roaring, running, dizzy, then standing), and places the body,
    /// head and shadow.
    /// </summary>
    private void Draw()
    {
        // A hit sets hittime to 5, which gives four tinted steps (cyan after a poison arrow, red
        // otherwise); the fifth step restores white and clears poisoned.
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
        if (dir == 0 || dir == 2)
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
        // Death and turning never set fronthead, and neither do the back-facing facings (2 and 3),
        // so the head object is hidden in those cases.
        if (dead)
        {
            if (dir >= 2)
            {
                drawa.Play("killerdeathback", 0, deadframe / 10f);
            }
            else
            { 
                drawa.Play("killerdeath", 0, deadframe / 10f);
            }
        }
        else if (turning)
        {
            if (turnflip)
            {
                drawsr.flipX = true;
            }
            else
            {
                drawsr.flipX = false;
            }
            drawa.Play("killerturn", 0, framenum / 9f);

        }
        else if (attacking)
        {
            if (dir >= 2)
            {
                drawa.Play("killerattackback", 0, attackframe / 9f);
            }
            else
            {
                if (!drawhead.gameObject.activeSelf)
                {
                    drawhead.gameObject.SetActive(true);
                }
                drawa.Play("killerattack", 0, attackframe / 9f);
                drawheada.Play("attackhead", 0, attackframe / 9f);
                fronthead = true;
            }
        }
        else if (jumping)
        {
            if (dir >= 2)
            {
                drawa.Play("killerjumpback", 0, jumpframe / 12f);
            }
            else
            {
                if (!drawhead.gameObject.activeSelf)
                {
                    drawhead.gameObject.SetActive(true);
                }
                drawa.Play("killerjump", 0, jumpframe / 12f);
                drawheada.Play("jumphead", 0, jumpframe / 12f);
                fronthead = true;
            }
        }
        else if (roaring)
        {
            if (dir >= 2)
            {
                drawa.Play("killerroarback", 0, roarframe / 7f);
            }
            else
            {
                if (!drawhead.gameObject.activeSelf)
                {
                    drawhead.gameObject.SetActive(true);
                }
                drawa.Play("killerroar", 0, roarframe / 7f);
                drawheada.Play("roarhead", 0, roarframe / 7f);
                fronthead = true;
            }
        }
        else if (running)
        {
            if (dir >= 2)
            {
                drawa.Play("killerrunback", 0, runframe / 7f);
            }
            else
            {
                if (!drawhead.gameObject.activeSelf)
                {
                    drawhead.gameObject.SetActive(true);
                }
                drawa.Play("killerrun", 0, runframe / 7f);
                drawheada.Play("runhead", 0, runframe / 7f);
                fronthead = true;
            }
        }
        else if (dizzy)
        {
            standcount++;
            if (standcount > 5)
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
                drawa.Play("killerdizzyback", 0, standframe / 7f);
            }
            else
            {
                if (!drawhead.gameObject.activeSelf)
                {
                    drawhead.gameObject.SetActive(true);
                }
                drawa.Play("killerdizzy", 0, standframe / 7f);
                drawheada.Play("dizzyhead", 0, standframe / 7f);
                fronthead = true;
            }
        }
        else
        {
            standcount++;
            if (standcount > 5)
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
                drawa.Play("killerstandback", 0, standframe / 7f);
            }
            else
            {
                if (!drawhead.gameObject.activeSelf)
                {
                    drawhead.gameObject.SetActive(true);
                }
                drawa.Play("killerstand", 0, standframe / 7f);
                drawheada.Play("standhead", 0, standframe / 7f);
                fronthead = true;
            }
        }
        // The head draws 100 orders above the body and the shadow 20 below it, all keyed to the
        // hidden root sprite's order.
        drawsr.sortingOrder = sr.sortingOrder;
        drawheadsr.sortingOrder = sr.sortingOrder + 100;
        shadesr.sortingOrder = sr.sortingOrder - 20;
        tpos.x = transform.position.x;
        // The body and head rise by jumpheight while the shadow stays at the ground position.
        tpos.y = transform.position.y + jumpheight;
        tpos.z = transform.position.z;
        draw.transform.position = tpos;
        drawhead.transform.position = tpos;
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
    }

    /// <summary>
    /// Only y affects sorting, so MoveX leaves sortingOrder alone; both move methods keep X and Y
    /// in step with the transform.
    /// </summary>
    private void MoveX(float x)
    {
        transform.position = TPos(transform.position.x + x, transform.position.y, transform.position.z);
        X = transform.position.x;
    }

    private void MoveY(float y)
    {
        transform.position = TPos(transform.position.x, transform.position.y + y, transform.position.z);
        sr.sortingOrder = (int)(transform.position.y * -60f);
        Y = transform.position.y;
    }

    private void SetXY(float x, float y)
    {
        transform.position = TPos(x, y, transform.position.z);
        X = transform.position.x;
        sr.sortingOrder = (int)(transform.position.y * -60f);
        Y = transform.position.y;
    }

    /// <summary>
    /// Places the boss and sets its facing directly; row and col keep their previous values.
    /// </summary>
    public void SetPosAndDir(float x, float y, int d)
    {
        transform.position = TPos(x, y, transform.position.z);
        X = transform.position.x;
        sr.sortingOrder = (int)(transform.position.y * -60f);
        Y = transform.position.y;
        dir = d;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Hits count only while the boss is alive and within 0.2 of the ground, and every hit
        // recomputes runspeed. A player attack deals its charge, plus one while dizzy, and only if
        // ta.hit is not set.
        if (!dead && jumpheight <= 0.2f)
        {
            if (collision.gameObject.tag == "TurokAttack")
            {
                TurokAttack ta = collision.gameObject.GetComponent<TurokAttack>();
                if (!ta.hit)
                {
                    fxpool.Slashfx(ta.charge, X, Y + 1f, sr.sortingOrder + 1);
                    if (dizzy)
                    {
                       hp -= (ta.charge + 1);
                    }
                    else
                    {
                        hp -= ta.charge;  
                    }
                    hittime = 5;
                    if (hp <= 0)
                    {
                        hittime = 0;
                        hp = 0;
                        dead = true;
                    }
                    else
                    {
                        Global.PlaySound(source, sounds[6], 0.3f);
                    }
                    SetRunSpeed();
                    turok.shakecamera = 5;
                    turok.HitEnemy(ta.charge);
                }
            }
            else if (collision.gameObject.tag == "Arrow")
            {
                Arrow ag = collision.gameObject.GetComponent<Arrow>();
                if (!ag.destroy && !ag.hit)
                {
                    if (dizzy)
                    {
                        hp -= (ag.strength + 1);
                    }
                    else
                    {
                        hp -= ag.strength;
                    }
                    if (ag.poison)
                    {
                        poisoned = true;
                    }
                    hittime = 5;
                    SetRunSpeed();
                    ag.destroy = true;
                    ag.hitenemy = true;
                    ag.hit = true;
                    if (hp <= 0)
                    {
                        hittime = 0;
                        hp = 0;
                        dead = true;
                    }
                    else
                    {
                        Global.PlaySound(source, sounds[6], 0.3f);
                    }
                }
            }
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {

    }

    /// <summary>
    /// Contact damage applies only while running, and collision events need the solid collider.
    /// Unless the player is invincible, they lose 10 * extradamage hp and are knocked along dir,
    /// and the flag makes the run end in a roar.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (!dead && running)
        {
            if (collision.gameObject.tag == "Turok")
            {
                Turok tempt = collision.gameObject.GetComponent<Turok>();
                if (!tempt.invincible)
                {
                    tempt.hp -= 10 * extradamage;
                    tempt.getHit(dir, 0.1f);
                    hitturokwhilerunning = true;
                }
            }
        }
    }
}
