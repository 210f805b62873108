/*
 * Runs level 6 as a whole. On a first visit it plays an intro in which Turok and Andar walk to
 * camp1, talk, and the screen fades before free exploration begins. On later loads, Start reads
 * Global flags to place both characters at camp1 or camp2 and skips the intro. Each unpaused
 * FixedUpdate steers the bloom soft knee from the lava triggers, applies slowdown and camera shake
 * taken from Turok, and steps the intro state machine.
 */
using System.Collections.Generic;
using UnityEngine;

public class LavaLevel : MonoBehaviour
{
    Turok turok;
    Andar andar;

    /// <summary>
    /// Start replaces this with "explore" on any load after the intro; "explore" falls to the
    /// default case.
    /// </summary>
    private string gamestate = "start";
    public GameObject camp1;
    public GameObject foodstring;
    public SpeechBubble bubbleprefab;
    int count;
    SpeechBubble bubble;
    CameraControl camerac;
    HUD hud;
    public GameObject camp2;
    public GameObject[] andarpositions;
    int slowcount;
    Camera cam;
    public Trigger lavatrigger1;
    public Trigger lavatrigger2;
    public Trigger nolavatrigger1;
    public Trigger nolavatrigger2;
    public UnityEngine.Rendering.PostProcessing.PostProcessVolume ppv;
    UnityEngine.Rendering.PostProcessing.PostProcessProfile ppp;
    UnityEngine.Rendering.PostProcessing.Bloom bloom;
    UnityEngine.Rendering.PostProcessing.FloatParameter softknee;
    /// <summary>
    /// Set by lavatrigger1/2, cleared by nolavatrigger1/2, and preset when Turok spawns at campsite
    /// 2.
    /// </summary>
    bool lavalight;

    Vector3 tpos;
    private Vector3 TPos(float x, float y, float z) { tpos.x = x; tpos.y = y; tpos.z = z; return tpos; }
    Vector2 tempv;
    private Vector2 TempV(float x, float y) { tempv.x = x; tempv.y = y; return tempv; }

    /// <summary>
    /// Fits a 16:9 viewport inside the window. A 4:3 window (1.333) gives scaleheight 0.75 with
    /// bars of 0.125 at top and bottom; a 2.333 window gives a centred width of 0.762 with 0.119 on
    /// each side. An exact 16:9 window leaves cam.rect untouched.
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
        Global.levelnum = 6;

        bubble = Instantiate(bubbleprefab);
        // The bubble is hidden with SetActive(false) rather than Remove(); "walkin" activates it
        // before the first line.
        bubble.gameObject.SetActive(false);
    }

    // Start is called before the first frame update
    void Start()
    {
        Global.levelnum = 6;

        hud = FindObjectOfType<HUD>();
        turok = FindObjectOfType<Turok>();
        turok.lava = true;
        andar = FindObjectOfType<Andar>();
        camerac = FindObjectOfType<CameraControl>();

        // The intro runs until Global.startedlevel6 is set at its end, and camp1 and the food
        // string stay hidden until then.
        if (!Global.startedlevel6)
        {
            camp1.gameObject.SetActive(false);
            foodstring.gameObject.SetActive(false);
        }
        else
        {
            gamestate = "explore";
            andar.followturok = true;
            // camp2 appears only once the lava crossing has reached its camp step.
            if (!Global.level6setupcamp)
            {
                camp2.gameObject.SetActive(false);

            }

            if(Global.level6campsite == 2)
            {
                turok.SetPosAndDir(camp2.transform.position.x - 2.0f, camp2.transform.position.y - 1.4f, 2);
                andar.SetPosAndDir(camp2.transform.position.x - 1.0f, camp2.transform.position.y + 1.0f, 0);
                lavalight = true;
            }
            else
            {
                turok.SetPosAndDir(camp1.transform.position.x + 1.7f, camp1.transform.position.y - 1.3f, 0);
                if (!Global.level6startedlava)
                {
                    andar.SetPosAndDir(camp1.transform.position.x - 1.0f, camp1.transform.position.y - 2.0f, 0);
                }
                else
                {
                    // After the crossing has started, Andar does not follow and is left where the
                    // lava sequence places him.
                    andar.followturok = false;
                }
            }
        }
        andar.andarpositions = andarpositions;
        andar.levelnum = 6;

        if (Global.bone6)
        {
            FindObjectOfType<BonePile>().gameObject.SetActive(false);
        }

        for (int num = 0; num < andarpositions.Length; num++)
        {
            // The waypoints stay in the scene for Andar but are drawn with Global.invisible.
            andarpositions[num].GetComponent<SpriteRenderer>().color = Global.invisible;
        }

        Aspect();

        ppp = ppv.profile;
        bloom = ppp.GetSetting<UnityEngine.Rendering.PostProcessing.Bloom>();
        // softknee mirrors the current bloom soft knee so LavaLighting can step it and write it
        // back.
        softknee = new UnityEngine.Rendering.PostProcessing.FloatParameter();
        softknee.value = bloom.softKnee.value;
    }

    private void OnDestroy()
    {
        if (bubble != null)
        {
            Destroy(bubble.gameObject);
        }
    }

    void LavaLighting()
    {
        // Trigger hit flags are cleared here once read. The no-lava check runs second, so it wins
        // if both kinds fire in the same tick.
        if (lavatrigger1.turokhit || lavatrigger2.turokhit)
        {
            lavatrigger1.turokhit = false;
            lavatrigger2.turokhit = false;
            lavalight = true;
        }

        if(nolavatrigger1.turokhit || nolavatrigger2.turokhit)
        {
            nolavatrigger2.turokhit = false;
            nolavatrigger1.turokhit = false;
            lavalight = false;
        }

        // The soft knee moves 0.005 per tick between 0.5 and 1.0, so a full swing takes about 100
        // fixed ticks.
        if(lavalight)
        {
            if(softknee.value < 1.0f)
            {
                softknee.value += 0.005f;
                bloom.softKnee.value = softknee.value;
            }
        }
        else
        {
            if(softknee.value > 0.5f)
            {
                softknee.value -= 0.005f;
                bloom.softKnee.value = softknee.value;
            }
        }

    }

    void FixedUpdate()
    {
        if (!Global.gamepaused)
        {
            LavaLighting();
            // A positive SlowTime() drops timeScale to 0.2 for two fixed ticks and shakes the
            // camera by that amount. Otherwise, a pending shakecamera value is used once and
            // cleared.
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

            if (slowcount > 0)
            {
                slowcount--;
                if (slowcount <= 0)
                {
                    Time.timeScale = 1;
                }
            }

            // Restores normal speed if timeScale was left changed while no slowdown is pending.
            if (slowcount <= 0 && Time.timeScale != 1)
            {
                Time.timeScale = 1;
            }

            switch (gamestate)
            {
                default:
                    break;
                // This state lasts one tick: it hides the HUD, freezes Turok, sends Andar ahead
                // and fixes the camera on camp1.
                case "start":
                    turok.SkipWakup();
                    hud.HideHUD();
                    turok.CantMove();
                    andar.Runto(TempV(camp1.transform.position.x - 4.0f, camp1.transform.position.y - 2.0f));
                    gamestate = "walkin";
                    turok.slowwalk = true;
                    andar.walkingin = true;
                    camerac.target = camp1.transform.position;
                    camerac.targetturok = false;

                    break;
                case "walkin":
                    if (turok.Walk(TempV(camp1.transform.position.x - 3.0f, camp1.transform.position.y - 3.0f)))
                    {
                        //Andar and Turok talk bubble
                        gamestate = "t1";
                        bubble.gameObject.SetActive(true);
                        bubble.SetPerson(turok.gameObject);
                        bubble.NewActualText("We are getting close to the /volcano.");
                    }
                    break;
                case "t1":
                    if (bubble.done)
                    {
                        bubble.SetPerson(turok.gameObject);
                        bubble.NewActualText("For the moment we can rest /here and cook our food /without a fire.");
                        gamestate = "t2";
                    }
                    break;
                case "t2":
                    if (bubble.done)
                    {
                        bubble.Remove();
                        turok.godark = true;
                        gamestate = "godarkcamp";
                    }
                    break;
                case "godarkcamp":
                    count++;
                    // The fade wait ends at 0.99 dark alpha or after 101 ticks. Both characters
                    // are then placed at the same camp1 offsets that Start uses on a reload.
                    if (hud.darkalpha >= 0.99f || count > 100)
                    {
                        hud.ShowHUD();
                        camerac.targetturok = true;
                        turok.SetPosAndDir(camp1.transform.position.x + 1.7f, camp1.transform.position.y - 1.3f, 0);
                        andar.SetPosAndDir(camp1.transform.position.x - 1.0f, camp1.transform.position.y - 2.0f, 0);
                        turok.wakeup = true;
                        turok.slowwalk = false;
                        andar.walkingin = false;
                        gamestate = "explore";
                        count = 0;
                        turok.CanMove();
                        andar.followturok = true;
                        // Set before Global.SavePoint so Start skips the intro on a reload.
                        Global.startedlevel6 = true;
                        camp1.gameObject.SetActive(true);
                        Global.SavePoint();
                        foodstring.gameObject.SetActive(true);
                    }
                    break;
            }


        }
    }
}
