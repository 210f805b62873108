/*
 * Runs a scripted three-wave ambush that starts when the object tagged Turok enters this trigger.
 * FixedUpdate steps a string state machine: Turok is walked to twalkpos, a pause follows, and a
 * two-line speech exchange plays on the first attempt only. Then the fight runs, with a tick
 * counter releasing later waves. The Global flags startedlevel3spidermen and beatlevel3spidermen
 * carry progress between loads. Start and OnTriggerEnter2D read these flags to skip the dialogue
 * or the whole encounter. Doors and invisible walls are closed on entry and opened again once
 * every spiderman is dead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SpidermenArea : MonoBehaviour
{
    /// <summary>
    /// spidermens is the first wave, and its deaths can pull wave 2 forward. spidermenwave2 joins
    /// at tick 2000. spidermenwave3 is split: index 0 joins together with wave 2, and the remaining
    /// entries join at tick 4000.
    /// </summary>
    public Spidermen[] spidermens;
    public Spidermen[] spidermenwave2;
    public Spidermen[] spidermenwave3;

    public GameObject door1;
    public GameObject door2;

    public GameObject twalkpos;

    bool start;
    Turok turok;
    int count;
    /// <summary>
    /// Order of states is start, waitforspidermen, optional t1 and t2, fight, then done; "wait" and
    /// "done" have no case, so FixedUpdate does nothing in them.
    /// </summary>
    string gamestate = "wait";

    SpeechBubble bubble;
    bool done;

    public SpeechBubble bubbleprefab;
    public InvisibleWall[] invisiblewalls;

    /// <summary>
    /// Counts fight ticks up to a cap of 4000; the wave releases key off exact values of this
    /// counter.
    /// </summary>
    int wave3time;

    public VersusScreen vsscreen;
    Vector3 tpos;
    Vector2 tempv;
    /// <summary>
    /// Both helpers fill a reused field and return it; vectors are structs, so each caller receives
    /// a copy.
    /// </summary>
    Vector3 TPos(float x, float y, float z)
    {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }
    Vector2 TempV(float x, float y)
    {
        tempv.x = x;
        tempv.y = y;
        return tempv;
    }
    void Awake()
    {
        // The bubble is created hidden and stays hidden until the dialogue; OnDestroy removes it
        // along with the area.
        bubble = Instantiate(bubbleprefab);
        bubble.gameObject.SetActive(false);
    }
    void Start()
    {
        // After a win the doors become triggers, so they can be walked through, and done stops the
        // entry trigger from starting the encounter again.
        if (Global.beatlevel3spidermen)
        {
            door1.GetComponent<PolygonCollider2D>().isTrigger = true;
            door2.GetComponent<PolygonCollider2D>().isTrigger = true;
            done = true;
        }
        turok = FindObjectOfType<Turok>();
    }
    void OnDestroy()
    {
        if (bubble != null)
        {
            Destroy(bubble.gameObject);
        }
    }

    void FixedUpdate()
    {
        switch (gamestate)
        {
            case "start":
                // Walk is called every tick until it returns true; only then are the first wave's
                // fight and dignofight flags set.
                if (turok.Walk(TempV(twalkpos.transform.position.x, twalkpos.transform.position.y)))
                {
                    for (int i = 0; i < spidermens.Length; i++)
                    {
                        spidermens[i].fight = true;
                        spidermens[i].dignofight = true;
                    }
                    gamestate = "waitforspidermen";
                }
                break;
            case "waitforspidermen":
                count++;
                if (count > 60)
                {
                    count = 0;

                    // On a retry the flag is already set, so the dialogue is skipped and the fight
                    // begins after the same 60-tick pause.
                    if (Global.startedlevel3spidermen)
                    {
                        vsscreen.gameObject.SetActive(true);
                        Global.songnum = 12;
                        Global.playsong = true;
                        gamestate = "fight";
                        for (int i = 0; i < invisiblewalls.Length; i++)
                        {
                            invisiblewalls[i].active = true;
                        }
                        bubble.Remove();
                        turok.CanMove();
                        for (int i = 0; i < spidermens.Length; i++)
                        {
                            spidermens[i].dignofight = false;
                            spidermens[i].fight = true;
                        }
                    }
                    else
                    {
                        gamestate = "t1";
                        bubble.gameObject.SetActive(true);
                        bubble.SetPerson(spidermens[0].gameObject);
                        bubble.NewActualText("He working with Monkey Men");
                    }

                }
                break;
            case "t1":
                if (bubble.done)
                {
                    gamestate = "t2";
                    bubble.SetPerson(spidermens[1].gameObject);
                    bubble.NewActualText("Get Him!");
                }
                break;
            case "t2":
                if (bubble.done)
                {
                    vsscreen.gameObject.SetActive(true);
                    Global.songnum = 12;
                    Global.playsong = true;
                    // Setting the flag here lets later entries take the retry branch in
                    // waitforspidermen.
                    Global.startedlevel3spidermen = true;
                    gamestate = "fight";
                    for (int i = 0; i < invisiblewalls.Length; i++)
                    {
                        invisiblewalls[i].active = true;
                    }
                    bubble.Remove();
                    turok.CanMove();
                    for (int i = 0; i < spidermens.Length; i++)
                    {
                        spidermens[i].fight = true;
                        spidermens[i].dignofight = false;
                    }
                }
                break;
            case "fight":
                if (wave3time < 4000)
                {
                    wave3time++;
                }
                // Moving the counter to 4100 puts it above the cap, so this release runs exactly
                // once.
                if (wave3time == 4000)
                {
                    wave3time = 4100;
                    for (int i = 1; i < spidermenwave3.Length; i++)
                    {
                        spidermenwave3[i].fight = true;
                    }
                }
                else if (wave3time == 2000)
                {
                    for (int i = 0; i < spidermenwave2.Length; i++)
                    {
                        spidermenwave2[i].fight = true;
                    }
                    spidermenwave3[0].fight = true;
                }
                // This local shadows the field and stays true only while each wave checked so far
                // is dead; later checks can only clear it.
                bool done = true;
                for (int i = 0; i < spidermens.Length; i++)
                {
                    if (spidermens[i].dead == false)
                    {
                        done = false;
                    }
                }
                if (done)
                {
                    // For example, if the first wave dies at tick 500, the counter jumps to 1990
                    // and reaches 2000 ten ticks later, releasing wave 2; a counter already past
                    // 1990 is left alone.
                    if (wave3time < 1990)
                    {
                        wave3time = 1990;
                    }
                }
                for (int i = 0; i < spidermenwave2.Length; i++)
                {
                    if (spidermenwave2[i].dead == false)
                    {
                        done = false;
                    }
                }
                if (spidermenwave3[0].dead == false)
                {
                    done = false;

                }
                if (done)
                {
                    // The same shortcut for wave 3: clearing wave 2 and spidermenwave3[0] moves
                    // the counter to 3990, so the rest arrive ten ticks later.
                    if (wave3time < 3990)
                    {
                        wave3time = 3990;
                    }
                }

                for (int i = 1; i < spidermenwave3.Length; i++)
                {
                    if (spidermenwave3[i].dead == false)
                    {
                        done = false;
                    }
                }
                // Reached only when all waves are dead. Progress is saved, the music is ended,
                // both doors are opened and the walls are turned off.
                if (done)
                {
                    Global.beatlevel3spidermen = true;
                    Global.SavePoint();
                    Global.endsong = true;
                    door1.GetComponent<PolygonCollider2D>().isTrigger = true;
                    door2.GetComponent<PolygonCollider2D>().isTrigger = true;
                    gamestate = "done";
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
        // The start flag makes this fire once per area. Door1 is closed behind Turok, and Turok is
        // frozen until CanMove runs at the start of the fight.
        if (start == false && done == false && collision.gameObject.tag == "Turok")
        {
            start = true;
            gamestate = "start";
            door1.GetComponent<PolygonCollider2D>().isTrigger = false;
            turok.CantMove();
        }
    }
}
