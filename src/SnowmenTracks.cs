/*
 * Plays a one-time dialogue the first time an object tagged Turok enters this trigger. Turok is
 * locked in place, Andar speaks after a 120-tick pause, Andar and Turok exchange two more lines,
 * and control is returned. Each line advances only when the speech bubble reports done.
 * Global.level4tracks is set on that first touch, so a later load starts in done and never replays
 * it.
 */
using System.Collections.Generic;
using UnityEngine;

public class SnowmenTracks : MonoBehaviour
{
    string gamestate = "wait";
    Turok turok;
    Andar andar;
    public SpeechBubble bubbleprefab;
    SpeechBubble bubble;
    int waitcount;

    void Awake()
    {
        bubble = Instantiate(bubbleprefab);
        bubble.gameObject.SetActive(false);
    }

    // Start is called before the first frame update
    void Start()
    {
        turok = FindObjectOfType<Turok>();
        andar = FindObjectOfType<Andar>();

        // A scene already seen starts in done, which OnTriggerEnter2D ignores.
        if (Global.level4tracks)
        {
            gamestate = "done";
        }
    }

    private void OnDestroy()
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
                gamestate = "waitforandar";
                turok.CantMove();
                break;
            case "waitforandar":
                waitcount++;
                // waitcount must exceed 120, so the first line appears on the 121st tick after
                // Turok is stopped.
                if(waitcount > 2 * 60)
                {
                    bubble.gameObject.SetActive(true);
                    bubble.SetPerson(andar.gameObject);
                    bubble.NewActualText("Look tracks!");
                    gamestate = "t1";
                }
                break;
            case "t1":
                if (bubble.done)
                {
                    gamestate = "t2";
                    bubble.SetPerson(andar.gameObject);
                    bubble.NewActualText("Turok are you sure about /this?");
                }
                break;
            case "t2":
                if (bubble.done)
                {
                    gamestate = "t3";
                    bubble.SetPerson(turok.gameObject);
                    bubble.NewActualText("Will we let fear keep us /from possibly seeing a way /out of Lost Valley?");
                }
                break;
            case "t3":
                if (bubble.done)
                {
                    // Remove hides the bubble and all its letters before Turok is released.
                    bubble.Remove();
                    turok.CanMove();
                    gamestate = "done";
                }
                break;
            case "done":
                break;
            default:
                break;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (gamestate == "wait")
        {
            if (collision.tag == "Turok")
            {
                gamestate = "start";

                // The flag is set when the trigger fires, before any line plays, so the scene
                // counts as seen even if it is cut short.
                Global.level4tracks = true;
            }
        }
    }
}
