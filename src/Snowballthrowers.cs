/*
 * Plays a one-time two-line dialogue when Turok enters the trigger: Turok speaks first, then
 * Andar, and Turok cannot move until both lines are done. The states wait, start, t1, t2 and done
 * advance in FixedUpdate as bubble.done becomes true. Global.starteddeepsnow is set when the
 * dialogue starts. If it is already set at Start, the scene goes straight to done.
 */
using UnityEngine;

public class Snowballthrowers : MonoBehaviour
{
    Turok turok;
    Andar andar;
	public SpeechBubble bubbleprefab;
	SpeechBubble bubble;
    string gamestate = "wait";

	void Awake () {
		bubble = Instantiate<SpeechBubble> (bubbleprefab);
		bubble.gameObject.SetActive (false);
	}

	void Start ()
    {
        turok = FindObjectOfType<Turok>();
        andar = FindObjectOfType<Andar>();

        if (Global.starteddeepsnow == true)
        {
            gamestate = "done";
        }
    }

	void OnDestroy()
	{
		if (bubble != null)
			Destroy (bubble.gameObject);
	}

	void FixedUpdate ()
    {
        switch (gamestate)
        {
            case "start":
				bubble.gameObject.SetActive (true);
				bubble.SetPerson (turok.gameObject);
				bubble.NewActualText ("The snow gets deeper here /and something is throwing /snowballs!");
                turok.CantMove();
                gamestate = "t1";
                Global.starteddeepsnow = true;
                break;
            case "t1":
                if (bubble.done == true)
                {
                    // The same bubble is reused for Andar's line, so it is removed only after the
                    // second line.
                    gamestate = "t2";
					bubble.SetPerson (andar.gameObject);
					bubble.NewActualText ("You go ahead. /I will look for another /way up.");
				}
				break;
            case "t2":
                if (bubble.done == true)
                {
					bubble.Remove ();
                    turok.CanMove();
                    gamestate = "done";
                }
				break;
        }
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (gamestate == "wait" && collision.tag == "Turok") {
			gamestate = "start";
		}
	}
}
