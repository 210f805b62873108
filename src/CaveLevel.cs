/*
 * Runs a cave level as a state machine stepped once per fixed update through the string gamestate.
 * Start reads saved Global flags (level started, campsite chosen, moon lizard beaten) to place
 * Turok and Andar and to switch scenery and camps on or off. A fresh start plays the intro
 * instead. FixedUpdate handles slow motion, camera shake and jump-spot levels, then moves through
 * dialogue, darkness fades and save points. Dialogue steps wait for bubble.done, the boss reaching
 * "done" starts the camp sequence, and the end trigger leads to a fade and a level change.
 */
using System.Collections.Generic;
using UnityEngine;

public class CaveLevel : MonoBehaviour {

	private Turok turok;
	private Andar andar;
	public SpeechBubble bubbleprefab;
	public GameObject camp2;
	public GameObject camp1;
	public GameObject camp1bed;
	private SpeechBubble bubble;
	public Trigger endlevel;
	public GameObject andartrapspot;

	private CameraControl camerac;
	public GameObject startpos;
	public GameObject walktopos;

	private string gamestate="start";
	private int count = 0;

	private HUD hud;
	private bool leveldone=false;

	public GameObject[] andarpositions;

	private int slowcount;
	private JumpDown[] jumpspots;

	public GameObject everythingout;
	public GameObject everythingin;

	public BossMoonLizard bml;
	private bool andarcheck=false;

	/// <summary>
	/// Letterboxes or pillarboxes the camera viewport to keep 16:9. For a 4:3 window, windowaspect
	/// is 1.333 and scaleheight is 1.333/1.778 = 0.75, so the rect starts at y 0.125 with height
	/// 0.75. An exact 16:9 window leaves the rect untouched.
	/// </summary>
	void Aspect() {
		// set the desired aspect ratio (hard-coded for 16:9)
		cam=FindObjectOfType<Camera>();
 
		float targetaspect = 16.0f / 9.0f;
 
		// determine the game window's current aspect ratio
		float windowaspect = (float)Screen.width / (float)Screen.height;
 
		// current viewport height should be scaled by this amount
		float scaleheight = windowaspect / targetaspect;
 
		// if scaled height is less than current height, add letterbox
		if (scaleheight < 1.0f)
		{  
			Rect rect = new Rect(0, (1.0f-scaleheight) / 2f, 1, scaleheight);
			cam.rect = rect;
		}
		else if (scaleheight > 1.0f) // add pillarbox
		{
			// For a 21:9 window (2.333), aspect is 1.778/2.333 ≈ 0.762, leaving an inset of about
			// 0.119 on each side.
			float aspect = targetaspect / windowaspect;
			float inset = (1.0f - aspect) / 2f;  
			Rect rect = new Rect(inset, 0, aspect, 1);
			cam.rect = rect;
		}
	}

	
	/// <summary>
	/// The speech bubble is created once and kept hidden until a dialogue step shows it. OnDestroy
	/// removes it with the level.
	/// </summary>
	void Awake () {
		Global.levelnum=5;
		bubble = Instantiate(bubbleprefab);
		bubble.gameObject.SetActive(false);
	}
	// Use this for initialization
	void Start () {
		jumpspots = FindObjectsOfType<JumpDown>();

		hud = FindObjectOfType<HUD>();
		turok = FindObjectOfType<Turok>();
		andar = FindObjectOfType<Andar>();
		camerac = FindObjectOfType<CameraControl>();

		andar.andarpositions = andarpositions;
		andar.levelnum=5;
		bml = FindObjectOfType<BossMoonLizard>();

		// Resume path: the level was already started, so the intro is skipped and play goes
		// straight to explore.
		if(Global.startedlevel5) {
			if(!Global.level5setupcampsite) {
				camp2.gameObject.SetActive(false);
			}
			gamestate="explore";

			// At campsite 2 both characters start beside camp2. tpos.z is set to 0 so they stay on
			// the 2D plane.
			if(Global.level5campsite==2) {
				tpos.x = camp2.transform.position.x+2f;
				tpos.y = camp2.transform.position.y-1f;
				tpos.z = 0;
				turok.transform.position = tpos;
				tpos.x = camp2.transform.position.x+3f;
				tpos.y = camp2.transform.position.y;
				andar.transform.position = tpos;
				everythingout.gameObject.SetActive(false);
				everythingin.gameObject.SetActive(true);
			} else {
				turok.SetPosAndDir(camp1.transform.position.x-1.5f, camp1.transform.position.y-1f, 2);
				// Andar stands at camp1 only after the moon lizard is beaten. Otherwise he goes 20
				// units above the trap spot.
				if(Global.level5beatmoonlizard) {
					andar.SetPosAndDir(camp1.transform.position.x-3.5f, camp1.transform.position.y-1f, 0);
				} else {
					andar.SetPosAndDir(andartrapspot.transform.position.x, andartrapspot.transform.position.y+20f, 1);
				}
				everythingout.gameObject.SetActive(true);
				everythingin.gameObject.SetActive(false);
			}
		} else {
			// Fresh start hides both camps. They are switched on later in godarkcamp and
			// waitfordark.
			camp1.gameObject.SetActive(false);
			camp1bed.gameObject.SetActive(false);
			camp2.gameObject.SetActive(false);
			everythingout.gameObject.SetActive(true);
			everythingin.gameObject.SetActive(false);
		}

		if(Global.bone5) {
			FindObjectOfType<BonePile>().gameObject.SetActive(false);
		}
		Global.levelnum=5;

		// The Andar position markers are only tinted with Global.invisible, so they keep working
		// as positions without being seen.
		var c = Global.invisible;
		for(int i=0;i<andarpositions.Length;i++) {
			andarpositions[i].GetComponent<SpriteRenderer>().color=c;
		}
		Aspect();
	}
	
	void OnDestroy() {
		if(bubble!=null) {
			Destroy(bubble.gameObject);
		}
	}

	private Vector2 tempv;
	private Vector3 tpos;

	private Camera cam;

	void FixedUpdate () {
		// This runs once, on the first fixed step after every Start, and removes Andar if a save
		// marked him gone.
		if(!andarcheck) {
			andarcheck=true;
			if(Global.andargone) {
				andar.Remove();
			}
		}

		if(!Global.gamepaused) {
			// Moving the boss to "done2" and setting level5setupcampsite makes this fire only
			// once.
			if(!Global.level5setupcampsite && bml.gamestate=="done") {
				bml.gamestate="done2";
				gamestate="setupcamp";
				Global.level5setupcampsite=true;
				Global.SavePoint();
			}

			// Any slowtime sets timeScale to 0.2 and slowcount to 2. The decrement below brings
			// slowcount to 1 in the same step, so normal speed returns on the first later step
			// with no new slowtime.
			int slowtime = turok.SlowTime();
			if(slowtime>0) {
				Time.timeScale=0.2f;
				slowcount = 2;
				camerac.Shake(slowtime);
			} else if(turok.shakecamera>0) {
				camerac.Shake(turok.shakecamera);
				turok.shakecamera = 0;
			}

			if(!leveldone && endlevel.turokhit) {
				gamestate="darktoexit";
				leveldone = true;
			}

			// When climbing starts, spots at or below Turok's climb level are treated as the same
			// level. When jumping down starts, the comparison is strict, so spots at his current
			// level count as lower.
			if(turok.startclimb) {
				for(int i=0;i<jumpspots.Length;i++) {
					if(jumpspots[i].climblevel<=turok.climblevel) {
						jumpspots[i].SameLevel();
					}else {
						jumpspots[i].LowerLevel();
					}
				}
				turok.startclimb = false;
			} else if(turok.startjumpdown) {
				for(int i=0;i<jumpspots.Length;i++) {
					if(jumpspots[i].climblevel<turok.climblevel) {
						jumpspots[i].SameLevel();
					}else {
						jumpspots[i].LowerLevel();
					}
				}
				turok.startjumpdown = false;
			}

			if(slowcount>0) {
				slowcount--;
				if(slowcount<=0) {
					Time.timeScale=1f;
				}
			}

			// This resets timeScale whenever no slowdown is pending but the scale is still
			// changed.
			if(slowcount<=0 && Time.timeScale!=1f) {
				Time.timeScale=1f;
			}

			// Each case runs once per fixed step. Dialogue cases stay put until the bubble reports
			// done, then show the next line and move on.
			switch(gamestate) {
				case "start":
				hud.HideHUD();
				camerac.targetturok = false;
				// During the intro walk the camera holds 8 units left of camp1 rather than
				// following Turok.
				tempv.x = camp1.transform.position.x-8;
				tempv.y = camp1.transform.position.y;
				camerac.target = tempv;
				turok.SkipWakup();
				turok.CantMove();
				turok.slowwalk = true;
				andar.walkingin = true;
				tempv.x = walktopos.transform.position.x-1;
				tempv.y = walktopos.transform.position.y+2;
				andar.Runto(tempv);
				gamestate = "walkin";
				break;
				case "walkin":
				tempv.x = walktopos.transform.position.x;
				tempv.y = walktopos.transform.position.y;
				if(turok.Walk(tempv)) {
					gamestate="t1";
					turok.SetPosAndDir(turok.X, turok.Y, 2);
					tempv.x = walktopos.transform.position.x-4;
					tempv.y = walktopos.transform.position.y;
					andar.Runto(tempv);

					bubble.gameObject.SetActive(true);
					bubble.SetPerson(andar.gameObject);
					bubble.NewActualText("Look Turok. /There are some healing /plants up there!");
				}
				break;
				case "t1":
				if(bubble.done) {
					bubble.SetPerson(andar.gameObject);
					bubble.NewActualText("I wonder what sort of /creatures live in these /caves.");
					gamestate = "t2";
				}
				break;
				case "t2":
				if(bubble.done) {
					bubble.SetPerson(turok.gameObject);
					bubble.NewActualText("This looks like a good /place to set up camp /and rest.");
					gamestate = "t3";
				}
				break;
				case "t3":
				if(bubble.done) {
					bubble.Remove();
					turok.godark = true;
					gamestate="godarkcamp";
				}
				break;
				case "godarkcamp":
				count++;
				// This waits for full darkness, or gives up after 100 steps. count is reset so
				// later waits start from zero.
				if(hud.darkalpha >=0.99f || count>100) {
					// andargone is saved here, so a reload removes Andar through the andarcheck
					// step.
					Global.andargone = true;
					hud.ShowHUD();
					turok.slowwalk=false;
					andar.walkingin = false;
					gamestate = "wheresandar";
					count = 0;
					turok.SetPosAndDir(camp1.transform.position.x-1.5f, camp1.transform.position.y-1f, 2);
					andar.SetPosAndDir(andartrapspot.transform.position.x, andartrapspot.transform.position.y+20f, 0);
					turok.wakeup = true;
					turok.dir = 2;
					// startedlevel5 is saved here, so a reload resumes in explore at camp1.
					Global.startedlevel5 = true;
					Global.SavePoint();
					camp1.gameObject.SetActive(true);
					camp1bed.gameObject.SetActive(true);
					camerac.targetturok = true;
				}
				break;
				case "wheresandar":
				count++;
				if(count>100) {
					count = 0;
					bubble.gameObject.SetActive(true);
					bubble.SetPerson(turok.gameObject);
					bubble.NewActualText("Where is Andar?");
					gamestate = "t4";
				}
				break;
				case "t4":
				if(bubble.done) {
					bubble.SetPerson(turok.gameObject);
					bubble.NewActualText("I should go look for him.");
					gamestate="t5";
				}
				break;
				case "t5":
				if(bubble.done) {
					bubble.Remove();
					gamestate = "explore";
					turok.CanMove();
				}
				break;
				// setupcamp lasts a single step and then hands over to campt2.
				case "setupcamp":
				bubble.gameObject.SetActive(true);
				bubble.SetPerson(turok.gameObject);
				bubble.NewActualText("Let us set up camp here.");
				turok.CantMove();
				Global.level5setupcampsite = true;
				gamestate="campt2";
				break;
				case "campt2":
				if(bubble.done) {
					bubble.Remove();
					gamestate="waitfordark";
					turok.godark = true;
				}
				break;
				case "waitfordark":
				count++;
				if(hud.darkalpha >=0.99f || count>100) {
					turok.Rest();
					count = 0;
					gamestate="andarcamp2";
					count = 0;
					turok.CanMove();
					// Saving campsite 2 makes Start put both characters at camp2 on reload.
					Global.level5campsite = 2;
					Global.SavePoint();
					camp2.gameObject.SetActive(true);
					tpos.x = camp2.transform.position.x+3f;
					tpos.y = camp2.transform.position.y;
					tpos.z = 0;
					andar.transform.position = tpos;
					bubble.Add();
					bubble.SetPerson(andar.gameObject);
					bubble.NewActualText("I will rest here /while you find the /way out of this /cave.");
				}
				break;
				case "andarcamp2":
				if(bubble.done) {
					bubble.Remove();
					gamestate = "explore";
				}
				break;
				// The end trigger spends one step starting the fade. waitfordark2 then sets
				// gotolevel to 4 and enters "done", which matches no case, so the machine stops.
				case "darktoexit":
				gamestate = "waitfordark2";
				turok.godark = true;
				break;
				case "waitfordark2":
				count++;
				if(hud.darkalpha >=0.99f || count>100) {
					Global.gotolevel = 4;
					gamestate = "done";
				}
				break;
			}
		}
	}

}
