/*
 * Runs a scripted encounter as a string-keyed state machine stepped once per physics tick. When
 * the player first enters the trigger, the player is frozen and the camera is pointed at the
 * lizards. After a pause, a chain of speech bubbles plays, each waiting for the previous text to
 * finish. The player then walks to this object, one more line plays, and the fight starts: doors
 * and invisible walls close and music begins. When both lizards are dead, everything reopens and a
 * saved flag makes later loads skip straight to "done".
 */
using UnityEngine;

public class FirstLizardMen : MonoBehaviour {

	private string gamestate = "wait";
	public LizardMen lizard1;
	public LizardMen lizard2;
	Turok turok;
	CameraControl camerac;

	bool start;
	int count;
	public SpeechBubble bubbleprefab;
	SpeechBubble bubble;

	public PolygonCollider2D door, door2, door3;
	public InvisibleWall[] invisiblewalls;

	public VersusScreen vsscreen;

	Vector3 tpos;
	Vector3 TPos(float x, float y, float z){
		tpos.x = x;
		tpos.y = y;
		tpos.z = z;
		return tpos;
	}

	Vector2 tempv;
	Vector2 TempV(float x, float y){
		tempv.x = x;
		tempv.y = y;
		return tempv;
	}

	void Awake () {
		bubble = Instantiate (bubbleprefab);
		bubble.gameObject.SetActive (false);
	}
	
	/// <summary>
	/// Runs after Awake, so the bubble already exists; the Turok and CameraControl lookups must
	/// finish before the trigger can fire.
	/// </summary>
	void Start () {
		turok = FindObjectOfType<Turok> ();
		camerac = FindObjectOfType<CameraControl> ();

		// A saved win skips the scene. Start is set so the trigger never restarts it, the doors
		// are left passable and both lizards are removed.
		if (Global.level5beatfirstlizardmen){
			gamestate = "done";
			door.isTrigger = true;
			door2.isTrigger = true;
			door3.isTrigger = true;
			lizard1.Remove ();
			lizard2.Remove ();
			start = true;
		}
	}

	void OnDestroy(){
		if (bubble!=null){
			Destroy (bubble.gameObject);
		}
	}

	void FixedUpdate () {
		switch (gamestate) {
		case "waitforcam":
			// Waits 31 ticks for the camera to pan before the first line.
			count++;
			if (count > 30) {
				count = 0;
				bubble.Add ();
				bubble.SetPerson (lizard1.gameObject);
				bubble.NewActualText ("Tonight moon big.");
				gamestate = "t1";
			}
			break;
		case "t1":
			if (bubble.done) {
				bubble.SetPerson (lizard1.gameObject);
				bubble.NewActualText ("We got offering for /Moon Lizard.");
				gamestate = "t2";
			}
			break;
		case "t2":
			if (bubble.done) {
				bubble.SetPerson (turok.gameObject);
				bubble.NewActualText ("Talking lizards. /They must have taken Andar.");
				gamestate = "t3";
			}
			break;
		case "t3":
			if (bubble.done) {
				gamestate = "turokwalk";
				bubble.Remove ();
			}
			break;
		case "turokwalk":
			// Walk returns true once the player reaches this object's position, so the next line
			// starts only after the walk ends.
			if (turok.Walk (TempV(transform.position.x, transform.position.y))){
				bubble.Add ();
				bubble.SetPerson (lizard2.gameObject);
				bubble.NewActualText ("Another offering!");
				gamestate = "t4";
			}
			break;
		case "t4":
			if (bubble.done){
				bubble.Remove ();
				turok.CanMove ();
				lizard1.stand = false;
				lizard2.stand = false;
				gamestate = "fight";
				camerac.targetturok = true;
				// Clearing isTrigger turns the door shapes back into solid blockers for the length
				// of the fight.
				door.isTrigger = false;
				door2.isTrigger = false;
				door3.isTrigger = false;
				for (int i = 0; i< invisiblewalls.Length;i++){
					invisiblewalls [i].active = true;
				}
				vsscreen.gameObject.SetActive (true);
				Global.songnum = -8;
				Global.playsong = true;
			}
			break;

		case "fight":
			// Checked every tick, so the win happens on the first tick both are dead, in either
			// order.
			if (lizard1.dead && lizard2.dead){
				Global.endsong = true;
				gamestate = "done";
				door.isTrigger = true;
				door2.isTrigger = true;
				door3.isTrigger = true;
				Global.level5beatfirstlizardmen = true;
				Global.SavePoint ();
				for (int i = 0; i< invisiblewalls.Length;i++){
					invisiblewalls [i].active = false;
				}
			}
			break;
		}
	}

	void OnTriggerEnter2D(Collider2D collision) {
		// The start flag makes the scene fire at most once per load.
		if (!start && collision.gameObject.tag == "Turok") {
			start = true;
			gamestate = "waitforcam";
			turok.CantMove ();
			camerac.targetturok = false;
			camerac.target = TempV(lizard1.transform.position.x,lizard2.transform.position.y);
		}
	}
}
