/*
 * Runs the first level's scripted lesson as a string-keyed state machine, advanced once per
 * unpaused FixedUpdate. Turok entering this trigger sets start and freezes him, and the "out"
 * state then spawns a caveman. The script walks Turok here, shows Andar's lines in speech bubbles,
 * and waits for a prompted dodge, bow shot, melee hit and jump. Each text state waits for its
 * bubble's done flag, destroys the bubble and advances. When the tutorial was already beaten,
 * Start sets the state to "done", which no branch handles, so nothing further happens.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour
{

    protected string gamestate;
    protected Turok turok;
    private Andar andar;

    /// <summary>
    /// Set by the trigger or by Start; the "out" state waits for it.
    /// </summary>
    public bool start;
    /// <summary>
    /// Raised when Turok gets his movement back near the end, or at Start when the tutorial was
    /// already beaten.
    /// </summary>
    public bool done;

    public Caveman cavemanprefab;
    protected Caveman caveman;

    /// <summary>
    /// Shared tick counter for the timed waits, zeroed before each of them.
    /// </summary>
    protected int count;

    public SpeechBubble bubbleprefab;
    private SpeechBubble bubble;
    private SpeechBubble infobubble;

    // Use this for initialization
    void Start()
    {

        // Holds in "out" until start is set, unless the check below skips the lesson.
        gamestate = "out";

        turok = FindObjectOfType<Turok>();
        andar = FindObjectOfType<Andar>();

        if (Global.beatlevel1tutorial)
        {

            gamestate = "done";

            done = true;
            start = true;

        }

    }

    private void FixedUpdate()
    {

        if (!Global.gamepaused)
        {


            if (gamestate != "")
            {

                if (gamestate == "start")
                {

                    // Walk toward this object's position is retried each tick, and the first true
                    // result moves on to Andar's first line.
                    if (turok.Walk(new Vector2(transform.position.x, transform.position.y)))
                    {

                        gamestate = "andartext1";

                        bubble = Instantiate(bubbleprefab);
                        bubble.SetPerson(andar.gameObject);
                        bubble.SetText(1, 7);

                    }


                }
                else if (gamestate == "andartext1")
                {

                    if (bubble.done)
                    {

                        Destroy(bubble.gameObject);

                        gamestate = "cavemanattack";

                    }

                }
                else if (gamestate == "cavemanattack")
                {

                    // The caveman's scripted attack toward Turok's position is retried each tick
                    // until it returns true. The pause follows ten ticks later.
                    if (caveman.TutorialAttack(new Vector2(turok.X, turok.Y)))
                    {

                        gamestate = "waitforpause";

                        count = 0;

                    }

                }
                else if (gamestate == "waitforpause")
                {

                    count++;
                    // Advances on the tenth tick, pausing the caveman before Andar's next line.
                    if (count > 9)
                    {

                        caveman.Pause();

                        gamestate = "andartext2";

                        bubble = Instantiate(bubbleprefab);
                        bubble.SetPerson(andar.gameObject);
                        bubble.SetText(1, 8);

                    }

                }
                else if (gamestate == "andartext2")
                {

                    if (bubble.done)
                    {

                        Destroy(bubble.gameObject);

                        gamestate = "playerdodge";

                        infobubble = Instantiate(bubbleprefab);

                    }

                }
                else if(gamestate == "playerdodge")
                {

                    // Stick axes are read first, then any pressed pad button replaces both axes
                    // with -1, 0 or 1. pu and pl give -1; pd and pr give +1.
                    float lsh = Input.GetAxis(Jstring("lsh"));
                    float lsv = Input.GetAxis(Jstring("lsv"));

                    Vector2 t = new Vector2();

                    if (Input.GetButton(Jstring("pu")))
                    {

                        t.y--;

                    }

                    if (Input.GetButton(Jstring("pd")))
                    {

                        t.y++;

                    }

                    if (Input.GetButton(Jstring("pr")))
                    {

                        t.x++;

                    }

                    if (Input.GetButton(Jstring("pl")))
                    {

                        t.x--;

                    }

                    if (t.x != 0 || t.y != 0)
                    {

                        lsh = t.x;
                        lsv = t.y;

                    }

                    // The dodge counts only when horizontal is below -0.2 and vertical above 0.2,
                    // the pl plus pd direction. Roll must be held and turok.Dodge(2) must return
                    // true; the caveman then resumes.
                    if (lsh < -0.2 && lsv > 0.2)
                    {

                        if (Input.GetButton(Jstring("roll")) && turok.Dodge(2))
                        {

                            count = 0;

                            caveman.UnPause();

                            gamestate = "waitfordodgeend";

                            Destroy(infobubble.gameObject);

                        }

                    }


                }
                else if(gamestate == "waitfordodgeend")
                {

                    // Turok is held still on every tick of the 91-tick wait.
                    turok.CantMove();

                    count++;
                    if(count > 90)
                    {

                        count = 0;
                        gamestate = "andartext3";

                        bubble = Instantiate(bubbleprefab);
                        bubble.SetPerson(andar.gameObject);
                        bubble.SetText(1, 10);                     


                    }

                }
                else if(gamestate == "andartext3")
                {

                    if (bubble.done)
                    {

                        Destroy(bubble.gameObject);

                        gamestate = "playerchargebow";

                        infobubble = Instantiate(bubbleprefab);

                    }

                }
                else if(gamestate == "playerchargebow")
                {

                    float lsh = Input.GetAxis(Jstring("lsh"));
                    float lsv = Input.GetAxis(Jstring("lsv"));

                    Vector2 t = new Vector2();

                    if (Input.GetButton(Jstring("pu")))
                    {

                        t.y--;

                    }

                    if (Input.GetButton(Jstring("pd")))
                    {

                        t.y++;

                    }

                    if (Input.GetButton(Jstring("pr")))
                    {

                        t.x++;

                    }

                    if (Input.GetButton(Jstring("pl")))
                    {

                        t.x--;

                    }

                    if (t.x != 0 || t.y != 0)
                    {

                        lsh = t.x;
                        lsv = t.y;

                    }

                    // Aim must be horizontal above 0.2 and vertical below -0.2, the pr plus pu
                    // direction. Holding the bow advances once turok.Bow(6) returns true. Letting
                    // go while a charge is building fires it with BowShoot instead.
                    if (lsh > 0.2 && lsv < -0.2)
                    {


                        if (Input.GetButton(Jstring("bow")) || Input.GetAxis(Jstring("bow2")) > 0.5)
                        {

                            if (turok.Bow(6))
                            {

                                count = 0;

                                gamestate = "waitcavehit";

                            }

                        }
                        else
                        {

                            if (turok.ChargingBow())
                            {

                                turok.BowShoot();

                                count = 0;

                                gamestate = "waitcavehit";

                            }

                        }


                    }
                    else
                    {

                        // Off that aim, holding also needs a charge already building before Bow(6)
                        // counts, and a released charge still fires and advances.
                        if (Input.GetButton(Jstring("bow")) || Input.GetAxis(Jstring("bow2")) > 0.5)
                        {

                            if(turok.ChargingBow() && turok.Bow(6))
                            {
                                count = 0;

                                gamestate = "waitcavehit";
                            }

                        }
                        else
                        {

                            if (turok.ChargingBow())
                            {

                                turok.BowShoot();

                                count = 0;

                                gamestate = "waitcavehit";

                            }

                        }

                    }


                }
                else if(gamestate == "waitcavehit")
                {

                    // Advances on the first tick: the caveman jumps back, the prompt is removed
                    // and Andar's next line starts.
                    caveman.JumpBack();

                    gamestate = "andartext4";

                    bubble = Instantiate(bubbleprefab);
                    bubble.SetPerson(andar.gameObject);

                    Destroy(infobubble.gameObject);


                    bubble.SetText(1, 12);

                }
                else if(gamestate == "andartext4")
                {

                    if (bubble.done)
                    {

                        Destroy(bubble.gameObject);

                        gamestate = "cavemanonground";

                        infobubble = Instantiate(bubbleprefab);


                    }

                }
                else if(gamestate == "cavemanonground")
                {

                    // Turok walks to a point 1 left of and 0.1 below the caveman before the attack
                    // prompt.
                    if (turok.Walk(new Vector2(caveman.transform.position.x - 1, caveman.transform.position.y - 0.1f)))
                    {

                        gamestate = "playerattack";

                    }


                }
                else if(gamestate == "playerattack")
                {

                    // A single press of normal triggers turok.Attack and moves on.
                    if (Input.GetButton(Jstring("normal")))
                    {

                        turok.Attack();

                        gamestate = "cavemangethit";

                        Destroy(infobubble.gameObject);
                    }

                }
                else if(gamestate == "cavemangethit")
                {

                    count++;
                    // After 61 ticks the caveman runs 15 units right, and 121 ticks after that
                    // Andar speaks again.
                    if (count > 60)
                    {

                        gamestate = "cavemanrun";
                        count = 0;

                        caveman.Run(new Vector2(caveman.transform.position.x + 15, caveman.transform.position.y));

                    }


                }
                else if(gamestate == "cavemanrun")
                {

                    count++;
                    if (count > 120)
                    {

                        gamestate = "andartext5";

                        bubble = Instantiate(bubbleprefab);
                        bubble.SetPerson(andar.gameObject);

                        bubble.SetText(1, 14);

                    }


                }
                else if(gamestate == "andartext5")
                {

                    if (bubble.done)
                    {

                        Destroy(bubble.gameObject);

                        gamestate = "turoktext1";

                        bubble = Instantiate(bubbleprefab);
                        bubble.SetPerson(turok.gameObject);

                        bubble.SetText(1, 15);

                        // Andar starts running 11 right and 2 up while Turok's line is shown.
                        andar.Runto(new Vector2(andar.X + 11, andar.Y + 2));

                    }


                }
                else if(gamestate == "turoktext1")
                {

                    if (bubble.done)
                    {

                        Destroy(bubble.gameObject);

                        gamestate = "turokjump";
                        turok.CanMove();

                        // The beaten flag is set here, before the final jump prompt, so a later
                        // Start skips the whole script even if no jump was made.
                        Global.beatlevel1tutorial = true;
                        done = true;

                        infobubble = Instantiate(bubbleprefab);

                    }

                }
                else if(gamestate == "turokjump")
                {

                    // Any jump height above zero completes the lesson and removes the prompt.
                    if (turok.Jumpheight() > 0)
                    {

                        gamestate = "done";

                        Destroy(infobubble.gameObject);

                    }



                }
                else if (gamestate == "out")
                {

                    if (start)
                    {

                        //start stuff

                        gamestate = "start";

                        // The caveman is spawned 3 right of and 3 below this trigger, given its
                        // own position as target, and unpaused.
                        caveman = Instantiate(cavemanprefab);
                        caveman.SetMode("command");
                        caveman.transform.position = new Vector3(transform.position.x + 3, transform.position.y - 3, 0);
                        caveman.SetNextPos(new Vector2(caveman.transform.position.x, caveman.transform.position.y));
                        caveman.pause = false;

                    }

                }




            }

        }




    }

    /// <summary>
    /// Builds player one's input names: "lsh" becomes "p1lsh".
    /// </summary>
    protected string Jstring(string type)
    {
        return "p" + 1 + type;
    }


    private void OnTriggerEnter2D(Collider2D coll)
    {

        // Only the first Turok contact counts, and none at all once Start has marked the tutorial
        // beaten.
        if (coll.gameObject.tag == "Turok" && !start)
        {

            start = true;

            turok.CantMove();

        }

    }

    private void OnDestroy()
    {

        if (caveman != null)
        {

            Destroy(caveman);

        }

    }


}
