/*
 * Shows a one-time speech bubble the first time Turok enters this trigger. Start creates the
 * bubble hidden and finds Turok. If Global.firstdark is already set, start is true and entries are
 * ignored. On entry, Turok is frozen and the state moves from "wait" to "start". FixedUpdate then
 * shows the text and waits in "t1" until the bubble is done. It then hides the bubble, lets Turok
 * move and sets firstdark.
 */
using System.Collections.Generic;
using UnityEngine;

public class DarkEntrance : MonoBehaviour
{
    /// <summary>
    /// Guards against running the bubble more than once per scene, or at all once firstdark is set.
    /// </summary>
    bool start;
    Turok turok;
    SpeechBubble bubble;
    public SpeechBubble bubbleprefab;
    string gamestate = "wait";
    // Start is called before the first frame update
    void Start()
    {
        if (Global.firstdark)
        {
            start = true;
        }
        bubble = Instantiate(bubbleprefab);
        bubble.Remove();
        turok = FindObjectOfType<Turok>();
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
            case "start":

                bubble.Add();
                bubble.SetPerson(turok.gameObject);
                bubble.NewActualText("It is dark in here. /If I had fire I would be /able to see better.");
                gamestate = "t1";

                break;

            case "t1":

                if (bubble.done)
                {
                    gamestate = "done";
                    bubble.Remove();
                    turok.CanMove();
                    Global.firstdark = true;
                }
                break;



        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!start)
        {
            if (collision.gameObject.tag == "Turok")
            {
                start = true;
                gamestate = "start";
                // Turok stays frozen until the "t1" state sees the bubble finish.
                turok.CantMove();
            }
        }
    }
}
