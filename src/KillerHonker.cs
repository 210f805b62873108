/*
 * Drives a boss enemy one physics step at a time through a state machine. FixedUpdate sends each
 * step to an idle wait, an entrance roar (EnterCry), a run back to the start point (Chase), or
 * Battle, which runs Phase0 while battlephase is 0 and Phase1 while it is 1. Phase0 moves the boss
 * around a ring of eight spots built in Awake, checking boolean state flags in a fixed priority
 * each step. Phase1 holds it on a ninth spot and strikes at the spot nearest Turok until a jump
 * returns it to the ring. Its sprite frames are shown through a separate draw object whose
 * Animator is frozen and sampled with Play at framenum divided by the clip's frame count. MoveX,
 * MoveY and Setpos are the only code that moves the boss's transform, and they keep the cached X
 * and Y and the sorting order in step with it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Needs an AudioSource and a SpriteRenderer on the same GameObject, both fetched in Awake. The
/// animations array is indexed up to 21 and sounds up to 3, so both must be at least that long.
/// </summary>
public class KillerHonker : MonoBehaviour
{
    /// <summary>
    /// Cached transform. MoveX, MoveY and Setpos write through it and then refresh X and Y from it.
    /// </summary>
    protected Transform form;
    protected Animator anim;
    /// <summary>
    /// The GameObject's own renderer, made invisible in Awake. Its sortingOrder (y times -60) is
    /// still the base that the shadow and draw copies are layered against.
    /// </summary>
    protected SpriteRenderer sr;
    /// <summary>
    /// Prefabs copied once in Awake into shade and draw; OnDestroy removes the copies.
    /// </summary>
    public GameObject shadow;
    public GameObject drawer;
    /// <summary>
    /// The Turok found in the scene at Awake. It is read for position and written to for camera
    /// shake, sprint and, during a chase, hp.
    /// </summary>
    protected Turok turok;
    protected GameObject shade;
    protected GameObject draw;
    /// <summary>
    /// Renderer of the draw copy, which shows every animation frame; flipX and the red hit flash
    /// are set on it rather than on sr.
    /// </summary>
    private SpriteRenderer drawsr;
    /// <summary>
    /// Base stride per FixedUpdate while chasing, before extraspeed is added.
    /// </summary>
    private float runspeed = 0.1f;
    /// <summary>
    /// runframe cycles 0 to 5 and moves on each time runcount passes 5, so one run frame lasts six
    /// fixed steps; Chase and the battle run share both counters.
    /// </summary>
    private int runframe = 0;
    private int runcount = 0;
    private bool running = false;
    /// <summary>
    /// Where the boss stood at Awake: the target of Chase and spot 0 of the ring.
    /// </summary>
    private Vector2 battlestartpos;
    /// <summary>
    /// While true (and not waiting or roaring), FixedUpdate runs Chase, which clears it on arrival.
    /// Turok contacts during a chase also set Turok's hp to 1.
    /// </summary>
    public bool chasing = true;
    /// <summary>
    /// Lowered by Turok's hits on fall frame 11, by hits on hittrigger and by arrows. Once it is 0
    /// or less during a hit, the hit clip replays deathhitcount more times before dead is set. It
    /// also sets how long the boss must run before a fall (tiredtime above 800 - hp).
    /// </summary>
    public int hp = 500;
    public int maxhp = 500;
    /// <summary>
    /// 0 selects Phase0 (the ring), 1 selects Phase1 (the perch at spot 8). A finished jump-up sets
    /// 1 and a finished jumpdown sets 0.
    /// </summary>
    private int battlephase = 0;
    /// <summary>
    /// Index into blockpositions of the ring spot last reached, kept in 0 to 7 by wrap-around: 7 +
    /// 1 becomes 0 and 0 - 1 becomes 7.
    /// </summary>
    public int groundpos = 0;
    /// <summary>
    /// 1 walks the ring in rising groundpos order, 0 in falling order. It stays fixed until a
    /// jumpdown landing picks it again at random.
    /// </summary>
    private int rundir = 0;
    /// <summary>
    /// Facing and travel direction; only 0, 2, 4 and 6 are handled. Their moves are: 0 is +x -y, 2
    /// is -x -y, 4 is -x +y, 6 is +x +y, with y scaled by yratio.
    /// </summary>
    public int dir = 0;
    /// <summary>
    /// Horizontal gap between neighbouring ring spots, and also the budget rundist is refilled to
    /// after each arrival.
    /// </summary>
    private float spotdist = 3.55f;
    /// <summary>
    /// Distance left on the current move. Each moving step subtracts its stride, and a value of 0
    /// or less ends a ring leg in Phase0.
    /// </summary>
    private float rundist = 3.55f;
    private bool turning = false;
    private int turnframe = 0;
    private bool attacking = false;
    /// <summary>
    /// While true, FixedUpdate does nothing else for this boss.
    /// </summary>
    public bool waiting = true;
    /// <summary>
    /// Starts true, so the first Phase0 steps play the roar; a finished jump attack sets it again.
    /// </summary>
    private bool battlecry = true;
    /// <summary>
    /// Per-step strides for ring running and for the drifts during chomps, jump-ups and attacks.
    /// </summary>
    float battlerunspeed = 0.15f;
    float battlechompspeed = 0.15f;
    /// <summary>
    /// Vertical squash for diagonal moves: a 3.55 step in x goes 3.55 × 0.625 = 2.21875 in y.
    /// </summary>
    private float yratio = 0.625f;
    /// <summary>
    /// Frame index into the current clip. Each Play call turns it into normalized time by dividing
    /// by that clip's frame count.
    /// </summary>
    protected float framenum = 0;
    /// <summary>
    /// Cached copy of the transform position, refreshed by MoveX, MoveY and Setpos and read by all
    /// the movement math.
    /// </summary>
    protected float X;
    protected float Y;

    /// <summary>
    /// Chosen per state each step and copied to drawsr.flipX before the clip is played.
    /// </summary>
    private bool flip = false;

    /// <summary>
    /// turncount, attackcount and the other *count fields tick once per step; their *frame partners
    /// advance when the count passes its limit.
    /// </summary>
    private int turncount = 0;
    private int attackcount = 0;
    private int attackframe = 0;

    /// <summary>
    /// Leap from ring spot 1 or 7 up to the perch. When its frames finish it switches battlephase
    /// to 1.
    /// </summary>
    private bool jumpup = false;
    private int jumpupcount = 0;
    private int jumpupframe = 0;

    /// <summary>
    /// Spot index Phase1 will strike. It picks the turn, the perch side, where the DinoAttack
    /// appears and which clip plays.
    /// </summary>
    private int nextattack = 0;
    /// <summary>
    /// Perch sub-position in Phase1: -1, 0 or 1. newupperpos is the goal, and uppermove walks
    /// upperpos one unit per 18 steps until the two match.
    /// </summary>
    private int upperpos = 0;
    private int newupperpos = 0;
    private bool uppermove = false;
    private int uppermovecount = 0;
    private int uppermoveframe = 0;
    private float uppermovespeed = 0.1f;
    /// <summary>
    /// rundist budget given to each perch step.
    /// </summary>
    private float upperspotdis = 0.9f;
    /// <summary>
    /// Extra replays of the hit clip after hp drops to 0, before dead is set; 3 gives four plays in
    /// all.
    /// </summary>
    private int deathhitcount = 3;

    private bool hit = false;
    private int hitframe = 0;
    private int hitcount = 0;

    /// <summary>
    /// Spawned at the boss or at a ring spot on certain attack frames, placed through its SetPos.
    /// </summary>
    public DinoAttack attackprefab;
    public Trigger triggerprefab;
    /// <summary>
    /// Trigger spawned ahead of the boss on attack frame 6 while attacking and turning. A Turok hit
    /// on it damages the boss. It is destroyed on frame 7 or on that hit, and the field is nulled
    /// each time.
    /// </summary>
    private Trigger hittrigger;

    /// <summary>
    /// Leap from the perch back to a random ring spot; it ends by setting battlephase to 0.
    /// </summary>
    private bool jumpdown = false;
    private int jumpdownspot = 0;
    private int jumpdowncount = 0;
    private int jumpdownframe = 0;
    private float jumpdownspeed = 0.18f;
    /// <summary>
    /// Set when a jumpdown lands. The next Phase0 step then skips choosing an action once, so the
    /// completion check places groundpos first.
    /// </summary>
    private bool justland = false;

    /// <summary>
    /// Catch-up added to runspeed in Chase; it grows with Turok's distance beyond 10 units.
    /// </summary>
    private float extraspeed = 0;
    /// <summary>
    /// Sum of full hit strengths taken since the last jump-up. Any positive value makes the boss
    /// leap to the perch the next time it is idle at spot 1 heading for spot 0. Cleared while
    /// jumpup runs.
    /// </summary>
    private int recentdamage = 0;

    /// <summary>
    /// Nine spots from Awake: 0 to 7 form the diamond ring and 8 is the perch Phase1 uses.
    /// </summary>
    public List<Vector2> blockpositions;
    private int cryframe = 0;
    private int crycount = 0;

    private bool jumpattacking = false;
    private int jaframe = 0;
    private int jacount = 0;
    /// <summary>
    /// Target spot of the current jump attack; -1 means not chosen yet.
    /// </summary>
    private int jumpattackspot = -1;
    /// <summary>
    /// Stride per step while jump-attacking; the boss snaps onto the target once it is within twice
    /// this.
    /// </summary>
    private float jaspeed = 0.5f;

    /// <summary>
    /// Trigger kept one unit ahead of the boss in Phase0. Its touchingturok flag is all that
    /// TurokClose reads.
    /// </summary>
    public Trigger attacktrigger;
    /// <summary>
    /// Hurt boxes. Their hitbyturok and hitstrength are read during a fall, and they are slid
    /// outward along dir while the body sprawls.
    /// </summary>
    public Trigger collisionbox;
    public Trigger collisionbox2;

    /// <summary>
    /// Steps spent running on the ring. On a corner turn, a count above 800 - hp starts a fall and
    /// resets it; with hp 500 that takes more than 300 running steps.
    /// </summary>
    private int tiredtime = 0;

    private bool fall = false;
    private int fallcount = 0;
    private int fallframe = 0;

    /// <summary>
    /// Steps of red flash. While above 0 it also blocks new hits on fall frame 11.
    /// </summary>
    private int hittime = 0;
    /// <summary>
    /// Set on the step a fall ends, so the stand pose is drawn once.
    /// </summary>
    private bool lastfallframe = false;

    /// <summary>
    /// Once true, Battle stops calling Phase0.
    /// </summary>
    public bool dead = false;

    /// <summary>
    /// Holds the stand pose and outranks every other Phase0 action.
    /// </summary>
    public bool stand = false;
    /// <summary>
    /// Makes Phase1 draw one more perch-move frame on the step uppermove ends.
    /// </summary>
    private bool lastuppermove = false;
    /// <summary>
    /// When set, Phase1 skips the animation update for that step and clears the flag.
    /// </summary>
    private bool lastattackframe = false;
    /// <summary>
    /// While true (and not waiting), FixedUpdate runs EnterCry, which clears it when the roar ends.
    /// </summary>
    public bool entercry = false;
    /// <summary>
    /// Shown white during a jumpdown and during a turn without a move, hidden during perch moves
    /// and strikes.
    /// </summary>
    public GameObject bossrock;

    /// <summary>
    /// Controllers swapped onto drawa before each Play; each index must match the clip name passed
    /// to Play with it.
    /// </summary>
    public RuntimeAnimatorController[] animations;
    /// <summary>
    /// Vertical offset added only to the draw copy during a jumpdown, so the shadow stays at the
    /// transform while the sprite arcs.
    /// </summary>
    private float jumpheight;
    /// <summary>
    /// Steps spent in Phase1. It raises the chance of jumping down and is reset on landing.
    /// </summary>
    private int uptime;
    private Animator drawa;
    /// <summary>
    /// Spawned near the landing spot when a jumpdown ends.
    /// </summary>
    public BackgroundObject mudspotprefab;
    SpriteRenderer shadesr;
    AudioSource source;
    public AudioClip[] sounds;

    void Awake()
    {
        // Everything the other methods reach through source, sr, shade, draw and turok is set up
        // here, so Awake must run before any FixedUpdate.
        source = GetComponent<AudioSource>();
        form = transform;
        sr = GetComponent<SpriteRenderer>();
        X = form.position.x;
        Y = form.position.y;
        // Hide the real renderer. The visible sprite is the draw copy, which is moved onto the
        // transform every step.
        sr.color = Global.invisible;
        shade = Instantiate(shadow);
        draw = Instantiate(drawer);
        drawsr = draw.GetComponent<SpriteRenderer>();
        shadesr = shade.GetComponent<SpriteRenderer>();
        // Lower on screen means a larger sortingOrder: y = -2 gives 120 and y = 1 gives -60, so
        // the boss draws over things above it.
        sr.sortingOrder = (int)(form.position.y * -60);
        shade.transform.position = form.position;
        shade.transform.localScale = new Vector3(4, 4, 1);
        draw.transform.position = form.position;
        drawa = draw.GetComponent<Animator>();
        // Speed 0 freezes the Animator, so each Play call just shows the single frame at the
        // normalized time it is given.
        drawa.speed = 0;
        turok = FindObjectOfType<Turok>();

        battlestartpos.x = X;
        battlestartpos.y = Y;

        // Ring layout: each spot steps spotdist in x and spotdist × yratio in y from the previous
        // one. From a start at (0,0): 1 (3.55, -2.22), 2 (7.1, -4.44), 3 (3.55, -6.66), 4 (0,
        // -8.88), 5 (-3.55, -6.66), 6 (-7.1, -4.44), 7 (-3.55, -2.22). Even indices are the
        // diamond's corners and odd ones are the edge midpoints.
        blockpositions = new List<Vector2>();

        blockpositions.Add(new Vector2(battlestartpos.x, battlestartpos.y));
        blockpositions.Add(new Vector2(battlestartpos.x + spotdist, battlestartpos.y - (spotdist * yratio)));
        blockpositions.Add(new Vector2(blockpositions[1].x + spotdist, blockpositions[1].y - (spotdist * yratio)));
        blockpositions.Add(new Vector2(blockpositions[2].x - spotdist, blockpositions[2].y - (spotdist * yratio)));
        blockpositions.Add(new Vector2(blockpositions[3].x - spotdist, blockpositions[3].y - (spotdist * yratio)));
        blockpositions.Add(new Vector2(blockpositions[4].x - spotdist, blockpositions[4].y + (spotdist * yratio)));
        blockpositions.Add(new Vector2(blockpositions[5].x - spotdist, blockpositions[5].y + (spotdist * yratio)));
        blockpositions.Add(new Vector2(blockpositions[6].x + spotdist, blockpositions[6].y + (spotdist * yratio)));
        // Spot 8 is the perch. From a start at (0,0) it lands at (0, -3.33), inside the ring
        // between spot 0 and the centre, and 3.55 across and about 1.11 below spots 1 and 7.
        blockpositions.Add(new Vector2(blockpositions[7].x + spotdist, blockpositions[7].y - (spotdist * yratio * 0.5f)));

        // Sets the shared level number when this boss loads.
        Global.levelnum = 1;

    }
    /// <summary>
    /// Phase0 asks this when the boss is idle at a spot: true starts a jump attack instead of a
    /// run.
    /// </summary>
    private bool TurokClose()
    {
        if (attacktrigger.touchingturok)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Returns the blockpositions index (perch included) with the smallest Manhattan distance to
    /// Turok. comp starts at 100, so if every spot is 100 or more away, index 0 is returned. On a
    /// tie the lower index wins because the test is strict. Example: with a start at (0,0) and
    /// Turok at (3, -2), spot 1 is 0.55 + 0.22 = 0.77 away and spot 0 is 5 away, so 1 is returned.
    /// </summary>
    private int TurokClosestSpot()
    {
        float comp = 100;
        int closest = 0;
        for (int i = 0; i < blockpositions.Count; i++)
        {
            if (Mathf.Abs(blockpositions[i].x - turok.X) + Mathf.Abs(blockpositions[i].y - turok.Y) < comp)
            {
                comp = Mathf.Abs(blockpositions[i].x - turok.X) + Mathf.Abs(blockpositions[i].y - turok.Y);
                closest = i;
            }
        }
        return closest;

    }

    /// <summary>
    /// Plays the roar outside battle. dir is forced to 2, so framenum follows cryframe with flip
    /// on. A frame advances every six steps, frame 1 fires the roar sound, a camera shake of 15 and
    /// a rumble, and after frame 10 (66 steps) entercry is cleared. On that final step the draw is
    /// not updated, so the last frame drawn stays on screen.
    /// </summary>
    private void EnterCry()
    {
        dir = 2;
        crycount++;
        if (crycount > 5)
        {
            crycount = 0;
            cryframe++;
            if(cryframe == 1)
            {
                Global.PlaySound(source, sounds[0], 0.6f);
                turok.shakecamera = 15;
                Global.Rumble(0.5f, 9);
            }
            if (cryframe > 10)
            {
                cryframe = 0;
                entercry = false;
            }
        }

        if (dir == 0)
        {
            framenum = cryframe;
            flip = false;
        }
        else if (dir == 2)
        {
            framenum = cryframe;
            flip = true;
        }
        else if (dir == 4)
        {
            framenum = cryframe + 11;
            flip = false;
        }
        else if (dir == 6)
        {
            framenum = cryframe + 11;
            flip = true;
        }
        if (entercry)
        {
            if (flip)
            {
                drawsr.flipX = true;
            }
            else
            {
                drawsr.flipX = false;
            }

            drawa.runtimeAnimatorController = animations[1];
            // The roar clip has 22 frames, 11 per facing pair. Dividing by 22 gives normalized
            // time, and the 0.001 moves the sample just past the frame's start.
            drawa.Play("killerhonkerbattlecry", 0, (framenum / 22) + 0.001f);
        }
    }

    /// <summary>
    /// Runs straight toward battlestartpos every step. The direction is normalized, so the stride
    /// is runspeed + extraspeed whatever the angle, and the run cycle is drawn unflipped.
    /// </summary>
    private void Chase()
    {
        runcount++;
        if (runcount > 5)
        {
            runcount = 0;
            runframe++;
            if (runframe > 5)
            {
                runframe = 0;
            }
        }
        framenum = runframe;
        Vector2 movedir;
        movedir.x = battlestartpos.x - X;
        movedir.y = battlestartpos.y - Y;
        movedir.Normalize();
        MoveX(movedir.x * (runspeed + extraspeed));
        MoveY(movedir.y * (runspeed + extraspeed));
        // Catch-up rule: beyond 10 Manhattan units from Turok, extraspeed is 0.006 per extra unit.
        // For example, 20 units gives 0.06 and a stride of 0.16. It is computed after moving, so
        // it takes effect next step.
        if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 10)
        {
            extraspeed = 0;
        }
        else
        {
            extraspeed = (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) - 10) * 0.006f;
        }

        // Arriving within 0.2 (Manhattan) snaps exactly onto the start, ends the chase, turns off
        // Turok's sprint and faces dir 2 for the battle roar.
        if (Mathf.Abs(X - battlestartpos.x) + Mathf.Abs(Y - battlestartpos.y) < 0.2f)
        {
            Setpos(battlestartpos.x, battlestartpos.y);
            chasing = false;
            turok.sprint = false;
            dir = 2;
        }
        flip = false;

        if (flip)
        {
            drawsr.flipX = true;
        }
        else
        {
            drawsr.flipX = false;
        }
        drawa.runtimeAnimatorController = animations[0];
        // The run clip is sampled as 18 frames here; Phase0 samples the same clip as 20.
        drawa.Play("killerhonkerrun", 0, (framenum / 18) + 0.001f);

        // Shadow drawn 10 below the boss's order; both companion objects follow the transform.
        shadesr.sortingOrder = sr.sortingOrder - 10;
        shade.transform.position = form.position;
        draw.transform.position = new Vector3(form.position.x, form.position.y, form.position.z);
        drawsr.sortingOrder = sr.sortingOrder;
    }

    /// <summary>
    /// One ground-battle step. It places the probe trigger, then runs the first matching state in
    /// priority order: stand, roar, then jump-up, hit, jump attack, fall, attack while turning,
    /// attack, turn, run. After that come the shared leg-completion check, the flash, the flip, the
    /// clip and the draw order. Because the states form an else-if chain, a flag set in one branch
    /// usually takes effect on the next step.
    /// </summary>
    private void Phase0()
    {
        if (!hit)
        {
            // A fall slides collisionbox away from the body, so it is put back at the centre
            // whenever no hit is playing.
            collisionbox.transform.localPosition = new Vector3(0, 0, 0);
        }

        // Probe placed one unit ahead along dir with y scaled by yratio; dir 0, for example, puts
        // it at (X + 1, Y - 0.625).
        if (dir == 0)
        {
            attacktrigger.transform.position = new Vector3(X + 1, Y + (-1 * yratio), 0);
        }
        else if (dir == 2)
        {
            attacktrigger.transform.position = new Vector3(X + -1, Y + (-1 * yratio), 0);
        }
        else if(dir == 4)
        {
            attacktrigger.transform.position = new Vector3(X + -1, Y + (1 * yratio), 0);
        }
        else if (dir == 6)
        {
            attacktrigger.transform.position = new Vector3(X + 1, Y + (1 * yratio), 0);
        }

        // While stand is true only the flip is set; no timers, movement or state changes run.
        if (stand)
        {
            flip = true;
        }
        else if (battlecry)
        {
            crycount++;
            if (crycount > 5)
            {
                crycount = 0;
                cryframe++;
                if (cryframe == 1)
                {
                    Global.PlaySound(source, sounds[0], 0.6f);
                    turok.shakecamera = 5;
                    Global.Rumble(0.5f, 9);
                }
                if (cryframe > 10)
                {
                    cryframe = 0;
                    battlecry = false;
                }
            }
            if (dir == 0)
            {
                framenum = cryframe;
                flip = false;
            }
            else if (dir == 2)
            {
                framenum = cryframe;
                flip = true;
            }
            else if (dir == 4)
            {
                framenum = cryframe + 11;
                flip = false;
            }
            else if (dir == 6)
            {
                framenum = cryframe + 11;
                flip = true;
            }
        }
        else
        {
            // This step's stride. The active branch takes it from rundist and turns it into x and
            // y drift.
            float bounceback = 0;
            // Action choice per ring spot. When idle, the boss starts a jump attack if Turok
            // touches the probe, or else a run. dir then points along the ring edge toward the
            // next spot in rundir's direction. This is skipped for one step after a jumpdown
            // lands.
            if (!justland)
            {
                // From spot 0, rundir 1 heads for spot 1 (+x -y, dir 0) and rundir 0 heads for
                // spot 7 (-x -y, dir 2).
                if (groundpos == 0)
                {
                    if (!running && !attacking)
                    {
                        if (TurokClose())
                        {
                            jumpattacking = true;
                        }
                        else
                        {
                            running = true;
                        }
                    }
                    if (rundir == 1)
                    {
                        dir = 0;
                    }
                    else
                    {
                        dir = 2;
                    }
                }
                else if (groundpos == 1)
                {
                    if (!running && !attacking && !jumpup)
                    {
                        if (TurokClose())
                        {
                            jumpattacking = true;
                        }
                        else
                        {
                            running = true;
                        }
                        if (rundir == 1)
                        {
                            dir = 0;
                        }
                        else
                        {
                            dir = 4;
                        }
                        if (rundir == 0)
                        {
                            // Jump-up from spot 1 happens only when heading for spot 0, and in
                            // effect exactly when recentdamage > 0. With recentdamage at 0, the
                            // random term would need a value above 100, which Range(0, 100) never
                            // returns.
                            if (Random.Range(0, 100) > 100 - (recentdamage / 5) || recentdamage > 0)
                            {
                                jumpup = true;
                                // dir 2 aims the jump drift at the perch, which from spot 1 lies
                                // -x and -y.
                                dir = 2;
                                attacking = false;
                                running = false;
                            }
                        }
                    }
                }
                else if (groundpos == 2)
                {
                    if (!running && !attacking)
                    {
                        if (TurokClose())
                        {
                            jumpattacking = true;
                        }
                        else
                        {
                            running = true;
                        }
                    }
                    if (rundir == 1)
                    {
                        dir = 2;
                    }
                    else
                    {
                        dir = 4;
                    }
                }
                else if (groundpos == 3)
                {
                    if (!running && !attacking)
                    {
                        if (TurokClose())
                        {
                            jumpattacking = true;
                        }
                        else
                        {
                            running = true;
                        }
                    }
                    if (rundir == 1)
                    {
                        dir = 2;
                    }
                    else
                    {
                        dir = 6;
                    }
                }
                else if (groundpos == 4)
                {
                    if (!running && !attacking)
                    {
                        if (TurokClose())
                        {
                            jumpattacking = true;
                        }
                        else
                        {
                            running = true;
                        }
                    }
                    if (rundir == 1)
                    {
                        dir = 4;
                    }
                    else
                    {
                        dir = 6;
                    }
                }
                else if (groundpos == 5)
                {
                    if (!running && !attacking)
                    {
                        if (TurokClose())
                        {
                            jumpattacking = true;
                        }
                        else
                        {
                            running = true;
                        }
                    }
                    if (rundir == 1)
                    {
                        dir = 4;
                    }
                    else
                    {
                        dir = 0;
                    }
                }
                else if (groundpos == 6)
                {
                    if (!running && !attacking)
                    {
                        if (TurokClose())
                        {
                            jumpattacking = true;
                        }
                        else
                        {
                            running = true;
                        }
                    }
                    if (rundir == 1)
                    {
                        dir = 6;
                    }
                    else
                    {
                        dir = 0;
                    }
                }
                else if (groundpos == 7)
                {
                    if (!running && !attacking && !jumpup)
                    {
                        if (TurokClose())
                        {
                            jumpattacking = true;
                        }
                        else
                        {
                            running = true;
                        }
                        if (rundir == 1)
                        {
                            dir = 6;
                        }
                        else
                        {
                            dir = 2;
                        }
                        if (rundir == 1)
                        {
                            // From spot 7 heading for spot 0, the leap happens when Range returns
                            // 41 to 99, 59 times in 100. dir 0 aims the drift +x -y toward the
                            // perch.
                            if (Random.Range(0, 100) > 40)
                            {
                                jumpup = true;
                                dir = 0;
                                attacking = false;
                                running = false;
                            }
                        }
                    }
                }
            }
            else
            {
                // The landing step only clears justland; Phase1 has already set groundpos and
                // rundir.
                justland = false;
            }


            // Leap to the perch. After frame 1, the drift spends rundist (3.55 after arriving at a
            // spot) in strides of battlechompspeed. x moves by the stride and y by half the yratio
            // slope, close to the perch offset from spot 1 or 7: 3.55 across and 3.55 × 0.625 ×
            // 0.5 ≈ 1.11 down. Clearing recentdamage means the next leap needs fresh damage.
            if (jumpup)
            {
                recentdamage = 0;
                if (rundist > 0 && jumpupframe > 1)
                {
                    if (rundist < battlechompspeed)
                    {
                        bounceback = battlechompspeed - rundist;
                    }
                    else
                    {
                        bounceback = battlechompspeed;
                    }
                    rundist -= bounceback;
                }
                else
                {
                    bounceback = 0;
                }
                jumpupcount++;
                if (jumpupcount > 5)
                {
                    jumpupcount = 0;
                    jumpupframe++;
                    // Frame 5 is the landing thud: sound, shake and rumble.
                    if (jumpupframe == 5)
                    {
                        Global.PlaySound(source, sounds[2], 0.3f);
                        turok.shakecamera = 10;
                        Global.Rumble(0.5f, 9);
                    }
                    // Eight frames of six steps (48 steps), then the switch to Phase1, which pins
                    // the boss on spot 8 from its next step.
                    if (jumpupframe >= 8)
                    {
                        jumpup = false;
                        battlephase = 1;
                        jumpupframe = 0;
                    }
                }

                float driftx = 0;
                float drifty = 0;
                if (dir == 2)
                {
                    flip = true;
                    framenum = jumpupframe;
                    driftx = -bounceback;
                    drifty = -bounceback * yratio;
                }
                else if (dir == 0)
                {
                    flip = false;
                    framenum = jumpupframe;
                    driftx = bounceback;
                    drifty = -bounceback * yratio;
                }
                MoveX(driftx);
                MoveY(drifty * 0.5f);
            }
            else if (hit)
            {
                hitcount++;
                if (hitcount > 5)
                {
                    hitcount = 0;
                    hitframe++;
                    if(hitframe == 1)
                    {
                        turok.shakecamera = 5;
                        Global.Rumble(0.5f, 9);
                        Global.PlaySound(source, sounds[3], 0.5f);
                    }
                    if (hitframe > 5 && hp > 0)
                    {
                        hitframe = 0;
                        hit = false;
                        collisionbox.hitbyturok = false;
                        collisionbox2.hitbyturok = false;
                    }
                    else if (hp <= 0 && hitframe == 6)
                    {
                        if (deathhitcount > 0)
                        {
                            deathhitcount--;
                            hitframe = 0;
                        }
                        else
                        {
                            dead = true;
                        }
                    }

                }
                if (hit)
                {
                    if (dir == 0)
                    {
                        flip = true;
                        framenum = hitframe;
                    }
                    else if (dir == 2)
                    {
                        flip = false;
                        framenum = hitframe;
                    }
                    else if (dir == 4)
                    {
                        flip = false;
                        framenum = 7 + hitframe;
                    }
                    else if (dir == 6)
                    {
                        flip = true;
                        framenum = 7 + hitframe;
                    }
                }
                else
                {
                    if (dir == 0)
                    {
                        framenum = fallframe + 1;
                        flip = true;
                    }
                    else if (dir == 2)
                    {
                        framenum = fallframe + 1;
                        flip = false;
                    }
                    else if (dir == 4)
                    {
                        framenum = fallframe + 22;
                        flip = false;
                    }
                    else if (dir == 6)
                    {
                        framenum = fallframe + 22;
                        flip = true;
                    }
                }
            }
            else if (jumpattacking)
            {
                // The target is the neighbouring spot in rundir's direction, wrapping between 0
                // and 7, and is chosen once per jump attack.
                if (jumpattackspot == -1)
                {
                    if (rundir == 0)
                    {
                        jumpattackspot = groundpos - 1;
                        if (jumpattackspot < 0)
                        {
                            jumpattackspot = 7;
                        }
                    }
                    else
                    {
                        jumpattackspot = groundpos + 1;
                        if (jumpattackspot > 7)
                        {
                            jumpattackspot = 0;
                        }
                    }

                }
                // Nine frames of six steps. On the last, groundpos is set to the target and
                // stepped one spot back against rundir, and rundist is zeroed. The completion
                // check later in this same step then steps it forward again. Example: groundpos 3
                // with rundir 0 targets 2, goes 2, then back to 3, and completion makes it 2; 2 is
                // a corner, so turning is set. battlecry is also set, so the roar plays before the
                // turn.
                jacount++;
                if (jacount > 5)
                {
                    jacount = 0;
                    jaframe++;
                    if (jaframe == 5)
                    {
                        turok.shakecamera = 10;
                        Global.Rumble(0.5f, 9);
                        Global.PlaySound(source, sounds[2], 0.3f);
                    }
                    if (jaframe >= 9)
                    {
                        jumpattacking = false;
                        groundpos = jumpattackspot;
                        jumpattackspot = -1;
                        rundist = 0;
                        battlecry = true;
                        jaframe = 0;
                        if (rundir == 0)
                        {
                            groundpos++;
                            if (groundpos > 7)
                            {
                                groundpos = 0;
                            }
                        }
                        else
                        {
                            groundpos--;
                            if (groundpos < 0)
                            {
                                groundpos = 7;
                            }
                        }
                    }
                }
                // Only frames 2 to 4 (18 steps) move the body, in strides of 0.5 toward the
                // target, snapping onto it once within 1.0 Manhattan. A neighbour is about 4.19
                // away in a straight line, so the boss arrives well inside those frames.
                if (jaframe == 2 || jaframe == 3 || jaframe == 4)
                {
                    if (Mathf.Abs(X - blockpositions[jumpattackspot].x) + Mathf.Abs(Y - blockpositions[jumpattackspot].y) > jaspeed * 2)
                    {
                        Vector2 movedir;
                        movedir.x = blockpositions[jumpattackspot].x - X;
                        movedir.y = blockpositions[jumpattackspot].y - Y;
                        movedir.Normalize();
                        MoveX(movedir.x * jaspeed);
                        MoveY(movedir.y * jaspeed);
                    }
                    else
                    {
                        Setpos(blockpositions[jumpattackspot].x, blockpositions[jumpattackspot].y);
                    }
                }
                // Jump frames use offset 9 for dir 4 and 6. On the step the attack ends, the
                // roar's pose is shown instead, since battlecry is now set.
                if (jumpattacking)
                {
                    if (dir == 0)
                    {
                        framenum = jaframe;
                        flip = false;
                    }
                    else if (dir == 2)
                    {
                        framenum = jaframe;
                        flip = true;
                    }
                    else if (dir == 4)
                    {
                        framenum = jaframe + 9;
                        flip = false;
                    }
                    else if (dir == 6)
                    {
                        framenum = jaframe + 9;
                        flip = true;
                    }
                }
                else
                {
                    if (dir == 0)
                    {
                        framenum = cryframe;
                        flip = false;
                    }
                    else if (dir == 2)
                    {
                        framenum = cryframe;
                        flip = true;
                    }
                    else if (dir == 4)
                    {
                        framenum = cryframe + 11;
                        flip = false;
                    }
                    else if (dir == 6)
                    {
                        framenum = cryframe + 11;
                        flip = true;
                    }
                }
            }
            else if (fall)
            {
                // Fall, started from a corner turn. Frames advance every five steps except frame
                // 11, which holds until fallcount passes 130 and is the only frame where Turok's
                // hits on either hurt box count. A hit removes 70% of hitstrength, truncated (25
                // gives 17), adds the full strength to recentdamage, starts 30 steps of flash, and
                // adds 40 to fallcount so the hold ends 40 steps sooner.
                fallcount++;
                if (fallframe == 11 && hittime <= 0)
                {
                    if (collisionbox.hitbyturok || collisionbox2.hitbyturok)
                    {
                        hit = true;
                        if (collisionbox.hitbyturok)
                        {
                            hp -= (int)(collisionbox.hitstrength * 0.7f);
                            recentdamage += collisionbox.hitstrength;
                        }
                        if (collisionbox2.hitbyturok)
                        {
                            hp -= (int)(collisionbox2.hitstrength * 0.7f);
                            recentdamage += collisionbox2.hitstrength;
                        }
                        hittime = 30;
                        collisionbox.hitbyturok = false;
                        collisionbox2.hitbyturok = false;
                        fallcount += 40;
                    }
                }
                if ((fallframe != 11 && fallcount > 4) || fallcount > 130)
                {
                    fallcount = 0;
                    fallframe++;
                    if (fallframe == 2)
                    {
                        shadesr.color = Global.invisible;
                    }
                    // Entering frame 11 clears both flags, so contacts from earlier frames don't
                    // count as hits.
                    if (fallframe == 11)
                    {
                        collisionbox.hitbyturok = false;
                        collisionbox2.hitbyturok = false;
                    }
                    // Frame 18 ends the fall: the shadow returns, collisionbox2 becomes a trigger
                    // again, and the body jumps to the next spot in rundir's direction (wrapping)
                    // with rundist 0. This step's completion check then advances groundpos to that
                    // same spot.
                    if (fallframe > 17)
                    {
                        shadesr.color = Color.white;
                        collisionbox2.GetComponent<PolygonCollider2D>().isTrigger = true;
                        fallframe = 0;
                        fall = false;
                        if (rundir == 1)
                        {
                            if (groundpos < 7)
                            {
                                Setpos(blockpositions[groundpos + 1].x, blockpositions[groundpos + 1].y);
                            }
                            else
                            {
                                Setpos(blockpositions[0].x, blockpositions[0].y);
                            }
                        }
                        else
                        {
                            if (groundpos > 0)
                            {
                                Setpos(blockpositions[groundpos - 1].x, blockpositions[groundpos - 1].y);
                            }
                            else
                            {
                                Setpos(blockpositions[7].x, blockpositions[7].y);
                            }
                        }
                        rundist = 0;
                    }
                }
                // Sprawl offsets for collisionbox along dir: 0.8 per frame up to frame 5, then 0.3
                // per frame up to frame 10, then fixed. For dir 0, frame 5 gives (4, -2.5), frame
                // 10 gives (5.5, -3.44) and frame 11 onward (6.1, -3.81). From frame 6,
                // collisionbox2 stops being a trigger and sits 3 units out, with y scaled by
                // yratio.
                if (fall)
                {
                    float xdif = 0.8f;
                    float xdif2 = 0.3f;
                    if (dir == 0)
                    {
                        framenum = fallframe;
                        flip = true;
                        if(fallframe < 6)
                        {
                            collisionbox.transform.localPosition = new Vector3(xdif * fallframe, -xdif * yratio * fallframe, 0);
                        }
                        else if(fallframe < 11)
                        {
                            collisionbox2.GetComponent<PolygonCollider2D>().isTrigger = false;
                            collisionbox2.transform.localPosition = new Vector3(3, -3 * yratio);
                            collisionbox.transform.localPosition = new Vector3(xdif * 5 + xdif2 * (fallframe - 5), -xdif * yratio * 5 + -xdif2 * yratio * (fallframe - 5), 0);
                        }
                        else
                        {
                            collisionbox.transform.localPosition = new Vector3(xdif * 5 + xdif2 * 7, -xdif * yratio * 5 + -xdif2 * yratio * 7, 0);
                        }
                    }
                    else if (dir == 2)
                    {
                        framenum = fallframe;
                        flip = false;
                        if (fallframe < 6)
                        {
                            collisionbox.transform.localPosition = new Vector3(-xdif * fallframe, -xdif * yratio * fallframe, 0);
                        }
                        else if (fallframe < 11)
                        {
                            collisionbox2.GetComponent<PolygonCollider2D>().isTrigger = false;
                            collisionbox2.transform.localPosition = new Vector3(-3, -3 * yratio);
                            collisionbox.transform.localPosition = new Vector3(-xdif * 5 + -xdif2 * (fallframe - 5), -xdif * yratio * 5 + -xdif2 * yratio * (fallframe - 5), 0);
                        }
                        else
                        {
                            collisionbox.transform.localPosition = new Vector3(-xdif * 5 + -xdif2 * 7, -xdif * yratio * 5 + -xdif2 * yratio * 7, 0);
                        }
                    }
                    else if (dir == 4)
                    {
                        framenum = fallframe + 22;
                        flip = false;
                        if (fallframe < 6)
                        {
                            collisionbox.transform.localPosition = new Vector3(-xdif * fallframe, xdif * yratio * fallframe, 0);
                        }
                        else if (fallframe < 11)
                        {
                            collisionbox2.GetComponent<PolygonCollider2D>().isTrigger = false;
                            collisionbox2.transform.localPosition = new Vector3(-3, 3 * yratio);
                            collisionbox.transform.localPosition = new Vector3(-xdif * 5 + -xdif2 * (fallframe - 5), xdif * yratio * 5 + xdif2 * yratio * (fallframe - 5), 0);
                        }
                        else
                        {
                            collisionbox.transform.localPosition = new Vector3(-xdif * 5 + -xdif2 * 7, xdif * yratio * 5 + xdif2 * yratio * 7, 0);
                        }
                    }
                    else if (dir == 6)
                    {
                        framenum = fallframe + 1;
                        flip = true;
                        if (fallframe < 6)
                        {
                            collisionbox.transform.localPosition = new Vector3(xdif * fallframe, xdif * yratio * fallframe, 0);
                        }
                        else if (fallframe < 11)
                        {
                            collisionbox2.GetComponent<PolygonCollider2D>().isTrigger = false;
                            collisionbox2.transform.localPosition = new Vector3(3, 3 * yratio);
                            collisionbox.transform.localPosition = new Vector3(xdif * 5 + xdif2 * (fallframe - 5), xdif * yratio * 5 + xdif2 * yratio * (fallframe - 5), 0);
                        }
                        else
                        {
                            collisionbox.transform.localPosition = new Vector3(xdif * 5 + xdif2 * 7, xdif * yratio * 5 + xdif2 * yratio * 7, 0);
                        }
                    }
                }
                else
                {
                    lastfallframe = true;
                    if (dir == 0)
                    {
                        framenum = 1;
                        flip = true;
                    }
                    else if (dir == 2)
                    {
                        framenum = 1;
                        flip = false;
                    }
                    else if (dir == 4)
                    {
                        framenum = 22;
                        flip = false;
                    }
                    else if (dir == 6)
                    {
                        framenum = 22;
                        flip = true;
                    }
                }
                // A hit landed on this step's frame 11 shows the hit pose at once.
                if (hit)
                {
                    if (dir == 0)
                    {
                        flip = true;
                        framenum = hitframe;
                    }
                    else if (dir == 2)
                    {
                        flip = false;
                        framenum = hitframe;
                    }
                    else if (dir == 4)
                    {
                        flip = false;
                        framenum = 7 + hitframe;
                    }
                    else if (dir == 6)
                    {
                        flip = true;
                        framenum = 7 + hitframe;
                    }
                }
            }
            else if (attacking && turning)
            {
                if (rundist > 0)
                {
                    if (rundist < battlechompspeed)
                    {
                        bounceback = battlechompspeed - rundist;
                    }
                    else
                    {
                        bounceback = battlechompspeed;
                    }
                    rundist -= bounceback;
                }
                else
                {
                    bounceback = 0;
                }
                // Turok striking hittrigger during frame 6 costs the boss the full hitstrength,
                // starts a hit and removes the trigger. attackcount becomes 115, past the 70-step
                // hold, so frame 7 comes on this same step.
                if (attackframe == 6 && hittrigger != null && hittrigger.hitbyturok)
                {
                    hp -= hittrigger.hitstrength;
                    recentdamage += hittrigger.hitstrength;
                    hit = true;
                    Destroy(hittrigger.gameObject);
                    hittrigger = null;
                    attackcount = 115;
                }


                attackcount++;


                if ((attackframe == 6 && attackcount > 70) || (attackframe != 6 && attackcount > 5))
                {
                    attackcount = 0;
                    attackframe++;
                    if (attackframe > 1 && attackframe < 5)
                    {
                        DinoAttack temporary = Instantiate(attackprefab);
                        if (dir == 0)
                        {
                            temporary.SetPos(X + 1.3f, Y - (1.3f * yratio), dir);
                        }
                        else if (dir == 2)
                        {
                            temporary.SetPos(X - 1.3f, Y - (1.3f * yratio), dir);
                        }
                        else if (dir == 4)
                        {
                            temporary.SetPos(X - 1.3f, Y + (1.3f * yratio), dir);
                        }
                        else if (dir == 6)
                        {
                            temporary.SetPos(X + 1.3f, Y + (1.3f * yratio), dir);
                        }
                    }
                    else if(attackframe == 6)
                    {
                        hittrigger = Instantiate(triggerprefab);
                        if (dir == 0)
                        {
                            hittrigger.Setpos(X + 2.3f, Y - (2.3f * yratio));
                        }
                        else if (dir == 2)
                        {
                            hittrigger.Setpos(X  - 2.3f, Y - (2.3f * yratio));
                        }
                        else if (dir == 4)
                        {
                            hittrigger.Setpos(X - 2.3f, Y + (2.3f * yratio));
                        }
                        else if (dir == 6)
                        {
                            hittrigger.Setpos(X + 2.3f, Y + (2.3f * yratio));
                        }
                    }
                    else if(attackframe == 7 && hittrigger != null)
                    {
                        Destroy(hittrigger.gameObject);
                        hittrigger = null;
                    }
                    if (attackframe >= 13)
                    {
                        attackframe = 0;
                        attacking = false;
                        turning = false;
                    }
                }
                float driftx = 0;
                float drifty = 0;
                if (attacking)
                {
                    if (dir == 0) //right
                    {
                        framenum = 1 + attackframe;
                        flip = true;
                        driftx = bounceback;
                        drifty = -bounceback * yratio;
                    }
                    else if (dir == 2) //left
                    {
                        framenum = 1 + attackframe;
                        flip = false;
                        driftx = -bounceback;
                        drifty = -bounceback * yratio;
                    }
                    else if (dir == 4)
                    {
                        framenum = 16 + attackframe;
                        flip = false;
                        driftx = -bounceback;
                        drifty = bounceback * yratio;
                    }
                    else if (dir == 6)
                    {
                        framenum = 16 + attackframe;
                        flip = true;
                        driftx = bounceback;
                        drifty = bounceback * yratio;
                    }
                }
                MoveX(driftx);
                MoveY(drifty);
            }
            else if (attacking)
            {
                if (rundist > 0)
                {
                    if (rundist < battlechompspeed)
                    {
                        bounceback = battlechompspeed - rundist;
                    }
                    else
                    {
                        bounceback = battlechompspeed;
                    }
                    rundist -= bounceback;
                }
                else
                {
                    bounceback = 0;
                }
                attackcount++;
                if (attackcount > 5)
                {
                    attackcount = 0;
                    attackframe++;
                    if (attackframe > 3 && attackframe < 7)
                    {
                        DinoAttack temporary = Instantiate(attackprefab);
                        temporary.SetPos(X, Y, dir);
                    }
                    if (attackframe >= 9)
                    {
                        attackframe = 0;
                        attacking = false;
                    }
                }
                float driftx = 0;
                float drifty = 0;
                if (attacking)
                {
                    if (dir == 0) //right
                    {
                        framenum = 1 + attackframe;
                        flip = false;
                        driftx = bounceback;
                        drifty = -bounceback * yratio;
                    }
                    else if (dir == 2) //left
                    {
                        framenum = 1 + attackframe;
                        flip = true;
                        driftx = -bounceback;
                        drifty = -bounceback * yratio;
                    }
                    else if (dir == 4)
                    {
                        framenum = 12 + attackframe;
                        flip = false;
                        driftx = -bounceback;
                        drifty = bounceback * yratio;
                    }
                    else if (dir == 6)
                    {
                        framenum = 12 + attackframe;
                        flip = true;
                        driftx = bounceback;
                        drifty = bounceback * yratio;
                    }
                }
                MoveX(driftx);
                MoveY(drifty);
            }
            else if (turning)
            {
                turncount++;
                if (turncount > 2)
                {
                    turncount = 0;
                    turning = false;
                    Global.PlaySound(source, sounds[1], 0.3f);
                    if (tiredtime > 800 - hp)
                    {
                        if (groundpos == 0 || groundpos == 2 || groundpos == 4 || groundpos == 6)
                        {
                            tiredtime = 0;
                            fall = true;
                        }
                    }
                }
                if (rundir == 1)
                {
                    if (dir == 2)
                    {
                        framenum = 17;
                        flip = false;
                    }
                    else if (dir == 4)
                    {
                        framenum = 6;
                        flip = false;
                    }
                    else if (dir == 6)
                    {
                        framenum = 13;
                        flip = false;
                    }
                    else if (dir == 0)
                    {
                        framenum = 15;
                        flip = false;
                    }
                }
                else if (dir == 2)
                {
                    framenum = 15;
                    flip = true;
                }
                else if (dir == 4)
                {
                    framenum = 13;
                    flip = true;
                }
                else if (dir == 6)
                {
                    framenum = 6;
                    flip = true;
                }
                else if (dir == 0)
                {
                    framenum = 17;
                    flip = true;
                }
                // A fall that began this step shows its first pose right away.
                if (fall)
                {
                    if (dir == 0)
                    {
                        framenum = fallframe + 1;
                        flip = true;
                    }
                    else if (dir == 2)
                    {
                        framenum = fallframe + 1;
                        flip = false;
                    }
                    else if (dir == 4)
                    {
                        framenum = fallframe + 22;
                        flip = false;
                    }
                    else if (dir == 6)
                    {
                        framenum = fallframe + 22;
                        flip = true;
                    }
                }
            }
            else if (running)
            {
                tiredtime++;
                if (rundist < battlerunspeed)
                {
                    bounceback = battlerunspeed - rundist;
                }
                else
                {
                    bounceback = battlerunspeed;
                }
                rundist -= bounceback;
                float driftx = 0;
                float drifty = 0;
                runcount++;
                if (runcount > 5)
                {
                    runcount = 0;
                    runframe++;
                    if (runframe > 5)
                    {
                        runframe = 0;
                    }
                }
                if (dir == 0)
                {
                    framenum = runframe;
                    flip = true;
                    driftx = bounceback;
                    drifty = -bounceback * yratio;
                }
                else if (dir == 2)
                {
                    framenum = runframe;
                    flip = false;
                    driftx = -bounceback;
                    drifty = -bounceback * yratio;
                }
                else if (dir == 4)
                {
                    framenum = 6 + runframe;
                    flip = false;
                    driftx = -bounceback;
                    drifty = bounceback * yratio;
                }
                else if (dir == 6)
                {
                    framenum = 6 + runframe;
                    flip = true;
                    driftx = bounceback;
                    drifty = bounceback * yratio;
                }
                MoveX(driftx);
                MoveY(drifty);
            }




            // Leg completion: once rundist is spent and no attack or jump is active, running stops
            // and rundist refills to spotdist. In the ground phase, groundpos also moves one spot
            // along rundir with wrap-around, and reaching a corner (0, 2, 4, 6) starts a turn. On
            // the step jumpup switches to phase 1, groundpos is left unchanged.
            if (rundist <= 0 && !attacking && !jumpup && !jumpattacking)
            {
                running = false;
                rundist = spotdist;
                if (battlephase != 1)
                {
                    if (rundir == 1)
                    {
                        groundpos++;
                        if (groundpos > 7)
                        {
                            groundpos = 0;
                        }
                    }
                    else
                    {
                        groundpos--;
                        if (groundpos < 0)
                        {
                            groundpos = 7;
                        }
                    }
                    if (groundpos == 2 || groundpos == 4 || groundpos == 6 || groundpos == 0)
                    {
                        turning = true;
                        turncount = 0;
                    }
                }
            }
        }
        // Red flash while hittime counts down. Battle also counts it down after Phase0 returns, so
        // in phase 0 it can drop by two per step.
        if (hittime > 0)
        {
            if (hittime > 1)
            {
                drawsr.color = Color.red;
            }
            else
            {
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

        // Clip choice follows its own priority. Each branch swaps the controller and samples
        // framenum over that clip's frame count: 22 roar, 18 jump, 14 hit, 19 or 20 fall, 30
        // turning attack, 22 chomp, 20 run.
        if (stand)
        {
            drawa.runtimeAnimatorController = animations[5];
            drawa.Play("killerhonkerstand", 0, 0.001f);
        }
        else if (battlecry)
        {
            drawa.runtimeAnimatorController = animations[1];
            drawa.Play("killerhonkerbattlecry", 0, (framenum / 22) + 0.001f);
        }
        else if (jumpup)
        {
            drawa.runtimeAnimatorController = animations[21];
            drawa.Play("killerhonkerjumpstomp", 0, (framenum / 18) + 0.001f);
        }
        else if (hit)
        {
            drawa.runtimeAnimatorController = animations[2];
            drawa.Play("killerhonkerdeath", 0, (framenum / 14) + 0.001f);
        }
        else if (jumpattacking)
        {
            drawa.runtimeAnimatorController = animations[21];
            drawa.Play("killerhonkerjumpstomp", 0, (framenum / 18) + 0.001f);
        }
        else if (lastfallframe)
        {
            lastfallframe = false;
            if (dir == 0 || dir == 2)
            {
                if (flip)
                {
                    drawsr.flipX = false;
                }
                else
                {
                    drawsr.flipX = true;
                }
                drawa.runtimeAnimatorController = animations[5];
                drawa.Play("killerhonkerstand", 0, 0.001f);
            }
            else
            {
                drawa.runtimeAnimatorController = animations[5];
                drawa.Play("killerhonkerstand", 0, 0.501f);
            }
        }
        else if (fall)
        {
            if (dir == 0 || dir == 2)
            {
                drawa.runtimeAnimatorController = animations[4];
                drawa.Play("killerhonkergroundcornerattack2", 0, (framenum / 19) + 0.001f);
            }
            else
            {
                drawa.runtimeAnimatorController = animations[3];
                drawa.Play("killerhonkergroundcornerattack1", 0, (framenum / 20) + 0.001f);
            }
        }
        else if (attacking && turning)
        {
            drawa.runtimeAnimatorController = animations[2];
            drawa.Play("killerhonkergroundcornerattack", 0, (framenum / 30) + 0.001f);
        }
        else if (attacking)
        {
            drawa.runtimeAnimatorController = animations[1];
            drawa.Play("killerhonkergroundchomp", 0, (framenum / 22) + 0.001f);
        }
        else if (running)
        {
            drawa.runtimeAnimatorController = animations[0];
            drawa.Play("killerhonkerrun", 0, (framenum / 20) + 0.001f);
        }

        shadesr.sortingOrder = sr.sortingOrder - 10;
        shade.transform.position = form.position;
        draw.transform.position = new Vector3(form.position.x, form.position.y, form.position.z);
        // During a jump-up past frame 1, or whenever battlephase is not 0, the sprite draws 25
        // above the body's order. During a fall it is sorted by collisionbox's world y times -60,
        // so it layers by where the hurt box has slid.
        if ((jumpup && jumpupframe > 1) || battlephase != 0)
        {
            drawsr.sortingOrder = sr.sortingOrder + 25;
        } 
        else if (fall)
        {
            drawsr.sortingOrder = (int)(collisionbox.transform.position.y * -60);
        }
        else
        {
            drawsr.sortingOrder = sr.sortingOrder;
        }
    }

    /// <summary>
    /// One perch step. The boss is held on spot 8 unless jumping down. The first active state then
    /// runs in this order: perch move, jumpdown, turn, strike, or else choosing a new target.
    /// Choosing sets attacking together with any turn or move it needs, and since those come first
    /// in the chain, the strike waits for them.
    /// </summary>
    private void Phase1()
    {
        uptime++;

        if (!jumpdown)
        {
            // Pinning here every step means perch moves change only upperpos and the pose, never
            // the transform.
            Setpos(blockpositions[8].x, blockpositions[8].y);
        }
        if (uppermove)
        {
            float bounceback = 0;
            if (rundist > 0)
            {
                if (rundist < uppermovespeed)
                {
                    bounceback = uppermovespeed - rundist;
                }
                else
                {
                    bounceback = uppermovespeed;
                }
                rundist -= bounceback;
            }
            else
            {
                bounceback = 0;
            }
            uppermovecount++;
            // Each perch step takes three frames of six steps (18 steps). upperpos then moves one
            // unit toward newupperpos and the move stops when they meet; otherwise rundist is
            // refilled for the next unit.
            if (uppermovecount > 5)
            {
                uppermovecount = 0;
                uppermoveframe++;
                if (uppermoveframe > 2)
                {
                    uppermoveframe = 0;
                    if (newupperpos < upperpos)
                    {
                        upperpos--;
                        if (upperpos == newupperpos)
                        {
                            uppermove = false;
                        }
                    }
                    else if (newupperpos > upperpos)
                    {
                        upperpos++;
                        if (upperpos == newupperpos)
                        {
                            uppermove = false;
                        }
                    }
                    if (!uppermove)
                    {
                        // Arriving at the middle (0) during a turn, the boss jumps down with a
                        // chance that grows with uptime: Range(0, 500) > 500 - uptime. After 100
                        // steps that is 99 in 500 (about 20%); from 500 steps on it is nearly
                        // certain. Otherwise dir flips between 0 and 2 to complete the turn.
                        if (upperpos == 0 && turning)
                        {
                            if (Random.Range(0, 500) > 500 - uptime)
                            {
                                jumpdown = true;
                                // The landing spot is any ring spot 0 to 7; the 3.55 rundist sets
                                // the drift length.
                                jumpdownspot = Random.Range(0, 8);
                                rundist = spotdist;
                                turning = false;
                            }
                            else
                            {
                                if (dir == 0)
                                {
                                    dir = 2;
                                }
                                else
                                {
                                    dir = 0;
                                }
                            }
                        }
                    }
                    else
                    {
                        rundist = upperspotdis;
                    }
                }
            }
            if (uppermove)
            {
                // Move frames: from the middle, moving toward 1 uses 10 to 12 and toward -1 uses 4
                // to 6; moving from -1 uses 7 to 9, and from 1 uses 0 to 2.
                if (upperpos == 0)
                {
                    if (upperpos < newupperpos)
                    {
                        framenum = 10 + uppermoveframe;
                        if (dir == 0)
                        {
                            flip = false;
                        }
                        else if (dir == 2)
                        {
                            flip = true;
                        }
                    }
                    else if (upperpos > newupperpos)
                    {
                        framenum = 4 + uppermoveframe;
                        if (dir == 0)
                        {
                            flip = false;
                        }
                        else if (dir == 2)
                        {
                            flip = true;
                        }
                    }
                }
                else if (upperpos == -1)
                {
                    framenum = 7 + uppermoveframe;
                }
                else
                {
                    framenum = uppermoveframe;
                }
            }
            else
            {
                // The move finished this step; lastuppermove makes the draw section show one more
                // move frame.
                lastuppermove = true;
            }
        }
        else if (jumpdown)
        {
            float bounceback = 0;
            if (jumpdownframe > 1)
            {
                if (rundist > 0)
                {
                    if (rundist < jumpdownspeed)
                    {
                        bounceback = jumpdownspeed - rundist;
                    }
                    else
                    {
                        bounceback = jumpdownspeed;
                    }
                    rundist -= jumpdownspeed;
                }
                else
                {
                    bounceback = 0;
                }
            }
            jumpdowncount++;
            if ((jumpdownframe != 1 && jumpdowncount > 5) || jumpdowncount > 45)
            {
                jumpdowncount = 0;
                jumpdownframe++;
                if (jumpdownframe == 5)
                {
                    Global.PlaySound(source, sounds[2], 0.5f);
                    turok.shakecamera = 10;
                    Global.Rumble(0.5f, 9);
                }
                // jumpheight per new frame: 1 → 0, 2 → 0.7, 3 → 1.4, 4 → 0.7, 5 → 0, 6 → -0.7, 7 →
                // 0. It raises only the draw copy.
                if (jumpdownframe < 2)
                {
                    jumpheight = 0;
                }
                else if (jumpdownframe > 1 && jumpdownframe < 4)
                {
                    jumpheight += 0.7f;
                }
                else if (jumpdownframe < 7)
                {
                    jumpheight -= 0.7f;
                }
                else
                {
                    jumpheight = 0;
                }
                // Landing at frame 8. A mud spot appears within -2 to 1.8 of the target in both x
                // and y (Range(-10, 10) gives -10 to 9, times 0.2), battlephase returns to 0, and
                // rundir is picked at random (51 to 99 gives rundir 1, 49 times in 100).
                if (jumpdownframe > 7)
                {
                    BackgroundObject temp = Instantiate(mudspotprefab);
                    temp.transform.position = new Vector3(blockpositions[jumpdownspot].x + (Random.Range(-10, 10) * 0.2f), blockpositions[jumpdownspot].y + (Random.Range(-10, 10) * 0.2f), 0);
                    jumpheight = 0;
                    jumpdownframe = 0;
                    jumpdown = false;
                    battlephase = 0;
                    uptime = 0;
                    groundpos = jumpdownspot;
                    attacking = false;
                    justland = true;
                    turning = false;
                    running = false;
                    lastattackframe = true;
                    if (Random.Range(0, 100) > 50)
                    {
                        rundir = 1;
                    }
                    else
                    {
                        rundir = 0;
                    }
                    // groundpos is set one spot behind jumpdownspot, against rundir, so for a
                    // moment it can read -1 or 8. The drift has spent rundist by now (36 steps ×
                    // 0.18 > 3.55), so the next Phase0 completion check steps groundpos onto
                    // jumpdownspot; justland stops the action choice from running before that.
                    if (rundir == 1)
                    {
                        groundpos--;
                    }
                    else
                    {
                        groundpos++;
                    }
                }
            }

            if (jumpdown)
            {
                if (dir == 0)
                {
                    flip = false;
                    framenum = jumpdownframe;
                }
                else if (dir == 2)
                {
                    flip = true;
                    framenum = jumpdownframe;
                }
                // Drift ratios aim each landing from spot 8. Over a 3.55 drift, spot 4 gets y ≈
                // -3.55 × 0.625 × 2.5 = -5.55, the perch-to-spot-4 gap, and spot 2 gets x +7.1 and
                // y about -1.11.
                if (jumpdownframe > 1)
                {
                    float driftx = 0;
                    float drifty = 0;
                    if (jumpdownspot == 0)
                    {
                        drifty = bounceback * yratio * 1.5f;
                    }
                    else if (jumpdownspot == 1)
                    {
                        driftx = bounceback;
                        drifty = bounceback * yratio * 0.5f;
                    }
                    else if (jumpdownspot == 2)
                    {
                        driftx = bounceback * 2;
                        drifty = -bounceback * yratio * 0.5f;
                    }
                    else if (jumpdownspot == 3)
                    {
                        driftx = bounceback * 1;
                        drifty = -bounceback * yratio * 1.5f;
                    }
                    else if (jumpdownspot == 4)
                    {
                        driftx = 0;
                        drifty = -bounceback * yratio * 2.5f;
                    }
                    else if (jumpdownspot == 5)
                    {
                        driftx = -bounceback * 1;
                        drifty = -bounceback * yratio * 1.5f;
                    }
                    else if (jumpdownspot == 6)
                    {
                        driftx = -bounceback * 2;
                        drifty = -bounceback * yratio * 0.5f;
                    }
                    else if (jumpdownspot == 7)
                    {
                        driftx = -bounceback;
                        drifty = bounceback * yratio * 0.5f;
                    }
                    MoveX(driftx);
                    MoveY(drifty);
                }
            }
        }
        else if (turning)
        {
            flip = false;
            turncount++;
            if (turncount > 5)
            {
                turncount = 0;
                turnframe++;
                if (turnframe > 3)
                {
                    Global.PlaySound(source, sounds[1], 0.3f);
                    turnframe = 0;
                    turning = false;
                    if (dir == 2)
                    {
                        // With dir 2, spots 4 to 6 need upperpos 1 and spots 0 to 2 need -1. With
                        // dir 0, spots 2 to 4 need 1 and spots 0, 6 and 7 need -1.
                        if (nextattack == 4
                            || nextattack == 5
                            || nextattack == 6)
                        {
                            if (upperpos != 1)
                            {
                                uppermove = true;
                                newupperpos = 1;
                            }
                        }
                        else
                        {
                            if (nextattack == 0
                                || nextattack == 1
                                || nextattack == 2)
                            {
                                if (upperpos != -1)
                                {
                                    uppermove = true;
                                    newupperpos = -1;
                                }
                            }
                        }
                        if (uppermove)
                        {
                            rundist = upperspotdis;
                        }
                    }
                    else if (dir == 0)
                    {
                        if (nextattack == 2
                            || nextattack == 3
                            || nextattack == 4)
                        {
                            if (upperpos != 1)
                            {
                                uppermove = true;
                                newupperpos = 1;
                            }
                        }
                        else
                        {
                            if (nextattack == 0
                                || nextattack == 7
                                || nextattack == 6)
                            {
                                if (upperpos != -1)
                                {
                                    uppermove = true;
                                    newupperpos = -1;
                                }
                            }
                        }
                        if (uppermove)
                        {
                            rundist = upperspotdis;
                        }
                    }
                }
            }
            // Turn frames: dir 0 uses 5 to 8 and dir 2 uses 0 to 3.
            if (turning)
            {
                if (dir == 0)
                {
                    framenum = 5 + turnframe;
                }
                else if (dir == 2)
                {
                    framenum = 0 + turnframe;
                }
            }
            else if (uppermove)
            {
                if (upperpos == 0)
                {
                    if (upperpos < newupperpos)
                    {
                        framenum = 10;
                        if (dir == 0)
                        {
                            flip = false;
                        }
                        else if (dir == 2)
                        {
                            flip = true;
                        }
                    }
                    else if (upperpos > newupperpos)
                    {
                        framenum = 4;
                        if (dir == 0)
                        {
                            flip = false;
                        }
                        else if (dir == 2)
                        {
                            flip = true;
                        }
                    }
                }
                else if (upperpos == -1)
                {
                    framenum = 7;
                }
                else
                {
                    framenum = 0;
                }
            }
        }
        else if (attacking)
        {
            

                attackcount++;
                if ((attackframe != 1 && attackcount > 5) || attackcount > 15)
                {
                    attackcount = 0;
                    attackframe++;
                    if (attackframe == 2)
                    {
                        Global.PlaySound(source, sounds[2], 0.5f);
                        turok.shakecamera = 10;
                        Global.Rumble(0.5f, 9);
                        DinoAttack temporary = Instantiate(attackprefab);
                        temporary.SetPos(blockpositions[nextattack].x, blockpositions[nextattack].y, -1);
                        if (nextattack == 0 || nextattack == 2 || nextattack == 4 || nextattack == 6)
                        {
                            temporary.transform.localScale = new Vector3(1.3f, 1.3f, 1);
                        }
                    }
                    if (attackframe > 7)
                    {
                        attackframe = 0;
                        attacking = false;
                    }
                }
                if (attacking)
                {
                    // Each target has its own block in the strike frames (offsets 0, 9, 18, 40,
                    // 48, 56), paired per dir with the clip chosen in the draw section below.
                    if (dir == 0)
                    {
                        flip = false;
                        if (nextattack == 4)
                        {
                            framenum = attackframe;
                        }
                        else if (nextattack == 3)
                        {
                            framenum = 9 + attackframe;
                        }
                        else if (nextattack == 2)
                        {
                            framenum = 18 + attackframe;
                        }
                        else if (nextattack == 0)
                        {
                            framenum = 40 + attackframe;
                        }
                        else if (nextattack == 7)
                        {
                            framenum = 48 + attackframe;
                        }
                        else if (nextattack == 6)
                        {
                            framenum = 56 + attackframe;
                        }

                    }
                    else if (dir == 2)
                    {
                        flip = true;
                        if (nextattack == 4)
                        {
                            framenum = attackframe;
                        }
                        else if (nextattack == 5)
                        {
                            framenum = 9 + attackframe;
                        }
                        else if (nextattack == 6)
                        {
                            framenum = 18 + attackframe;
                        }
                        else if (nextattack == 0)
                        {
                            framenum = 40 + attackframe;
                        }
                        else if (nextattack == 1)
                        {
                            framenum = 48 + attackframe;
                        }
                        else if (nextattack == 2)
                        {
                            framenum = 56 + attackframe;
                        }

                    }
                }
                else if (uppermove)
                {
                    // No longer striking; lastattackframe suppresses the next animation update.
                    lastattackframe = true;
                    if (upperpos == 0)
                    {
                        framenum = 10;
                    }
                    else if (upperpos == -1)
                    {
                        framenum = 7;
                    }
                    else
                    {
                        framenum = 0;
                    }
                }
                else
                {
                    lastattackframe = true;
                    framenum = 0;
                }
        }
        else
        {
            lastattackframe = true;
            nextattack = Random.Range(0, 8);

            nextattack = TurokClosestSpot();

            attacking = true;
            if (dir == 2)
            {
                if (nextattack == 3 
                    || nextattack == 7)
                {
                    // With upperpos already 0, the turn branch runs next and sets up any side move
                    // once it is done.
                    turning = true;
                    turnframe = 0;
                    turncount = 0;
                    dir = 0;
                    if (upperpos != 0)
                    {
                        newupperpos = 0;
                        uppermove = true;
                        dir = 2;
                    }
                }
                else if (nextattack == 5
            || nextattack == 4
            || nextattack == 6)
                {
                    if (upperpos != 1)
                    {
                        uppermove = true;
                        newupperpos = 1;
                    }
                }
                else if(nextattack == 1
                    || nextattack == 2
                    || nextattack == 0)
                {
                    if (upperpos != -1)
                    {
                        uppermove = true;
                        newupperpos = -1;
                    }
                }
            }
            else if (dir == 0)
            {
                if (nextattack == 5
                    || nextattack == 1)
                {
                    turning = true;
                    turnframe = 0;
                    turncount = 0;
                    dir = 2;
                    if (upperpos != 0)
                    {
                        newupperpos = 0;
                        uppermove = true;
                        dir = 0;
                    }
                }
                else if (nextattack == 4
                    || nextattack == 2
                    || nextattack == 3)
                {
                    if (upperpos != 1)
                    {
                        uppermove = true;
                        newupperpos = 1;
                    }
                }
                else if(nextattack == 0
                    || nextattack == 6
                    || nextattack == 7)
                {
                    if (upperpos != -1)
                    {
                        uppermove = true;
                        newupperpos = -1;
                    }
                }
            }
            // Any move queued here gets one perch unit of rundist.
            if (uppermove)
            {
                rundist = upperspotdis;
            }
        }
        // flipX is reset every step; only the jumpdown branch sets it again, and the other perch
        // clips are chosen per side instead.
        drawsr.flipX = false;
        // A pending lastattackframe skips the draw update once, leaving the previous frame on
        // screen.
        if (lastattackframe)
        {
            lastattackframe = false;

        }
        else if (jumpdown)
        {
            bossrock.GetComponent<SpriteRenderer>().color = Color.white;
            if (flip)
            {
                drawsr.flipX = true;
            }
            else
            {
                drawsr.flipX = false;
            }
            drawa.runtimeAnimatorController = animations[21];
            drawa.Play("killerhonkerjumpstomp", 0, (framenum / 18) + 0.001f);
        }
        else if (turning && !uppermove)
        {
            bossrock.GetComponent<SpriteRenderer>().color = Color.white;
            drawa.runtimeAnimatorController = animations[6];
            // Turn clip of 9 frames, sampled without the 0.001 offset.
            drawa.Play("newkillerhonkerturn", 0, (framenum / 9));
        }
        else if (uppermove || lastuppermove)
        {
            bossrock.GetComponent<SpriteRenderer>().color = Global.invisible;
            lastuppermove = false;
            if (dir == 0)
            {
                drawa.runtimeAnimatorController = animations[19];
                drawa.Play("killerhonkeruppermove2", 0, (framenum / 16));
            }
            else
            {
                drawa.runtimeAnimatorController = animations[20];
                drawa.Play("killerhonkeruppermove1", 0, (framenum / 16));
            }
        }
        else if (attacking)
        {
            bossrock.GetComponent<SpriteRenderer>().color = Global.invisible;
            // Controller and clip follow the target spot, and for spots 0, 2, 4 and 6 also the
            // flip, each sampled over 8 or 9 frames.
            if (nextattack == 0)
            {
                if (!flip)
                {
                    drawa.runtimeAnimatorController = animations[9];
                    drawa.Play("killerhonkerupperlevelattacknew1", 0, (framenum / 8));
                }
                else
                {
                    drawa.runtimeAnimatorController = animations[15];
                    drawa.Play("killerhonkerupperlevelattacknew11", 0, (framenum / 8));
                }
            }
            else if (nextattack == 1)
            {
                drawa.runtimeAnimatorController = animations[7];
                drawa.Play("killerhonkerupperlevelattack22", 0, (framenum / 8));
            }
            else if (nextattack == 2)
            {
                if (!flip)
                {
                    drawa.runtimeAnimatorController = animations[14];
                    drawa.Play("killerhonkerupperlevelattacknew6", 0, (framenum / 9) + 0.001f);
                }
                else
                {
                    drawa.runtimeAnimatorController = animations[16];
                    drawa.Play("killerhonkerupperlevelattacknew33", 0, (framenum / 8) + 0.001f);
                }
            }
            else if (nextattack == 3)
            {
                drawa.runtimeAnimatorController = animations[13];
                drawa.Play("killerhonkerupperlevelattacknew5", 0, (framenum / 9) + 0.001f);
            }
            else if (nextattack == 4)
            {
                if (!flip)
                {
                    drawa.runtimeAnimatorController = animations[12];
                    drawa.Play("killerhonkerupperlevelattacknew4", 0, (framenum / 9) + 0.001f);
                }
                else
                {
                    drawa.runtimeAnimatorController = animations[17];
                    drawa.Play("killerhonkerupperlevelattacknew44", 0, (framenum / 9) + 0.001f);
                }
            }
            else if (nextattack == 5)
            {
                drawa.runtimeAnimatorController = animations[18];
                drawa.Play("killerhonkerupperlevelattacknew55", 0, (framenum / 9) + 0.001f);
            }
            else if (nextattack == 6)
            {
                if (!flip)
                {
                    drawa.runtimeAnimatorController = animations[11];
                    drawa.Play("killerhonkerupperlevelattacknew3", 0, (framenum / 9) + 0.001f);
                }
                else
                {
                    drawa.runtimeAnimatorController = animations[8];
                    drawa.Play("killerhonkerupperlevelattack66", 0, (framenum / 9) + 0.001f);
                }
            }
            else if (nextattack == 7)
            {
                drawa.runtimeAnimatorController = animations[10];
                drawa.Play("killerhonkerupperlevelattacknew2", 0, (framenum / 8));
            }
        }

        shadesr.sortingOrder = sr.sortingOrder - 10;
        shade.transform.position = form.position;
        // During a jumpdown only the drawn sprite rises by jumpheight; the transform and shadow
        // stay on the ground path.
        if (jumpdown)
        {
            draw.transform.position = new Vector3(form.position.x, form.position.y + jumpheight, form.position.z);
        }
        else
        {
            draw.transform.position = new Vector3(form.position.x, form.position.y, form.position.z);
        }
        // The perch sprite always draws 14 above the body's own order.
        drawsr.sortingOrder = sr.sortingOrder + 14;
    }

    /// <summary>
    /// Routes a battle step by battlephase. dead halts phase 0 but not phase 1. The hittime flash
    /// runs after the phase method.
    /// </summary>
    private void Battle()
    {
        if (battlephase == 0)
        {
            if (!dead)
            {
                Phase0();
            }
        }
        else if (battlephase == 1)
        {
            Phase1();
        }

        if (hittime > 0)
        {
            if (hittime > 1)
            {
                drawsr.color = Color.red;
            }
            else
            {
                drawsr.color = Color.white;
            }
            hittime--;
        }
    }


    /// <summary>
    /// Top-level order: a pause stops everything, then come waiting (idle), entercry, chasing and
    /// finally Battle. The first true flag wins, so entercry outranks a chase.
    /// </summary>
    private void FixedUpdate()
    {
        if (!Global.gamepaused)
        {
            if (waiting)
            {

            }
            else if (entercry)
            {
                EnterCry();
            }
            else if (chasing)
            {
                Chase();
            }
            else
            {
                Battle();
            }
        }

    }

    /// <summary>
    /// Shifts the transform in x and refreshes the cached X. The sorting order needs no change
    /// because it depends only on y.
    /// </summary>
    private void MoveX(float x)
    {
        form.position = new Vector3(form.position.x + x, form.position.y, form.position.z);
        X = form.position.x;
    }

    /// <summary>
    /// Shifts the transform in y, recomputes sortingOrder from the new y times -60, then caches Y.
    /// </summary>
    private void MoveY(float y)
    {
        form.position = new Vector3(form.position.x, form.position.y + y, form.position.z);
        sr.sortingOrder = (int)(form.position.y * -60);
        Y = form.position.y;
    }

    /// <summary>
    /// Moves the boss straight to (x, y), keeping z, then refreshes sortingOrder and the cached X
    /// and Y; it is used to snap onto spots and pin the boss on the perch.
    /// </summary>
    public void Setpos(float x, float y)
    {
        gameObject.transform.position = new Vector3(x, y, gameObject.transform.position.z);
        sr.sortingOrder = (int)(gameObject.transform.position.y * -60);
        Y = form.position.y;
        X = form.position.x;
    }

    /// <summary>
    /// The shadow and draw copies are separate objects made in Awake, so they are destroyed along
    /// with the boss.
    /// </summary>
    void OnDestroy()
    {
        Destroy(shade);
        Destroy(draw);
    }

    /// <summary>
    /// In the ground phase, except mid-fall, body contact calls getHit(-1, 0.2f) on Turok once its
    /// hittime has run out; during a chase Turok's hp is set to 1 first.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (battlephase == 0)
        {
            if (!fall && collision.gameObject.tag == "Turok")

            {
                Turok turok2 = collision.gameObject.GetComponent<Turok>();
                if (turok2.hittime <= 0)
                {
                    if (chasing)
                    {
                        // This writes to the Turok found in Awake, while getHit goes to the
                        // component on the colliding object.
                        turok.hp = 1;
                    }
                    turok2.getHit(-1, 0.2f);
                }
            }
        }
    }

    /// <summary>
    /// The same Turok contact rule for trigger overlaps; arrows also hurt the boss here.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (battlephase == 0)
        {
            if (!fall && collision.gameObject.tag == "Turok")

            {
                Turok turok2 = collision.gameObject.GetComponent<Turok>();
                if (turok2.hittime <= 0)
                {
                    if (chasing)
                    {
                        turok.hp = 1;
                    }
                    turok2.getHit(-1, 0.2f);
                }
            }
            // In the ground phase, outside a fall, arrows are marked hit and destroy, take
            // strength / 5 from hp in integer division (12 gives 2) and start a 30-step flash, but
            // they do not start a hit reaction.
            if (!fall && collision.gameObject.tag == "Arrow")

            {
                Arrow arrow = collision.gameObject.GetComponent<Arrow>();
                arrow.hit = true;
                arrow.destroy = true;
                hp -= arrow.strength / 5; //splash
                hittime = 30;
            }
        }
    }
}
