/*
 * Plays a two-line exchange between Andar and Turok the first time Turok enters this trigger, and
 * Turok cannot move until both bubbles report done. A string state goes wait, start, t1, t2, done,
 * at most one step per FixedUpdate. Global.level6mist records that it has played, so Start skips
 * straight to done afterwards.
 */
using UnityEngine;

public class SeeMist : MonoBehaviour
{
    private Turok turok;
    private Andar andar;
    public SpeechBubble bubbleprefab;
    private SpeechBubble bubble;
    private string gamestate="wait";
    private void Awake()
    {
        bubble = Object.Instantiate(bubbleprefab);
        bubble.gameObject.SetActive(false);
    }
    private void Start()
    {
        turok = FindObjectOfType<Turok>();
        andar = FindObjectOfType<Andar>();
        // With state done, both the trigger and FixedUpdate do nothing.
        if(Global.level6mist)
        {
            gamestate = "done";
        }
    }
    void OnDestroy()
    {
        if (bubble != null)
        {
            Object.Destroy(bubble.gameObject);
        }
    }
    void FixedUpdate()
    {
        switch (gamestate)
        {
            case "start":
                bubble.gameObject.SetActive(true);
                bubble.SetPerson(andar.gameObject);
                bubble.NewActualText("Do you see something /moving there?");
                turok.CantMove();
                gamestate = "t1";
                break;
            case "t1":
                if(bubble.done)
                {
                    gamestate = "t2";
                    bubble.SetPerson(turok.gameObject);
                    bubble.NewActualText("No I see nothing!");
                }
                break;
            case "t2":
                if (bubble.done)
                {
                    bubble.Remove();
                    turok.CanMove();
                    gamestate = "done";
                }
                break;
        }
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only the wait state accepts the trigger, so entering again during or after the exchange
        // has no effect.
        if(gamestate =="wait" && collision.tag=="Turok")
        {
            gamestate = "start";
            Global.level6mist = true;
        }
    }
}
