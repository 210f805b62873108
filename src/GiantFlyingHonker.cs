/*
 * Runs a boss that alternates diagonal flybys across the player (`Turok`) with landings at a fixed
 * central point. Each unpaused `FixedUpdate` tick first continues any wind push on `Turok`, then
 * dispatches on the `gamestate` string, then calls `Draw` to sync the sprites. A flyby is an
 * untouchable high pass followed by a low return pass that spawns pooled attacks and wind
 * triggers. `NewFlyByPosDir` then picks another pass or a landing, allowing more passes between
 * landings as hp drops. A landing descends, shakes the ground, stands, attacks and flies back up
 * into a `downleft` pass. Damage lands only during a low pass or while grounded, and death happens
 * only while grounded.
 */
using UnityEngine;

/// <summary>
/// Reads a `SpriteRenderer`, `Animator`, `AudioSource` and `PolygonCollider2D` from its own object,
/// and indexes `attackprefabs` up to 4 and `sounds` up to 6.
/// </summary>
public class GiantFlyingHonker : MonoBehaviour
{
    bool flip = true;
    /// <summary>
    /// `xratio` and `yratio` add up to 1, so each move of `flyspeed` along the 5:3 diagonal adds
    /// exactly `flyspeed` of Manhattan distance, which is what `flydistance` counts; an offset of
    /// 45 becomes 28.125 in x and 16.875 in y.
    /// </summary>
    float yratio = 0.375f;
    float xratio = 0.625f;
    /// <summary>
    /// Prefabs instantiated in `Awake` as `draw`, the animated body lifted above the ground
    /// position, and `shade`, the ground marker during landings.
    /// </summary>
    public GameObject shadow, drawer;
    private Turok turok;
    GameObject shade, draw;
    SpriteRenderer drawsr;
    /// <summary>
    /// Entries 0-3 are pooled three at a time, one pool per flyby direction; entry 4 is the single
    /// attack spawned while grounded.
    /// </summary>
    public DinoAttack [] attackprefabs;
    public GameObject bossmiddle;
    /// <summary>
    /// `windtrigger` is armed only near touchdown; `wtrigs` is indexed by `dir` 0-3 during the low
    /// pass.
    /// </summary>
    public Trigger windtrigger;
    public Trigger [] wtrigs;
    /// <summary>
    /// Cached position, written only by `MoveX`, `MoveY` and `SetXY`; distance checks and spawns
    /// read these rather than the transform.
    /// </summary>
    float X, Y;
    public bool dead;
    /// <summary>
    /// Ticks left of the hit flash handled in `Draw`.
    /// </summary>
    int hittime;
    int flybycount;
    /// <summary>
    /// Starts as `wait`, which nothing handles, so the boss idles until the public field is set to
    /// `start`.
    /// </summary>
    public string gamestate = "wait";
    float flydistance;
    bool doneflyby;
    int lastflydir;
    public int hp = 1000;
    public int maxhp = 1000;
    SpriteRenderer sr;
    /// <summary>
    /// Movement direction of the current pass: 0 down-right, 1 down-left, 2 up-left, 3 up-right,
    /// matching the moves in `Flyby`.
    /// </summary>
    public int dir = 1;
    Animator anim;
    int rumbletime;
    /// <summary>
    /// True from the moment a landing is chosen until the fly-up reaches its top.
    /// </summary>
    bool landmiddle;
    bool flyingup;
    /// <summary>
    /// Height of `draw` above the ground position during the landing cycle; 100 means well off
    /// screen.
    /// </summary>
    float landheight;
    FXPOOL fxpool;
    SnowBossBlock[] snowblocks;
    /// <summary>
    /// Manhattan distance a single high or low pass covers, i.e. 44 beyond the 45 starting offset
    /// from `Turok`.
    /// </summary>
    float maplength = 89;
    float flyspeed = 0.6f;
    /// <summary>
    /// True on the outgoing high pass and through the whole landing cycle; false only on the low
    /// return pass, when the boss can be hit.
    /// </summary>
    bool uphigh = true;
    /// <summary>
    /// Frame counters (1-based) passed to `Animator.Play` as normalized time; each advances after 5
    /// ticks of its matching count field.
    /// </summary>
    float flyupframe = 1;
    float landframe = 1;
    float flyframe = 1;
    float deadframe = 1;
    float standframe = 1;
    float attackframe = 1;
    float startflyspeed = 0.5f;
    int flyupcount;
    int landcount;
    int flycount;
    int deadcount;
    int standcount;
    int standtime = 0;
    int standwaittime = 200;
    int attackcount;
    /// <summary>
    /// The first pass is slower, shakes the camera, hides `draw` and uses scale 1.5; `Flyby` clears
    /// this at the end of that high pass.
    /// </summary>
    public bool introfly = true;
    DinoAttack dinoattack;
    /// <summary>
    /// While set, `FixedUpdate` calls `PushOff` each tick until `windtime` runs out.
    /// </summary>
    bool pushturokoff;
    float landspeed = 0.4f;
    /// <summary>
    /// Ticks the attack animation holds on frame 2; set per difficulty.
    /// </summary>
    int blocktime = 90;
    PolygonCollider2D colli;
    /// <summary>
    /// Scratch values reused by `NColor` and `TPos`.
    /// </summary>
    Color acolor = Color.white;
    public fx landfxprefab;
    fx landfx;
    /// <summary>
    /// Per-direction attack pools of three, filled in `Awake`.
    /// </summary>
    DinoAttack[] d0;
    DinoAttack[] d1;
    DinoAttack[] d2;
    DinoAttack[] d3;
    int windtime;
    public AudioClip[] sounds;
    AudioSource source;
    CameraControl camerac;
    SpriteRenderer shadesr;
    Animator drawa;
    Vector3 tpos;
    bool poisoned;


    /// <summary>
    /// Overwrites the scratch color and returns it; `Color` is a struct, so each caller receives
    /// its own copy.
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
    /// Same pattern as `NColor` for `Vector3`.
    /// </summary>
    Vector3 TPos(float x, float y, float z)
    {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }

    /// <summary>
    /// Must run after `Awake` has built the pools and `dinoattack`, which is why `Start` calls it.
    /// A level other than 1-3 leaves the field defaults, such as 1000 hp. Higher levels shorten the
    /// frame-2 hold and the stand wait, speed up flight and descent, and raise damage.
    /// </summary>
    void Difficulty()
    {
        if (Global.difficultylevel == 1)
        {
            blocktime = 90;
            hp = 120;
            maxhp = 120;
            startflyspeed = 0.27f;
            standwaittime = 200;

            for (int i = 0; i < d0.Length; i++)
            {
                d0[i].damage = 2;
            }

            for (int i = 0; i < d1.Length; i++)
            {
                d1[i].damage = 2;
            }

            for (int i = 0; i < d2.Length; i++)
            {
                d2[i].damage = 2;
            }

            for (int i = 0; i < d3.Length; i++)
            {
                d3[i].damage = 2;
            }

            dinoattack.damage = 2;

            landspeed = 0.7f;
        }
        else if (Global.difficultylevel == 2)
        {
            blocktime = 60;
            hp = 120;
            maxhp = 120;
            startflyspeed = 0.3f;
            standwaittime = 160;

            for (int i = 0; i < d0.Length; i++)
            {
                d0[i].damage = 3;
            }

            for (int i = 0; i < d1.Length; i++)
            {
                d1[i].damage = 3;
            }

            for (int i = 0; i < d2.Length; i++)
            {
                d2[i].damage = 3;
            }

            for (int i = 0; i < d3.Length; i++)
            {
                d3[i].damage = 3;
            }

            dinoattack.damage = 3;
            landspeed = 0.8f;
        }
        else if (Global.difficultylevel == 3)
        {
            blocktime = 30;
            hp = 120;
            maxhp = 120;
            startflyspeed = 0.35f;
            standwaittime = 120;
            dinoattack.damage = 3;

            for (int i = 0; i < d0.Length; i++)
            {
                d0[i].damage = 4;
            }

            for (int i = 0; i < d1.Length; i++)
            {
                d1[i].damage = 4;
            }

            for (int i = 0; i < d2.Length; i++)
            {
                d2[i].damage = 4;
            }

            for (int i = 0; i < d3.Length; i++)
            {
                d3[i].damage = 4;
            }

            dinoattack.damage = 4;

            landspeed = 0.9f;
        }
    }

    /// <summary>
    /// Each object created here is a separate root object rather than a child, so it does not
    /// follow the boss and `OnDestroy` has to remove it.
    /// </summary>
    void Awake()
    {
        draw = Instantiate(drawer);
        shade = Instantiate(shadow);
        dinoattack = Instantiate(attackprefabs[4]);
        dinoattack.gameObject.SetActive(false);
        landfx = Instantiate(landfxprefab);
        landfx.gameObject.SetActive(false);

        // Three instances per direction cap how many of one direction's attacks can be active at
        // once.
        d0 = new DinoAttack[3];
        d1 = new DinoAttack[3];
        d2 = new DinoAttack[3];
        d3 = new DinoAttack[3];

        for (int i = 0; i < 3; i++)
        {
            d0[i] = Instantiate(attackprefabs[0]);
            d0[i].gameObject.SetActive(false);
            d1[i] = Instantiate(attackprefabs[1]);
            d1[i].gameObject.SetActive(false);
            d2[i] = Instantiate(attackprefabs[2]);
            d2[i].gameObject.SetActive(false);
            d3[i] = Instantiate(attackprefabs[3]);
            d3[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// `anim.speed` and `drawa.speed` are set to 0 because frames are chosen manually each tick via
    /// `Play` with a normalized time.
    /// </summary>
    void Start()
    {
        camerac = FindObjectOfType<CameraControl>();

        source = GetComponent<AudioSource>();

        fxpool = FindObjectOfType<FXPOOL>();
        sr = GetComponent<SpriteRenderer>();
        anim = GetComponent<Animator>();
        turok = FindObjectOfType<Turok>();
        anim.speed = 0;
        shadesr = shade.GetComponent<SpriteRenderer>();
        shadesr.color = Global.invisible;
        drawa = draw.GetComponent<Animator>();
        drawa.speed = 0;
        snowblocks = FindObjectsOfType<SnowBossBlock>();

        drawsr = draw.GetComponent<SpriteRenderer>();

        // Kept off until a descent brings `landheight` under 1.
        windtrigger.gameObject.SetActive(false);
        colli = GetComponent<PolygonCollider2D>();
        // The hidden `draw` and the 1.5 scale make the intro pass show only this object's own
        // sprite, larger.
        Difficulty();
        drawsr.color = Global.invisible;
        transform.localScale = TPos(1.5f, 1.5f, 1);
    }

    /// <summary>
    /// The null checks rely on Unity's overloaded equality, which also treats already destroyed
    /// objects as null.
    /// </summary>
    void OnDestroy()
    {
        Destroy(shade);
        Destroy(draw);
        if (dinoattack != null)
        {
            Destroy(dinoattack.gameObject);
        }

        if (landfx != null)
        {
            Destroy(landfx.gameObject);
        }

        for (int i = 0; i < d0.Length; i++)
        {
            if (d0[i] != null)
            {
                Destroy(d0[i].gameObject);
            }
        }
        for (int i = 0; i < d1.Length; i++)
        {
            if (d1[i] != null)
            {
                Destroy(d1[i].gameObject);
            }
        }
        for (int i = 0; i < d2.Length; i++)
        {
            if (d2[i] != null)
            {
                Destroy(d2[i].gameObject);
            }
        }
        for (int i = 0; i < d3.Length; i++)
        {
            if (d3[i] != null)
            {
                Destroy(d3[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Called every tick while `pushturokoff` is set; pushes `Turok` either away from the landing
    /// point or along the pass direction.
    /// </summary>
    void PushOff()
    {
        int dir = 0;
        // Picks a code for the region `Turok` is in relative to the boss: 0 below-right, 1 below,
        // 2 below-left, 3 left, 4 above-left, 5 above, 6 above-right, 7 right. The ±2 bands decide
        // when a side counts as straight left, right, above or below.
        if (gamestate == "flydownmiddle")
        {
            if (turok.X > X + 2)
            {
                if (Mathf.Abs(turok.Y - Y) < 2)
                {
                    if (turok.X < X)
                    {
                        dir = 3;
                    }
                    else
                    {
                        dir = 7;
                    }
                }
                else
                {
                    if (turok.Y > Y)
                    {
                        dir = 6;
                    }
                    else {
                        dir = 0;
                    }

                }
            }
            else if (turok.X < X - 2)
            {
                if (Mathf.Abs(turok.Y - Y) < 2)
                {
                    if (turok.X < X)
                    {
                        dir = 3;
                    }
                    else
                    {
                        dir = 7;
                    }
                }
                else
                {
                    if (turok.Y > Y)
                    {
                        dir = 4;
                    }
                    else {
                        dir = 2;
                    }
                }
            }
            else
            {
                // Within 2 horizontally, the larger axis gap decides, e.g. dx 1.5 and dy 0.5 gives
                // left or right.
                if (Mathf.Abs(turok.Y - Y) < Mathf.Abs(turok.X - X))
                {
                    if (turok.X < X)
                    {
                        dir = 3;
                    }
                    else
                    {
                        dir = 7;
                    }
                }
                else
                {
                    if (turok.Y > Y)
                    {
                        dir = 5;
                    }
                    else {
                        dir = 1;
                    }

                }
            }

            turok.WindPush2(dir, 0.2f);
        }
        else {
            // During a flyby the push follows the boss's movement, at 0.4 of `flyspeed`, e.g. 0.52
            // gives 0.208.
            dir = this.dir;
            turok.WindPush(dir, flyspeed * 0.4f);
        }
        // `Turok`'s collider becomes a trigger while being pushed and is made solid again only
        // when `windtime` expires.
        turok.GetComponent<CircleCollider2D>().isTrigger = true;
        if (turok.hp <= 0)
        {
            pushturokoff = false;
        }
        // Counts down one tick per call; reaching 0 ends the push.
        if (windtime > 0)
        {
            windtime--;
            if (windtime <= 0)
            {
                pushturokoff = false;
                turok.GetComponent<CircleCollider2D>().isTrigger = false;
            }
        }
    }

    /// <summary>
    /// Runs two phases chosen by `flyingup`: false means descending to the middle and landing, and
    /// true, set when standing begins, means rising away after the attack.
    /// </summary>
    void FlyDownMiddle()
    {
        if (flyingup)
        {
            // The body collider is made a trigger while rising.
            colli.isTrigger = true;

            // The take-off sound plays once, on the first rising tick.
            if (flyupcount == 0 && flyupframe == 1 && landheight < 10)
            {
                Global.PlaySound(source, sounds[4], 0.4f);
            }
            flyupcount++;
            if (flyupcount > 4)
            {
                flyupcount = 0;
                flyupframe++;
                if (flyupframe > 6)
                {
                    flyupframe = 1;
                }
            }

            // Rising at 0.3 per tick takes 150 ticks from 0 to pass 45.
            landheight += 0.3f;
            if (landheight > 45)
            {
                landheight = 100;
                // The `newflybyposdir` assignment is overwritten a few lines down, so the boss
                // goes straight into a `downleft` pass without calling `NewFlyByPosDir`;
                // `flybycount` stays at the 0 it was reset to when the landing was chosen.
                gamestate = "newflybyposdir";
                flyingup = false;
                landmiddle = false;
                shadesr.color = Global.invisible;
                // This object's own sprite is tinted a faint, translucent dark blue for the flyby,
                // while `draw` carries the visible body.
                sr.color = NColor(0, 0, 0.6f, 0.2f);
                float distance = 45;
                SetXY(turok.X + distance * xratio, turok.Y + distance * yratio);
                gamestate = "downleft";
                dir = 1;
            }
        }
        else
        {
            if (landheight > 0)
            {
                landframe = 1;
                // Descent speeds up with damage taken, e.g. level 1 at 60/120 hp gives 0.7 +
                // 60*0.005 = 1.0 per tick, about 100 ticks from 100.
                landheight -= landspeed + (maxhp - hp) * 0.005f;

                // The `activeSelf` check arms and resets the landing wind trigger only once per
                // descent.
                if (landheight < 1 && !windtrigger.gameObject.activeSelf)
                {
                    windtrigger.gameObject.SetActive(true);
                    windtrigger.Reset();
                }

                // On touchdown, every snow block found in `Start` is cleared, and the landing
                // effect is placed one sorting step behind the boss.
                if (landheight <= 0)
                {
                    Global.Rumble(1, 13);
                    Global.PlaySound(source, sounds[5], 0.4f);
                    landheight = 0;
                    for (int i = 0; i < snowblocks.Length; i++)
                    {
                        snowblocks[i].RemoveSnow();
                    }
                    landfx.gameObject.SetActive(true);
                    landfx.Reset();
                    landfx.SetPos(X, Y, sr.sortingOrder - 1);
                }
            }
            else
            {
                // Only on the first grounded tick does a wind hit start a push. It lasts 1 + (8 -
                // Manhattan distance)*5 ticks, with a floor of 1, e.g. distance 3 gives 26 and
                // distance 8 or more gives 1.
                if (landcount == 0 && landframe == 1)
                {
                    if (windtrigger.turokhit)
                    {
                        pushturokoff = true;
                        windtime = 1 + (8 - (int)(Mathf.Abs(turok.X - X) + Mathf.Abs(turok.Y - Y)) ) * 5;
                        if (windtime < 1)
                        {
                            windtime = 1;
                        }
                    }
                }

                // 10 landing frames of 5 ticks each (about 50 ticks), then the boss stands;
                // setting `flyingup` here makes the next `flydownmiddle` a rise.
                landcount++;
                if (landcount > 4)
                {
                    landcount = 0;
                    landframe++;
                    if (landframe > 10)
                    {
                        if (windtrigger.gameObject.activeSelf)
                        {
                            windtrigger.gameObject.SetActive(false);
                        }
                        landframe = 1;
                        standtime = 0;
                        standcount = 0;
                        flyingup = true;
                        gamestate = "standing";
                        colli.isTrigger = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chooses a landing once `flybycount` exceeds (1 - hp/maxhp)*4. At full hp the threshold is 0,
    /// so every pass is followed by a landing; at half hp it is 2, so two passes run before the
    /// third call lands.
    /// </summary>
    void NewFlyByPosDir()
    {
        doneflyby = false;
        flydistance = 0;
        uphigh = true;

        flybycount++;
        if (flybycount > (1 - (float)hp / (float)maxhp) * 4)
        {
            flybycount = 0;
            gamestate = "flydownmiddle";
            landmiddle = true;
            // Starts the descent above `bossmiddle` with this sprite hidden and the ground shade
            // shown.
            SetXY(bossmiddle.transform.position.x, bossmiddle.transform.position.y);
            landheight = 100;
            sr.color = Global.invisible;
            shadesr.color = Color.white;
        }
        else
        {
            // `Random.Range` with int bounds excludes the upper bound, giving 0-3.
            int dir = UnityEngine.Random.Range(0, 4);
            if (lastflydir == dir)
            {
                lastflydir++;
                if (lastflydir > 3)
                {
                    lastflydir = 0;
                }
            }
            // Each start point is 45 Manhattan units from `Turok` on the diagonal, on the side
            // opposite the first move, so the high pass crosses over the player.
            float distance = 45;
            if (dir == 0)
            {
                SetXY(turok.X - distance * xratio, turok.Y + distance * yratio);
                gamestate = "downright";
                this.dir = 0;
            }
            else if (dir == 1)
            {
                SetXY(turok.X + distance * xratio, turok.Y + distance * yratio);
                gamestate = "downleft";
                this.dir = 1;
            }
            else if (dir == 2)
            {
                SetXY(turok.X + distance * xratio, turok.Y - distance * yratio);
                gamestate = "upleft";
                this.dir = 2;
            }
            else
            {
                SetXY(turok.X - distance * xratio, turok.Y - distance * yratio);
                gamestate = "upright";
                this.dir = 3;
            }
        }
    }

    /// <summary>
    /// Loops the 6-frame stand animation and switches to `attack` after `standwaittime` ticks, e.g.
    /// 200 on level 1.
    /// </summary>
    void Standing()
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

        standtime++;
        if (standtime > standwaittime)
        {
            gamestate = "attack";
        }
    }

    /// <summary>
    /// Frames advance every 5 ticks, but frame 2 holds until `attackcount` passes `blocktime`, so
    /// the attack lasts about 45 + `blocktime` ticks. Hits during this state do no damage.
    /// </summary>
    void Attacking()
    {
        attackcount++;
        if ((attackframe != 2 && attackcount > 4) || attackcount > blocktime)
        {
            attackcount = 0;
            attackframe++;
            // After frame 10 the state returns to `flydownmiddle`, and because `flyingup` is
            // already true the boss rises.
            if (attackframe > 10)
            {
                attackframe = 1;
                gamestate = "flydownmiddle";
            }
            else if (attackframe == 5)
            {
                Global.Rumble(0.5f, 13);
                Global.PlaySound(source, sounds[0], 0.4f);
                dinoattack.gameObject.SetActive(true);
                dinoattack.Reset();
                dinoattack.SetPos(X, Y, -1);
            }
        }
    }

    /// <summary>
    /// Advances the death animation to frame 3 and then stays there, playing the death sound once
    /// on reaching frame 2.
    /// </summary>
    void Dead()
    {
        if (deadframe < 3)
        {
            deadcount++;
            if (deadcount > 5)
            {
                deadcount = 0;
                deadframe++;
                if (deadframe == 2)
                {
                    Global.PlaySound(source, sounds[1], 0.4f);
                }
            }
        }
    }

    /// <summary>
    /// The push runs before the state step and `Draw` runs last, so each frame's sprites reflect
    /// this tick's moves.
    /// </summary>
    void FixedUpdate()
    {
        if (!Global.gamepaused)
        {
            if (pushturokoff)
            {
                PushOff();
            }

            // Plays the entrance sound once and begins the intro `downleft` pass from wherever the
            // boss is placed.
            if (gamestate == "start")
            {
                gamestate = "downleft";
                Global.PlaySound(source, sounds[6], 0.4f);
            }
            else if (gamestate == "dead")
            {
                Dead();
            }
            else if (gamestate == "standing")
            {
                Standing();
            }
            else if (gamestate == "attack")
            {
                Attacking();
            }
            else if (gamestate == "flydownmiddle")
            {
                FlyDownMiddle();
            }
            else if (gamestate == "downleft")
            {
                Flyby(1);
                // Recording the finished direction in `lastflydir` happens before `NewFlyByPosDir`
                // runs on the next tick.
                if (doneflyby)
                {
                    gamestate = "newflybyposdir";
                    lastflydir = 1;
                }
            }
            else if (gamestate == "downright")
            {
                Flyby(0);
                if (doneflyby)
                {
                    gamestate = "newflybyposdir";
                    lastflydir = 0;
                }
            }
            else if (gamestate == "upleft")
            {
                Flyby(2);
                if (doneflyby)
                {
                    gamestate = "newflybyposdir";
                    lastflydir = 2;
                }
            }
            else if (gamestate == "upright")
            {
                Flyby(3);
                if (doneflyby)
                {
                    gamestate = "newflybyposdir";
                    lastflydir = 3;
                }
            }
            else if (gamestate == "newflybyposdir")
            {
                NewFlyByPosDir();
            }

            Draw();
        }
    }

    /// <summary>
    /// Mirrors the state onto the sprites: flip, hit tint, animation frame, the lift of `draw` and
    /// the sorting orders.
    /// </summary>
    void Draw()
    {
        if (flip)
        {
            sr.flipX = true;
            drawsr.flipX = true;
        }
        else
        {
            sr.flipX = false;
            drawsr.flipX = false;
        }

        // Tint lasts while `hittime` > 1, cyan for poison and otherwise red; the last tick
        // restores white and clears `poisoned`.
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
                drawsr.color = Color.white;
            }
            hittime--;
        }

        // Normalized time is frame/(frame count + 1), so frames 1..N map into (0,1), e.g. stand
        // frame 3 gives 3/7.
        if (gamestate == "dead")
        {
            drawa.Play("giantflyingdeath", 0, deadframe / 4);
        }
        else if (gamestate == "standing")
        {
            drawa.Play("giantflyingstand", 0, standframe / 7);
        }
        else if (gamestate == "attack")
        {
            drawa.Play("giantflyingattack", 0, attackframe / 11);
        }
        else if (flyingup)
        {
            drawa.Play("giantflyingflyup", 0, flyupframe / 7);
            draw.transform.position = TPos(transform.position.x, transform.position.y + landheight, transform.position.z);
            shade.transform.position = TPos(transform.position.x, transform.position.y, transform.position.z);
            // Shade scale is 20/landheight capped at 2, e.g. 40 gives 0.5 and 10 or lower gives 2,
            // with scale 1 at exactly 0.
            float per = 0;
            if (landheight > 0)
            {
                per = 2f / (landheight / 10);
            }
            if (per > 2)
            {
                per = 2;
            }
            if (landheight > 0)
            {
                shade.transform.localScale = TPos(per, per, 1);
            }
            else
            {
                shade.transform.localScale = TPos(1, 1, 1);
            }
        }
        else if (landmiddle)
        {
            drawa.Play("giantflyingland", 0, landframe / 11);
            draw.transform.position = TPos(transform.position.x, transform.position.y + landheight, transform.position.z);
            shade.transform.position = TPos(transform.position.x, transform.position.y, transform.position.z);
            float per = 0;
            if (landheight > 0)
            {
                per = 2f / (landheight / 10);
            }
            if (per > 2)
            {
                per = 2;
            }
            if (landheight > 0)
            {
                shade.transform.localScale = TPos(per, per, 1);
            }
            else
            {
                shade.transform.localScale = TPos(1, 1, 1);
            }
            // Sorting follows -60*y, so an object lower on screen draws in front; `draw` sits 5
            // above and `shade` 200 below.
            sr.sortingOrder = (int)(transform.position.y * -60);
            drawsr.sortingOrder = sr.sortingOrder + 5;
            shadesr.sortingOrder = sr.sortingOrder - 200;
        }
        else
        {
            // Directions 0 and 2 flip the sprites; 1 and 3 do not.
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

            // Up-moving directions 2 and 3 use the back-facing flyby animation on both animators.
            if (dir >= 2)
            {
                drawa.Play("giantflyingflybyback", 0, flyframe / 4);
                anim.Play("giantflyingflybyback", 0, flyframe / 4);
            }
            else
            {
                drawa.Play("giantflyingflyby", 0, flyframe / 4);
                anim.Play("giantflyingflyby", 0, flyframe / 4);
            }

            // The body is lifted 8 units on the high pass and 0.6 on the low pass.
            if (uphigh)
            {
                draw.transform.position = TPos(transform.position.x, transform.position.y + 8, transform.position.z);
            }
            else
            {
                draw.transform.position = TPos(transform.position.x, transform.position.y + 0.6f, transform.position.z);
            }

            // `MoveY` resets `sortingOrder` to the -60*y base on each flyby tick before this runs,
            // so the ±500 does not build up. High passes and a grounded `Turok` draw the boss on
            // top, while a jump above 0.2 puts it behind.
            if (uphigh)
            {
                sr.sortingOrder += 500;
            }
            else if (landmiddle)
            {
                sr.sortingOrder = (int)(transform.position.y * -60 - 30);
            }
            else
            {
                if (turok.Jumpheight() > 0.2f)
                {
                    sr.sortingOrder -= 500;
                }
                else
                {
                    sr.sortingOrder += 500;
                }
            }
            drawsr.sortingOrder = sr.sortingOrder + 5;
            shadesr.sortingOrder = sr.sortingOrder - 200;
        }
    }

    /// <summary>
    /// Activates the first inactive instance in the current direction's pool; setting `i` to the
    /// length exits the loop. It is called every low-pass tick, and when all three are active
    /// nothing is spawned.
    /// </summary>
    void SetAttack()
    {
        if (dir == 0)
        {
            for (int i = 0; i < d0.Length; i++)
            {
                if (!d0[i].gameObject.activeSelf)
                {
                    d0[i].gameObject.SetActive(true);
                    d0[i].Reset();
                    d0[i].SetPos(X, Y, dir);
                    i = d0.Length;
                }
            }
        }
        else if (dir == 1)
        {
            for (int i = 0; i < d1.Length; i++)
            {
                if (!d1[i].gameObject.activeSelf)
                {
                    d1[i].gameObject.SetActive(true);
                    d1[i].Reset();
                    d1[i].SetPos(X, Y, dir);
                    i = d1.Length;
                }
            }
        }
        else if (dir == 2)
        {
            for (int i = 0; i < d2.Length; i++)
            {
                if (!d2[i].gameObject.activeSelf)
                {
                    d2[i].gameObject.SetActive(true);
                    d2[i].Reset();
                    d2[i].SetPos(X, Y, dir);
                    i = d2.Length;
                }
            }
        }
        else if (dir == 3)
        {
            for (int i = 0; i < d3.Length; i++)
            {
                if (!d3[i].gameObject.activeSelf)
                {
                    d3[i].gameObject.SetActive(true);
                    d3[i].Reset();
                    d3[i].SetPos(X, Y, dir);
                    i = d3.Length;
                }
            }
        }
    }

    /// <summary>
    /// Moves every wind trigger to the boss, enables and resets only the one matching `dir`, and
    /// disables the rest.
    /// </summary>
    void SetWind()
    {
        for (int i = 0; i < wtrigs.Length; i++)
        {
            wtrigs[i].transform.position = transform.position;
            if (dir != i)
            {
                if (wtrigs[i].gameObject.activeSelf)
                {
                    wtrigs[i].gameObject.SetActive(false);
                }
            }
            else
            {
                if (!wtrigs[i].gameObject.activeSelf)
                {
                    wtrigs[i].gameObject.SetActive(true);
                }
                wtrigs[i].Reset();
            }
        }
    }

    /// <summary>
    /// Advances one tick of a pass in direction `flydir`: the high outgoing leg, then the low
    /// return leg along the same diagonal, each `maplength` long, ending with `doneflyby`.
    /// </summary>
    void Flyby(int flydir)
    {
        flycount++;
        if (flycount > 4)
        {
            flycount = 0;
            flyframe++;
            if (flyframe > 3)
            {
                flyframe = 1;
            }
        }

        float chp = hp;
        float mhp = maxhp;

        // Speed rises with damage, e.g. level 1 at 60/120 hp: 0.27 + 0.5*0.5 = 0.52, so one
        // 89-unit leg takes about 172 ticks.
        flyspeed = startflyspeed + (1 - chp / mhp) * 0.5f;

        for (int i = 0; i < wtrigs.Length; i++)
        {
            wtrigs[i].transform.position = transform.position;
        }

        // Only the low leg spawns attacks, pushes on a wind hit for 5 ticks and uses the louder
        // rumble.
        if (!uphigh)
        {
            SetAttack();
            if (wtrigs[dir].turokhit)
            {
                wtrigs[dir].Reset();
                pushturokoff = true;
                windtime = 5;
            }
            if (!source.isPlaying)
            {
                Global.PlaySound(source, sounds[2], 0.4f);
            }

            // Within Manhattan distance 25, rumble every 6th tick with strength (18 - d)*0.02 +
            // 0.5, e.g. d = 8 gives 0.7 and d = 24 gives 0.38; the high leg uses +0.2 instead.
            if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 25)
            {
                rumbletime++;
                if (rumbletime > 5)
                {
                    rumbletime = 0;
                    Global.Rumble((18f - (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y))) * 0.02f + 0.5f, 5);
                }
            }
        }
        else
        {
            if (!source.isPlaying)
            {
                Global.PlaySound(source, sounds[3], 0.4f);
            }
            if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 25)
            {
                rumbletime++;
                if (rumbletime > 5)
                {
                    rumbletime = 0;
                    Global.Rumble((18f - ( Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y)) ) * 0.02f + 0.2f, 5);
                }
            }
        }

        // Direction 0 goes down-right when high, then turns to `dir` 2 and returns up-left when
        // low; the other directions mirror this pattern.
        if (flydir == 0)
        {
            if (uphigh)
            {
                flydistance += flyspeed;
                MoveX(flyspeed * xratio);
                MoveY(-flyspeed * yratio);
                if (flydistance > maplength)
                {
                    uphigh = false;
                    dir = 2;
                    flydistance = 0;
                    SetWind();
                }
            }
            else
            {
                flydistance += flyspeed;
                MoveX(-flyspeed * xratio);
                MoveY(flyspeed * yratio);
                if (flydistance > maplength)
                {
                    doneflyby = true;
                    uphigh = true;
                    dir = 0;
                }
            }
        }
        else if (flydir == 1)
        {
            if (uphigh)
            {
                // The intro leg moves at 0.7 of `flyspeed` and shakes the camera within distance
                // 13 whenever no shake is running.
                if (introfly)
                {
                    flydistance += flyspeed * 0.7f;
                    MoveX(-flyspeed * 0.7f * xratio);
                    MoveY(-flyspeed * 0.7f * yratio);

                    if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 13 && camerac.shaketime <= 0)
                    {
                        camerac.Shake(2);
                    }
                }
                else
                {
                    flydistance += flyspeed;
                    MoveX(-flyspeed * xratio);
                    MoveY(-flyspeed * yratio);
                }
                if (flydistance > maplength)
                {
                    uphigh = false;
                    dir = 3;
                    flydistance = 0;
                    // Ending the intro reveals `draw` and restores normal scale before the low
                    // leg.
                    if (introfly)
                    {
                        introfly = false;
                        drawsr.color = Color.white;
                        transform.localScale = TPos(1, 1, 1);
                    }
                    SetWind();
                }
            }
            else
            {
                flydistance += flyspeed;
                MoveX(flyspeed * xratio);
                MoveY(flyspeed * yratio);
                if (flydistance > maplength)
                {
                    doneflyby = true;
                    flydistance = 0;
                    dir = 1;
                    uphigh = true;

                }
            }
        }
        else if (flydir == 2)
        {
            if (uphigh)
            {
                flydistance += flyspeed;
                MoveX(-flyspeed * xratio);
                MoveY(flyspeed * yratio);
                if (flydistance > maplength)
                {
                    uphigh = false;
                    dir = 0;
                    flydistance = 0;
                    SetWind();
                }
            }
            else
            {
                flydistance += flyspeed;
                MoveX(flyspeed * xratio);
                MoveY(-flyspeed * yratio);
                if (flydistance > maplength)
                {
                    doneflyby = true;
                    flydistance = 0;
                    dir = 2;
                    uphigh = true;
                }
            }
        }
        else if (flydir == 3)
        {
            if (uphigh)
            {
                flydistance += flyspeed;
                MoveX(flyspeed * xratio);
                MoveY(flyspeed * yratio);
                if (flydistance > maplength)
                {
                    uphigh = false;
                    dir = 1;
                    flydistance = 0;
                    SetWind();
                }
            }
            else
            {
                flydistance += flyspeed;
                MoveX(-flyspeed * xratio);
                MoveY(-flyspeed * yratio);
                if (flydistance > maplength)
                {
                    doneflyby = true;
                    flydistance = 0;
                    dir = 3;
                    uphigh = true;
                }
            }
        }

        // A finished pass turns off all wind triggers.
        if (doneflyby)
        {
            for (int i = 0; i < wtrigs.Length; i++)
            {
                if (wtrigs[i].gameObject.activeSelf)
                {
                    wtrigs[i].gameObject.SetActive(false);
                }
            }
        }
    }

    void MoveX(float x)
    {
        transform.position = TPos(transform.position.x + x, transform.position.y, transform.position.z);
        X = transform.position.x;
    }

    /// <summary>
    /// Also re-derives sorting order from the new y, which `Draw` then offsets.
    /// </summary>
    void MoveY(float y)
    {
        transform.position = TPos(transform.position.x, transform.position.y + y, transform.position.z);
        sr.sortingOrder = (int)(transform.position.y * -60);
        Y = transform.position.y;
    }

    /// <summary>
    /// Also moves `shade` to the new ground position.
    /// </summary>
    void SetXY(float x, float y)
    {
        transform.position = TPos(x, y, transform.position.z);
        X = transform.position.x;
        sr.sortingOrder = (int)(transform.position.y * -60);
        Y = transform.position.y;
        shade.transform.position = TPos(transform.position.x, transform.position.y, transform.position.z);
    }

    /// <summary>
    /// Hits count only while grounded (landed and `landheight` ≤ 0) or on the low leg. Snow is
    /// added by any contact on the low leg, checked separately from damage.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!dead)
        {
            if ((landmiddle && landheight <= 0) || (!landmiddle && !uphigh))
            {
                if (collision.gameObject.tag == "TurokAttack")
                {
                    TurokAttack attack = collision.gameObject.GetComponent<TurokAttack>();

                    if (!attack.hit)
                    {
                        fxpool.Slashfx(attack.charge, X, Y + 1f, sr.sortingOrder + 1);
                        // During `attack` no hp is lost, but the slash effect, `HitEnemy` and
                        // camera shake still happen.
                        if (gamestate == "attack")
                        {
                        }
                        else
                        {
                            // A melee hit costs 1 hp on the low leg and `attack.charge` hp while
                            // grounded.
                            if (!landmiddle)
                            {
                                hittime = 3;
                                hp -= 1;
                            }
                            else
                            {
                                hittime = 5;
                                hp -= attack.charge;
                            }
                        }
                        turok.HitEnemy(attack.charge);
                        turok.shakecamera = 5;

                        // Only a grounded boss can die; in flight hp is clamped to 1, so the
                        // killing blow has to come after a landing.
                        if (hp <= 0 && landmiddle)
                        {
                            dead = true;
                            gamestate = "dead";
                            hp = 0;
                        }
                        else if (hp <= 0)
                        {
                            hp = 1;
                        }
                    }
                }
                else if (collision.gameObject.tag == "Arrow")
                {
                    Arrow attack = collision.gameObject.GetComponent<Arrow>();

                    // Checking `destroy` and `hit` first stops one arrow from hitting twice.
                    if (!attack.destroy && !attack.hit)
                    {
                        attack.hit = true;
                        attack.hitenemy = true;
                        turok.HitEnemy(attack.strength / 2);
                        attack.destroy = true;
                        if (gamestate == "attack")
                        {
                        }
                        else
                        {
                            if (!landmiddle)
                            {
                                hittime = 5;
                                hp -= attack.strength;

                                // A poison arrow refunds 3 hp, so strength 5 costs 2 net and tints
                                // the flash cyan.
                                if (attack.poison)
                                {
                                    poisoned = true;
                                    hp += 3;
                                }
                            }
                            else
                            {
                                hittime = 5;
                                hp -= attack.strength;
                                if (attack.poison)
                                {
                                    poisoned = true;
                                    hp += 3;
                                }
                            }
                        }
                        if (hp <= 0 && landmiddle)
                        {
                            dead = true;
                            gamestate = "dead";
                            hp = 0;
                        }
                        else if (hp <= 0)
                        {
                            hp = 1;
                        }
                    }
                }
            }

            // While on the low leg, snow is added to any `BossSnow` block touched; the next
            // touchdown clears it again.
            if (!uphigh)
            {
                if (collision.gameObject.tag == "BossSnow")
                {
                    SnowBossBlock block = collision.gameObject.GetComponent<SnowBossBlock>();
                    block.AddSnow();
                }
            }
        }
    }
}
