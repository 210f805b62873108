/*
 * Runs the bear cave encounter as a state machine keyed by a string. It advances once per
 * FixedUpdate while the game is not paused. Turok touching this object's trigger moves it from
 * "out" to "start", which places the bear and then either jumps straight to battle or plays a
 * short speech-bubble exchange first. During "battle", walking out through the exit trigger sends
 * the bear away to heal, and re-entering resumes the fight. A dead bear leads through a fade to
 * dark, after which Turok is teleported, given bear armor and the bow, and the game is saved.
 * Global flags carry this progress across loads.
 */
using System.Collections.Generic;
using UnityEngine;

public class BearCave : MonoBehaviour
{
    /// <summary>
    /// Current step of the encounter. FixedUpdate switches on it and the trigger sets it; a value
    /// with no matching case ("out", "done") makes each step do nothing.
    /// </summary>
    protected string gamestate;

    protected Turok turok;

    /// <summary>
    /// Set once Turok first enters the trigger, or at Start if the bear is already beaten. After
    /// that the trigger only handles re-entry while in "beargone".
    /// </summary>
    public bool start;

    public bool done;

    public Trigger exittrigger;

    public Bear bear;

    protected int count;

    /// <summary>
    /// This object's position, cached at Start; the bear is always placed at a fixed offset from
    /// it.
    /// </summary>
    protected float X, Y;

    public GameObject telespot;

    HUD hud;

    ArmorMaker armormaker;

    /// <summary>
    /// Steps spent in "waitfordark"; past 100 the teleport happens even if the fade has not reached
    /// full darkness.
    /// </summary>
    int waitcount;

    Andar andar;

    public GameObject walkpos;

    public GameObject healthbar;
    public GameObject healthbarbear;

    SpeechBubble bubble;
    public SpeechBubble bubbleprefab;

    public GameObject door;
    public VersusScreen vsscreen;

    /// <summary>
    /// Steps counted after the bear dies, so 151 fixed steps pass before the fade starts.
    /// </summary>
    int deadcount;

    /// <summary>
    /// Reused scratch vector for building positions, to avoid allocating a new one each step.
    /// </summary>
    Vector3 tpos;

    private void Awake()
    {
        // Created here and hidden so that it exists before any state shows text; OnDestroy
        // destroys it because it is a separate instantiated object.
        bubble = SpeechBubble.Instantiate(bubbleprefab);
        bubble.gameObject.SetActive(false);
    }

    // Start is called before the first frame update
    void Start()
    {
        gamestate = "out";
        turok = FindObjectOfType<Turok>();
        andar = FindObjectOfType<Andar>();
        if (turok == null)
        {
            Debug.Log("tutorial can't find Turok");
        }
        hud = FindObjectOfType<HUD>();
        X = transform.position.x;
        Y = transform.position.y;
        // On a load where the bear is already beaten, the state goes straight to "done" and start
        // is set, so the trigger never restarts the fight.
        if (Global.beatlevel1bear)
        {
            gamestate = "done";
            start = true;
            bear.Remove();
        }
        else
        {
            // Parks the bear at (X + 0.43, Y - 0.2) and pauses it until the battle begins; for
            // example, a cave at (10, 5) puts the bear at (10.43, 4.8).
            tpos.x = X + 0.43f;
            tpos.y = Y - 0.2f;
            tpos.z = 0;
            bear.transform.position = tpos;
            bear.paused = true;
        }
        armormaker = FindObjectOfType<ArmorMaker>();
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
        if (!Global.gamepaused)
        {
            switch (gamestate)
            {
                case "start":
                    // "start" lasts one step: it re-adds the bear at the same offset and calls
                    // SetSpots before picking the next state.
                    bear.Add();
                    tpos.x = X + 0.43f;
                    tpos.y = Y - 0.2f;
                    tpos.z = 0;
                    bear.transform.position = tpos;
                    bear.SetSpots();
                    // Once the fight has been started on an earlier attempt, the dialogue is
                    // skipped and the battle begins at once.
                    if (Global.level1startedbear)
                    {
                        gamestate = "battle";
                        bear.paused = false;
                        vsscreen.gameObject.SetActive(true);
                        Global.songnum = -2;
                        Global.playsong = true;
                    }
                    else
                    {
                        turok.CantMove();
                        // Without Andar, Turok walks in and speaks alone; otherwise Andar speaks
                        // first in "intro".
                        if (Global.andargone)
                        {
                            gamestate = "andargone";
                        }
                        else
                        {
                            gamestate = "intro";
                        }
                    }
                    hud.bear = bear;
                    
                    // Andar holds off attacking from here until the bear leaves or is beaten.
                    andar.dontattack = true;
                    break;
                case "andargone":
                    // Walk is polled each step; when it returns true, Turok is turned to direction
                    // 4 and his line is shown.
                    if (turok.Walk(walkpos.transform.position))
                    {
                        turok.SetPosAndDir(turok.X, turok.Y, 4);
                        gamestate = "t2";
                        bubble.Add();
                        bubble.SetPerson(turok.gameObject);
                        bubble.NewActualText("This bear is bigger than /any bear I have ever seen.");
                    }
                    break;
                case "intro":
                    bubble.Add();
                    bubble.SetPerson(andar.gameObject);
                    bubble.NewActualText("Go on get that fur.");
                    gamestate = "t1";
                    break;
                case "t1":
                    // Both conditions must hold: Turok has arrived and Andar's line has finished.
                    if (turok.Walk(walkpos.transform.position)&& bubble.done)
                    {
                        turok.SetPosAndDir(turok.X, turok.Y, 4);
                        gamestate = "t2";
                        bubble.SetPerson(turok.gameObject);
                        bubble.NewActualText("This bear is bigger than /any bear I have ever seen.");
                    }
                    break;
                case "t2":
                    if (bubble.done)
                    {
                        andar.followturok = false;
                        gamestate = "battle";
                        bear.paused = false;
                        bubble.Remove();
                        turok.CanMove();
                        vsscreen.gameObject.SetActive(true);
                        Global.songnum = -2;
                        Global.playsong = true;
                    }
                    break;
                case "battle":
                    // The boss bar starts only after the versus screen has closed, and only once,
                    // because inboss2 becomes true. Setting level1startedbear here is what lets
                    // later attempts skip the intro.
                    if (!hud.inboss2 && !vsscreen.gameObject.activeSelf)
                    {
                        Global.level1startedbear = true;
                        hud.StartBoss2();
                    }
                    if (andar.followturok)
                    {
                        // Uses the sum of the x and y distances; for example, Andar 8 across and 4
                        // up from walkpos gives 12, which is under 13, so he stops following.
                        if (Mathf.Abs(andar.X - walkpos.transform.position.x) + Mathf.Abs(andar.Y - walkpos.transform.position.y) < 13)
                        {
                            andar.followturok = false;
                        }
                    }
                    // Death is checked before the exit trigger, so a bear that dies on the same
                    // step Turok leaves still counts as beaten.
                    if (bear.Dead())
                    {
                        Global.endsong = true;
                        gamestate = "deadcount";
                    }
                    else if (exittrigger.turokhit)
                    {
                        gamestate = "bearleave";
                        // The trigger flag is cleared so that one exit is handled only once; Andar
                        // then resumes following and attacking.
                        exittrigger.turokhit = false;
                        andar.followturok = true;
                        andar.dontattack = false;
                    }
                    break;
                case "deadcount":
                    deadcount++;
                    if (deadcount > 150)
                    {
                        done = true;
                        turok.godark = true;
                        gamestate = "waitfordark";
                        // Makes the door collider a trigger again so Turok can pass through it
                        // after the fight.
                        door.GetComponent<PolygonCollider2D>().isTrigger = true;
                    }
                    break;
                case "bearleave":
                    // leave is reasserted every step until the bear reports itself gone; only then
                    // is the boss bar hidden.
                    bear.leave = true;
                    if (bear.gone)
                    {
                        gamestate = "beargone";
                        hud.StopBoss2();
                    }
                    break;
                // While Turok is away the bear heals 5 hp per step up to its maxhp.
                case "beargone":
                    if (bear.hp < bear.maxhp)
                    {
                        bear.hp += 5;
                        if (bear.hp > bear.maxhp)
                        {
                            bear.hp = bear.maxhp;
                        }
                    }
                    break;
                case "waitfordark":
                    waitcount++;
                    // Proceeds when the HUD fade is nearly opaque, or after 100 steps as a
                    // fallback.
                    if (hud.darkalpha >= 0.99 || waitcount > 100)
                    {
                        if (bear != null)
                        {
                            bear.Remove();
                            // Nulling the reference makes later passes skip removal.
                            bear = null;
                        }
                        // If Turok has died, nothing here runs and the state stays "waitfordark".
                        if (turok.hp > 0)
                        {
                            turok.SetPosAndDir(telespot.transform.position.x, telespot.transform.position.y, 6);
                            andar.SetPosAndDir(telespot.transform.position.x - 2, telespot.transform.position.y - 1, 3);
                            andar.andarposnum = 20;
                            gamestate = "done";
                            Global.beatlevel1bear = true;
                            Global.Achievement(7);
                            armormaker.SetDoneText();
                            turok.beararmor = true;
                            turok.lizardarmor = false;
                            turok.bonearmor = false;
                            Global.armornum = 1;
                            turok.canbow = true;
                            hud.ShowBow();
                            // Turok is healed to 140 and the bear-armor health bar replaces the
                            // normal one.
                            turok.hp = 140;
                            healthbar.gameObject.SetActive(false);
                            healthbarbear.gameObject.SetActive(true);
                            hud.boss2Finish();
                            andar.followturok = true;
                            andar.dontattack = false;
                            andar.SetAndarNum();
                            // Saves only after all the reward flags and armor settings above are
                            // set.
                            Global.SavePoint();
                            Global.songnum = 15;
                            Global.playsong = true;
                        }
                    }
                    break;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        if (!start)
        {
            if (coll.gameObject.tag == "Turok")
            {
                // First entry locks the fight: the door collider turns solid and any leftover exit
                // flag is cleared.
                start = true;
                gamestate = "start";
                exittrigger.turokhit = false;
                door.GetComponent<PolygonCollider2D>().isTrigger = false;
            }
        }
        else
        {
            // Re-entering while the bear is away resumes the battle with whatever hp the bear
            // regained, cancels its leave and gone flags, and stops Andar following or attacking
            // again.
            if (gamestate == "beargone")
            {
                if (coll.gameObject.tag == "Turok")
                {
                    gamestate = "battle";
                    exittrigger.turokhit = false;
                    bear.leave = false;
                    bear.gone = false;
                    andar.followturok = false;
                    andar.dontattack = true;
                }
            }
        }
    }
}
