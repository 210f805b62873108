/*
 * Scripts the lava crossing as a string-keyed state machine that advances once per FixedUpdate. A
 * 2D trigger on this object moves it from "wait" to "start". After that, each state polls one
 * condition (Turok's Walk finishing, a tick count, bubble.done, crosstrigger.touchingturok or HUD
 * darkness) before it sets the next state. Andar crosses first and is placed on the far side, then
 * Turok crosses and both are moved to camp2. Global.level6startedlava and Global.level6setupcamp
 * record progress so Start can resume partway through the sequence.
 */
using System.Collections.Generic;
using UnityEngine;

public class LavaArea : MonoBehaviour
{
    Turok turok;
    Andar andar;
    CameraControl cam;
    /// <summary>
    /// "wait", "newstate" and "done" all fall to the default case and do nothing; only
    /// OnTriggerEnter2D moves the machine out of "wait".
    /// </summary>
    private string gamestate = "wait";

    public GameObject andarrunpos;
    Vector2 turokwalkpos;
    /// <summary>
    /// One counter serves the "waitforandar", "andarcross" and "waitfordark" waits, so it is reset
    /// to 0 before the next counted wait begins.
    /// </summary>
    int count;
    public SpeechBubble bubbleprefab;
    SpeechBubble bubble;
    public GameObject yellpos;
    public GameObject andaracrosspos;
    public Trigger crosstrigger;
    HUD hud;
    public GameObject camp2;

    Vector3 tpos;
    private Vector3 TPos(float x, float y, float z) { tpos.x = x; tpos.y = y; tpos.z = z; return tpos; }
    Vector2 tempv;
    private Vector2 TempV(float x, float y) { tempv.x = x; tempv.y = y; return tempv; }

    void Awake()
    {
        // The bubble is created at the scene root rather than as a child, so OnDestroy has to
        // destroy it; each later dialogue calls Add() before setting text.
        bubble = Instantiate(bubbleprefab);
        bubble.Remove();
    }

    // Start is called before the first frame update
    void Start()
    {
        turok = FindObjectOfType<Turok>();
        andar = FindObjectOfType<Andar>();
        hud = FindObjectOfType<HUD>();
        cam = FindObjectOfType<CameraControl>();

        turokwalkpos.x = transform.position.x - 4.0f;
        turokwalkpos.y = transform.position.y;

        // Progress flags are checked latest first. Once camp is set up the machine idles in
        // "newstate"; otherwise, if the crossing has started, Andar is put on the far side and
        // Turok is left to cross.
        if (Global.level6setupcamp)
        {
            gamestate = "newstate";
        }
        else if (Global.level6startedlava)
        {
            andar.followturok = false;
            andar.SetPosAndDir(andaracrosspos.transform.position.x, andaracrosspos.transform.position.y, 1);
            gamestate = "getacross";
        }

    }

    private void OnDestroy()
    {
        if(bubble != null)
        {
            Destroy(bubble.gameObject);
        }
    }

    void FixedUpdate()
    {
        switch (gamestate)
        {
            default:
                break;
            case "start":
                // Walk returns true once Turok reaches the point 4 units left of this object.
                // Andar then stops following and is sent beside this object with his collider made
                // a trigger.
                if(turok.Walk(turokwalkpos))
                {
                    turok.SetPosAndDir(turok.X, turok.Y, 6);
                    andar.followturok = false;
                    andar.highjump = true;
                    andar.polycol.isTrigger = true;
                    andar.Runto(TempV(transform.position.x - 0.2f, transform.position.y - 0.1f));
                    gamestate = "waitforandar";
                }
                break;
            case "waitforandar":
                count++;
                // Turok speaks after 101 fixed ticks.
                if(count > 100)
                {
                    bubble.Add();
                    bubble.SetPerson(turok.gameObject);
                    bubble.NewActualText("Our way home could be /across this lava.");
                    gamestate = "t1";
                    count = 0;
                }
                break;
            case "t1":
                if(bubble.done)
                {
                    bubble.SetPerson(andar.gameObject);
                    bubble.NewActualText("I will go across first.");
                    gamestate = "t2";
                }
                break;
            case "t2":
                if(bubble.done)
                {
                    bubble.Remove();
                    andar.Runto(andarrunpos.transform.position);
                    gamestate = "andarcross";
                }
                break;
            case "andarcross":
                count++;
                // Andar's run is not tracked. After 401 ticks he is simply placed at
                // andaracrosspos and yells from yellpos with the bubble arrow hidden.
                if(count > 400)
                {
                    andar.SetPosAndDir(andaracrosspos.transform.position.x, andaracrosspos.transform.position.y, 1);
                    bubble.Add();
                    bubble.SetPerson(yellpos.gameObject);
                    bubble.NewActualText("I made it across!");
                    bubble.HideArrow();
                    gamestate = "t3";
                }
                break;
            case "t3":
                if(bubble.done)
                {
                    bubble.ShowArrow();
                    bubble.Remove();
                    turok.CanMove();
                    turok.slowwalk = false;
                    cam.targetturok = true;
                    gamestate = "getacross";
                    // A reload now resumes at "getacross" through Start.
                    Global.level6startedlava = true;
                }
                break;
            case "getacross":
                if(crosstrigger.touchingturok)
                {
                    turok.CantMove();
                    bubble.Add();
                    bubble.SetPerson(turok.gameObject);
                    bubble.NewActualText("We made it across. /Let us rest here.");
                    // The flag is set as the bubble starts, before camp is built, so a reload goes
                    // straight to the idle "newstate".
                    Global.level6setupcamp = true;
                    gamestate = "campt2";
                }
                break;
            case "campt2":
                if(bubble.done)
                {
                    bubble.Remove();
                    gamestate = "waitfordark";
                    turok.godark = true;
                    count = 0;
                }
                break;
            case "waitfordark":
                count++;
                // Continues when the HUD fade reaches 0.99 alpha or after 101 ticks, whichever
                // comes first.
                if (hud.darkalpha >= 0.99f || count > 100)
                {
                    turok.Rest();
                    count = 0;
                    gamestate = "done";

                    count = 0;
                    turok.CanMove();
                    // The campsite, camp2 and both positions are set before Global.SavePoint runs.
                    Global.level6campsite = 2;
                    camp2.gameObject.SetActive(true);
                    andar.followturok = true;
                    andar.RunClose();

                    turok.SetPosAndDir(camp2.transform.position.x, camp2.transform.position.y, 2);
                    andar.SetPosAndDir(camp2.transform.position.x - 3, camp2.transform.position.y, 0);
                    Global.SavePoint();

                }
                break;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Turok")
        {
            // Only the first entry acts, because gamestate has moved on by any later entry. The
            // camera stays fixed on this object until "t3" hands it back to Turok.
            if(gamestate == "wait")
            {
                gamestate = "start";
                turok.CantMove();
                turok.slowwalk = true;
                cam.targetturok = false;
                cam.target = transform.position;
            }
        }
    }
}
