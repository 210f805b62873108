/*
 * Runs the spider boss room as one string state machine stepped in FixedUpdate. Turok's first
 * contact with the trigger freezes him and fixes the camera. He then walks to the trigger's
 * position, the spider is told to jump down, and the doors turn solid. After 100 ticks the fight,
 * walls, versus screen and song start. Once the spider is dead the screen darkens, both are
 * repositioned, Turok walks up and speaks, and the last state sets level 4, records the win and
 * saves.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossSpider : MonoBehaviour
{
    public Spider spider;
    public GameObject door;
    public GameObject door2;
    /// <summary>
    /// Set in Start for a beaten save so the trigger never fires. The state then stays "wait",
    /// which no case handles, so the room stays idle.
    /// </summary>
    bool start;
    HUD hud;
    Turok turok;
    CameraControl cam;
    public SpeechBubble bubbleprefab;
    SpeechBubble bubble;
    Vector2 walkinpos;
    Vector2 campos;
    Vector2 afterfightspot;
    PolygonCollider2D doorcollider, door2collider;
    /// <summary>
    /// Steps through wait, walkin, waitforfight, fight, waitfordark, waitfortalk, t1 and done;
    /// count is reset at each hand-off.
    /// </summary>
    private string gamestate = "wait";
    int count;
    public InvisibleWall[] invisiblewalls;
    public VersusScreen vsscreen;
    Vector2 tempv;

    // Use this for initialization
    void Awake ()
    {
        bubble = Instantiate(bubbleprefab);
        bubble.gameObject.SetActive(false);
    }

    void Start ()
    {
        hud = FindObjectOfType<HUD>();
        cam = FindObjectOfType<CameraControl>();
        turok = FindObjectOfType<Turok>();

        // Walk-in point is this object's position; the camera target is 1 left and 3 up; the
        // post-fight spot is 5 right.
        walkinpos.x = transform.position.x;
        walkinpos.y = transform.position.y;

        campos.x = transform.position.x - 1;
        campos.y = transform.position.y + 3;

        afterfightspot.x = transform.position.x + 5;
        afterfightspot.y = transform.position.y;

        doorcollider = door.GetComponent<PolygonCollider2D>();
        door2collider = door2.GetComponent<PolygonCollider2D>();

        if (Global.level5beatspider)
            start = true;
    }

    private void OnDestroy()
    {
        if(bubble != null)
            Destroy(bubble.gameObject);
    }


    void FixedUpdate ()
    {
        switch(gamestate)
        {
            case "walkin":
                if(turok.Walk(walkinpos))
                {
                    gamestate = "waitforfight";
                    spider.gamestate = "jumpdown";
                    doorcollider.isTrigger = false;
                    door2collider.isTrigger = false;
                }
                break;
            case "waitforfight":
                count++;
                // A 100-tick pause while the spider drops in, before Turok can move.
                if (count > 100)
                {
                    count = 0;
                    gamestate = "fight";
                    turok.CanMove();

                    for (int x = 0; x < invisiblewalls.Length; x++)
                        invisiblewalls[x].active = true;

                    vsscreen.gameObject.SetActive(true);
                    Global.songnum = -7;
                    Global.playsong = true;
                }
                break;
            case "fight":
                // The boss HUD starts once the versus screen is inactive; the inboss check
                // prevents repeats.
                if (!hud.inboss && !vsscreen.gameObject.activeSelf)
                    hud.StartBoss();

                if(spider.dead)
                {
                    // count is 0 when the fight starts, so it counts ticks since the spider died.
                    // The song end is requested at tick 5, and the state moves on after 100.
                    if (count == 5)
                        Global.endsong = true;

                    count++;

                    if(count > 100)
                    {
                        // The fight moves on to "waitfordark", where the doors, teleport and
                        // bossFinish run before the talk.
                        gamestate = "waitfordark";
                        turok.CantMove();
                        count = 0;
                    }
                }
                break;
            case "waitfordark":
                count++;
                if(hud.darkalpha >= 0.99 || count > 100)
                {
                    count = 0;
                    gamestate = "waitfortalk";
                    doorcollider.isTrigger = true;
                    door2collider.isTrigger = true;
                    turok.SetPosAndDir(afterfightspot.x, afterfightspot.y,0);
                    // The spider is parked 4 units above the walk-in point.
                    spider.SetXY(walkinpos.x, walkinpos.y + 4);
                    turok.CantMove();
                    hud.bossFinish();
                }
                break;
            case "waitfortalk":
                count++;
                tempv.x = walkinpos.x + 1;
                tempv.y = walkinpos.y + 5;
                // Turok walks to 1 right of and 5 above the walk-in point, with a 300-tick
                // fallback if he never arrives.
                if(turok.Walk(tempv) || count > 300)
                {
                    count = 0;
                    bubble.gameObject.SetActive(true);
                    bubble.SetPerson(turok.gameObject);
                    bubble.NewActualText("Looks like this could be /our way out of this /cave.");
                    gamestate = "t1";
                }
                break;
            case "t1":
                if (bubble.done)
                {
                    // The beaten flag is set before SavePoint, so a reload takes the skip path in
                    // Start; the walls come down last.
                    bubble.Remove();
                    gamestate = "done";
                    Global.gotolevel = 4;
                    Global.level5beatspider = true;
                    Global.Achievement(3);
                    Global.SavePoint();

                    for (int x = 0; x < invisiblewalls.Length; x++)
                        invisiblewalls[x].active = false;

                }
                break;
        }
    }

    /// <summary>
    /// Only Turok's first contact counts. It starts the walk-in and points the camera at campos.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(!start && collision.tag == "Turok")
        {
            start = true;
            gamestate = "walkin";
            turok.CantMove();

            cam.targetturok = false;
            cam.target = campos;
        }
    }
}
