/*
 * Gives Turok a healing plant the first time he bumps into it while he isn't already carrying one.
 * The first plant ever triggers a two-line speech first, and later plants go straight to pickup.
 * Pickup freezes Turok in a pick-up pose, then hides the plant, sets Global.healingplant,
 * refreshes the HUD and saves.
 */
using System.Collections.Generic;
using UnityEngine;

public class HealingPlant : MonoBehaviour
{
    private Turok turok;
    public SpeechBubble bubbleprefab;
    private SpeechBubble bubble;
    private int count;
    private HUD hud;
    
    private string gamestate = "wait";
    void Awake()
    {
        bubble = Instantiate(bubbleprefab);
        bubble.Remove();
    }

    void Start() {
        // Uses the same y-based depth sort as the other scene objects.
        GetComponent<SpriteRenderer>().sortingOrder = (int)(transform.position.y * -60);
        turok = FindObjectOfType<Turok>();
        hud = FindObjectOfType<HUD>();
    }

    private void OnDestroy() {
        if (bubble != null) {
            Destroy(bubble.gameObject);
        }
    }

    void FixedUpdate()
    {
        switch (gamestate) {
            case "start":
                turok.CantMove();
                bubble.Add();
                bubble.SetPerson(turok.gameObject);
                bubble.NewActualText("A healing plant!");
                gamestate = "t1";
                break;
            case "t1":
                // Each line waits for bubble.done before the next is shown.
                if (bubble.done) {
                    bubble.NewActualText("I can only carry one /so I will need to come /back if I want another.");
                    gamestate = "t2";
                }
                break;
            case "t2":
                if (bubble.done) {
                    bubble.Remove();
                    gamestate = "pickup";
                }
                break;
            case "pickup":
                turok.pickingup = true;
                turok.berrypickup = true; //plant
                gamestate = "picking";
                break;
            case "picking":
                // Turok holds the pick-up pose for 61 ticks before the plant is collected and the
                // game is saved.
                count++;
                if (count > 60) {
                    turok.pickingup = false;
                    turok.berrypickup = false;
                    turok.CanMove();
                    gamestate = "done";
                    gameObject.SetActive(false); 
                    Global.healingplant = true;
                    hud.Refresh();
                    Global.SavePoint();
                }
                break;

        }
    }

    void OnCollisionEnter2D(Collision2D collision) {
        // Only fires from "wait" and while no plant is carried. The first plant ever also saves,
        // grants an achievement and plays the speech.
        if (collision.gameObject.tag == "Turok" && gamestate == "wait" && !Global.healingplant) {
            if (Global.firstplant) {
                gamestate = "pickup";
                turok.CantMove();
            } else {
                gamestate = "start";
                Global.firstplant = true;
                Global.SavePoint();
                Global.Achievement(11);
            }
            
        }
    }
}
