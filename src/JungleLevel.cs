/*
 * Runs one level. Awake picks one of four fixed maze layouts at random, turns it into a grid and
 * places thorn barriers and the berry bush from it. Start reads progress flags in Global to choose
 * the starting state and positions. FixedUpdate then drives a string-keyed state machine for the
 * intro cutscene, berry pickup and camp rest, alongside slow motion, camera shake and enemy music.
 * Progress is written back to Global and saved with SavePoint at the camp and berry milestones,
 * and OnDestroy removes the bubbles and barriers created here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JungleLevel : MonoBehaviour
{
	/// <summary>
	/// Compared with string literals in FixedUpdate's switch, so an unrecognised value falls to the
	/// default case and becomes "explore".
	/// </summary>
	protected string gamestate;
	protected Turok turok;
	private Andar andar;
	protected CameraControl camerac;
	/// <summary>
	/// Fixed steps left before slow motion ends; reset to 2 on every step where SlowTime is
	/// positive.
	/// </summary>
	protected int slowcount;

	public SpeechBubble bubbleprefab;
	private SpeechBubble bubble;
	public SpeechBubble infobubbleprefab;
	private SpeechBubble infobubble;
	private bool andarcheck;

	public GameObject[] andarpositions;
	public ThornBarrier thornbushprefab;
	public GameObject mazestart;
	/// <summary>
	/// The grid is 22 by 30 cells, so each layout string needs at least 22 * 30 = 660 characters or
	/// the read in Awake throws.
	/// </summary>
	private int mazedimy = 30;
	private int mazedimx = 22;
	private int[,] mazemap;
	public Trigger endlevel;
	public GameObject camp2;
	public GameObject camp2bed;
	public GameObject camp1;
	public GameObject camp1bed;
	public HUD hud;

	public GameObject infoswitch;

	private int waitcount;

	private int count;
	private Camera cam;
	public int soundcount;

	public BackgroundObject berrybush;
	private string mazestring;
	private List<ThornBarrier> thornbars;
	private Stack<Vector2> stacknodes;

	private Sfeh[] sfehs;
	private int endcount;
	private bool sfehsong;

	private Vector3 tpos;
	/// <summary>
	/// Fills one reused field and returns it; Vector3 is a value type, so each caller gets its own
	/// copy without a new allocation per call.
	/// </summary>
	Vector3 TPos(float x, float y, float z)
	{
		tpos.x = x;
		tpos.y = y;
		tpos.z = z;
		return tpos;
	}
	private Vector2 tempv;
	Vector2 TempV(float x, float y)
	{
		tempv.x = x;
		tempv.y = y;
		return tempv;
	}
	
	/// <summary>
	/// Letterboxes or pillarboxes the camera to 16:9. For a 4:3 window, windowaspect is 1.333, so
	/// scalevalue = 1.333 / 1.778 = 0.75 and the offset is (1 - 0.75) / 2 = 0.125, giving a rect of
	/// (0, 0.125, 1, 0.75).
	/// </summary>
	void Aspect()
	{
		cam = Object.FindObjectOfType(typeof(Camera)) as Camera;
		float targetaspect = 16.0f / 9.0f;
		float windowaspect =Screen.width / (float)Screen.height;
		if (windowaspect < targetaspect)
		{
			float scalevalue = windowaspect / targetaspect;
			float newvalue = 1.0f - scalevalue;
			newvalue /= 2;
			cam.rect = new Rect(0f, newvalue, 1f, scalevalue);
		}
		else if (targetaspect < windowaspect)
		{
			float scalevalue = targetaspect / windowaspect;
			float newvalue = 1.0f - scalevalue;
			newvalue /= 2;
			cam.rect = new Rect(newvalue, 0f, scalevalue, 1f);
		}
	}
	void Awake()
	{
		bubble = Instantiate(bubbleprefab);
		bubble.gameObject.SetActive(false);
		infobubble = Instantiate(infobubbleprefab);
		infobubble.Remove();

		mazestring = "111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111";

		// RandMaze replaces the string assigned above before the grid is read.
		RandMaze();
		
		mazemap = new int[mazedimx,mazedimy];
		// mazemap is indexed [y, x], with y running up to mazedimx and x up to mazedimy; '1'
		// becomes 1, '2' becomes 2, and any other character leaves the default 0.
		for (int y = 0; y < mazedimx; y++)
		{
			for (int x = 0; x < mazedimy; x++)
			{
				// Each run of x covers one block of mazedimx characters. For example, y = 3 and x
				// = 2 read character 2 * 22 + 3 = 47.
				if (mazestring[x * mazedimx + y] == '1')
				{
					mazemap[y,x] = 1;
				}
				else if (mazestring[x * mazedimx + y] == '2')
				{
					mazemap[y,x] = 2;
				}
			}
		}
		thornbars = new List<ThornBarrier>();

	
		for (int y = 0; y < mazedimx; y++)
		{
			for (int x = 0; x < mazedimy; x++)
			{
				float xsep = 1.5f;
				float ysep = 0.8f;
				if (mazemap[y,x] == 1)
				{
					ThornBarrier tb = Instantiate(thornbushprefab);
					// Both grid axes move the barrier diagonally. Stepping y by 1 shifts it by
					// (1.5, 0.9), and stepping x by 1 shifts it by (1.34, -0.8), both measured
					// from mazestart.
					tb.transform.position = TPos(mazestart.transform.position.x + y * xsep + x * ysep * 1.675f, mazestart.transform.position.y - ysep * x + y * xsep * 0.6f, 0);
					thornbars.Add(tb);
				}
				else if (mazemap[y,x] == 2)
				{
					// Every '2' cell moves the same single berry bush, so if a layout holds
					// several, the last one read decides its position.
					berrybush.SetPos(mazestart.transform.position.x + y * xsep + x * ysep * 1.675f, mazestart.transform.position.y - ysep * x + y * xsep * 0.6f);
				}
			}
		}
	}
	// Use this for initialization
	void Start ()
	{
		Global.levelnum = 3;

		gamestate = "wakeup";
		
		turok = (Turok) FindObjectOfType(typeof(Turok));
		andar = (Andar) FindObjectOfType(typeof(Andar));
		andar.andarpositions = andarpositions;
		andar.levelnum = 3;
		camerac = (CameraControl) FindObjectOfType(typeof(CameraControl));


		// Once the poison step is beaten, Andar follows Turok. If neither flag is set, Andar stays
		// at its current position facing direction 2.
		if (Global.beatlevel3chase)
		{
			gamestate = "explore";
		}
		else if (Global.beatlevel3findpoison)
		{
			gamestate = "explore";
			andar.followturok = true;
		}
		else
		{
			andar.SetPosAndDir(andar.X, andar.Y, 2);
		}

		// This branch decides the final starting state. A fresh level plays the "start" cutscene
		// with camp 1 hidden, and a resumed one starts exploring from camp 1.
		if (!Global.startedlevel3)
		{
			gamestate = "start";
			camp1.gameObject.SetActive(false);
			camp1bed.gameObject.SetActive(false);
		}
		else
		{
			gamestate = "explore";
			turok.SetPosAndDir(camp1.transform.position.x + 3.5f,camp1.transform.position.y - 2.5f,0);

			// Andar rejoins at camp 1 unless it is captured and the Killer Honker has not yet been
			// beaten.
			if (!Global.level3andarcaptured || Global.level3beatkillerhonker)
			{
				andar.followturok = true;
				andar.SetPosAndDir(camp1.transform.position.x - 5, camp1.transform.position.y - 3, 2);

			}
		}

		if (Global.bone3)
		{
			BonePile bp = (BonePile) FindObjectOfType(typeof(BonePile));
			bp.gameObject.SetActive(false);
		}
		hud.levelnum = 3;
		if (Global.beatlevel3findpoison)
		{
			turok.poisonarrows = true;
		}
		if (!Global.beatlevel3monkeymen)
		{
			Global.voting = true;
		}
		// The markers only serve as spawn points, so their sprites are tinted with
		// Global.invisible.
		for (int i = 0; i < andarpositions.Length; i++)
		{
			andarpositions[i].GetComponent<SpriteRenderer>().color = Global.invisible;
		}
		
		// A saved camp 2 overrides the camp 1 position set above, because it is applied
		// afterwards.
		if(Global.level3campsite == 2)
		{
			turok.transform.position = TPos(camp2.transform.position.x + 1.9f,camp2.transform.position.y - 1.9f,0);
		}

		if (!Global.level3setupcampsite)
		{
			camp2bed.gameObject.SetActive(false);
		}

		// Cached once, so the music check only sees Sfeh objects that exist at Start.
		sfehs = (Sfeh[]) FindObjectsOfType(typeof(Sfeh));

		Aspect();
	}

	void OnDestroy()
	{
		if (bubble != null)
		{
			Destroy(bubble.gameObject);
		}
		if (infobubble != null)
		{
			Destroy(infobubble.gameObject);
		}
		// thornbars may hold objects that are already destroyed, which Unity's null comparison
		// reports as null; these are skipped.
		for (int i = 0; i < thornbars.Count; i++)
		{
			if (thornbars[i] != null)
			{
				Destroy(thornbars[i].gameObject);
			}
		}
	}

	
	/// <summary>
	/// Random.Range with int arguments excludes its upper bound, so whichone is 0 to 3, choosing
	/// one of the four added layouts.
	/// </summary>
	void RandMaze()
	{
		List<string> mazes = new List<string>();
		
		mazestring = "111111111111111111111111111111111111111111111111111111111111111111111111111111111111111111000000000000000001111100000000000000200111110011111111110000011111001111111111111111111100000011111111111111110000001111111110011111111100000000000001111111110000000000000111111111111111111110011111111111111111111001111111111111111111100111111110000000000000011111111000000000000001111111100111111111111111111110011111000000111111111001111100000011111111100111110011111111111110011111001111111111111001110000111111111100000000000001111111110000000000000111111111111111111110011111111111111111111001111111111111111111100111111111111111111110011111111111111111111001111111";
		mazes.Add(mazestring);
		mazestring = "111111111111111111111111111111111111111111111111111111111111111111111100000000011111111111110000000001111111111111001111111111111111111100111111111000011111110011111111100201111111001111111110000111111100111111111100111111110000111111110011111111000011111111001111111111001110000000111111111100111000000011111111000000000111111111111000000000011111111111100001111111111111111110011111111110011111111001111000000000001111100111100000000000111110011111111111110011111001111111111111001111100111111100000000111110011111110000000011111001111111001111111111100111111100111111111110000000000011111111111000000000000111111111111111111110011111111111111111111001111111";
		mazes.Add(mazestring);
		mazestring = "111111111111111111111111000000000000000001111102000000000000000111110000111111111110011111111111111111111001111100000000000000000111110000000000000000011111111001111111111111111111100001111110011111111110000111111001111111001110011111100111111100111000000000000011110011100000000000001111001111111111111100111100111001111111110011110001100111100000001111000000011110000000111110000001111111110011111110011111111000001111100000000000000000111110000000000000011111111111111111111001111111100000111100000000111110000011110000000011111001111111001110011111100111111100111001111110000000000000000111111000000000000000011111111111111110011111111111111111111001111111";
		mazes.Add(mazestring);
		mazestring = "111111111111111111111111111111111111111111111111111111111110000011111111110011111002001111111111001111100000111111111100111111110011111111110011111111001111111111001111111100111111111100111111110011111000000000111110001111100000000011111000111110011111111111100111111001111000000000011111100111100000000001111110011111111111100111111001111111111110011111100111111110000001111110011111111000000111111001111111100111111111100111111110011111111110011111111001111111111000000000000111111111100000000000011111111111111111111001111111111111111111100111111111111111111110011111111111111111111001111111111111111111100111111111111111111110011111111111111111111001111111";
		mazes.Add(mazestring);

		int whichone = UnityEngine.Random.Range(0,mazes.Count);
		mazestring = mazes[whichone];
	}

	void FixedUpdate ()
	{
		if (!andarcheck && Global.andargone)
		{
			andar.gameObject.SetActive(false);
		}
		if (!Global.gamepaused)
		{
			// A positive SlowTime sets timeScale to 0.2 and shakes the camera. The same step
			// decrements slowcount from 2 to 1, and the next step without slow time brings it to 0
			// and restores 1.0.
			int slowtime = turok.SlowTime();
			if (slowtime > 0)
			{
				Time.timeScale = 0.2f;
				slowcount = 2;
				camerac.Shake(slowtime);
			}
			else if (turok.shakecamera > 0)
			{
				camerac.Shake(turok.shakecamera);
				turok.shakecamera = 0;
			}
			if (slowcount > 0)
			{
				slowcount--;
				if (slowcount <= 0)
				{
					Time.timeScale = 1.0f;
				}
			}		
			// A timeScale left at any value other than 1 is put back whenever no slow motion is
			// counting down.
			if (slowcount <= 0 && Time.timeScale != 1)
			{
				Time.timeScale = 1.0f;
			}
			
			if (!Global.level3setupcampsite)
			{
				// A Manhattan distance under 8 to camp 2 starts the rest scene, whatever the
				// current state. For example, dx 3 plus dy 4 gives 7, which qualifies. The Global
				// flag keeps this from happening again.
				if(Mathf.Abs(turok.X - camp2.transform.position.x) + Mathf.Abs(turok.Y - camp2.transform.position.y) < 8)
				{
					gamestate = "setupcamp";
					Global.level3setupcampsite = true;
				}
			}
		
			// Most states wait on a condition, such as bubble.done, the HUD fade or a counter,
			// before setting up the next state. As a result, each state's setup code runs on one
			// step only.
			switch (gamestate)
			{
			// Lasts a single step: it hides the HUD, locks Turok, sends Andar toward camp 1 and
			// fixes the camera on camp 1.
			case "start":
				turok.SkipWakup();
				hud.HideHUD();
				turok.slowwalk = true;
				turok.CantMove();
				andar.walkingin = true;
				andar.Runto(TempV(camp1.transform.position.x + 1.0f,transform.position.y - 1));
				gamestate = "walkin";
				camerac.targetturok = false;
				camerac.target = camp1.transform.position;
				break;
			case "walkin":
				if (turok.Walk(TempV(camp1.transform.position.x + 3.0f,transform.position.y - 1)))
				{
					gamestate = "walkint1";
					turok.SetPosAndDir(turok.X,turok.Y,2);
					bubble.gameObject.SetActive(true);
					bubble.SetPerson(turok.gameObject);
					bubble.NewActualText("That was not the way out. /We are still in Lost /Valley.");
				}
				break;
			// walkint1 to walkint3 chain the intro lines, each waiting for bubble.done before
			// swapping speaker and text.
			case "walkint1":
				if (bubble.done)
				{
					bubble.SetPerson(andar.gameObject);
					bubble.NewActualText("This honker is dead.");
					gamestate = "walkint2";
				}
				break;
			case "walkint2":
				if (bubble.done)
				{
					bubble.SetPerson(andar.gameObject);
					bubble.NewActualText("Look at the honkers mouth. /There must be poison /berries around here.");
					gamestate = "walkint3";
				}
				break;
			case "walkint3":
				if (bubble.done)
				{
					bubble.SetPerson(turok.gameObject);
					bubble.NewActualText("We should rest before we /investigate.");
					gamestate = "t1";
				}
				break;
			case "t1":
				if (bubble.done)
				{
					bubble.Remove();
					turok.godark = true;
					gamestate = "godarkcamp";
				}
				break;
			case "godarkcamp":
				count++;
				// Either HUD darkness reaching 0.99 or 100 fixed steps ends the fade, so this
				// state cannot stall if the fade never finishes.
				if (hud.darkalpha >= 0.99 || count > 100)
				{
					hud.ShowHUD();
					gamestate = "wakeup";
					count = 0;
					camerac.targetturok = true;
					turok.slowwalk = false;
					andar.walkingin = false;
					camp1.gameObject.SetActive(true);
					camp1bed.gameObject.SetActive(true);
					// startedlevel3 is set before SavePoint, so a reload takes Start's resume
					// branch instead of replaying the intro.
					Global.startedlevel3 = true;
					Global.SavePoint();
					turok.wakeup = true;
					turok.SetPosAndDir(camp1.transform.position.x + 3.5f,camp1.transform.position.y - 2.5f,0);
					andar.SetPosAndDir(camp1.transform.position.x - 5,camp1.transform.position.y - 3, 2);
				}
				break;
			case "wakeup":
				// Reapplied every step until turok.wakeup clears, and only then is control handed
				// back.
				turok.CantMove();
				if (!turok.wakeup)
				{
					gamestate = "explore";
					andar.followturok = true;
					turok.CanMove();
				}
				break;
			case "explore":
				if (endlevel.turokhit)
				{
					// endcount is never reset, so it counts every step endlevel reports a hit.
					// After 100 such steps, the next level is requested.
					endcount++;
					if (endcount > 100)
					{
						Global.gotolevel = 5;
						Global.level5campsite = 1;
					}
				}
				if (turok.berrypickup)
				{
					turok.godark = true;
					gamestate = "waitfordark";
					turok.CantMove();
				}
				// Song -9 starts when any living Sfeh is attacking and not returning to start.
				// When none are, the song is ended only if -9 is still playing. sfehsong limits
				// each change to one step.
				bool sfehthere = false;
				for (int i = 0; i < sfehs.Length; i++)
				{ 
					if (!sfehs[i].dead && sfehs[i].goattack && !sfehs[i].gobacktostart)
					{
						sfehthere = true;
					}
				}
				if (sfehthere && !sfehsong)
				{
					Global.songnum = -9;
					Global.playsong = true;
					sfehsong = true;
				}
				else if (!sfehthere && sfehsong)
				{
					if (Global.songnum == -9)
					{
						Global.endsong = true;
					}
					sfehsong = false;
				}
				
				break;
			case "waitfordark":
				waitcount++;
				// While Turok's hp is not positive, the teleport below is held back even as
				// waitcount keeps rising.
				if (turok.hp > 0)
				{
					if (hud.darkalpha >= 0.99 || waitcount > 100)
					{
						waitcount = 0;
						turok.berrypickup = false;
						turok.pickingup = false;
						// Requires at least two entries in andarpositions: Turok moves to the
						// first, and Andar to the second, facing 4.
						turok.SetPosAndDir(andarpositions[0].transform.position.x,andarpositions[0].transform.position.y,0);
						if (!Global.level3andarcaptured)
						{
							andar.SetPosAndDir(andarpositions[1].transform.position.x,andarpositions[1].transform.position.y,4);
							andar.followturok = true;
						}
						// Only the first pickup shows the arrow-switch hint, marks the poison step
						// beaten, saves and grants achievement 10. Later pickups go straight back
						// to exploring.
						if (!Global.beatlevel3findpoison)
						{
							infobubble.Add();
							infobubble.SetPerson(infoswitch.gameObject);
							if (Global.gamepad)
							{
								infobubble.NewActualText("LB to switch arrows");
							}
							else
							{
								infobubble.NewActualText("E to switch arrows");
							}
							Global.beatlevel3findpoison = true;
							gamestate = "berrytext1";
							bubble.gameObject.SetActive(true);
							bubble.SetPerson(turok.gameObject);
							bubble.NewActualText("I can use these berries to /make a poison coating for /my arrows.");
							Global.SavePoint();
							Global.Achievement(10);
						}
						else
						{
							gamestate = "explore";
							turok.CanMove();
						}
						// Every pickup refills the berry count to Turok's maximum and redraws the
						// HUD.
						Global.numberries = turok.maxpoisonberries;
						hud.Refresh();
					}
				}
				break;
			case "berrytext1":
				if (bubble.done)
				{
					// Keeps the speaker set in waitfordark, changing only the text.
					bubble.NewActualText("I will have to comeback /for more berries if I /run out.");
					gamestate = "turoktext2";
				}
				break;
			case "turoktext2":
				if (bubble.done)
				{
					bubble.Remove();
					gamestate = "explore";
					turok.CanMove();

					// The arrow-switch hint stays up through both berry lines and is removed here
					// with the main bubble.
					infobubble.Remove();
				}
				break;
			case "setupcamp":
				// Lasts one step: it shows the rest line and locks Turok before waiting for the
				// bubble in campt1.
				bubble.gameObject.SetActive(true);
				bubble.SetPerson(turok.gameObject);
				bubble.NewActualText("I should rest before I /take on the Killer Honker");
				turok.CantMove();
				gamestate = "campt1";
				break;
			case "campt1":
				if (bubble.done)
				{
					bubble.Remove();
					gamestate = "waitfordarkcamp2";
					turok.godark = true;
				}
				break;
			case "waitfordarkcamp2":
				waitcount++;
				// When the fade finishes or 100 steps pass, Turok rests at camp 2. Saving
				// level3campsite as 2 makes Start place him there on the next load.
				if (hud.darkalpha >= 0.99 || waitcount > 100)
				{
					turok.transform.position = TPos(camp2.transform.position.x + 1.9f,camp2.transform.position.y - 1.9f,0);
					turok.dir = 0;
					turok.wakeup = true;
					turok.Rest();
					gamestate = "explore";
					waitcount = 0;
					turok.CanMove();
					Global.level3campsite = 2;
					Global.SavePoint();
					camp2.gameObject.SetActive(true);
					camp2bed.gameObject.SetActive(true);
				}
				break;
			default:
				// Any unrecognised state falls back to free exploration.
				gamestate = "explore";
				break;
			}
		}
	}
}
