/*
 * Runs a one-time pickup scene. When the player enters the trigger, the player is frozen, the
 * camera centres here and the player walks to this spot. A line of text plays, then a 101-tick
 * pickup pause. After that the item flags and an achievement are recorded, a save point is taken,
 * and control and the camera are handed back.
 */
using UnityEngine;

public class FlintArea : MonoBehaviour {

	Turok turok;
	CameraControl cam;
	bool start;
	public GameObject flintstone;
	private string gamestate = "wait";
	SpeechBubble bubble;
	public SpeechBubble bubbleprefab;
	int count;
	HUD hud;

	void Awake () {
		bubble = Instantiate (bubbleprefab);
		// The bubble is hidden at once and only shown when the walk finishes.
		bubble.Remove ();
	}

	void Start () {
		hud = FindObjectOfType<HUD> ();
		// Already collected: hide the item and mark the scene started, so the trigger is ignored.
		if (Global.gotflintstones == true) {
			flintstone.gameObject.SetActive (false);
			start = true;
		}
		turok = FindObjectOfType<Turok> ();
		cam = FindObjectOfType<CameraControl> ();
	}

	void OnDestroy(){
		if (bubble!=null){
			Destroy (bubble.gameObject);
		}
	}

	void FixedUpdate () {
		switch (gamestate) {
		case "walktoflint":
			if (turok.Walk (transform.position)) {
				bubble.Add ();
				bubble.SetPerson (turok.gameObject);
				bubble.NewActualText ("With these flint stones I /can make fire to light /my arrows.");
				gamestate = "t1";
				// These flags go on the player while the text and pickup pause play; they are not
				// cleared in this class.
				turok.pickingup = true;
				turok.berrypickup = true;
				flintstone.gameObject.SetActive (false);
			}
			break;
		case "t1":
			if (bubble.done) {
				bubble.Remove ();
				gamestate = "pickingup";
			}
			break;
		case "pickingup":
			count ++;
			// 101 ticks of pickup pause before the rewards are given and control returns.
			if (count > 100){
				count = 0;
				gamestate = "done";
				Global.Achievement (12);
				Global.gotflintstones = true;
				Global.foundflint = true;
				Global.SavePoint ();
				cam.targetturok = true;
				turok.CanMove ();
				hud.Refresh ();
			}
			break;
		}
	}

	void OnTriggerEnter2D(Collider2D collision) {
		if (!start && collision.gameObject.tag == "Turok") {
			start = true;
			gamestate = "walktoflint";
			turok.CantMove ();
			cam.targetturok = false;
			cam.target = transform.position;
		}
	}
}
