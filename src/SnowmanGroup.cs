/*
 * Runs the snowman encounter as a string-keyed state machine stepped in FixedUpdate. Awake picks
 * the starting state from two Global flags and spawns one idle snowman unless the fight was
 * already won. OnTriggerEnter2D moves "wait" to "start" or "newwait" to "newfight" when an object
 * tagged Turok enters. A first visit plays a short cutscene (Turok locked, Andar sent ahead,
 * camera pinned, one speech line) before the snowmen are set to fight, while a return after the
 * fight began releases them at once. FixedUpdate uses the Turok, Andar and camera references that
 * Start looks up.
 */
using System.Collections.Generic;
using UnityEngine;

public class SnowmanGroup : MonoBehaviour
{
    /// <summary>
    /// Values used are wait, newwait, start, walkin, t1, newfight, fight and done; fight and done
    /// match no active case, so the object sits idle in them.
    /// </summary>
    string gamestate = "wait";
    public Snowman snowmanprefab;
    public GameObject entrance;
    public GameObject exit;
    List<Snowman> snowmen;
    Turok turok;
    Andar andar;
    SpeechBubble bubble;
    public SpeechBubble bubbleprefab;
    CameraControl camerac;
    public VersusScreen vsscreen;

    Vector3 tpos;
    /// <summary>
    /// Writes into one reused field and returns it; Vector3 is a struct, so each caller receives
    /// its own copy.
    /// </summary>
    Vector3 TPos(float x, float y, float z)
    {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }

    Vector2 tempv;
    Vector2 TempV(float x, float y)
    {
        tempv.x = x;
        tempv.y = y;
        return tempv;
    }

    void Awake()
    {
        snowmen = new List<Snowman>();

        // Once the fight is won no snowman is spawned, so the list stays empty and OnDestroy has
        // nothing of it to destroy.
        if (Global.beatlevel4snowmen)
        {
            gamestate = "done";
        }
        else
        {
            entrance.GetComponent<PolygonCollider2D>().isTrigger = true;

            // The single snowman starts passive, five units left of and one above this object,
            // until t1 or newfight sets fight.
            snowmen.Add(Instantiate(snowmanprefab));
            snowmen[0].fight = false;
            snowmen[0].SetStand(transform.position.x - 5, transform.position.y + 1);
        }

        // Trigger colliders report overlaps without blocking, so both gateways are passable in
        // every state.
        entrance.GetComponent<PolygonCollider2D>().isTrigger = true;
        exit.GetComponent<PolygonCollider2D>().isTrigger = true;

        // A fight that began but was not won resumes through newwait, skipping the cutscene on
        // re-entry.
        if (Global.level4snowmenstart)
        {
            gamestate = "newwait";
            if(Global.beatlevel4snowmen)
            {
                gamestate = "done";
            }
        }

        bubble = Instantiate(bubbleprefab);
        bubble.gameObject.SetActive(false);
    }

    // Start is called before the first frame update
    void Start()
    {
        camerac = FindObjectOfType<CameraControl>();
        turok = FindObjectOfType<Turok>();
        andar = FindObjectOfType<Andar>();
    }

    private void OnDestroy()
    {
        if (bubble != null)
        {
            Destroy(bubble.gameObject);
        }
        for (int i = 0; i < snowmen.Count; i++)
        {
            if (snowmen[i] != null)
            {
                Destroy(snowmen[i].gameObject);
            }
        }
    }

    void FixedUpdate()
    {
        switch (gamestate)
        {
            case "start":
                gamestate = "walkin";
                // Runs once, since gamestate moves to walkin first; Andar stops following and
                // attacking while he runs to a point eight left of and six below this object, and
                // the camera is pinned four left and three below it.
                turok.CantMove();
                andar.followturok = false;
                camerac.targetturok = false;
                camerac.target.x = transform.position.x - 4;
                camerac.target.y = transform.position.y - 3;
                andar.dontattack = true;
                andar.Runto(TempV(transform.position.x -8, transform.position.y - 6));
                break;
            case "walkin":
                // Walk is called every tick until it returns true, for a point one unit right of
                // and above Andar's target.
                if (turok.Walk(TempV(transform.position.x - 7, transform.position.y - 5)))
                {
                    gamestate = "t1";
                    bubble.gameObject.SetActive(true);
                    bubble.SetPerson(andar.gameObject);
                    bubble.NewActualText("That must be one of those /creatures the Boomerang /Men spoke of.");

                }
                break;
            case "t1":
                if(bubble.done)
                {
                    // Waits for the bubble's done flag, then hands control back and records in
                    // Global that the fight started, so a later load enters through newwait.
                    vsscreen.gameObject.SetActive(true);
                    bubble.Remove();
                    gamestate = "fight";
                    for (int i = 0; i < snowmen.Count; i++)
                    {
                        snowmen[i].fight = true;
                        snowmen[i].waiting = false;
                    }
                    andar.followturok = true;
                    andar.dontattack = false;
                    turok.CanMove();
                    camerac.targetturok = true;
                    Global.level4snowmenstart = true;
                }
                break;
            case "newfight":
                // Same release as t1, reached without dialogue when re-entering after the fight
                // had started.
                vsscreen.gameObject.SetActive(true);
                bubble.Remove();
                gamestate = "fight";
                for (int i = 0; i < snowmen.Count; i++)
                {
                    snowmen[i].fight = true;
                    snowmen[i].waiting = false;
                }
                andar.followturok = true;
                andar.dontattack = false;
                turok.CanMove();
                camerac.targetturok = true;
                Global.level4snowmenstart = true;
                break;
            case "fight":
                break;
            default:
                break;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only the two waiting states react; a Turok entering during the cutscene, the fight or
        // after a win changes nothing.
        if (gamestate == "wait")
        {
            if (collision.gameObject.tag == "Turok")
            {
                gamestate = "start";
            }
        }
        else if(gamestate == "newwait")
        {
            if (collision.gameObject.tag == "Turok")
            {
                gamestate = "newfight";
            }

        }
    }
}
