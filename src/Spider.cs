/*
 * Runs a boss enemy that hops across a 3x3 isometric grid of landing spots and fires web balls
 * onto a 9x9 grid of web points near the player. FixedUpdate dispatches on the string gamestate to
 * one state method per tick. Each method advances its own frame counter every five ticks and names
 * the next state, cycling stand, then nextjump or nextshoot, turning, then beforejump-jump-land or
 * beforeshoot-shootwebs, and back to stand. Draw scrubs a frozen Animator on a separate drawer
 * object to the current frame. Awake builds the pooled objects that OnDestroy removes, and
 * OnTriggerEnter2D applies damage.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spider : MonoBehaviour {
	private Animator anim;
    private SpriteRenderer sr;
    public GameObject shadow;
    private GameObject shade;
    /// <summary>
    /// Frame within the spiderturn clip while turning, set from turnstartframe plus turnframe.
    /// </summary>
    private float framenum;
    public GameObject drawer;
    /// <summary>
    /// Instantiated copy of drawer that shows the spider; it is raised by jumpheight, while this
    /// object's own renderer has its color set to Global.invisible and stays at ground level.
    /// </summary>
    private GameObject draw;
    private SpriteRenderer drawsr;
    public DinoAttack attackprefab;
    private Turok turok;
    private float X, Y;
    /// <summary>
    /// Vertical-to-horizontal ratio of the isometric grid: a step of spotdist in x goes with
    /// spotdist * 0.625 in y, and jumps move y at the same ratio so both axes finish together.
    /// </summary>
    private float xratio = 0.625f;
    private PolygonCollider2D pcol;
    /// <summary>
    /// Height the drawn sprite sits above the ground position; 20 from Start for the opening fall,
    /// 0 once NextJump has run.
    /// </summary>
    private float jumpheight;
    private int nextrow, nextcol;
    private float nextX, nextY;
    /// <summary>
    /// turndir is the facing a turn is heading for, turnstartframe the first spiderturn frame of
    /// the current quarter turn, and turnframe and turncount its frame and tick counters.
    /// </summary>
    private int turnframe, turncount, turndir, turnstartframe;
    private bool flip;
    /// <summary>
    /// Nine landing spots as a 3x3 grid indexed row * 3 + col; col steps go up-right and row steps
    /// go down-right.
    /// </summary>
    private Vector2[] spots;
    private int jumpframe, jumpcount;
    private bool turning;
    /// <summary>
    /// Tick counter shared by Stand and ShootWebs; ShootWebs leaves it at standtime - 10 so the
    /// stand after a web attack is short.
    /// </summary>
    private int count;
    private bool shootwebs;
    public GameObject topleft;
    /// <summary>
    /// 81 web target points indexed webrow * 9 + webcol.
    /// </summary>
    private Vector2[] webspots;
    private int webrow, webcol, numwebshots;
    private List<Vector2> webshotlocations;
    public WebBall ballprefab;
    /// <summary>
    /// Nine balls, as many as the largest volley; GetBall returns null when all are active.
    /// </summary>
    private WebBall[] ballpool;
    public Web webprefab;
    /// <summary>
    /// One web object per web spot.
    /// </summary>
    private Web[] webpool;
    private bool webattack;
    /// <summary>
    /// Ticks left of the hit tint; Draw counts it down.
    /// </summary>
    private int hittime;
    public int hp = 1000, maxhp = 1000;
    public bool dead;
    /// <summary>
    /// jumpnum counts jumps done in the current sequence of numjumps; numwebs is the size of the
    /// next volley.
    /// </summary>
    private int jumpnum, numjumps = 1, numwebs = 2;
    /// <summary>
    /// True until the first decision in Stand, which makes that first decision a web attack.
    /// </summary>
    private bool firstland = true;
    private FXPOOL fxpool;
    private int standcount;
    private float standframe = 1;
    private int deadcount;
    private float deadframe = 1;

    public fx jumpfxprefab, landfxprefab;
    private fx jumpfx;
    private fx[] landfxs;
    /// <summary>
    /// Set after each web attack so the next Stand decision is a jump.
    /// </summary>
    private bool shotweb;
    private DinoAttack dinoattack;

    public AudioClip[] sounds;
    private AudioSource source;
    private int betweenjumpcount;
    private int betweenjumptime;
    /// <summary>
    /// Makes Draw show the stand animation while BeforeJump waits out betweenjumptime.
    /// </summary>
    private bool standing;

    /// <summary>
    /// Facing: 0 down-right, 1 down-left, 2 up-left, 3 up-right; also the index of the enabled
    /// collider. Values 2 and 3 use the back animations.
    /// </summary>
    private int dir = 1;
    /// <summary>
    /// No FixedUpdate branch handles wait, so the spider idles until gamestate is changed to start
    /// or jumpdown.
    /// </summary>
    public string gamestate = "wait";
    /// <summary>
    /// Starting grid cell, matching spots[5] used in Start.
    /// </summary>
    private int row = 1, col = 2;
    private float spotdist = 3.75f;
    /// <summary>
    /// A full 3.75 grid step in x takes 13 ticks at 0.3: twelve full steps, then a 0.15 snap.
    /// </summary>
    private float jumpspeed = 0.3f, webshotframe = 1;
    /// <summary>
    /// Ticks Stand waits before choosing the next action; overridden by Difficulty.
    /// </summary>
    private int standtime = 60;

    private SpriteRenderer shadesr;
    private PolygonCollider2D[] collideshapes;
    private Animator drawa;
    private bool poisoned;
    /// <summary>
    /// Scratch vectors reused by TPos and TempV.
    /// </summary>
    Vector3 tpos;
    Vector2 tempv;
    /// <summary>
    /// Float copies of hp and maxhp so the ratios in Stand divide as floats.
    /// </summary>
    float thp, tmhp;

    /// <summary>
    /// Fills the scratch field and returns it; Vector3 is a struct, so callers receive a copy and
    /// the field can be reused.
    /// </summary>
    private Vector3 TPos(float x, float y, float z) {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }

    private Vector2 TempV(float x, float y) {
        tempv.x = x;
        tempv.y = y;
        return tempv;
    }

    /// <summary>
    /// Enables only the collider whose index equals dir, so the hit shape matches the facing;
    /// FixedUpdate stops calling this once dead, so the colliders Dead disables stay off.
    /// </summary>
    void RefreshCollide() {
        for (int i = 0; i < collideshapes.Length; i++) {
            if (i == dir) {
                collideshapes[i].enabled = true;
            } else {
                collideshapes[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// Sets health, contact damage and wait times for difficulty levels 1 to 3; any other level
    /// keeps the field defaults (hp 1000, standtime 60, betweenjumptime 0). It writes
    /// dinoattack.damage, so Awake must have created dinoattack first.
    /// </summary>
    void Difficulty() {
        if (Global.difficultylevel == 1) {
            hp = 160;
            maxhp = 160;
            dinoattack.damage = 1;
            standtime = 90;
            betweenjumptime = 20;
        } else if (Global.difficultylevel == 2) {
            hp = 160;
            maxhp = 160;
            dinoattack.damage = 2;
            standtime = 60;
            betweenjumptime = 10;
        } else if (Global.difficultylevel == 3) {
            hp = 160;
            maxhp = 160;
            dinoattack.damage = 3;
            standtime = 5;
            betweenjumptime = 0;
        }
    }
    /// <summary>
    /// Creates the pooled effects, web balls, webs and the contact attack here, so they exist
    /// before Start calls Difficulty.
    /// </summary>
    void Awake() {
        jumpfx = Instantiate(jumpfxprefab);
        jumpfx.gameObject.SetActive(false);
        landfxs = new fx[4];
        for (int i = 0; i < landfxs.Length; i++) {
            landfxs[i] = Instantiate(landfxprefab);
            if (i < 2) {
                // The first two land effects, placed up-left and down-right of the landing point
                // in Jump, are mirrored.
                landfxs[i].flip = true;
            }
            landfxs[i].gameObject.SetActive(false);
        }

        ballpool = new WebBall[9];
        for (int i = 0; i < ballpool.Length; i++) {
            ballpool[i] = Instantiate(ballprefab);
            ballpool[i].gameObject.SetActive(false);
        }
        webpool = new Web[81];
        for (int i = 0; i < webpool.Length; i++) {
            webpool[i] = Instantiate(webprefab);
            webpool[i].gameObject.SetActive(false);
        }
        dinoattack = Instantiate(attackprefab);

    }
	// Use this for initialization
	void Start () {
        // One collider per facing, switched by RefreshCollide.
        collideshapes = GetComponents<PolygonCollider2D>();
        source = GetComponent<AudioSource>();
        fxpool = FindObjectOfType<FXPOOL>();
        gamestate = "wait";
        jumpheight = 20;
        sr = GetComponent<SpriteRenderer>();
        X = transform.position.x;
        Y = transform.position.y;
        sr.color = Global.invisible;
        shade = Instantiate(shadow);
        draw = Instantiate(drawer);
        drawsr = draw.GetComponent<SpriteRenderer>();

        shadesr = shade.GetComponent<SpriteRenderer>();
        // Sort order from ground y, so sprites lower on screen draw in front; for example, y = -2
        // gives 120.
        sr.sortingOrder = (int)(transform.position.y * -60);
        shade.transform.position = transform.position;
        draw.transform.position = transform.position;

        drawa = draw.GetComponent<Animator>();
        // Speed 0 freezes the animator; Draw selects each frame by normalized time instead.
        drawa.speed = 0;

        pcol = GetComponent<PolygonCollider2D>();
        turok = FindObjectOfType<Turok>();
        // With spotdist 3.75 and xratio 0.625, spots[1] is 3.75 right and about 2.34 up from
        // spots[0], spots[3] is 3.75 right and 2.34 down, and spots[8] is 15 right at the same
        // height.
        spots = new Vector2[9];
        spots[0].x = X;
        spots[0].y = Y;

        spots[1].x = X + spotdist;
        spots[1].y = Y + spotdist * xratio;
        spots[2].x = X + spotdist * 2;
        spots[2].y = Y + spotdist * 2 * xratio;
        spots[3].x = X + spotdist * 1;
        spots[3].y = Y - spotdist * 1 * xratio;

        spots[4].x = X + spotdist * 2;
        spots[4].y = Y;
        spots[5].x = X + spotdist * 3;
        spots[5].y = Y + spotdist * 1 * xratio;
        spots[6].x = X + spotdist * 2;
        spots[6].y = Y - spotdist * 2 * xratio;

        spots[7].x = X + spotdist * 3;
        spots[7].y = Y - spotdist * 1 * xratio;
        spots[8].x = X + spotdist * 4;
        spots[8].y = Y;
        // Begins on spots[5], row 1 col 2, matching the row and col defaults.
        SetXY(spots[5].x, spots[5].y);

        webspots = new Vector2[81];
        // About 1.23 between web points, so each grid axis covers eight gaps, roughly 9.8 units.
        float distbetween = spotdist / 3.05f;
        for (int i = 0; i < 81; i++) {
            // posX (web row) steps up-right and posY (web column) steps down-right from topleft;
            // the 0.1 offsets shift the whole grid left and up.
            int posX = i / 9;
            int posY = i % 9;
            webspots[i].x = topleft.transform.position.x - 0.1f + distbetween * posX + distbetween * posY;
            webspots[i].y = topleft.transform.position.y + 0.1f - distbetween * xratio * posY + distbetween * xratio * posX;
        }
        webshotlocations = new List<Vector2>();
        Difficulty();

    }
    /// <summary>
    /// Removes the companion objects made by Instantiate in Awake and Start; they have no parent,
    /// so destroying this object alone would leave them behind.
    /// </summary>
    private void OnDestroy() {
        Destroy(shade);
        Destroy(draw);
        if (jumpfx != null) {
            Destroy(jumpfx.gameObject);
        }
        for (int i = 0; i < landfxs.Length; i++) {
            if (landfxs[i] != null) {
            Destroy(landfxs[i].gameObject);
            }
        }
        for (int i = 0; i < ballpool.Length; i++) {
            if (ballpool[i] != null) {
            Destroy(ballpool[i].gameObject);
            }
        }
        for (int i = 0; i < webpool.Length; i++) {
            if (webpool[i] != null) {
            Destroy(webpool[i].gameObject);
            }
        }
        if (dinoattack != null) {
            Destroy(dinoattack.gameObject);
        }
    }
    /// <summary>
    /// Places a web at a point, reusing a nearby active web rather than stacking a second one.
    /// </summary>
    public void SetWeb(float x, float y) {
        bool found = false;
        for(int i = 0; i < webpool.Length; i++) {
            if (webpool[i].gameObject.activeSelf) {
                // Every active web within 0.5 Manhattan distance of the point is reset and moved
                // onto it.
                if (Mathf.Abs(webpool[i].transform.position.x - x) + Mathf.Abs(webpool[i].transform.position.y - y) < 0.5f) {
                    found = true;
                    webpool[i].Reset();
                    webpool[i].SetXY(x, y);
                }
            }
        }
        if (!found) {
            for (int i = 0; i < webpool.Length; i++) {
                if (!webpool[i].gameObject.activeSelf) {
                    webpool[i].gameObject.SetActive(true);
                    webpool[i].Reset();
                    webpool[i].SetXY(x, y);
                    // Setting i past the end stops the loop after the first free web; if all 81
                    // are active and none is near, nothing is placed.
                    i = webpool.Length;
                }
            }
        }

    }
    /// <summary>
    /// Aims a web attack: picks the web spot nearest the player by Manhattan distance, stores its
    /// row and column for BeforeShoot, and chooses the facing toward it before entering turning.
    /// </summary>
    void NextShoot() {
        webcol = 0;
        webrow = 0;
        // Starting at 100 means spot 0 is kept if every spot is at least 100 away.
        float closedistance = 100;
        int closeindex = 0;
        //find shortest distance from glyph to web
        for (int i = 0; i < webspots.Length; i++) {
            if (Mathf.Abs(turok.X - webspots[i].x) + Mathf.Abs(turok.Y - webspots[i].y) < closedistance) {
                closedistance = Mathf.Abs(turok.X - webspots[i].x) + Mathf.Abs(turok.Y - webspots[i].y);
                closeindex = i;
            }
        }
        nextX = webspots[closeindex].x;
        nextY = webspots[closeindex].y;
        webrow = closeindex / 9;
        webcol = closeindex % 9;

        // The quadrant of the target picks the facing; for a level target the spider keeps its
        // current down or up half, and when nextX equals X, turndir keeps its previous value.
        if (nextX > X) {
            if (nextY < Y) {
                turndir = 0;
            } else if (nextY > Y) {
                turndir = 3;
            } else {
                if (dir == 0 || dir == 1) {
                    turndir = 0;
                } else {
                    turndir = 3;
                }
            }
        } else if (nextX < X) {
            if (nextY < Y) {
                turndir = 1;
            } else if (nextY > Y) {
                turndir = 2;
            } else {
                if (dir == 0 || dir == 1) {
                    turndir = 1;
                } else {
                    turndir = 2;
                }
            }
        }
        gamestate = "turning";
    }

    /// <summary>
    /// Builds the volley: picks numwebs distinct targets from the 3x3 block of web spots centred on
    /// the aimed spot.
    /// </summary>
    void BeforeShoot() {
        turning = false;
        // Clamping the centre to 1..7 keeps the 3x3 block inside the 9x9 grid; for example, row 0,
        // col 8 becomes 1, 7, and the block covers rows 0-2 and cols 6-8.
        if (webcol == 8) {
            webcol = 7;
        } else if (webcol == 0) {
            webcol = 1;
        }
        if (webrow == 8) {
            webrow = 7;
        } else if (webrow == 0) {
            webrow = 1;
        }

        numwebshots = numwebs;
        List<Vector2> list = new List<Vector2>();
        for (int i = 0; i < 9; i++) {
            list.Add(webspots[(webrow - 1 + i / 3) * 9 + webcol - 1 + i % 3]);
        }

        webshotlocations.Clear();
        // Draws without replacement, so targets are distinct; numwebs is capped at 9, the size of
        // the block, so the list never runs out.
        for (int i = 0; i < numwebshots; i++) {
            int chosen = Random.Range(0, list.Count);
            webshotlocations.Add(list[chosen]);
            list.RemoveAt(chosen);
        }
        gamestate = "shootwebs";
    }

    /// <summary>
    /// Activates and returns the first inactive ball through its Add call, or null when all nine
    /// are in flight.
    /// </summary>
    WebBall GetBall() {
        WebBall ball = null;
        for (int i = 0; i < ballpool.Length; i++) {
            if (!ballpool[i].gameObject.activeSelf) {
                ballpool[i].Add();
                ball = ballpool[i];
                i = ballpool.Length;
            }
        }
        return ball;
    }
    /// <summary>
    /// Plays the web attack animation one frame per five ticks and launches the balls at two
    /// frames, each from an offset of one unit toward the facing.
    /// </summary>
    void ShootWebs() {
        if (numwebshots > 0) {
            webattack = true;
            count++;
            if (count > 4) {
                count = 0;
                webshotframe++;
                // Frame 7 fires the first half of the volley and frame 8 the rest; with 5 shots,
                // integer division gives 2 then 3.
                if (webshotframe == 7) {
                    Global.PlaySound(source, sounds[4], 0.3f);
                    for (int i = 0; i < numwebshots / 2; i++) {
                        WebBall ball = null;
                        ball = GetBall();
                        if (ball != null) {
                            if (dir == 0) {
                                ball.Shoot(X + 1, Y - 1, webshotlocations[i].x, webshotlocations[i].y);
                            } else if (dir == 1) {
                                ball.Shoot(X - 1, Y - 1, webshotlocations[i].x, webshotlocations[i].y);
                            } else if (dir == 2) {
                                ball.Shoot(X - 1, Y + 1, webshotlocations[i].x, webshotlocations[i].y);
                            } else if (dir == 3) {
                                ball.Shoot(X + 1, Y + 1, webshotlocations[i].x, webshotlocations[i].y);
                            }
                        }
                    }
                } else if (webshotframe == 8) {
                    Global.PlaySound(source, sounds[4], 0.3f);
                    for (int i = numwebshots / 2; i < numwebshots; i++) {
                        WebBall ball = null;
                        ball = GetBall();
                        if (ball != null) {
                            if (dir == 0) {
                                ball.Shoot(X + 1, Y - 1, webshotlocations[i].x, webshotlocations[i].y);
                            } else if (dir == 1) {
                                ball.Shoot(X - 1, Y - 1, webshotlocations[i].x, webshotlocations[i].y);
                            } else if (dir == 2) {
                                ball.Shoot(X - 1, Y + 1, webshotlocations[i].x, webshotlocations[i].y);
                            } else if (dir == 3) {
                                ball.Shoot(X + 1, Y + 1, webshotlocations[i].x, webshotlocations[i].y);
                            }
                        }
                    }
                } else if (webshotframe > 10) {
                    // Past frame 10 the volley is done; numwebshots 0 sends the next tick to the
                    // else branch.
                    webshotframe = 1;
                    numwebshots = 0;
                }
            }
            if (dir == 0) {
                flip = true;
                framenum = 1 + webshotframe;
            } else if (dir == 1) {
                flip = false;
                framenum = 1 + webshotframe;
            } else if (dir == 2) {
                flip = true;
                framenum = 11 + webshotframe;
            } else if (dir == 3) {
                flip = false;
                framenum = 11 + webshotframe;
            }
        } else {
            count = 0;
            shootwebs = false;
            gamestate = "stand";
            // Starting the stand count at standtime - 10 makes the following stand last about 11
            // ticks instead of a full standtime.
            count = standtime - 10;
        }
    }

    /// <summary>
    /// Chooses the next landing spot one grid cell toward the spot nearest the player and either
    /// starts turning toward it or, mid-sequence, jumps straight away.
    /// </summary>
    void NextJump() {
        jumpheight = 0;
        float closedistance = 100;
        int closeindex = 0;
        for (int i = 0; i < spots.Length; i++) {
            if (Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y) < closedistance) {
                closedistance = Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y);
                closeindex = i;
            }
        }
        // Steps at most one cell per axis toward the nearest spot, so diagonal moves are allowed;
        // for example, at row 1 col 2 with the player nearest spots[0], the target becomes row 0
        // col 1, which is spots[1].
        nextcol = closeindex % 3;
        nextrow = closeindex / 3;
        if (nextcol > col) {
            nextcol = col + 1;
        } else if (nextcol < col) {
            nextcol = col - 1;
        }
        if (nextrow > row) {
            nextrow = row + 1;
        } else if (nextrow < row) {
            nextrow = row - 1;
        }
        int closeindex2 = nextrow * 3 + nextcol;
        nextX = spots[closeindex2].x;
        nextY = spots[closeindex2].y;
        col = nextcol;
        row = nextrow;
        // Follow-up jumps in a sequence skip turning and keep the current facing.
        if (jumpnum < numjumps && jumpnum > 0) {
            jumpframe = 1;
            gamestate = "beforejump";
        } else {
            // A target this close means a jump in place, so the facing is kept; the 0.1 margins
            // below ignore small x differences, in which case turndir keeps its previous value.
            if (Mathf.Abs(nextX - X) + Mathf.Abs(nextY - Y) < 0.2f) {
                turndir = dir;
            } else {
                if (nextX > X + 0.1f) {
                    if (nextY < Y) {
                        turndir = 0;
                    } else if (nextY > Y) {
                        turndir = 3;
                    } else {
                        if (dir == 0 || dir == 1) {
                            turndir = 0;
                        } else {
                            turndir = 3;
                        }
                    }
                } else if (nextX < X - 0.1f) {
                    if (nextY < Y) {
                        turndir = 1;
                    } else if (nextY > Y) {
                        turndir = 2;
                    } else {
                        if (dir == 0 || dir == 1) {
                            turndir = 1;
                        } else {
                            turndir = 2;
                        }
                    }
                }

            }
            gamestate = "turning";
        }



    }

    /// <summary>
    /// Rotates dir one quarter step at a time toward turndir, then moves on to beforejump, or to
    /// beforeshoot when a web attack is pending.
    /// </summary>
    void Turning() {
        if (dir == turndir) {
            gamestate = "beforejump";
            if (shootwebs) {
                gamestate = "beforeshoot";
            }
        } else {
            turning = true;
            // Each case fixes the rotation sense and the first spiderturn frame of that quarter
            // turn. A true flip steps dir upward (0, 1, 2, 3, 0) and a false one steps it
            // downward, so going from 1 to 3 passes 1, 0, 3.
            if (dir == 1 && (turndir == 0 || turndir == 3)) {
                turnstartframe = 1;
                flip = false;
            } else if (dir == 1) {
                turnstartframe = 8;
                flip = true;
            } else if (dir == 0 && turndir == 3) {
                turnstartframe = 8;
                flip = false;
            } else if (dir == 0) {
                turnstartframe = 1;
                flip = true;
            } else if (dir == 3 && turndir == 2) {
                turnstartframe = 15;
                flip = false;
            } else if (dir == 3) {
                turnstartframe = 22;
                flip = true;
            } else if (dir == 2 && (turndir == 1 || turndir == 0)) {
                turnstartframe = 22;
                flip = false;
            } else if (dir == 2) {
                turnstartframe = 15;
                flip = true;
            }
            turncount++;
            // A frame lasts five ticks and a quarter turn four frames, so each step of dir takes
            // about 20 ticks.
            if (turncount > 4) {
                turncount = 0;
                turnframe++;
                if (turnframe == 1) {
                    Global.PlaySound(source, sounds[5], 0.3f);
                }
                if (turnframe > 3) {
                    turnframe = 0;
                    if (flip) {
                        dir++;
                        if (dir > 3) {
                            dir = 0;
                        }
                    } else {
                        dir--;
                        if (dir < 0) {
                            dir = 3;
                        }
                    }
                    if (dir == turndir) {
                        gamestate = "beforejump";
                        if (shootwebs) {
                            gamestate = "beforeshoot";
                        }
                    } else {
                        // Sets up the next quarter turn when one step did not reach turndir.
                        if (dir == 1 && (turndir == 0 || turndir == 3)) {
                            turnstartframe = 1;
                            flip = false;
                        } else if (dir == 1) {
                            turnstartframe = 8;
                            flip = true;
                        } else if (dir == 0 && turndir == 3) {
                            turnstartframe = 8;
                            flip = false;
                        } else if (dir == 0) {
                            turnstartframe = 1;
                            flip = true;
                        } else if (dir == 3 && turndir == 2) {
                            turnstartframe = 15;
                            flip = false;
                        } else if (dir == 3) {
                            turnstartframe = 22;
                            flip = true;
                        } else if (dir == 2 && (turndir == 1 || turndir == 0)) {
                            turnstartframe = 22;
                            flip = false;
                        } else if (dir == 2) {
                            turnstartframe = 15;
                            flip = true;
                        }
                    }
                }
            }
            if (gamestate == "turning") {
                framenum = turnstartframe + turnframe;
            }
        }
    }

    /// <summary>
    /// Waits, then plays the crouch before take-off.
    /// </summary>
    void BeforeJump() {
        turning = false;
        // First idles in the stand animation for betweenjumptime ticks, which is none on
        // difficulty 3, then advances jump frames 1 to 5.
        if (betweenjumpcount < betweenjumptime) {
            standcount++;
            if (standcount > 4) {
                standcount = 0;
                standframe++;
                if (standframe > 6) {
                    standframe = 1;
                }
            }
            standing = true;
            betweenjumpcount++;
            if (betweenjumpcount >= betweenjumptime) {
                standing = false;
            }
        } else {
            jumpcount++;
            if (jumpcount > 4) {
                jumpcount = 0;
                jumpframe++;
                // On reaching frame 6 the spider takes off: the colliders become triggers so they
                // stop blocking while airborne, and the contact attack is placed at the take-off
                // point.
                if (jumpframe > 5) {
                    jumpfx.gameObject.SetActive(true);
                    jumpfx.Reset();
                    jumpfx.SetPos(X, Y, sr.sortingOrder - 1);
                    gamestate = "jump";
                    // Reset so the next BeforeJump waits again.
                    betweenjumpcount = 0;
                    for (int i = 0; i < collideshapes.Length; i++) {
                        collideshapes[i].isTrigger = true;
                    }
                    dinoattack.gameObject.SetActive(true);
                    dinoattack.Reset();
                    dinoattack.SetPos(X, Y, -1);
                    Global.PlaySound(source, sounds[2], 0.5f);
                }
            }
        }
    }

    void Jump() {
        // While travelling, the frames run up to 9 and hold there; once within 0.05 of the target
        // they continue to 13, the landing.
        if (Mathf.Abs(X - nextX) > 0.05f || Mathf.Abs(Y - nextY) > 0.05f) {
            if (jumpframe < 9) {
                jumpcount++;
                if (jumpcount > 4) {
                    jumpcount = 0;
                    jumpframe++;
                }
            }
        } else {
            if (jumpframe < 13) {
                jumpcount++;
                if (jumpcount > 4) {
                    jumpcount = 0;
                    jumpframe++;
                    if (jumpframe == 13) {
                        Global.PlaySound(source, sounds[3], 0.5f);
                        // Rumble strength falls with distance to the player: 8 units away gives
                        // (18 - 8) * 0.02 + 0.2 = 0.4.
                        Global.Rumble((18 - (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y))) * 0.02f + 0.2f, 15);
                        jumpheight = 0;
                        gamestate = "land";
                        for (int i = 0; i < collideshapes.Length; i++) {
                            collideshapes[i].isTrigger = false;
                        }
                        dinoattack.gameObject.SetActive(true);
                        dinoattack.Reset();
                        dinoattack.SetPos(X, Y, -1);
                        // Four dust effects around the landing point; the two above it sort behind
                        // the spider and the two below it in front.
                        for (int i = 0; i < landfxs.Length; i++) {
                            landfxs[i].gameObject.SetActive(true);
                            landfxs[i].Reset();
                            if (i == 0) {
                                landfxs[i].SetPos(X - 1.8f, Y + 1.2f, sr.sortingOrder - 1);
                            } else if (i == 1) {
                                landfxs[i].SetPos(X + 1.9f, Y - 1f, sr.sortingOrder + 1);
                            } else if (i == 2) {
                                landfxs[i].SetPos(X - 2.1f, Y - 1f, sr.sortingOrder + 1);
                            } else if (i == 3) {
                                landfxs[i].SetPos(X + 1.6f, Y + 1.2f, sr.sortingOrder - 1);
                            }
                        }
                    }
                }
            }
        }
        // Moves at most jumpspeed per tick on x and jumpspeed * xratio on y, snapping the
        // remainder, so a grid step finishes on both axes in the same 13 ticks.
        if (X < nextX - jumpspeed) {
            MoveX(jumpspeed);
        } else if (X > nextX + jumpspeed) {
            MoveX(-jumpspeed);
        } else {
            MoveX(nextX - X);
        }
        if (Y < nextY - jumpspeed * xratio) {
            MoveY(jumpspeed * xratio);
        } else if (Y > nextY + jumpspeed * xratio) {
            MoveY(-jumpspeed * xratio);
        } else {
            MoveY(nextY - Y);
        }
    }

    /// <summary>
    /// Frame 14 counts the finished jump; if more jumps remain, the sequence returns to nextjump,
    /// otherwise the frames run on past 15 and the spider stands.
    /// </summary>
    void Land() {
        jumpcount++;
        if (jumpcount > 4) {
            jumpcount = 0;
            jumpframe++;
            if (jumpframe == 14) {
                jumpnum++;
                if (jumpnum < numjumps) {
                    gamestate = "nextjump";
                    jumpframe = 1;
                }
            }
            if (jumpframe > 15) {
                gamestate = "stand";
                jumpnum = 0;
                jumpframe = 1;
            }
        }
    }

    /// <summary>
    /// Idles for standtime ticks, then chooses a web attack or a jump sequence and sizes it from
    /// the remaining health.
    /// </summary>
    void Stand() {
        standcount++;
        if (standcount > 4) {
            standcount = 0;
            standframe++;
            if (standframe > 6) {
                standframe = 1;
            }
        }
        webattack = false;
        count++;
        if (count > standtime) {
            jumpnum = 0;
            count = 0;
            // Random.Range(0, 100) gives 0..99, so this branch has a 29% chance, and it is forced
            // right after a web attack. Inside it, only the very first decision becomes webs and
            // every later one is a jump. The other 71% goes to webs, so two web attacks never
            // follow each other.
            if (Random.Range(0, 100) > 70 || shotweb) {
                if (firstland) {
                    firstland = false;
                    shotweb = true;
                    shootwebs = true;
                    gamestate = "nextshoot";
                    thp = (float)hp;
                    tmhp = (float)maxhp;
                    // Bigger volleys as health drops: at 80 of 160 hp, 2 + 0.5 * 10 = 7; below
                    // about 30% health it reaches 9.
                    numwebs = (int)(2 + (1 - thp/tmhp) * 10);
                    if (numwebs > 9) {
                        numwebs = 9;
                    }
                } else {
                    shotweb = false;
                    shotweb = false;
                    gamestate = "nextjump";
                    thp = (float)hp;
                    tmhp = (float)maxhp;
                    if (hp > 0) {
                        // Longer jump sequences as health drops: at 80 of 160 hp, 1 + 0.5 * 5 =
                        // 3.5, truncated to 3.
                        numjumps = (int)(1 + (1 - thp / tmhp) * 5);
                    }
                }
            } else {
                firstland = false;
                shotweb = true;
                shootwebs = true;
                gamestate = "nextshoot";
                thp = (float)hp;
                tmhp = (float)maxhp;
                numwebs = (int)(2 + (1 - thp/tmhp) * 10);
                if (numwebs > 9) {
                    numwebs = 9;
                }
            }
            // Each decision restarts the jump frames at 1, outside the airborne frames 7-11 that
            // OnTriggerEnter2D ignores.
            jumpframe = 1;
        }
    }

    /// <summary>
    /// Plays the death frames up to 8, one per five ticks, with the death sound at frame 2.
    /// </summary>
    void Dead() {
        if (deadframe < 8) {
            deadcount++;
            if (deadcount > 4) {
                deadcount = 0;
                deadframe++;
                // At the last frame the colliders become triggers and are disabled; FixedUpdate no
                // longer calls RefreshCollide, so they stay off.
                if (deadframe == 8) {
                    for (int i = 0; i < collideshapes.Length; i++) {
                        collideshapes[i].GetComponent<PolygonCollider2D>().isTrigger = true;
                        collideshapes[i].enabled = false;
                    }
                } else if (deadframe == 2) {
                    Global.PlaySound(source, sounds[0], 0.5f);
                }
            }
        }
    }

    /// <summary>
    /// Opening drop: lowers the drawn sprite by 0.7 per tick from the 20 set in Start, taking 29
    /// ticks. It then hands over to Jump at frame 12 with the target equal to the current spot, so
    /// the landing follows one frame later.
    /// </summary>
    void FirstFall() {
        jumpframe = 12;
        jumpheight -= 0.7f;
        if (jumpheight <= 0) {
            jumpheight = 0;
            gamestate = "jump";
        }
    }

    void FixedUpdate() {
        if (!Global.gamepaused) {
            if (!dead) {
                RefreshCollide();
            }
            // jumpdown has no branch in the chain below; here the target is pinned to the current
            // position.
            if (gamestate == "jumpdown") {
                nextX = X;
                nextY = Y;
                FirstFall();
            }
            // A killing hit in mid-jump lets the jump finish; the death animation starts once the
            // state leaves jump.
            if (dead && gamestate != "jump") {
                Dead();
            } else {
                if (gamestate == "start") {
                    gamestate = "nextjump";
                } else if (gamestate == "nextshoot") {
                    NextShoot();
                } else if (gamestate == "beforeshoot") {
                    BeforeShoot();
                } else if (gamestate == "shootwebs") {
                    ShootWebs();
                } else if (gamestate == "nextjump") {
                    NextJump();
                } else if (gamestate == "turning") {
                    Turning();
                } else if (gamestate == "beforejump") {
                    BeforeJump();
                } else if (gamestate == "jump") {
                    Jump();
                } else if (gamestate == "land") {
                    Land();
                } else if (gamestate == "stand") {
                    Stand();
                }
            }
            Draw();
        }
	}

    /// <summary>
    /// Applies the hit tint and facing mirror, samples the clip for the current state, and
    /// positions the drawer and shadow.
    /// </summary>
    void Draw() {
        // hittime 5 gives four ticks of red, or cyan after poison, then white on the last tick.
        if (hittime > 0) {
            if (hittime > 1) {
                if (poisoned) {
                    drawsr.color = Color.cyan;
                } else {
                    drawsr.color = Color.red;
                }
            } else {
                poisoned = false;
                drawsr.color = Color.white;
            }
            hittime--;

        }

        // Outside turns the mirror follows dir, with 0 and 2 mirrored; during turns the flip set
        // by Turning selects the mirrored half of the turn clip.
        if (!turning) {
            if (dir == 0 || dir == 2) {
                flip = true;
            } else {
                flip = false;
            }
        }
        if (flip) {
            drawsr.flipX = true;
        } else {
            drawsr.flipX = false;
        }
        // Each clip is sampled at frame / length; for example, jumpframe 8 is 0.5 of the way
        // through spiderjump.
        if (dead) {
            if (dir >= 2) {
                drawa.Play("spiderdeathback", 0, deadframe / 9);
            } else {
                drawa.Play("spiderdeath", 0, deadframe / 9);
            }
        } else if (turning) {
            drawa.Play("spiderturn", 0, framenum / 29);
        } else if (webattack) {
            if (dir >= 2) {
                drawa.Play("spiderwebattackback", 0, webshotframe / 11);
            } else {
                drawa.Play("spiderwebattack", 0, webshotframe / 11);
            }
        } else if (gamestate == "stand" || standing) {
            if (dir >= 2) {
                drawa.Play("spiderstandback", 0, standframe / 7);
            } else {
                drawa.Play("spiderstand", 0, standframe / 7);
            }
        } else if (dir >= 2) {
            drawa.Play("spiderjumpback", 0, jumpframe / 16f);
        } else {
            drawa.Play("spiderjump", 0, jumpframe / 16f);
        }
        drawsr.sortingOrder = sr.sortingOrder;
        shadesr.sortingOrder = sr.sortingOrder - 10;
        // Only the drawer is raised by jumpheight; this object and its colliders stay on the
        // ground line, with the shadow under them.
        draw.transform.position = TPos(transform.position.x, transform.position.y + jumpheight, transform.position.z);
        shade.transform.position = transform.position;
    }

    /// <summary>
    /// Moves horizontally and caches X; the sort order depends only on y, so it is left unchanged.
    /// </summary>
    void MoveX(float x) {
        transform.position = TPos(transform.position.x + x, transform.position.y, transform.position.z);
        X = transform.position.x;
    }
    /// <summary>
    /// Moves vertically, caches Y and refreshes the sort order from the new y.
    /// </summary>
    void MoveY(float y) {
        transform.position = TPos(transform.position.x, transform.position.y + y, transform.position.z);
        sr.sortingOrder = (int)(transform.position.y * -60);
        Y = transform.position.y;
    }
    /// <summary>
    /// Teleports while keeping z, and updates the cached X, Y and sort order.
    /// </summary>
    public void SetXY(float x, float y) {
        transform.position = TPos(x, y, transform.position.z);
        X = transform.position.x;
        sr.sortingOrder = (int)(transform.position.y * -60);
        Y = transform.position.y;
    }

    /// <summary>
    /// Takes damage from player attacks and arrows unless the spider is dead or at jump frames 7 to
    /// 11, the airborne part of a jump.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision) {
        if (!dead) {
            if (jumpframe < 7 || jumpframe > 11) {
                if (collision.gameObject.tag == "TurokAttack") {
                    TurokAttack ta = collision.gameObject.GetComponent<TurokAttack>();
                    // Attacks whose hit flag is already set are ignored.
                    if (!ta.hit) {
                        fxpool.Slashfx(ta.charge, X, Y + 1, sr.sortingOrder + 1);
                        hp -= ta.charge;
                        if (hp <= 0) {
                            dead = true;
                            hp = 0;
                        } else {
                            Global.PlaySound(source, sounds[1], 0.3f);
                        }
                        turok.shakecamera = 5;
                        turok.HitEnemy(ta.charge);
                        hittime = 5;
                    }
                } else if (collision.gameObject.tag == "Arrow") {
                    Arrow ar = collision.gameObject.GetComponent<Arrow>();
                    if (!ar.destroy && !ar.hit) {
                        hp -= ar.strength;
                        // Poison arrows deal 3 less than their strength here and switch the hit
                        // tint to cyan.
                        if (ar.poison) {
                            poisoned = true;
                            hp += 3;
                        }
                        hittime = 5;
                        // Marks the arrow as spent so it is not counted again.
                        ar.destroy = true;
                        ar.hitenemy = true;
                        ar.hit = true;
                        if (hp <= 0) {
                            dead = true;
                            hp = 0;
                        } else {
                            Global.PlaySound(source, sounds[1], 0.3f);
                        }
                    }
                }
            }
        }
    }
}
