/*
 * Runs a scripted caveman encounter. Awake spawns four cavemen, and Turok entering this trigger
 * starts a string-keyed state machine that FixedUpdate steps through. The steps are an approach, a
 * speech-bubble challenge, a battle, a fade to dark, a three-line dialogue and "done". Each state
 * waits on a frame counter, bubble.done or a condition, then sets flags on Turok, Andar, the
 * camera, the invisible walls and Global before handing over. If Global.beatlevel1cavemen is
 * already set, Awake stands the cavemen in their post-fight spots and jumps straight to "done", so
 * the fight never starts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CavemanGroup : MonoBehaviour
{
	public Caveman cavemanprefab;
	private List<Caveman> cavemen;
	private bool start;
	private string gamestate = "wait";
	/// <summary>
	/// This object's position, read in Awake and again in Start, used as the origin for the caveman
	/// stand spots and the point grid.
	/// </summary>
	private float X, Y;
	private Turok turok;
	private Andar andar;
	public GameObject andarspot, turokspot;
	private PolygonCollider2D pcol;
	public GameObject exitdoor, turokspot2;
	public SpeechBubble bubbleprefab;
	private SpeechBubble bubble;
	private CameraControl camerac;
	/// <summary>
	/// Frame counter shared by "andargethit", "waitfortalk" and "waitfortalk2"; it is reset to 0
	/// before "battle" and at the end of "waitfortalk", so each of those waits counts from zero.
	/// </summary>
	private int wait;
	public VersusScreen vsscreen;
	private HUD hud;
	private Color acolor = Color.white;
	private List<Vector2> points;
	public InvisibleWall[] invisiblewalls;
	private Vector3 tpos;
	private Vector2 tempv;

	/// <summary>
	/// TPos, TempV and NColor overwrite one shared struct field and return it; because these are
	/// structs, the caller gets a copy, so later calls don't change values already passed on.
	/// </summary>
	private Vector3 TPos(float x, float y, float z) { tpos.x = x; tpos.y = y; tpos.z = z; return tpos; }
	private Vector2 TempV(float x, float y) { tempv.x = x; tempv.y = y; return tempv; }
	private Color NColor(float nred, float ngreen, float nblue, float nalpha) { acolor.r = nred; acolor.g = ngreen; acolor.b = nblue; acolor.a = nalpha; return acolor; }

	void Awake()
	{
		X = transform.position.x;
		Y = transform.position.y;
		cavemen = new List<Caveman>();
		// The four cavemen are spawned at fixed offsets from this object. List order matters
		// because later code picks speakers and stand spots by index 0 to 3.
		var cm = Instantiate(cavemanprefab);
		cm.transform.position = TPos(transform.position.x + 8, transform.position.y - 2, 0);
		// The move target is set to the spawn position itself, so each caveman starts at rest
		// where it was placed.
		cm.SetNextPos(TempV(cm.transform.position.x, cm.transform.position.y));
		cm.drawaftermove();
		cavemen.Add(cm);
		cm = Instantiate(cavemanprefab);
		cm.transform.position = TPos(transform.position.x + 7, transform.position.y, 0);
		cm.SetNextPos(TempV(cm.transform.position.x, cm.transform.position.y));
		cm.drawaftermove();
		cavemen.Add(cm);
		cm = Instantiate(cavemanprefab);
		cm.transform.position = TPos(transform.position.x + 5.5f, transform.position.y - 1.5f, 0);
		cm.SetNextPos(TempV(cm.transform.position.x, cm.transform.position.y));
		cm.drawaftermove();
		cavemen.Add(cm);
		cm = Instantiate(cavemanprefab);
		cm.transform.position = TPos(transform.position.x + 10, transform.position.y, 0);
		cm.SetNextPos(TempV(cm.transform.position.x, cm.transform.position.y));
		cm.drawaftermove();
		cavemen.Add(cm);

		// Indexes 1 to 3 get slightly different tints; index 0 gets no SetDrawColor call here.
		for (int i = 0; i < cavemen.Count; i++)
		{
			if (i == 1)
			{
				cavemen[i].SetDrawColor(NColor(1.0f, 0.95f, 0.95f, 1.0f));
			}
			else if (i == 2)
			{
				cavemen[i].SetDrawColor(NColor(0.95f, 1.0f, 1.0f, 1.0f));
			}
			else if (i == 3)
			{
				cavemen[i].SetDrawColor(NColor(1.0f, 0.95f, 1.0f, 1.0f));
			}
		}

		// When this fight was already won, each caveman gets the same stand spot used after the
		// battle, jittered by up to 0.2 on each axis, and the exit door's collider is made a
		// trigger.
		if (Global.beatlevel1cavemen)
		{
			for (int i = 0; i < cavemen.Count; i++)
			{
				if (i == 0)
				{
					cavemen[i].SetStand(X + 4.7f + UnityEngine.Random.Range(-0.2f, 0.2f), Y + 3.5f + UnityEngine.Random.Range(-0.2f, 0.2f));
				}
				else if (i == 1)
				{
					cavemen[i].SetStand(X + 6f + UnityEngine.Random.Range(-0.2f, 0.2f), Y + 4.5f + UnityEngine.Random.Range(-0.2f, 0.2f));
				}
				else if (i == 2)
				{
					cavemen[i].SetStand(X + 7f + UnityEngine.Random.Range(-0.2f, 0.2f), Y + 2.5f + UnityEngine.Random.Range(-0.2f, 0.2f));
				}
				else
				{
					cavemen[i].SetStand(X + 8 + UnityEngine.Random.Range(-0.2f, 0.2f), Y + 3.5f + UnityEngine.Random.Range(-0.2f, 0.2f));
				}

				cavemen[i].gameObject.tag = "Untagged";
			}

			gamestate = "done";
			exitdoor.GetComponent<PolygonCollider2D>().isTrigger = true;
		}

		// One bubble is created here and hidden, then reused for every line of dialogue in the
		// states below.
		bubble = Instantiate(bubbleprefab);
		bubble.gameObject.SetActive(false);
	}


	// Use this for initialization
	void Start()
	{
		// Scene lookups happen in Start, not Awake; only FixedUpdate and OnTriggerEnter2D use
		// these references.
		hud = FindObjectOfType<HUD>();
		andar =FindObjectOfType<Andar>();
		turok = FindObjectOfType<Turok>();
		camerac = FindObjectOfType<CameraControl>();
		this.points = new List<Vector2>();
		pcol = GetComponent<PolygonCollider2D>();
		X = transform.position.x;
		Y = transform.position.y;

		for (int i = 0; i < 7; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				// Builds a 7 by 7 grid of 49 points. For example, i=0, j=0 gives (X, Y); i=0, j=1
				// gives (X+1.24, Y+0.75); i=1, j=0 gives (X+1.22, Y-0.75).
				this.points.Add(TempV(X + (j * 1.24f) + (i * 1.22f), Y - (i * 0.75f) + (j * 0.75f)));
			}
		}
	}

	/// <summary>
	/// The bubble and cavemen are separate instantiated objects, so they are destroyed here with
	/// this object. The null check skips any that Unity has already destroyed.
	/// </summary>
	void OnDestroy()
	{
		if (bubble != null) { Destroy(bubble.gameObject); }
		for (int i = 0; i < cavemen.Count; i++)
		{
			if (cavemen[i] != null)
			{
				Destroy(cavemen[i].gameObject);
			}
		}
	}

	void FixedUpdate()
	{
		// Nothing advances while paused, including the wait counters. Nothing runs at all until
		// OnTriggerEnter2D sets start.
		if (!Global.gamepaused)
		{
			if (start)
			{
				switch (gamestate)
				{
					case "turokrunin":
						// The dialogue starts only after Walk returns true for Turok and Andar is
						// no longer running.
						if (turok.Walk(TempV(turokspot.transform.position.x, turokspot.transform.position.y)))
						{
							if (!andar.runningto)
							{
								gamestate = "cavemantext1";
								bubble.Add();
								bubble.SetPerson(cavemen[1].gameObject);
								bubble.NewActualText("Now you fight all!");
							}
						}
						break;
					case "cavemantext1":
						if (bubble.done)
						{
							// Once the challenge line finishes, this collider turns solid and the
							// invisible walls activate. The cavemen are unpaused, and Andar's
							// battle centre is set 5 units right of him. The VS screen shows and
							// song 12 is requested.
							pcol.isTrigger = false;
							bubble.Remove();
							for (int i = 0; i < invisiblewalls.Length; i++) { invisiblewalls[i].active = true; }
							gamestate = "battle";
							turok.CanMove();
							andar.followturok = true;
							andar.dontattack = false;
							andar.battlemode = true;
							andar.battlemidx = andar.X + 5;
							andar.battlemidy = andar.Y;
							for (int i = 0; i < cavemen.Count; i++)
							{
								cavemen[i].pause = false;
							}
							wait = 0;
							vsscreen.gameObject.SetActive(true);
							Global.songnum = 12;
							Global.playsong = true;
						}
						break;
					case "andargethit":
						// Counts 61 steps (wait must exceed 60), then resumes the battle with
						// caveman 0 reset to "newbattle" and all cavemen unpaused.
						wait++;
						if (wait > 60)
						{
							wait = 0;
							gamestate = "battle";
							cavemen[0].SetMode("newbattle");
							turok.CanMove();
							for (int i = 0; i < cavemen.Count; i++)
							{
								cavemen[i].pause = false;
							}
						}
						break;
					case "battle":
						// The battle ends only when every caveman's dead flag is true.
						bool dead = true;
						for (int i = 0; i < cavemen.Count; i++)
						{
							if (!cavemen[i].dead) { dead = false; }
						}
						if (dead)
						{
							// Opens the exit door and this collider, darkens Turok, stops his
							// movement, disarms Andar and ends the song.
							exitdoor.GetComponent<PolygonCollider2D>().isTrigger = true;
							pcol.isTrigger = true;
							turok.godark = true;
							turok.CantMove();
							andar.dontattack = true;
							andar.battlemode = false;
							andar.followturok = false;
							gamestate = "waitfortalk";
							Global.endsong = true;
						}
						break;
					case "waitfortalk":
						wait++;
						// Moves on once the HUD darkness reaches 0.99 or after 101 steps,
						// whichever comes first, so a fade that stalls cannot hold this state
						// forever.
						if (hud.darkalpha >= 0.99f || wait > 100)
						{
							wait = 0;
							// Places Turok 4 left of and 2 above turokspot2, and Andar 2 left of
							// and 1 above it. Andar's knockout and dead flags are cleared.
							turok.SetPosAndDir(turokspot2.transform.position.x - 4, turokspot2.transform.position.y + 2, 6);
							andar.SetPosAndDir(turokspot2.transform.position.x - 2, turokspot2.transform.position.y + 1, 3);
							andar.knockout = false;
							andar.dead = false;
							for (int i = 0; i < cavemen.Count; i++)
							{
								if (i == 0)
								{
									cavemen[i].SetStand(X + 4.7f + UnityEngine.Random.Range(-0.2f, 0.2f), Y + 3.5f + UnityEngine.Random.Range(-0.2f, 0.2f));
								}
								else if (i == 1)
								{
									cavemen[i].SetStand(X + 6f + UnityEngine.Random.Range(-0.2f, 0.2f), Y + 4.5f + UnityEngine.Random.Range(-0.2f, 0.2f));
								}
								else if (i == 2)
								{
									cavemen[i].SetStand(X + 7f + UnityEngine.Random.Range(-0.2f, 0.2f), Y + 2.5f + UnityEngine.Random.Range(-0.2f, 0.2f));
								}
								else
								{
									cavemen[i].SetStand(X + 8 + UnityEngine.Random.Range(-0.2f, 0.2f), Y + 3.5f + UnityEngine.Random.Range(-0.2f, 0.2f));
								}
							}
							gamestate = "waitfortalk2";
							// The camera stops tracking Turok and holds on a point 2 units above
							// him.
							camerac.targetturok = false;
							camerac.target = TempV(turok.X, turok.Y + 2.0f);
						}
						break;
					case "waitfortalk2":
						wait++;
						if (wait > 30)
						{
							gamestate = "cavemantalk2";
							// The bubble is added only here. The next two states only swap speaker
							// and text, and the last one removes it.
							bubble.Add();
							bubble.SetPerson(cavemen[0].gameObject);
							bubble.NewActualText("You strong!");
						}
						break;
					case "cavemantalk2":
						if (bubble.done)
						{
							gamestate = "cavemantalk3";
							bubble.SetPerson(cavemen[1].gameObject);
							bubble.NewActualText("You help!");
						}
						break;
					case "cavemantalk3":
						if (bubble.done)
						{
							gamestate = "cavemantalk4";
							bubble.SetPerson(cavemen[2].gameObject);
							bubble.NewActualText("Three Horned Honker /blocks our path!");
						}
						break;
					case "cavemantalk4":
						if (bubble.done)
						{
							bubble.Remove();
							gamestate = "done";
							// Setting beatlevel1cavemen before SavePoint is what makes a later
							// load take Awake's shortcut to "done".
							Global.beatlevel1cavemen = true;
							Global.SavePoint();
							turok.CanMove();
							andar.dontattack = false;
							andar.battlemode = false;
							andar.followturok = true;
							for (int i = 0; i < invisiblewalls.Length; i++) { invisiblewalls[i].active = false; }
							camerac.targetturok = true;
						}
						break;
				}
			}
		}
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		// Only reacts in "wait", so re-entering the trigger after the sequence has begun does
		// nothing.
		if (collision.tag == "Turok" && gamestate.Equals("wait"))
		{
			turok.CantMove();
			andar.dontattack = true;
			gamestate = "turokrunin";
			start = true;
			// Andar is teleported only if his Manhattan distance from Turok exceeds 10. For
			// example, Turok (0,0) and Andar (8,5) give 13, so Andar moves to (-1,2).
			if (Mathf.Abs(turok.X - andar.X) + Mathf.Abs(turok.Y - andar.Y) > 10) { andar.SetPosAndDir(turok.X - 1, turok.Y + 2, 0); andar.andarposnum = 53; }
		}
	}
}
