/*
 * Scripts a one-time tutorial as a state machine keyed by strings and stepped once per FixedUpdate
 * while the game isn't paused. Each state waits for a condition and then sets the next state. The
 * condition may be the dialogue bubble reporting done, turok.Walk returning true, dummies or
 * targets broken or hit, or a frame counter passing a limit. On each change it reconfigures
 * Turok's allowed actions, Andar, the camera and the two bubbles. The counters waitcount and
 * combotime are shared across states, so transitions reset them. Start jumps straight to "done"
 * when the tutorial was already beaten.
 */
using UnityEngine;

public class NewTutorial : MonoBehaviour {

	/// <summary>
	/// Name of the current step, matched by FixedUpdate's switch against string literals; "done"
	/// has no case, so reaching it makes FixedUpdate do nothing.
	/// </summary>
	private string gamestate;
	private Turok turok;
	private Andar andar;
	/// <summary>
	/// Public flags that this class sets when the tutorial is skipped in Start or finished in the
	/// last state.
	/// </summary>
	public bool start;
	public bool done;
	int count;
	public SpeechBubble bubbleprefab;
	public SpeechBubble infobubbleprefab;
	SpeechBubble bubble;
	public trainingdummy[] dummies;
	public trainingdummy[] bowtargets;
	public Trigger[] logtriggers;
	public Trigger walktrigger;
	public HUD hud;
	public TargetAndar targetandarprefab;
	/// <summary>
	/// Moving target spawned during the bow section; this component destroys it in OnDestroy.
	/// </summary>
	TargetAndar targetandar;
	CameraControl camerac;
	/// <summary>
	/// Marks that the attack input for the current attempt has been read; it is cleared once Turok
	/// has been walked back into place, so the next press is read again.
	/// </summary>
	bool chargingattack;
	int waitcount;
	int dodgecount;
	int logjumptime;
	/// <summary>
	/// Scales vertical offsets of Andar's run targets, e.g. 11 * 0.625 = 6.875 units down in state
	/// t5.
	/// </summary>
	float yratio = 0.625f;
	/// <summary>
	/// One-shot flags so that some lines are said only the first time their state is reached.
	/// </summary>
	bool firstfailcombo = true;
	bool firstbowtext = true;
	bool firstmovingshot = true;
	SpeechBubble infobubble;
	public GameObject infowalk, infoattack, infoattack2, infobow, inforoll, infojump;
	/// <summary>
	/// Step counter for the combo and bow sections; past 2000 or 4000 fixed steps the section
	/// counts as passed even if targets remain.
	/// </summary>
	int combotime;

	Vector3 tpos;
	Vector2 tempv;

	/// <summary>
	/// Fills and returns a reused field rather than building a new vector at each call site;
	/// Vector3 is a struct, so callers receive a copy.
	/// </summary>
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
	void Awake () {
		// The bubbles are created here, hidden, so they exist before any state uses them;
		// infobubble has letterbyletter turned off.
		bubble = Instantiate (bubbleprefab);
		bubble.gameObject.SetActive(false);
		infobubble = Instantiate(infobubbleprefab);
		infobubble.letterbyletter = false;
		infobubble.gameObject.SetActive(false);
	}
	void Start () {
		gamestate = "start";
		turok = FindObjectOfType<Turok> ();
		andar = FindObjectOfType<Andar> ();
		camerac = FindObjectOfType<CameraControl> ();
		hud = FindObjectOfType<HUD> ();
		// Skipping jumps to the "done" state, which no case handles.
		if (Global.beatlevel1tutorial) {
			gamestate = "done";
			done = true;
			start = true;
		}
	}
	/// <summary>
	/// The bubbles and target were instantiated as separate objects, so they would outlive this
	/// component unless destroyed here.
	/// </summary>
	void OnDestroy()
	{
		if (bubble != null)
			Destroy (bubble.gameObject);
		if (infobubble != null)
			Destroy (infobubble.gameObject);
		if (targetandar != null)
			Destroy (targetandar.gameObject);
	}
	
	void FixedUpdate () {
		if (!Global.gamepaused) {
			switch (gamestate) {
			case "start":
				// Runs on every step of this state, keeping the HUD hidden until t5 shows it; the
				// intro begins once turok.wakeup is false, with every ability and movement locked.
				hud.HideHUD ();
				if (!turok.wakeup) {
					turok.canjump = false;
					turok.cannormal = false;
					turok.canbow = false;
					turok.canroll = false;
					turok.CantMove ();
					gamestate = "t1";
					bubble.gameObject.SetActive (true);
					bubble.SetPerson (turok.gameObject);
					bubble.NewActualText ("How long have I been /out Andar?");
				}
				break;
			// The dialogue runs start, t1, t3, t4, t2, t5 in that order, each state waiting for
			// bubble.done before it swaps speaker and text.
			case "t1":
				if (bubble.done) {
					gamestate = "t3";
					bubble.SetPerson (andar.gameObject);
					bubble.NewActualText ("I do not know. It has been /so long I lost track /of time.");
				}
				break;
			case "t3":
				if (bubble.done) {
					gamestate = "t4";
					bubble.SetPerson (turok.gameObject);
					bubble.NewActualText ("Let us make sure we are /ready to continue our /search for a way out of /Lost Valley.");
				}
				break;
			case "t4":
				
				if (bubble.done) {
					gamestate = "t2";
					bubble.SetPerson (andar.gameObject);
					bubble.NewActualText ("I set up a training area /while you were asleep.");
				}
				break;
			case "t2":
				
				if (bubble.done) {
					gamestate = "t5";
					bubble.SetPerson (andar.gameObject);
					bubble.NewActualText ("Do you still remember /how to walk Turok?");
				}
				break;
			case "t5":
				if (bubble.done) {
					hud.ShowHUD ();
					bubble.Remove ();
					// Andar runs 4 right and 11 * yratio = 6.875 down; Turok can move only after
					// the andarrun state sees that Andar has stopped running.
					andar.Runto (TempV (andar.X + 4, andar.Y - 11 * yratio));
					gamestate = "andarrun";
					infobubble.Add ();
					infobubble.stay = true;
					infobubble.SetPerson (infowalk.gameObject);
					if (Global.gamepad)
						infobubble.NewActualText ("Left Stick to move");
					else
						infobubble.NewActualText ("WASD to move");
				}
				break;
			case "andarrun":
				if (!andar.runningto) {
					gamestate = "gototraining";
					turok.CanMove ();
				}
				break;
			case "gototraining":
				// Once walktrigger reports Turok, he is locked and steered by Walk, which is
				// retried each step until it returns true; his stand point is 1.1 left and 0.6
				// below dummy 0.
				if (walktrigger.turokhit) {
					infobubble.Remove ();
					turok.CantMove ();
					if (turok.Walk (TempV (dummies [0].transform.position.x - 1.1f, dummies [0].transform.position.y - 0.6f))) {
						Global.songnum = 3;
						Global.noloopsong = true;
						Global.playsong = true;
						gamestate = "playerattack";
						// Keeps the position Walk reached and sets direction 6, the value used at
						// each single-dummy station.
						turok.SetPosAndDir (turok.X, turok.Y, 6);
						bubble.Add ();
						bubble.SetPerson (andar.gameObject);
						bubble.NewActualText ("Attack these targets with /your knife.");
						turok.cannormal = true;
						infobubble.Add ();
						infobubble.SetPerson (infoattack.gameObject);
						if (Global.gamepad)
							infobubble.NewActualText ("X button to attack");
						else
							infobubble.NewActualText ("Left Click to attack");
					}
				}
				break;
			case "playerattack":
				// Holding the "p1normal" input triggers one attack and moves on at once, without
				// checking whether dummy 0 breaks.
				if (Input.GetButton (Jstring ("normal"))) {
					turok.Attack ();
					gamestate = "movetosecond";
				}
				break;
			case "movetosecond":
				if (turok.Walk (TempV (dummies [1].transform.position.x - 1.1f, dummies [1].transform.position.y - 0.6f))) {
					gamestate = "playerattack2";
					turok.SetPosAndDir (turok.X, turok.Y, 6);
					bubble.SetPerson (andar.gameObject);
					bubble.NewActualText ("You need to use more /strength to destroy this /target.");
					infobubble.SetPerson (infoattack2.gameObject);
					if (Global.gamepad)
						infobubble.NewActualText ("Hold X to charge");
					else
						infobubble.NewActualText ("Hold Left Mouse Button /to charge");
					
				}
				break;
			case "playerattack2":
				// The first held press starts a charge; after that NRelease is called on each step
				// the button is up.
				if (!chargingattack) {
					if (Input.GetButton (Jstring ("normal"))) {
						turok.NCharge ();
						chargingattack = true;
					}
				} else {
					if (!Input.GetButton (Jstring ("normal"))) {
						turok.NRelease ();
					}
					// While meleemode is set, nothing below runs. Afterwards a broken dummy 1
					// sends Turok on to dummy 2. Otherwise, once attackcharge is 0 and
					// attackstrengthwait has run out, he is walked back and chargingattack is
					// cleared so another charge can start.
					if (!turok.meleemode) {
						if (dummies [1].broken) {
							if (turok.Walk (TempV (dummies [2].transform.position.x - 1.1f, dummies [2].transform.position.y - 0.6f))) {
								gamestate = "playerattack3";
								turok.SetPosAndDir (turok.X, turok.Y, 6);
								bubble.Remove ();
							}
						} else {
							//end of attack
							if (turok.attackcharge == 0 && turok.attackstrengthwait <= 0) {
								if (turok.Walk (TempV (dummies [1].transform.position.x - 1.1f, dummies [1].transform.position.y - 0.6f))) {
									chargingattack = false;
									turok.SetPosAndDir (turok.X, turok.Y, 6);
								}
							}
						}
					}
				}
				break;
			case "playerattack3":
				if (!chargingattack) {
					if (Input.GetButton (Jstring ("normal"))) {
						turok.NCharge ();
						chargingattack = true;
					}
				} else {
					if (!Input.GetButton (Jstring ("normal"))) {
						turok.NRelease ();
					}
					// Same charge cycle as playerattack2, for dummy 2. Breaking it ends the
					// single-target drills and sends Andar 8 right and 8 * 0.625 = 5 down.
					if (!turok.meleemode) {
						if (dummies [2].broken) {
							infobubble.Remove ();
							gamestate = "walktocombo";
							andar.Runto (TempV (andar.X + 8, andar.Y - 8 * yratio));
						} else {
							//end of attack
							if (turok.attackcharge == 0 && turok.attackstrengthwait <= 0) {
								if (turok.Walk (TempV (dummies [2].transform.position.x - 1.1f, dummies [2].transform.position.y - 0.6f))) {
									chargingattack = false;
									turok.SetPosAndDir (turok.X, turok.Y, 6);
								}
							}
						}
					}
				}
				break;
			case "walktocombo":
				// For the combo Turok stands 1.1 right of and 0.6 above dummy 3, opposite the
				// earlier stations, with direction 2.
				if (turok.Walk (TempV (dummies [3].transform.position.x + 1.1f, dummies [3].transform.position.y + 0.6f))) {
					
					gamestate = "comboattack";
					turok.SetPosAndDir (turok.X, turok.Y, 2);
					chargingattack = false;
					bubble.gameObject.SetActive (true);
					bubble.SetPerson (andar.gameObject);
					bubble.NewActualText ("Try destroying those /three with consecutive /attacks.");
				}
				break;
			case "comboattack":
				// The first press unlocks free movement for the attempt, and chargingattack marks
				// that the attempt has begun.
				if (!chargingattack) {
					if (bubble != null && bubble.done)
						bubble.Remove ();
					if (Input.GetButton (Jstring ("normal"))) {
						turok.CanMove ();
						chargingattack = true;
					}
				} else {
					// combotime is not reset between failed attempts, so 2000 fixed steps in total
					// across retries passes the section regardless of the dummies.
					combotime++;
					if ((dummies [3].broken && dummies [4].broken && dummies [5].broken) || combotime > 2000) {
						combotime = 0;
						turok.CantMove ();
						if (bubble != null)
							bubble.Remove ();
						gamestate = "andart";
						bubble.Add ();
						bubble.SetPerson (andar.gameObject);
						bubble.NewActualText ("I have more set up over /here.");
					} else {
						//end of attack
						if (turok.attackcharge == 0 && turok.attackstrengthwait <= 0) {
							turok.CantMove ();
							if (firstfailcombo) {
								firstfailcombo = false;
								if (bubble != null)
									bubble.Remove ();
								bubble.Add ();
								bubble.SetPerson (andar.gameObject);
								bubble.NewActualText ("Let me reset it /and you can try again.");
							}
							if (turok.Walk (TempV (dummies [3].transform.position.x + 1.1f, dummies [3].transform.position.y + 0.6f))) {
								chargingattack = false;
								turok.SetPosAndDir (turok.X, turok.Y, 2);
								dummies [3].Fix ();
								dummies [4].Fix ();
								dummies [5].Fix ();
							}
						}
					}
				}
				break;
			case "andart":
				if (bubble.done) {
					bubble.Remove ();
					gamestate = "andargotobow";
					infobubble.Remove ();
					// Andar runs 16 right and 16 * 0.625 = 10 up, and the camera stops following
					// Turok and tracks Andar instead.
					andar.Runto (TempV (andar.X + 16, andar.Y + 16 * yratio));
					//camera target andar
					camerac.targetturok = false;
					camerac.target.x = andar.X;
					camerac.target.y = andar.Y;
				}
				break;
			case "andargotobow":
				if (!andar.runningto) {
					gamestate = "gotobow";
					andar.SetPosAndDir (andar.X, andar.Y, 1);
				} else {
					// Tracks Andar each step while he runs, framed 2 units below him.
					camerac.target.x = andar.X;
					camerac.target.y = andar.Y - 2;
				}
				break;
			case "gotobow":
				// Turok's bow spot is 8.6 left of and 0.3 above the first bow target; bow use is
				// enabled and speedmultiplier is set to 0 on arrival.
				if (turok.Walk (TempV (bowtargets [0].transform.position.x - 8.6f, bowtargets [0].transform.position.y + 0.3f))) {
					gamestate = "shootbow";
					turok.canbow = true;
					turok.speedmultiplier = 0;
					bubble.Add ();
					bubble.SetPerson (andar.gameObject);
					bubble.NewActualText ("Try hitting these targets /with your bow.");
					infobubble.Add ();
					infobubble.stay = true;
					infobubble.SetPerson (infobow.gameObject);
					if (Global.gamepad)
						infobubble.NewActualText ("RB or RT to use bow /Hold to charge/LS to aim");
					else
						infobubble.NewActualText ("Right Mouse Button /to use bow /Hold to charge/WASD to aim");
				}
				break;
			case "shootbow":
				// Ammo is topped back up to 1 on every step, so the drill can't run out of arrows.
				if (turok.arrowammo <= 0) {
					turok.arrowammo = 1;
				}
				if (firstbowtext) {
					if (bubble.done) {
						bubble.SetPerson (andar.gameObject);
						bubble.NewActualText ("Use more strength to hit /the further targets.");
						firstbowtext = false;
					}
				} else {
					if (bubble != null && bubble.done)
						bubble.Remove ();
				}
				// CanMove is granted only while a bow input is held, either the button or the bow2
				// axis above 0.5.
				if (Input.GetButton (Jstring ("bow")) || Input.GetAxis (Jstring ("bow2")) > 0.5)
					turok.CanMove ();
				else
					turok.CantMove ();
				combotime++;
				// Needs all eight bow targets hit, or 4000 steps, so bowtargets must hold at least
				// eight entries.
				if ((bowtargets [0].hit && bowtargets [1].hit && bowtargets [2].hit && bowtargets [3].hit &&
				    bowtargets [4].hit && bowtargets [5].hit && bowtargets [6].hit && bowtargets [7].hit) ||
				    combotime > 4000) {
					combotime = 0;
					infobubble.Remove ();
					gamestate = "andarmovetext";
					if (bubble != null)
						bubble.Remove ();
					bubble.Add ();
					bubble.SetPerson (andar.gameObject);
					bubble.NewActualText ("Now try hitting a /moving target.");
				}
				break;
			case "andarmovetext":
				if (bubble.done) {
					bubble.Remove ();
					// godark starts a fade. waitfordark moves on when hud.darkalpha reaches 0.99
					// or after 100 steps, so a fade that never completes can't hold the tutorial.
					turok.godark = true;
					gamestate = "waitfordark";
					turok.CantMove ();
				}
				break;
			case "waitfordark":
				waitcount++;
				if (hud.darkalpha >= 0.99f || waitcount > 100) {
					gamestate = "movingtargetfirst";
					// While the screen is dark the moving target is spawned at Andar plus 0.7 and
					// 2, and Andar is moved 20 units left.
					targetandar = Instantiate (targetandarprefab);
					targetandar.transform.position = TPos (andar.X + 0.7f, andar.Y + 2f, 0);
					andar.SetPosAndDir (andar.X - 20, andar.Y, 1);
					waitcount = 0;
					Global.songnum = 3;
					Global.noloopsong = true;
					Global.playsong = true;
				}
				break;
			case "movingtargetfirst":
				if (turok.arrowammo <= 0) {
					turok.arrowammo = 1;
				}
				// The first moving shot is staged: a held bow input starts the charge and
				// releasing it ends the charge. Then 60 steps pass so the arrow can land before
				// targetandar.hit is checked.
				if (Input.GetButton (Jstring ("bow")) || Input.GetAxis (Jstring ("bow2")) > 0.5) {
					turok.CanMove ();
					gamestate = "chargefirstshot";
				}
				break;
			case "chargefirstshot":
				if (!Input.GetButton (Jstring ("bow")) && Input.GetAxis (Jstring ("bow2")) <= 0.5) {
					gamestate = "waitfirstshot";
					turok.CantMove ();
				}
				break;
			case "waitfirstshot":
				waitcount++;
				if (waitcount > 60) {
					// A hit on the first shot skips the explanation and the retries and goes
					// straight to the fade before dodging.
					if (targetandar.hit) {
						turok.godark = true;
						gamestate = "waitfordark2";
						turok.CantMove ();
						waitcount = 0;
					} else {
						gamestate = "misstext1";
						bubble.Add ();
						bubble.SetPerson (targetandar.gameObject);
						bubble.NewActualText ("You missed Turok!");
					}
				}
				break;
			case "misstext1":
				if (bubble.done) {
					gamestate = "misstext2";
					bubble.SetPerson (turok.gameObject);
					bubble.NewActualText ("But I know why Andar! I /must fire not at you but /where I think you will be /when the arrow reaches you!");
				}
				break;
			case "misstext2":
				if (bubble.done) {
					bubble.Remove ();
					gamestate = "movingtarget";
				}
				break;
			case "movingtarget":
				if (turok.arrowammo <= 0) {
					turok.arrowammo = 1;
				}
				if (Input.GetButton (Jstring ("bow")) || Input.GetAxis (Jstring ("bow2")) > 0.5)
					turok.CanMove ();
				else
					turok.CantMove ();
				combotime++;
				// Retries are unlimited; a hit or 4000 steps ends the section, counting from the
				// reset made when the fixed-target drill ended.
				if (targetandar.hit || combotime > 4000) {
					turok.godark = true;
					gamestate = "waitfordark2";
					turok.CantMove ();
					waitcount = 0;
				}
				break;
			case "waitfordark2":
				waitcount++;
				if (hud.darkalpha >= 0.99 || waitcount > 100) {
					//clear arrows
					Arrow[] a = FindObjectsOfType<Arrow> ();
					for (int b = 0; b < a.Length; b++) {
						a [b].Remove ();
					}
					gamestate = "dodgetext";
					infobubble.Remove ();
					turok.CantMove ();
					// Moves Andar 23.4 right; with the earlier 20-unit move left, his net shift is
					// 3.4 right.
					andar.SetPosAndDir (andar.X + 23.4f, andar.Y, 1);
					waitcount = 0;
					targetandar.gameObject.SetActive (false);
				}
				break;
			case "dodgetext":
				waitcount++;
				if (waitcount > 30) {
					gamestate = "dt1";
					bubble.gameObject.SetActive (true);
					bubble.SetPerson (andar.gameObject);
					bubble.NewActualText ("Now let us practice /dodging.");
					waitcount = 0;
				}
				break;
			case "dt1":
				if (bubble.done) {
					gamestate = "dt2";
					bubble.SetPerson (andar.gameObject);
					bubble.NewActualText ("Dodge my attacks by /rolling.");
					infobubble.Add ();
					infobubble.stay = true;
					infobubble.SetPerson (inforoll.gameObject);
					if (Global.gamepad)
						infobubble.NewActualText ("B to Roll/LS to set direction");
					else
						infobubble.NewActualText ("Left Shift to Roll/WASD to set direction");
				}
				break;
			case "dt2":
				if (bubble.done) {
					bubble.Remove ();
					gamestate = "dodge";
					turok.CantMove ();
					// Only rolling is enabled for the dodge drill, and speedmultiplier goes back
					// to 1 after the bow section set it to 0.
					turok.speedmultiplier = 1;
					turok.canroll = true;
					turok.cannormal = false;
					turok.canbow = false;
				}
				break;
			case "dodge":
				// dodge and playerdodge loop: 90 steps of waiting, then andar.shootbow is set,
				// then 80 steps in which Turok moves only while roll is held.
				waitcount++;
				if (waitcount > 90) {
					andar.shootbow = true;
					waitcount = 0;
					gamestate = "playerdodge";
				}
				break;
			case "playerdodge":
				waitcount++;
				if (waitcount > 80) {
					turok.CantMove ();
					//Fake walk
					if (turok.Walk (TempV (bowtargets [0].transform.position.x - 8.6f, bowtargets [0].transform.position.y + 0.3f))) {
						gamestate = "dodge";
						waitcount = 0;
						if (turok.hp >= 100) {
							dodgecount++;
							if (dodgecount > 2) {
								//DONE
								gamestate = "jumptext";
								infobubble.Remove ();
								turok.CanMove ();
								// The camera follows Turok again and jumping is enabled for the
								// log section.
								camerac.targetturok = true;
								turok.canjump = true;
								bubble.Add ();
								bubble.SetPerson (andar.gameObject);
								bubble.NewActualText ("Now jump over these logs /behind me.");
								infobubble.Add ();
								infobubble.SetPerson (infojump);
								infobubble.stay = true;
								if (Global.gamepad)
									infobubble.NewActualText ("A to Jump/Hold to jump higher");
								else
									infobubble.NewActualText ("Space to Jump/Hold to jump higher");
							}
						} else
							turok.hp = 100;
					}
				} else {
					//only rolling moves turok
					if (Input.GetButton (Jstring ("roll")))
						turok.CanMove ();
					else
						turok.CantMove ();
				}
				break;
			case "jumptext":
				if (bubble.done) {
					bubble.Remove ();
					gamestate = "jump";
					waitcount = 0;
				}
				break;
			case "jump":
				logjumptime++;
				// Ends when all three log triggers report a jump hit or after 1800 steps, followed
				// by 40 more steps before the closing line; logjumptime is never reset.
				if ((logtriggers [0].turokjumphit && logtriggers [1].turokjumphit && logtriggers [2].turokjumphit) || logjumptime > 1800) {
					waitcount++;
					if (waitcount > 40) {
						gamestate = "turokdone";
						bubble.Add ();
						bubble.SetPerson (turok.gameObject);
						bubble.NewActualText ("I think we are ready to /continue our search for /a way out of Lost Valley.");
						turok.CantMove ();
						infobubble.Remove ();
					}
				}
				break;
			case "turokdone":
				if (bubble.done) {
					bubble.Remove ();
					turok.godark = true;
					gamestate = "waittrainingdone";
					waitcount = 0;
				}
				break;
			case "waittrainingdone":
				waitcount++;
				// Final restore: all abilities back on, Turok rested and placed 10 left of and 4
				// above the first dummy, with Andar 2 right of and 1 above him. The flag set here
				// is what Start checks to skip the tutorial.
				if (hud.darkalpha >= 0.99f || waitcount > 100) {
					//Done
					gamestate = "done";
					turok.canbow = true;
					turok.canroll = true;
					turok.canjump = true;
					turok.cannormal = true;
					turok.CanMove ();
					turok.Rest ();
					turok.SetPosAndDir (dummies [0].transform.position.x - 10, dummies [0].transform.position.y + 4, 0);
					andar.SetPosAndDir (turok.X + 2, turok.Y + 1, 1);
					Global.beatlevel1tutorial = true;
					done = true;
					Global.SavePoint ();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Builds an input name with the player number fixed at 1, e.g. "bow" gives "p1bow".
	/// </summary>
	protected string Jstring(string type) {
		return "p" + (1) + type;
	}
}
