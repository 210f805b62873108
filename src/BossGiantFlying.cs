/*
 * Scripts the Giant Flying Honker encounter as a string-keyed state machine stepped in
 * FixedUpdate. OnTriggerEnter2D starts it once: it seals the entrance and exit, and Turok walks to
 * intropos while the honker plays its intro. The fight lasts until gfh.dead. After that the screen
 * fades, both characters are placed at lookoutspot for a three-line dialogue, and the level is
 * marked beaten and saved. The start flag guards the trigger, and Start presets it when the boss
 * has already been beaten, so the encounter cannot run again.
 */
using UnityEngine;

public class BossGiantFlying : MonoBehaviour
{
    private bool start;
    private HUD hud;
    private GiantFlyingHonker gfh;
    public GameObject entrance;
    public GameObject exit;
    private Turok turok;
    private Andar andar;
    private int waittime;
    public SpeechBubble bubbleprefab;
    private SpeechBubble bubble;
    public bool endlevel;
    public GameObject lookoutspot;
    public InvisibleWall[] invisiblewalls;
    public VersusScreen vsscreen;
    public GameObject intropos;
    private string gamestate = "wait";

    private void Awake()
    {
        bubble = Instantiate(bubbleprefab);
        // The bubble is hidden by deactivating it and shown again in "waitfortalk" with
        // SetActive(true).
        bubble.gameObject.SetActive(false);
    }

    private void Start()
    {
        hud = FindObjectOfType<HUD>();
        gfh = FindObjectOfType<GiantFlyingHonker>();
        andar = FindObjectOfType<Andar>();
        turok = FindObjectOfType<Turok>();
        if (Global.beatlevel4giantflying)
        {
            start = true;
        }
    }

    private void OnDestroy()
    {
        if (bubble != null)
        {
            Destroy(bubble.gameObject);
        }
    }

    private void FixedUpdate()
    {
        switch (gamestate)
        {
            case "introwalk":
                if (turok.Walk(intropos.transform.position))
                {
                    // The honker's own state is set to "start" only after Turok has reached
                    // intropos. "intro" then waits for gfh.introfly to clear.
                    gfh.gamestate = "start";
                    gamestate = "intro";
                }
                break;
            case "intro":
                if (!gfh.introfly)
                {
                    turok.CanMove();
                    gamestate = "fight";
                    vsscreen.gameObject.SetActive(true);
                    // Global.startedgiantflying persists across attempts, so the versus screen can
                    // be skipped from the second attempt on.
                    if (Global.startedgiantflying)
                    {
                        vsscreen.skippable = true;
                    }
                    else
                    {
                        Global.startedgiantflying = true;
                    }
                    Global.songnum = -3;
                    Global.playsong = true;
                }
                break;
            case "fight":
                // The boss HUD waits until the versus screen object is inactive. hud.inboss
                // prevents the call from repeating.
                if (!hud.inboss && !vsscreen.gameObject.activeSelf)
                {
                    hud.StartBoss();
                }
                if (gfh.dead)
                {
                    Global.endsong = true;
                    // Victory makes both door colliders triggers again but activates every
                    // invisible wall. The walls stay up until the dialogue in "t3" finishes.
                    entrance.GetComponent<PolygonCollider2D>().isTrigger = true;
                    exit.GetComponent<PolygonCollider2D>().isTrigger = true;
                    gamestate = "waitforend";
                    for (int i = 0; i < invisiblewalls.Length; i++)
                    {
                        invisiblewalls[i].active = true;
                    }
                }
                break;
            case "waitforend":
                // waittime counts 101 ticks and is reset to zero at each state change, because all
                // four waiting states share it.
                waittime++;
                if (waittime > 100)
                {
                    waittime = 0;
                    gamestate = "waitfordark";
                    turok.godark = true;
                }
                break;
            case "waitfordark":
                waittime++;
                // The scene moves on once the fade is nearly complete, or after 101 ticks, and
                // places Andar 1 unit right of and 1 unit below Turok at lookoutspot.
                if (hud.darkalpha >= 0.99 || waittime > 100)
                {
                    gamestate = "waitfortalk";
                    turok.CantMove();
                    waittime = 0;
                    turok.SetPosAndDir(lookoutspot.transform.position.x, lookoutspot.transform.position.y, 6);
                    andar.SetPosAndDir(lookoutspot.transform.position.x + 1f, lookoutspot.transform.position.y - 1f, 3);
                    andar.followturok = false;
                }
                break;
            case "waitfortalk":
                waittime++;
                if (waittime > 100)
                {
                    gamestate = "t1";
                    bubble.gameObject.SetActive(true);
                    bubble.SetPerson(andar.gameObject);
                    bubble.NewActualText("Look is that the way out /of Lost Valley!");
                }
                break;
            case "t1":
                if (bubble.done)
                {
                    bubble.SetPerson(andar.gameObject);
                    bubble.NewActualText("Past that volcano!");
                    gamestate = "t2";
                }
                break;
            case "t2":
                if (bubble.done)
                {
                    bubble.SetPerson(turok.gameObject);
                    bubble.NewActualText("Let us find out!");
                    gamestate = "t3";
                }
                break;
            case "t3":
                if (bubble.done)
                {
                    bubble.Remove();
                    // endlevel is public and only ever set here, after the last line. The beaten
                    // flag, achievement 4 and the save point are recorded together.
                    endlevel = true;
                    gamestate = "done";
                    Global.beatlevel4giantflying = true;
                    Global.Achievement(4);
                    Global.SavePoint();
                    for (int i = 0; i < invisiblewalls.Length; i++)
                    {
                        invisiblewalls[i].active = false;
                    }
                }
                break;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Turok" && !start)
        {
            start = true;
            // snowjumper is set on the Turok component of the colliding object, while the other
            // calls use the instance found in Start.
            Turok hitTurok = collision.gameObject.GetComponent<Turok>();
            hitTurok.snowjumper = true;
            entrance.GetComponent<PolygonCollider2D>().isTrigger = false;
            exit.GetComponent<PolygonCollider2D>().isTrigger = false;
            turok.CantMove();
            gamestate = "introwalk";
        }
    }
}
