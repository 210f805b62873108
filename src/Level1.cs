/*
 * Drives level 1 from the tutorial into exploration. It sets up a second campsite when Turok first
 * comes near it and picks level 2 once Turok stays on the end trigger. Start reads Global progress
 * flags to open the tutorial wall, place Turok and Andar at campsite 2, unblock the climb and hide
 * the bone pile. Each unpaused FixedUpdate consumes one-shot flags from Turok (slowdown, shake,
 * climb start, jump down), shows the climb hint once, then steps the gamestate switch.
 */
using System.Collections.Generic;
using UnityEngine;

public class Level1 : MonoBehaviour
{
    /// <summary>
    /// Unknown values fall to the default case and become "explore"; the camp proximity check can
    /// switch this to "setupcamp" from any state.
    /// </summary>
    protected string gamestate;
    protected Turok turok;
    private Andar andar;
    private Camera cam;
    protected NewTutorial tutorial;
    protected CameraControl camerac;
    protected int slowcount;

    public SpeechBubble bubbleprefab;
    public SpeechBubble infobubbleprefab;
    public GameObject[] andarpositions;
    public GameObject beattutorialwall;

    public GameObject camp2top;
    public GameObject camp2bed;
    public CampMenu camp2menu;

    public Trigger endlevel;

    /// <summary>
    /// Cooldown in fixed ticks between Andar's wait lines; it is set to 600 when a line is shown
    /// and counts down on each unpaused tick.
    /// </summary>
    int illwaitcount;

    int textwait;


    /// <summary>
    /// Never read.
    /// </summary>
    float yratio = 0.625f;

    int waitcount;
    int endcount;
    /// <summary>
    /// Dialogue bubble for camp setup; infobubble is a separate bubble for control hints, so both
    /// can exist at the same time.
    /// </summary>
    SpeechBubble bubble;

    SpeechBubble infobubble;
    public Trigger firstclimb;
    public GameObject infoclimb;

    /// <summary>
    /// Collected once in Start; their level state is refreshed whenever Turok starts a climb or a
    /// jump down.
    /// </summary>
    JumpDown[] jumpspots;

    HUD hud;

    /// <summary>
    /// Makes the Global.andargone check run once, on the first FixedUpdate, whether or not the game
    /// is paused.
    /// </summary>
    bool andarcheck;

    Vector3 tpos;
    private Vector3 TPos(float x, float y, float z) { tpos.x = x; tpos.y = y; tpos.z = z; return tpos; }

    Vector2 tempv;
    private Vector2 TempV(float x, float y) { tempv.x = x; tempv.y = y; return tempv; }

    /// <summary>
    /// Fits a 16:9 viewport: narrower windows get bars at top and bottom, wider ones bars at the
    /// sides; for example, 4:3 yields the rect (0, 0.125, 1, 0.75).
    /// </summary>
    void Aspect()
    {
        cam = FindObjectOfType<Camera>();
        float targetaspect = 16.0f / 9.0f;
        float windowaspect = (float)Screen.width / (float)Screen.height;
        if (windowaspect < targetaspect)
        {
            float scaleheight = windowaspect / targetaspect;
            float diff = 1.0f - scaleheight;
            diff = diff / 2.0f;
            cam.rect = new Rect(0.0f, diff, 1.0f, scaleheight);
        }
        else if (targetaspect < windowaspect)
        {
            float scalewidth = targetaspect / windowaspect;
            float diff = 1.0f - scalewidth;
            diff /= 2.0f;
            cam.rect = new Rect(diff, 0, scalewidth, 1.0f);
        }
    }

    void Awake()
    {
        bubble = Instantiate(bubbleprefab);
        bubble.gameObject.SetActive(false);
        infobubble = Instantiate(infobubbleprefab);
        infobubble.Remove();
    }

    // Start is called before the first frame update
    void Start()
    {
        gamestate = "tutorial";

        jumpspots = FindObjectsOfType<JumpDown>();

        turok = FindObjectOfType<Turok>();
        andar = FindObjectOfType<Andar>();
        andar.andarpositions = andarpositions;
        camerac = FindObjectOfType<CameraControl>();
        tutorial = FindObjectOfType<NewTutorial>();
        andar.levelnum = 1;

        if (Global.beatlevel1tutorial)
        {
            // Once the tutorial is beaten, the wall's collider becomes a trigger so it no longer
            // blocks Turok, the same as when the "tutorial" state ends.
            beattutorialwall.GetComponent<PolygonCollider2D>().isTrigger = true;
            gamestate = "explore";
            andar.SetPosAndDir(andarpositions[0].transform.position.x, andarpositions[0].transform.position.y, 1);
            andar.followturok = true;
            tutorial.done = true;
        }
        else
        {
            // Turok's wake-up counter starts at -300 only on a first run.
            turok.wakeupcount = -300;
        }

        hud = FindObjectOfType<HUD>();
        hud.levelnum = 1;

        if (!Global.beatlevel1cavemen)
        {
            Global.voting = true;
        }

        for (int num = 0; num < andarpositions.Length; num++)
        {
            andarpositions[num].GetComponent<SpriteRenderer>().color = Global.invisible;
        }

        if (!Global.level1setupcampsite)
        {
            camp2top.gameObject.SetActive(false);
            camp2bed.gameObject.SetActive(false);
        }

        // Uses the same offsets as "waitfordark" uses when the camp is first set up, so loading at
        // campsite 2 matches the moment of setup.
        if (Global.level1campsite == 2)
        {
            turok.transform.position = TPos(camp2bed.transform.position.x + 2.0f, camp2bed.transform.position.y - 1.0f, 0);
            andar.SetPosAndDir(camp2bed.transform.position.x + 1.0f, camp2bed.transform.position.y - 2.0f, 1);
            andar.followturok = true;
            andar.andarposnum = 60;
        }


        if (Global.level1clearedclimb)
        {
            FindObjectOfType<ClimbBlocker>().UnBlock();
        }

        if (Global.bone1)
        {
            FindObjectOfType<BonePile>().gameObject.SetActive(false);
        }


        Aspect();
    }

    private void OnDestroy()
    {
        if (bubble != null)
        {
            Destroy(bubble.gameObject);
        }
        if (infobubble != null)
        {
            Destroy(infobubble.gameObject);
        }
    }

    void FixedUpdate()
    {
        if (!andarcheck)
        {
            andarcheck = true;
            if (Global.andargone)
            {
                andar.Remove();
            }
        }

        if (!Global.gamepaused)
        {
            if (illwaitcount > 0)
            {
                illwaitcount--;
            }

            // When SlowTime() is positive, time runs at 0.2 scale for two fixed ticks with a
            // matching shake; otherwise a pending shakecamera value is used once and cleared.
            int shotwiggletime = turok.SlowTime();
            if (shotwiggletime > 0)
            {
                Time.timeScale = 0.2f;
                slowcount = 2;
                camerac.Shake(shotwiggletime);
            }
            else
            {
                if (turok.shakecamera > 0)
                {
                    camerac.Shake(turok.shakecamera);
                    turok.shakecamera = 0;
                }
            }

            if (turok.startclimb)
            {
                // On a climb start, spots at Turok's climblevel or lower get SameLevel and higher
                // ones get LowerLevel. On a jump down the test is strict: with Turok at level 2, a
                // level-2 spot gets SameLevel after a climb but LowerLevel after a jump down. A
                // climb start wins if both flags are set, and each flag is cleared once used.
                for (int num = 0; num < jumpspots.Length; num++)
                {
                    if (jumpspots[num].climblevel <= turok.climblevel)
                    {
                        jumpspots[num].SameLevel();
                    }
                    else
                    {
                        jumpspots[num].LowerLevel();
                    }
                }
                turok.startclimb = false;
            }
            else if (turok.startjumpdown)
            {
                for (int num = 0; num < jumpspots.Length; num++)
                {
                    if (jumpspots[num].climblevel < turok.climblevel)
                    {
                        jumpspots[num].SameLevel();
                    }
                    else
                    {
                        jumpspots[num].LowerLevel();
                    }
                }
                turok.startjumpdown = false;
            }

            if (!Global.level1setupcampsite)
            {
                // Uses a Manhattan distance under 6 from camp2bed; Global.level1setupcampsite is
                // set at once so this fires a single time.
                if (Mathf.Abs(turok.X - camp2bed.transform.position.x) + Mathf.Abs(turok.Y - camp2bed.transform.position.y) < 6.0f)
                {
                    gamestate = "setupcamp";
                    Global.level1setupcampsite = true;
                }
            }


            //Slow Motion on Shots
            if (slowcount > 0)
            {
                slowcount--;
                if (slowcount <= 0)
                {
                    Time.timeScale = 1;
                }
            }

            // Restores timeScale to 1 if it was left changed while no slowdown is pending.
            if (slowcount <= 0 && Time.timeScale != 1)
            {
                Time.timeScale = 1;
            }

            // The climb hint shows when the firstclimb trigger is hit and no hint is on screen.
            // Once that bubble reports done, Global.firstclimb ends the check for good.
            if (!Global.firstclimb)
            {
                if (!infobubble.gameObject.activeSelf)
                {
                    if (firstclimb.turokhit)
                    {
                        infobubble.Add();
                        infobubble.SetPerson(infoclimb.gameObject);
                        infobubble.NewActualText("Y to climb");
                    }
                }
                else
                {
                    if (infobubble.done)
                    {
                        infobubble.Remove();
                        Global.firstclimb = true;
                    }
                }
            }

            switch (gamestate)
            {
                case "tutorial":
                    if (tutorial.done)
                    {
                        beattutorialwall.GetComponent<PolygonCollider2D>().isTrigger = true;
                        gamestate = "explore";
                        andar.followturok = true;
                    }
                    break;
                case "explore":

                    // Andar's flag is cleared every time, but his line only shows when the
                    // cooldown has run out and he has a bubble.
                    if(andar.illwaithere)
                    {
                        andar.illwaithere = false;
                        if (illwaitcount <= 0)
                        {
                            illwaitcount = 600;
                            if (andar.spbubble != null)
                            {
                                andar.spbubble.gameObject.SetActive(true);
                                andar.spbubble.SetPerson(andar.gameObject);
                                andar.spbubble.SetText(1, 21);
                            }
                        }

                    }

                    // endcount grows on each tick that turokhit is true; past 100, level 2 and its
                    // campsite 1 are chosen through Global.
                    if (endlevel.turokhit)
                    {
                        endcount++;
                        if (endcount > 100)
                        {
                            Global.gotolevel = 2;
                            Global.level2campsite = 1;
                        }
                    }



                    break;
                case "setupcamp":
                    // This state lasts one tick: it starts the camp line and freezes Turok.
                    bubble.gameObject.SetActive(true);
                    bubble.SetPerson(turok.gameObject);
                    bubble.NewActualText("Let us set up a camp here.");
                    turok.CantMove();
                    gamestate = "campt1";
                    break;
                case "campt1":
                    if (bubble.done)
                    {
                        bubble.Remove();
                        gamestate = "waitfordark";
                        turok.godark = true;
                    }
                    break;
                case "waitfordark":
                    waitcount++;
                    // Proceeds on a full fade (0.99) or after 101 ticks. The hint text depends on
                    // Global.gamepad, and level1campsite is set before Global.SavePoint.
                    if (hud.darkalpha >= 0.99f || waitcount > 100)
                    {
                        turok.Rest();
                        gamestate = "explore";
                        infobubble.Add();
                        infobubble.SetPerson(camp2top.gameObject);
                        if (Global.gamepad)
                        {
                            infobubble.NewActualText("Press A at camp to /enter camp menu");
                        }
                        else
                        {
                            infobubble.NewActualText("Press Space at camp to /enter camp menu");
                        }
                        waitcount = 0;
                        turok.CanMove();
                        Global.level1campsite = 2;
                        Global.SavePoint();
                        camp2top.gameObject.SetActive(true);
                        camp2bed.gameObject.SetActive(true);
                        turok.transform.position = TPos(camp2bed.transform.position.x + 2.0f, camp2bed.transform.position.y - 1.0f, 0);
                        turok.wakeup = true;
                        turok.wakeupcount = 0;
                        andar.SetPosAndDir(camp2bed.transform.position.x + 1.0f, camp2bed.transform.position.y - 2.0f, 1);
                        andar.followturok = true;
                        andar.andarposnum = 60;
                    }
                    break;
                default:
                    // Any state name not listed above ends up as "explore".
                    gamestate = "explore";
                    break;
            }
        }
    }
}
