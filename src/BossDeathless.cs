/*
 * Runs the Deathless honker boss encounter as a string-keyed state machine that advances once per
 * FixedUpdate, from the entry cutscene through the fight to the escape ending and credits. Start
 * picks the entry state from Global flags, and OnTriggerEnter2D begins the cutscene when the
 * object tagged "Turok" enters: the "first" path plays the longer first-visit dialogue, the "wait"
 * path a short walk-in. Both paths end in StartFight, which seals the arena. During "fight" the
 * geyser groups fire on a random timer until deathless.hp reaches zero, then the arena reopens and
 * a victory dialogue runs. Reaching endtrigger starts the closing dialogue, fade and credits. A
 * single SpeechBubble instance is shared by every line of dialogue and is shown and hidden with
 * Add and Remove.
 */
using UnityEngine;

public class BossDeathless : MonoBehaviour
{
    public GameObject door;
    public GameObject door2;
    private Turok turok;
    private Deathless deathless;
    public GeyserHole[] geyserholes;
    private HUD hud;
    private int geysertimer;
    public InvisibleWall invisiblewall;
    public InvisibleWall invisiblewall2;
    private Andar andar;
    private int count;
    public SpeechBubble bubbleprefab;
    private SpeechBubble bubble;
    private CameraControl cam;
    public GameObject campos;
    private int waitcount;
    public GameObject endpos;
    public GameObject exitpos;
    public VersusScreen vsscreen;
    public GameObject walkpos;
    private int walkcount;
    public Trigger endtrigger;
    private Vector2 tempv;
    /// <summary>
    /// "wait" is the state for a player who has already seen this boss; Start switches it to
    /// "first" or "waitforend" from the Global flags.
    /// </summary>
    private string gamestate = "wait";
    /// <summary>
    /// Starts at -1 so the first random group can never count as a repeat.
    /// </summary>
    private int lastgeysergroup = -1;

    private void Awake()
    {
        // The bubble is created once and hidden at once, so later states only need Add, SetPerson
        // and NewActualText. OnDestroy removes it, because it is instantiated without a parent and
        // would otherwise outlive this object.
        bubble = Instantiate(bubbleprefab);
        bubble.Remove();
    }

    private void Start()
    {
        turok = FindObjectOfType<Turok>();
        andar = FindObjectOfType<Andar>();
        deathless = FindObjectOfType<Deathless>();
        cam = FindObjectOfType<CameraControl>();
        hud = FindObjectOfType<HUD>();
        // The second check runs after the first and wins. Once the boss has been beaten, the fight
        // is skipped entirely: the boss is removed and door2's collider becomes a trigger so the
        // player can pass through.
        if (!Global.level6seedeathless)
        {
            gamestate = "first";
        }
        if (Global.beatlevel6deathless)
        {
            gamestate = "waitforend";
            deathless.Remove();
            door2.GetComponent<PolygonCollider2D>().isTrigger = true;
        }
    }

    private void OnDestroy()
    {
        if (bubble != null)
        {
            Destroy(bubble.gameObject);
        }
    }

    private void StartFight()
    {
        // Seals the arena: both invisible walls go up and both door colliders stop being triggers
        // and block movement. Every geyser gets one initial burst. Andar is placed in battle mode
        // centred on campos with battlesize 2.5.
        invisiblewall.active = true;
        invisiblewall2.active = true;
        door.GetComponent<PolygonCollider2D>().isTrigger = false;
        door2.GetComponent<PolygonCollider2D>().isTrigger = false;
        for (int i = 0; i < geyserholes.Length; i++)
        {
            geyserholes[i].startwater = true;
        }
        cam.targetturok = true;
        andar.battlemidx = campos.transform.position.x;
        andar.battlemidy = campos.transform.position.y;
        andar.battlemode = true;
        andar.followturok = false;
        andar.dontattack = false;
        andar.battlesize = 2.5f;
    }

    private void FixedUpdate()
    {
        // While paused no state advances, so every tick counter below also freezes.
        if (Global.gamepaused)
        {
            return;
        }

        switch (gamestate)
        {
            case "firstwalkin":
                // Walk is called every tick until it reports arrival at this object's position.
                // Andar is then sent 2 units to the left of it and the first line of dialogue
                // opens.
                if (turok.Walk(transform.position))
                {
                    andar.followturok = false;
                    andar.dontattack = true;
                    tempv.x = transform.position.x - 2f;
                    tempv.y = transform.position.y;
                    andar.Runto(tempv);
                    gamestate = "t1";
                    bubble.Add();
                    bubble.SetPerson(andar.gameObject);
                    bubble.NewActualText("I have never seen a /honker like this before.");
                }
                break;
            case "t1":
                if (bubble.done)
                {
                    bubble.SetPerson(andar.gameObject);
                    bubble.NewActualText("This honker is all that /stands between us and /a way out of the Lost /Valley.");
                    gamestate = "t11";
                }
                break;
            case "t11":
                if (bubble.done)
                {
                    // shootbow is set again in "waitforandar" once Andar has stopped running. The
                    // line here only covers the case where he has already arrived.
                    andar.shootbow = true;
                    bubble.Remove();
                    gamestate = "waitforandar";
                }
                break;
            case "waitforandar":
                if (!andar.runningto)
                {
                    andar.shootbow = true;
                    gamestate = "waitforarrow";
                }
                break;
            case "waitforarrow":
                // count starts at 0 on this path, so the next line appears on the 121st tick after
                // Andar stops.
                count++;
                if (count > 120)
                {
                    bubble.Add();
                    bubble.SetPerson(turok.gameObject);
                    bubble.NewActualText("Our arrows bounce right /off!");
                    gamestate = "t2";
                }
                break;
            case "t2":
                if (bubble.done)
                {
                    bubble.Add();
                    bubble.SetPerson(andar.gameObject);
                    bubble.NewActualText("And the honker is /unharmed!");
                    gamestate = "t3";
                }
                break;
            case "t3":
                if (bubble.done)
                {
                    // Song -6 starts and the versus screen appears. The boss only gets its "start"
                    // state here, after Turok has regained control.
                    Global.songnum = -6;
                    Global.playsong = true;
                    vsscreen.gameObject.SetActive(true);
                    bubble.Remove();
                    gamestate = "fight";
                    turok.CanMove();
                    deathless.gamestate = "start";
                    StartFight();
                }
                break;
            case "walkin":
                if (turok.Walk(transform.position))
                {
                    andar.followturok = false;
                    tempv.x = transform.position.x - 2f;
                    tempv.y = transform.position.y;
                    andar.Runto(tempv);
                    gamestate = "w4a";
                }
                break;
            case "w4a":
                count++;
                // The short path waits 101 ticks after Andar is dispatched, then starts the same
                // fight setup as "t3", without dialogue.
                if (count > 100)
                {
                    Global.songnum = -6;
                    Global.playsong = true;
                    gamestate = "fight";
                    turok.CanMove();
                    deathless.gamestate = "start";
                    vsscreen.gameObject.SetActive(true);
                    StartFight();
                }
                break;
            case "fight":
                // The boss HUD is held back while the versus screen object is active. hud.inboss
                // stops the call from repeating on later ticks.
                if (!hud.inboss && !vsscreen.gameObject.activeSelf)
                {
                    hud.StartBoss();
                }
                // This block runs only until the boss has been seen. The hint appears the first
                // tick deathless.covered is false, and closing it sets level6seedeathless, which
                // ends the block for good.
                if (!Global.level6seedeathless)
                {
                    if (!deathless.covered && !bubble.gameObject.activeSelf)
                    {
                        bubble.Add();
                        bubble.SetPerson(turok.gameObject);
                        bubble.NewActualText("The water removed the /protective coating");
                    }
                    if (bubble.gameObject.activeSelf && bubble.done)
                    {
                        bubble.Remove();
                        Global.level6seedeathless = true;
                    }
                }
                geysertimer++;
                // The timer resets to a random value from -300 to -1, so after the first burst
                // (251 ticks) the gap between bursts is 252 to 551 ticks.
                if (geysertimer > 250)
                {
                    geysertimer = Random.Range(-300, 0);
                    int group = Random.Range(0, 4);
                    // A repeat of the previous group is bumped to the next one, and 4 wraps to 0,
                    // so the same group never fires twice in a row. Example: last 3, roll 3,
                    // bumped to 4, wrapped to 0.
                    if (group == lastgeysergroup)
                    {
                        group++;
                    }
                    if (group > 3)
                    {
                        group = 0;
                    }
                    lastgeysergroup = group;
                    // Each group fires four consecutive holes starting at group*4, wrapping past
                    // the end of the array. Example with 10 holes: group 2 fires 8, 9, 0, 1. If
                    // the start index is out of range, that iteration only resets hole to 0 and
                    // the remaining iterations fire from hole 0.
                    int hole = group * 4;
                    for (int i = 0; i < 4; i++)
                    {
                        if (hole >= 0 && hole < geyserholes.Length)
                        {
                            geyserholes[hole].startwater = true;
                            hole++;
                            if (hole >= geyserholes.Length)
                            {
                                hole = 0;
                            }
                        }
                        else
                        {
                            hole = 0;
                        }
                    }
                }
                // This check runs on the same tick as the geysers. count is cleared here because
                // "fightover" reuses it.
                if (deathless.hp <= 0)
                {
                    Global.endsong = true;
                    gamestate = "fightover";
                    count = 0;
                    andar.battlemode = false;
                }
                break;
            case "fightover":
                count++;
                // After 451 ticks the arena reopens: the door colliders become triggers again, the
                // walls drop, Turok is frozen and Andar runs to him.
                if (count > 450)
                {
                    andar.Runto(turok.transform.position);
                    turok.CantMove();
                    andar.followturok = false;
                    andar.dontattack = false;
                    door.GetComponent<PolygonCollider2D>().isTrigger = true;
                    door2.GetComponent<PolygonCollider2D>().isTrigger = true;
                    invisiblewall.active = false;
                    invisiblewall2.active = false;
                    gamestate = "wonwalk";
                }
                break;
            case "wonwalk":
                // Lasts one tick and only opens the victory bubble.
                gamestate = "wontalk";
                bubble.Add();
                bubble.SetPerson(andar.gameObject);
                bubble.NewActualText("The Deathless Honker/is dead!");
                break;
            case "wontalk":
                if (bubble.done)
                {
                    bubble.SetPerson(turok.gameObject);
                    bubble.NewActualText("Now there is nothing/stopping us from escaping/Lost Valley!");
                    gamestate = "wontalk2";
                }
                break;
            case "wontalk2":
                if (bubble.done)
                {
                    bubble.Remove();
                    turok.CanMove();
                    turok.slowwalk = false;
                    andar.walkingin = false;
                    gamestate = "waitforend";
                    hud.bossFinish();
                    andar.followturok = true;
                    // Set only after the dialogue has finished, so a later load of the level
                    // starts at "waitforend" with the boss removed.
                    Global.beatlevel6deathless = true;
                }
                break;
            case "waitforend":
                // endtrigger.turokhit is polled every tick. Andar's target is offset 1 unit left
                // of endpos and 1 unit above it.
                if (endtrigger.turokhit)
                {
                    gamestate = "walktoend";
                    waitcount = 0;
                    turok.CantMove();
                    turok.slowwalk = true;
                    andar.followturok = false;
                    andar.dontattack = false;
                    tempv.x = endpos.transform.position.x - 1f;
                    tempv.y = endpos.transform.position.y + 1f;
                    andar.Runto(tempv);
                }
                break;
            case "walktoend":
                waitcount++;
                // The state advances when both characters have arrived, or after 401 ticks
                // whatever their position. Because of short-circuiting, andar.runningto is checked
                // only once Walk reports arrival.
                if ((turok.Walk(endpos.transform.position) && !andar.runningto) || waitcount > 400)
                {
                    gamestate = "endtalk";
                    andar.walkingin = true;
                }
                break;
            case "waitfordark":
                waitcount++;
                // Proceeds once the HUD has faded almost fully dark, or after 101 ticks. Both
                // characters are then snapped to endpos with the same offset used in "waitforend",
                // and the direction values 6 and 3 are passed through as given.
                if (hud.darkalpha >= 0.99 || waitcount > 100)
                {
                    hud.bossFinish();
                    hud.HideHUD();
                    turok.SetPosAndDir(endpos.transform.position.x, endpos.transform.position.y, 6);
                    andar.SetPosAndDir(endpos.transform.position.x - 1f, endpos.transform.position.y + 1f, 3);
                    turok.CantMove();
                    andar.followturok = false;
                    andar.dontattack = false;
                    gamestate = "endtalk";
                }
                break;
            case "endtalk":
                // Lasts one tick and only opens the closing dialogue.
                bubble.Add();
                bubble.SetPerson(turok.gameObject);
                bubble.NewActualText("This must be the /way out of Lost Valley!");
                gamestate = "endt1";
                break;
            case "endt1":
                if (bubble.done)
                {
                    bubble.SetPerson(andar.gameObject);
                    bubble.NewActualText("We can finally go home.");
                    gamestate = "endt2";
                }
                break;
            case "endt2":
                if (bubble.done)
                {
                    bubble.Remove();
                    gamestate = "end";
                    turok.slowwalk = true;
                    count = 0;
                    andar.walkingin = false;
                    andar.Runto(exitpos.transform.position);
                }
                break;
            case "end":
                count++;
                // Turok starts walking toward the exit only from tick 61, after Andar has set off.
                // At tick 121 the fade begins.
                if (count > 60)
                {
                    turok.Walk(exitpos.transform.position);
                }
                if (count > 120)
                {
                    turok.godark = true;
                    gamestate = "enddark";
                    waitcount = 0;
                }
                break;
            case "enddark":
                waitcount++;
                // The 100-tick limit moves on to the credits even if the fade never reaches 0.99.
                if (hud.darkalpha >= 0.99 || waitcount > 100)
                {
                    gamestate = "gotocredits";
                }
                break;
            case "gotocredits":
                // The state never changes here, so these calls repeat on every tick while this
                // object remains in this state. Achievement 6 is added only on difficulty level 3.
                Global.Achievement(5);
                if (Global.difficultylevel == 3)
                {
                    Global.Achievement(6);
                }
                Global.gamecredits = true;
                Global.gotocredits = true;
                break;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only "wait" and "first" react to the trigger, so later states ignore re-entry. Both
        // routes freeze Turok, stop Andar from attacking and point the camera 3 units above
        // campos.
        if (gamestate == "wait")
        {
            if (collision.gameObject.tag == "Turok")
            {
                gamestate = "walkin";
                turok.CantMove();
                andar.dontattack = true;
                cam.targetturok = false;
                tempv.x = campos.transform.position.x;
                tempv.y = campos.transform.position.y + 3f;
                cam.target = tempv;
            }
        }
        else if (gamestate == "first" && collision.gameObject.tag == "Turok")
        {
            gamestate = "firstwalkin";
            turok.CantMove();
            cam.targetturok = false;
            tempv.x = campos.transform.position.x;
            tempv.y = campos.transform.position.y + 3f;
            cam.target = tempv;
            andar.dontattack = true;
        }
    }
}
