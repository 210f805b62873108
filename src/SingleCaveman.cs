/*
 * Runs a one-time caveman encounter as a string state machine stepped in FixedUpdate: wait, start,
 * t1, fight, cavemanrun, t2, done. Turok entering the trigger starts it, and bubble.done gates
 * each talking stage. The fight ends when the caveman is dead; he then runs off and is removed.
 * Global.beatlevel1singlecaveman records completion. If it is already set at Awake, the scene
 * begins in done with the entrance and exit passable.
 */
using UnityEngine;

public class SingleCaveman : MonoBehaviour
{
    public Caveman cavemanprefab;

    Caveman caveman;
    Turok turok;
    Andar andar;
    string gamestate = "wait";

	public SpeechBubble bubbleprefab;
	SpeechBubble bubble;

	public GameObject entrance;
	public GameObject exit;

    CameraControl camerac;

    int count;
    public InvisibleWall[] invisiblewalls;
    public VersusScreen vsscreen;
	int runtime;

    Vector3 tpos;
    Vector2 tempv;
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

	// Use this for initialization
	void Awake()
    {
        if (Global.beatlevel1singlecaveman == true)
        {
            gamestate = "done";
            entrance.GetComponent<PolygonCollider2D>().isTrigger = true;
            exit.GetComponent<PolygonCollider2D>().isTrigger = true;
        }
        else
        {
            // While the encounter is pending, only the entrance is made passable. The exit
            // collider is left as it is until done.
            entrance.GetComponent<PolygonCollider2D>().isTrigger = true;
            caveman = Instantiate<Caveman>(cavemanprefab);
            caveman.transform.position = TPos(transform.position.x + 2, transform.position.y + 3, 0);
            caveman.SetNextPos(TempV(caveman.transform.position.x, caveman.transform.position.y));
            caveman.drawaftermovedir(0, false);
            caveman.runawaycaveman = true;
        }

		// The bubble is created in both branches, so every state that uses it can rely on it
		// existing.
		bubble = Instantiate<SpeechBubble> (bubbleprefab);
		bubble.gameObject.SetActive (false);
	}

	void Start()
	{
		camerac = FindObjectOfType<CameraControl> ();
		turok = FindObjectOfType<Turok> ();
		andar = FindObjectOfType<Andar>();
	}

	void OnDestroy()
	{
	    // The spawned caveman and bubble are separate scene objects, so they are destroyed along
	    // with this one.
	    if (caveman != null)
	        Destroy(caveman.gameObject);
        if (bubble != null)
        	Destroy (bubble.gameObject);
	}

    void FixedUpdate()
    {
        switch (gamestate)
        {
            case "start":
                gamestate = "t1";
                // Making the entrance solid closes Turok in. The camera stops following Turok and
                // aims at a point 1 right and 3 up from this object.
                entrance.GetComponent<PolygonCollider2D>().isTrigger = false;
                bubble.gameObject.SetActive(true);
                bubble.SetPerson(andar.gameObject);
                bubble.NewActualText("This caveman looks /like he wants to fight.");

                turok.CantMove();
                camerac.targetturok = false;
                camerac.target.x = transform.position.x + 1;
                camerac.target.y = transform.position.y + 3;
                break;
            case "t1":
				// Once the line has been read, the fight begins: walls turn on, Andar stops
				// attacking and following, the versus screen shows and song 12 starts.
				if (bubble.done) {
					bubble.Remove ();
                    gamestate = "fight";
                    caveman.pause = false;
					andar.dontattack = true;
					andar.followturok = false;
                    turok.CanMove();
                    for (int i = 0; i < invisiblewalls.Length;i++)
                    {
                        invisiblewalls[i].active = true;
                    }

                    vsscreen.gameObject.SetActive(true);

                    Global.songnum = 12;
                    Global.playsong = true;
                }
                break;
            case "fight":
                // When the caveman dies, he is sent to run toward a point 12 right and 5 down,
                // Turok is frozen and the song ends.
                if (caveman.dead)
                {
                    gamestate = "cavemanrun";
                    caveman.Run(TempV (transform.position.x + 12, transform.position.y - 5));
                    turok.CantMove();

                    Global.endsong = true;
                }
                break;
            case "cavemanrun":
				runtime++;
				// The run ends when the Manhattan distance to (x + 12, y - 5) is below 4, or after
				// 600 steps. A caveman at (x + 9, y - 4) has distance 3 + 1 = 4 and keeps running.
				// Otherwise Run is reissued each step toward (x + 10, y - 5).
				if (Mathf.Abs (caveman.X - (transform.position.x + 12)) + Mathf.Abs (caveman.Y - (transform.position.y - 5)) < 4 || runtime >600) {
					gamestate = "t2";
					bubble.Add ();
					bubble.SetPerson (turok.gameObject);
					bubble.NewActualText ("He got away.");
					caveman.runawaycaveman = false;
					caveman.pause = true;
					camerac.targetturok = true;

					caveman.Remove ();
				} else {
					caveman.Run(TempV (transform.position.x + 10, transform.position.y - 5));
				}
                break;
			case "t2":
				if (bubble.done) {
					bubble.Remove ();
                    gamestate = "done";
					andar.dontattack = false;
					andar.followturok = true;
                    turok.CanMove();
                    // The completion flag is set before Global.SavePoint is called.
                    Global.beatlevel1singlecaveman = true;
                    Global.SavePoint();
                    for (int i = 0; i < invisiblewalls.Length; i++)
                    {
                        invisiblewalls[i].active = false;
                    }
				}
                break;
            case "done":
                // done reapplies the passable colliders on every step.
                entrance.GetComponent<PolygonCollider2D>().isTrigger = true;
				exit.GetComponent<PolygonCollider2D>().isTrigger = true;
                break;
        }
    }

	void OnTriggerEnter2D(Collider2D collision)
	{
		// Only Turok's first entry while in wait starts the encounter.
		if (gamestate == "wait" && collision.gameObject.tag == "Turok") {
			gamestate = "start";
		}
	}
}
