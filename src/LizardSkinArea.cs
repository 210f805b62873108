/*
 * Plays a short pickup scene the first time Turok touches the area. The trigger freezes player
 * control, then FixedUpdate walks Turok to this object, shows two speech lines in turn, hides the
 * skin, gives control back, and records and saves the pickup. The string gamestate drives it
 * through wait, start, t1, t2 and done; if the skin was already taken, Start sets done and hides
 * the skin.
 */
using System.Collections.Generic;
using UnityEngine;

public class LizardSkinArea : MonoBehaviour
{
    private string gamestate = "wait";
    private Turok turok;
    public SpeechBubble bubbleprefab;
    private SpeechBubble bubble;
    public GameObject skin;
    void Awake()
    {
        bubble = Instantiate(bubbleprefab);
        // The bubble is made once and kept hidden until the scene needs it; OnDestroy destroys it.
        bubble.Remove();
    }

    void Start()
    {
        turok = FindObjectOfType<Turok>();
        if (Global.level5gotskin)
        {
            gamestate = "done";
            skin.gameObject.SetActive(false);
        }
    }
    private void OnDestroy()
    {
        if (bubble != null)
            Destroy(bubble.gameObject);
    }

    private void FixedUpdate()
    {
        switch(gamestate)
        {
            case "start":
                // The scene waits on each step until turok.Walk returns true before the first line
                // appears.
                if(turok.Walk(transform.position))
                {
                    bubble.Add();
                    bubble.SetPerson(turok.gameObject);
                    bubble.NewActualText("This must be the /lizard skin.");
                    gamestate = "t1";
                }
                break;
            case "t1":
                // Each line advances only once the bubble reports it is done.
                if(bubble.done)
                {
                    bubble.NewActualText("I should bring this to /the armor maker.");
                    gamestate = "t2";
                }
                break;
            case "t2":
                if (bubble.done)
                {
                    bubble.Remove();
                    turok.slowwalk = false;
                    skin.gameObject.SetActive(false);
                    turok.CanMove();
                    Global.level5gotskin = true;
                    // The flag is set before the save point, so the pickup is recorded in it.
                    Global.SavePoint();
                    gamestate = "done";
                }
                break;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Turok" && gamestate == "wait")
        {
            gamestate = "start";
            turok.CantMove();
            turok.slowwalk = true;
        }
    }
}
