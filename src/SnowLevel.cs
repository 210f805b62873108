/*
 * Runs a snowy mountain level as a state machine kept in the string gamestate and advanced once
 * per fixed step. Start reads saved Global flags to choose between the opening walk-in and a
 * restart at a saved campsite, and to decide which camps, tree, throwers and shortcut exist.
 * FixedUpdate first polls triggers and flags set by other objects (campsite distance, shortcut,
 * hit slowdown, climbing, level end, tree visibility, snowman fight music). It then runs one case
 * of the switch on gamestate. Dialogue states wait on the shared speech bubble's done flag, fade
 * states wait on HUD darkness or a step counter, and progress flags are written to Global before
 * Global.SavePoint is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class SnowLevel : MonoBehaviour
{
    /// <summary>
    /// Looked up once in Start and then used on every step by FixedUpdate, so the scene must
    /// contain a Turok, an Andar, a HUD and a CameraControl.
    /// </summary>
    private Turok turok;
    private Andar andar;
    public SpeechBubble bubbleprefab;
    public GameObject camp2;
    public GameObject camp1;
    public GameObject camp2bed;
    public GameObject camp1bed;
    public Trigger endlevel;
    public Trigger andarclimb;
    public Trigger lowtrigger;
    private SpeechBubble bubble;
    public BossGiantFlying bgf;
    private CameraControl camerac;
    /// <summary>
    /// The trigger checks at the top of FixedUpdate can overwrite this before the switch reads it.
    /// Start replaces "start" with "explore" when level 4 has been started before.
    /// </summary>
    private string gamestate = "start";
    /// <summary>
    /// Steps left before Time.timeScale goes back to 1 after a hit slowdown. It is set to 2 and
    /// counted down in FixedUpdate.
    /// </summary>
    private int slowcount;
    private JumpDown[] jumpspots;
    /// <summary>
    /// Step counter shared by waitfortitle and the three fade waits. Each of them resets it to 0
    /// when it finishes, except waitfordark2, which moves to done.
    /// </summary>
    private int count = 0;
    private HUD hud;
    private float yratio = 0.625f;
    /// <summary>
    /// Latches once the exit is reached, so the level-end check switches gamestate to darktoexit
    /// only once.
    /// </summary>
    private bool leveldone;
    public GameObject[] andarpositions;
    public Snowthrower[] throwers;
    private Camera cam;
    public GameObject bigtree;
    public GameObject balltracks;
    public GameObject treestump;
    public Trigger shortcut;
    public GameObject shortcutexit;
    /// <summary>
    /// Steps spent in the shortcut state. After 220 steps the characters are moved to shortcutexit.
    /// </summary>
    private int teletime;
    private Snowman[] snowmen;
    /// <summary>
    /// True while this script has asked for the fight song. The start request and the end request
    /// are therefore each sent once per fight.
    /// </summary>
    private bool sfehsong;

    /// <summary>
    /// Fills the reused tpos field. Vector3 is a struct, so the caller gets a copy and later calls
    /// do not change values already returned.
    /// </summary>
    private Vector3 TPos(float x, float y, float z)
    {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }

    private Vector2 TempV(float x, float y)
    {
        tempv.x = x;
        tempv.y = y;
        return tempv;
    }

    /// <summary>
    /// Fits the camera viewport to a centred 16:9 frame. On a 1024x768 screen, windowaspect is
    /// 1.333 and the height 0.75, so bars of 0.125 go at top and bottom. On 2560x1080, windowaspect
    /// is 2.370 and the width 0.75, so bars of 0.125 go left and right. An exact 16:9 screen leaves
    /// the rect unchanged.
    /// </summary>
    private void Aspect()
    {
        cam = FindObjectOfType<Camera>();
        // Storing the int screen sizes as floats makes w / h a real division. In ints, 1024 / 768
        // would give 1.
        float w = Screen.width;
        float h = Screen.height;
        float targetaspect = 16.0f / 9.0f;
        float windowaspect = w / h;

        if (windowaspect < targetaspect)
        {
            // Narrower than 16:9: keep the full width and shrink the height to scaleheight, split
            // evenly top and bottom.
            float scaleheight = windowaspect / targetaspect;
            float diff = 1.0f - scaleheight;
            diff /= 2.0f;
            cam.rect = new Rect(
                0.0f,
                diff,
                1.0f,
                scaleheight
            );
        }
        else if (targetaspect < windowaspect)
        {
            // Wider than 16:9: keep the full height and shrink the width to scalewidth, split evenly
            // left and right.
            float scalewidth = targetaspect / windowaspect;
            float diff = 1.0f - scalewidth;
            diff /= 2.0f;
            cam.rect = new Rect(
                diff,
                0.0f,
                scalewidth,
                1.0f
            );
        }
    }

    /// <summary>
    /// Runs before any Start, so the bubble exists, hidden, before a dialogue state shows it.
    /// </summary>
    private void Awake() 
    {
        bubble = Instantiate(bubbleprefab);
        bubble.gameObject.SetActive(false);
    }

    private void Start()
    {
        snowmen = FindObjectsOfType<Snowman>();
        jumpspots = FindObjectsOfType<JumpDown>();
        hud = FindObjectOfType<HUD>();
        turok = FindObjectOfType<Turok>();
        andar = FindObjectOfType<Andar>();
        camerac = FindObjectOfType<CameraControl>();
        andar.andarpositions = andarpositions;
        andar.levelnum = 4;
        // A level already started skips the opening. With level4campsite at 2, Turok stands 0.5
        // left of and 0.4 below camp2, faces dir 2, and the big tree is shown. Any other value
        // puts both characters below camp1 with the tree hidden.
        if (Global.startedlevel4)
        {
            gamestate = "explore";
            andar.followturok = true;
            if (Global.level4campsite == 2)
            {
                turok.transform.position = TPos(camp2.transform.position.x - .5f, camp2.transform.position.y - .4f, 0.0f);
                turok.dir = 2;
                andar.followturok = true;
                bigtree.gameObject.SetActive(true);
            }
            else
            {
                bigtree.gameObject.SetActive(false);
                turok.SetPosAndDir(camp1.transform.position.x + 2.1f, camp1.transform.position.y - 2.4f, 0);
                andar.SetPosAndDir(camp1.transform.position.x + 1.0f, camp1.transform.position.y - 4.0f, 0);
            }
        }
        else
        {
            // First visit: camp1 and its bed stay hidden until the opening fade ends in
            // godarkcamp.
            bigtree.gameObject.SetActive(false);
            camp1bed.gameObject.SetActive(false);
            camp1.gameObject.SetActive(false);
        }
        // camp2 appears only once the campsite is set up, either on an earlier visit or in
        // waitfordark.
        if (!Global.level4setupcampsite)
        {
            camp2bed.gameObject.SetActive(false);
            camp2.gameObject.SetActive(false);
        }
        // Needs a BonePile in the scene whenever Global.bone4 is set.
        if (Global.bone4)
            FindObjectOfType<BonePile>().gameObject.SetActive(false);
        Global.levelnum = 4;
        for (int i = 0; i < andarpositions.Length; i++)
            andarpositions[i].GetComponent<SpriteRenderer>().color = Global.invisible;
        Aspect();
        // The thrower section counts as passed: throwers are removed, the ball tracks are hidden
        // and the stump moves 0.7 on x and y. Otherwise the shortcut is disabled, so FixedUpdate
        // skips its shortcut check.
        if (Global.level4snowmenstart)
        {
            for (int i = 0; i < throwers.Length; i++)
                throwers[i].Remove();
            balltracks.gameObject.SetActive(false);
            treestump.transform.position = TPos(treestump.transform.position.x + .7f, treestump.transform.position.y + .7f, 0.0f);
        }
        else
        {
            shortcut.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        // Unity's overloaded != also treats a bubble that has already been destroyed as null.
        if (bubble != null)
            Destroy(bubble.gameObject);
    }

    /// <summary>
    /// Step limits below (160, 100, 220) count fixed steps. While Time.timeScale is 0.2, each step
    /// takes five times as long in real time. Nothing runs while the game is paused.
    /// </summary>
    private void FixedUpdate()
    {
        if (!Global.gamepaused)
        {
            if (!Global.level4setupcampsite)
            {
                // Uses Manhattan distance. Turok 3 across and 0.5 up from camp2 gives 3.5, which
                // is under 4 and starts setupcamp whatever gamestate held. The flag is set at
                // once, so this fires a single time.
                if (Mathf.Abs(turok.X - camp2.transform.position.x) + Mathf.Abs(turok.Y - camp2.transform.position.y) < 4f)
                {
                    gamestate = "setupcamp";
                    Global.level4setupcampsite = true;
                }
            }
            if (shortcut.gameObject.activeSelf)
                if (shortcut.turokhit && gamestate != "shortcut")
                {
                    turok.CantMove();
                    camerac.slowcam = true;
                    andar.followturok = false;
                    gamestate = "shortcut";
                    camerac.targetturok = false;
                    camerac.target = TPos(shortcutexit.transform.position.x + 3.0f, shortcutexit.transform.position.y + 2.0f, shortcutexit.transform.position.z);
                    shortcut.turokhit = false;
                }
            // A positive SlowTime result runs time at 0.2 for two steps and shakes the camera by
            // that amount. Otherwise a pending shakecamera request is played once and cleared.
            int shaketurok = turok.SlowTime();
            if (shaketurok > 0)
            {
                Time.timeScale = .2f;
                slowcount = 2;
                camerac.Shake(shaketurok);
            }
            else
            if (turok.shakecamera > 0)
            {
                camerac.Shake(turok.shakecamera);
                turok.shakecamera = 0;
            }
            if (turok.startclimb)
            {
                // With Turok at climb level 2, a spot at level 2 gets SameLevel after a climb but
                // LowerLevel after a jump down, because the jump-down test is strict. Each flag is
                // cleared so the update runs once.
                for (int i = 0; i < jumpspots.Length; i++)
                    if (jumpspots[i].climblevel <= turok.climblevel)
                        jumpspots[i].SameLevel();
                    else
                        jumpspots[i].LowerLevel();
                turok.startclimb = false;
            }
            else
            if (turok.startjumpdown)
            {
                for (int i = 0; i < jumpspots.Length; i++)
                    if (jumpspots[i].climblevel < turok.climblevel)
                        jumpspots[i].SameLevel();
                    else
                        jumpspots[i].LowerLevel();
                turok.startjumpdown = false;
            }
            if (!leveldone)
            {
                // Either the exit trigger or the flying boss's endlevel flag starts the exit fade.
                if (endlevel.turokhit || bgf.endlevel)
                {
                    gamestate = "darktoexit";
                    leveldone = true;
                }
            }
            // Only the first andarclimb hit ever starts Andar's line; the Global flag stops it
            // replaying after a reload.
            if (!Global.level4andarclimb)
                if (andarclimb.turokhit)
                {
                    gamestate = "turokwalktoandar";
                    turok.CantMove();
                    Global.level4andarclimb = true;
                }
            // Every andarclimb hit is consumed here and shows the big tree, while lowtrigger hides
            // it. Together the two triggers toggle the tree.
            if (andarclimb.turokhit)
            {
                andarclimb.turokhit = false;
                if (!bigtree.gameObject.activeSelf)
                {
                    bigtree.gameObject.SetActive(true);
                }
            }
            if (lowtrigger.turokhit)
            {
                lowtrigger.turokhit = false;
                if (bigtree.gameObject.activeSelf)
                {
                    bigtree.gameObject.SetActive(false);
                }
            }

            if (slowcount > 0)
            {
                slowcount--;
                if (slowcount <= 0)
                    Time.timeScale = 1.0f;
            }
            // Also restores a time scale other than 1 when no slowdown is counting.
            if (slowcount <= 0)
                if (Time.timeScale != 1.0f)
                    Time.timeScale = 1.0f;
            // Song -8 is requested while any live snowman is fighting and not waiting. It is ended
            // when none is, but only if -8 is still the current song.
            bool somesnowman = false;
            for (int i = 0; i < snowmen.Length; i++)
                if (snowmen[i].dead == false && snowmen[i].fight && !snowmen[i].waiting)
                    somesnowman = true;
            if (somesnowman && !sfehsong)
            {
                Global.songnum = -8;
                Global.playsong = true;
                sfehsong = true;
            }
            else
            if (!somesnowman && sfehsong)
            {
                if (Global.songnum == -8)
                    Global.endsong = true;
                sfehsong = false;
            }
            // One-shot states act and move on at once. Wait states hold until a bubble is done, a
            // counter passes its limit or the screen is dark.
            switch (gamestate)
            {
                case "turokwalktoandar":
                    // The dialogue therefore opens one step after the trigger fires.
                    gamestate = "andarclimb";
                    break;
                case "andarclimb":
                    bubble.gameObject.SetActive(true);
                    bubble.SetPerson(andar.gameObject);
                    bubble.NewActualText("What took you so long?");
                    gamestate = "ac1";
                    turok.CantMove();
                    break;
                case "ac1":
                    if (bubble.done)
                    {
                        bubble.Remove();
                        gamestate = "explore";
                        turok.CanMove();
                    }
                    break;
                // Opening: HUD hidden, Turok frozen and slowed, Andar walking in.
                case "start":
                    turok.SkipWakup();
                    hud.HideHUD();
                    turok.CantMove();
                    turok.slowwalk = true;
                    andar.walkingin = true;
                    gamestate = "waitfortitle";
                    break;
                case "waitfortitle":
                    count++;
                    // count must exceed 160, so Andar waits 161 steps before running to 4 right of
                    // and 2 below camp1.
                    if (count > 160)
                    {
                        count = 0;
                        andar.Runto(TempV(camp1.transform.position.x + 4f, camp1.transform.position.y - 2f));
                        gamestate = "walkin";
                    }
                    break;
                case "walkin":
                    // Called every step until turok.Walk returns true for the point 1 right of and
                    // 3 below camp1. Turok then turns to dir 6 and the first line appears.
                    if (turok.Walk(TempV(camp1.transform.position.x + 1f, camp1.transform.position.y - 3f)))
                    {
                        gamestate = "t1";
                        turok.SetPosAndDir(turok.X, turok.Y, 6);
                        bubble.gameObject.SetActive(true);
                        bubble.SetPerson(andar.gameObject);
                        bubble.NewActualText("Why are we climbing this /mountain?");
                    }
                    break;
                case "t1":
                    // t1 to t3 reuse one bubble. Each waits for done before setting the next line,
                    // so only one line shows at a time.
                    if (bubble.done)
                    {
                        bubble.SetPerson(turok.gameObject);
                        bubble.NewActualText("Up there we can see /further than from any /point in the valley!");
                        gamestate = "t2";
                    }
                    break;
                case "t2":
                    if (bubble.done)
                    {
                        bubble.SetPerson(turok.gameObject);
                        bubble.NewActualText("Maybe we will see a way /out of Lost Valley.");
                        gamestate = "t3";
                    }
                    break;
                case "t3":
                    if (bubble.done)
                    {
                        bubble.SetPerson(turok.gameObject);
                        bubble.NewActualText("Let us set up camp to /rest.");
                        gamestate = "t4";
                    }
                    break;
                case "t4":
                    if (bubble.done)
                    {
                        bubble.Remove();
                        turok.godark = true;
                        gamestate = "godarkcamp";
                    }
                    break;
                case "godarkcamp":
                    count++;
                    // Ends when darkness reaches 0.99 or after 101 steps, whichever comes first.
                    // startedlevel4 is set before SavePoint so that a reload skips the opening.
                    if (hud.darkalpha >= .99 || count > 100)
                    {
                        hud.ShowHUD();
                        gamestate = "camp1";
                        count = 0;
                        turok.CanMove();
                        turok.slowwalk = false;
                        andar.walkingin = false;
                        andar.followturok = true;
                        Global.startedlevel4 = true;
                        Global.SavePoint();
                        camp1.gameObject.SetActive(true);
                        camp1bed.gameObject.SetActive(true);
                    }
                    break;
                case "camp1":
                    // Idle; a trigger check above moves gamestate on.
                    break;
                case "setupcamp":
                    bubble.gameObject.SetActive(true);
                    bubble.SetPerson(turok.gameObject);
                    bubble.NewActualText("We must be getting close /to the top.");
                    turok.CantMove();
                    Global.level4setupcampsite = true;
                    // Marks the snowmen as beaten together with the campsite flag.
                    Global.beatlevel4snowmen = true;
                    gamestate = "campt1";
                    break;
                case "campt1":
                    if (bubble.done)
                    {
                        bubble.SetPerson(turok.gameObject);
                        bubble.NewActualText("Let us set up camp here.");
                        turok.CantMove();
                        gamestate = "campt2";
                    }
                    break;
                case "campt2":
                    if (bubble.done)
                    {
                        bubble.Remove();
                        gamestate = "waitfordark";
                        turok.godark = true;
                    }
                    break;
                case "waitfordark":
                    count++;
                    // Same fade wait as godarkcamp. level4campsite becomes 2 so Start puts Turok
                    // by camp2 next time, and camp2 is shown before saving.
                    if (hud.darkalpha >= .99 || count > 100)
                    {
                        turok.Rest();
                        count = 0;
                        gamestate = "explore";
                        count = 0;
                        turok.CanMove();
                        Global.level4campsite = 2;
                        camp2.gameObject.SetActive(true);
                        camp2bed.gameObject.SetActive(true);
                        Global.SavePoint();
                    }
                    break;
                case "darktoexit":
                    // Only starts the fade. waitfordark2 then sets gotolevel to 6 and moves to
                    // done, which has no case, so the switch does nothing afterwards.
                    gamestate = "waitfordark2";
                    turok.godark = true;
                    break;
                case "waitfordark2":
                    count++;
                    if (hud.darkalpha >= .99 || count > 100)
                    {
                        Global.gotolevel = 6;
                        gamestate = "done";
                    }
                    break;
                case "shortcut":
                    teletime++;
                    // Holds for 221 steps while the camera pans. It then places Turok at
                    // shortcutexit, puts Andar 0.2 left and 0.2 up, and resumes following from
                    // Andar position 11.
                    if (teletime > 220)
                    {
                        teletime = 0;
                        gamestate = "explore";
                        turok.SetPosAndDir(shortcutexit.transform.position.x, shortcutexit.transform.position.y, 0);
                        andar.SetPosAndDir(shortcutexit.transform.position.x - .2f, shortcutexit.transform.position.y + .2f, 0);
                        andar.followturok = true;
                        turok.CanMove();
                        andar.andarposnum = 11;
                        // The camera goes back to tracking Turok, and slowcam is cleared at the
                        // end of this block.
                        camerac.targetturok = true;
                        shortcut.turokhit = false;
                        if (!bigtree.gameObject.activeSelf)
                        {
                            bigtree.gameObject.SetActive(true);
                        }
                        camerac.slowcam = false;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Scratch vectors used by TPos and TempV.
    /// </summary>
    private Vector3 tpos;
    private Vector2 tempv;
}
