/*
 * Spawns the three-horn boss when Turok first enters the trigger and runs the fight and its
 * aftermath from FixedUpdate. During the intro the boss is pinned in place while Turok walks in;
 * arrival releases the boss, locks the first door and starts walls, versus screen and music. A
 * death check opens the door and hands over to a string state machine: Andar runs in, Turok speaks
 * while walking, the screen darkens, then level 2 is set, the win is recorded and the game saves.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossThreeHorned : MonoBehaviour {

    /// <summary>
    /// Set by the trigger or by a beaten save; with beat also set, FixedUpdate does nothing.
    /// </summary>
    bool start;
    public ThreeHorn threehornprefab;
    HUD hud;
    /// <summary>
    /// Created in OnTriggerEnter2D and owned here, which is why OnDestroy destroys it.
    /// </summary>
    ThreeHorn threehorn;
    Andar andar;
    /// <summary>
    /// Marks that the death has been handled, so the door and walls code runs once; after that only
    /// the switch runs.
    /// </summary>
    bool end;
    private string gamestate = "wait";
    public GameObject door;
    CameraControl cam;
    Turok turok;
    bool intro;
    public GameObject door2;
    public SpeechBubble bubbleprefab;
    SpeechBubble bubble;
    int waitcount;
    public VersusScreen vsscreen;
    /// <summary>
    /// showhud makes StartBoss run once; beat blocks the whole fight for a save with the boss
    /// already beaten.
    /// </summary>
    bool showhud, beat;
    public InvisibleWall[] invisiblewalls;

    Vector3 tpos;
    Vector2 tempv;
    PolygonCollider2D doorcollide;

    void Awake ()
    {
        bubble = Instantiate(bubbleprefab);
        bubble.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start () {

        andar = FindObjectOfType<Andar>();
        hud = FindObjectOfType<HUD>();
        cam = FindObjectOfType<CameraControl>();
        turok = FindObjectOfType<Turok>();
        doorcollide = door.GetComponent<PolygonCollider2D>();

        // A beaten save opens only door2 and marks the room as done.
        if(Global.level1beatthreehorn)
        {
            start = true;
            beat = true;
            door2.GetComponent<PolygonCollider2D>().isTrigger = true;
        }
	}

    private void OnDestroy()
    {
        if(bubble != null)
            Destroy(bubble.gameObject);

        if (threehorn != null)
            Destroy(threehorn.gameObject);
    }

    void FixedUpdate () {

        if(start && !beat)
        {

            if (intro)
            {

                // Each intro tick the boss is pinned at 6 left and 3 up of the trigger, and its X
                // and Y fields are copied from the transform.
                tpos.x = transform.position.x - 6;
                tpos.y = transform.position.y + 3;
                tpos.z = 0;

                threehorn.transform.position = tpos;

                threehorn.X = threehorn.transform.position.x;
                threehorn.Y = threehorn.transform.position.y;

                tempv.x = transform.position.x - 13;
                tempv.y = transform.position.y - 1;

                // Walk is called every tick toward 13 left and 1 below. Arrival ends the intro and
                // releases the boss with threehorn.Intro set false.
                if (turok.Walk(tempv))
                {
                    intro = false;
                    threehorn.Intro = false;
                    // Only the first door is made solid here.
                    doorcollide.isTrigger = false;
                    turok.CanMove();
                    cam.targetturok = true;

                    for (int x = 0; x < invisiblewalls.Length; x++)
                        invisiblewalls[x].active = true;

                    vsscreen.gameObject.SetActive(true);
                    Global.songnum = -2;
                    Global.playsong = true;
                }
            }
            else
            {
                // Waits for the versus screen to go inactive before the HUD shows.
                if (!showhud && !vsscreen.gameObject.activeSelf)
                {
                    showhud = true;
                    hud.StartBoss();
                }
            }

            // A third of max health flips the second-half song flag once. For example, maxhp 90
            // flips it below 30.
            if (threehorn != null && threehorn.hp < threehorn.maxhp / 3 && !Global.secondhalfsong)
            {
                Global.secondhalfsong = true;
            }

            if(threehorn != null && threehorn.dead && !end)
            {
                door.GetComponent<PolygonCollider2D>().isTrigger = true;
                end = true;

                Global.endsong = true;
                // The run-in state issues a single Runto toward 10 left and 5 up, then moves
                // straight on.
                gamestate = "andarrunin";

                for (int x = 0; x < invisiblewalls.Length; x++)
                    invisiblewalls[x].active = false;
            }
            else if (end)
            {
                switch(gamestate)
                {
                    case "andarrunin":

                        andar.walkingin = true;
                        andar.followturok = false;
                        tempv.x = transform.position.x - 10;
                        tempv.y = transform.position.y + 5;
                        andar.Runto(tempv);

                        gamestate = "waitafew";
                        

                        break;
                    case "waitafew":
                        // A 120-tick pause before Turok is frozen and speaks.
                        waitcount++;
                        if(waitcount > 120)
                        {
                            waitcount = 0;
                            gamestate = "t1";
                            turok.CantMove();
                            bubble.Add();
                            bubble.SetPerson(turok.gameObject);
                            bubble.NewActualText("There might be a way /out of Lost Valley /beyond this path.");
                        }
                        break;
                    case "t1":
                        // Turok is walked toward 10 left and 6 up on every tick while the line
                        // shows. The return of Walk is ignored, so the fade starts when the bubble
                        // is done, whether or not he has arrived.
                        turok.slowwalk = true;
                        tempv.x = transform.position.x - 10;
                        tempv.y = transform.position.y + 6;
                        turok.Walk(tempv);

                        if (bubble.done)
                        {
                            bubble.Remove();
                            gamestate = "waitfordark";
                            turok.godark = true;
                        }
                        break;
                    case "waitfordark":
                        waitcount++;
                        // Waits for near-full dark, with a 100-tick fallback; after "done" no case
                        // matches, so nothing else runs.
                        if (hud.darkalpha >= 0.99 || waitcount > 100)
                        {
                            gamestate = "done";
                            waitcount = 0;
                            turok.slowwalk = false;
                            turok.CanMove();
                            Global.gotolevel = 2;
                            Global.level1beatthreehorn = true;
                            Global.Achievement(0);
                            Global.SavePoint();
                        }
                        break;
                }
            }
            
        }
	}

    /// <summary>
    /// On first contact the boss is created at the trigger position, Andar is told not to attack,
    /// the HUD gets the boss, the camera aims 9 left and 1 up, and Turok freezes.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(!start && collision.gameObject.tag == "Turok")
        {
            start = true;

            threehorn = Instantiate(threehornprefab);

            tpos.x = transform.position.x;
            tpos.y = transform.position.y;
            tpos.z = 0;

            threehorn.transform.position = tpos;

            andar.dontattack = true;

            hud.threehorn = threehorn;

            cam.targetturok = false;

            tempv.x = transform.position.x - 9;
            tempv.y = transform.position.y + 1;

            cam.target = tempv;

            turok.CantMove();

            intro = true;
        }
    }
}
