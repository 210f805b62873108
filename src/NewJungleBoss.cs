/*
 * Runs a boss encounter as a string-keyed state machine, stepped in FixedUpdate while the game is
 * unpaused. Turok entering the trigger starts it: he walks to twalkpos, the arena is sealed and
 * the boss starts. The fight state raises the music step as the boss's health falls. After the win
 * the screen darkens, the cast is repositioned, three speech bubbles play in order, progress is
 * saved and the next level is requested. If the save flag shows this boss already beaten, Start
 * jumps to the final state with the walls passable and the boss removed.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewJungleBoss : MonoBehaviour {

	public GameObject twalkpos;
	public GameObject doorwall;
	public GameObject exitwall;
	bool start;
	Turok turok;
	Andar andar;
	NewKillerHonker boss;
	int wait;
	HUD hud;
	/// <summary>
	/// States run in order: wait, start, fight, fightover, waitfordark, waitfortalk, t1, t2, t3,
	/// waittoleave, walktonextlevel, done.
	/// </summary>
	string gamestate = "wait";
	public InvisibleWall[] invisiblewalls;
	CameraControl cam;
	public MonkeyMen[] monkeymen;
	public SpeechBubble bubbleprefab;
	SpeechBubble bubble;
	int leavewait;
	public VersusScreen vsscreen;
	/// <summary>
	/// Counts the music steps already raised, up to 4.
	/// </summary>
	int songstepnum;
	Vector3 tpos;
	Vector2 tempv;
	Vector3 TPos(float x, float y, float z) {
		tpos.x = x;
		tpos.y = y;
		tpos.z = z;
		return tpos;
	}
	Vector2 TempV(float x, float y) {
		tempv.x = x;
		tempv.y = y;
		return tempv;
	}
	void Awake() {
		// One bubble is created up front and reused for all three lines.
		bubble = Instantiate(bubbleprefab);
		bubble.gameObject.SetActive(false);
	}
	void Start () {
		hud = FindObjectOfType<HUD>();
		turok = FindObjectOfType<Turok>();
		boss = FindObjectOfType<NewKillerHonker>();
		andar = FindObjectOfType<Andar>();
		cam = FindObjectOfType<CameraControl>();
		for (int i = 0; i < monkeymen.Length; i++) {
			monkeymen[i].SetStand(monkeymen[i].transform.position.x, monkeymen[i].transform.position.y);
		}
		if (Global.level3beatkillerhonker) {
			gamestate = "done";
			doorwall.GetComponent<PolygonCollider2D>().isTrigger = true;
			exitwall.GetComponent<PolygonCollider2D>().isTrigger = true;
			boss.Remove();
		}
	}
	void OnDestroy() {
		if (bubble != null) {
			Destroy(bubble.gameObject);
		}
	}
	void FixedUpdate() {
		if (!Global.gamepaused) {
			switch (gamestate) {
				case "start":
					// Stays in start until turok.Walk returns true, then gives the camera a fixed
					// target and makes the door wall solid behind Turok.
					if (turok.Walk(TempV(twalkpos.transform.position.x,twalkpos.transform.position.y))) {
						gamestate = "fight";
						turok.CanMove();
						cam.targetturok = false;
						cam.target = TempV(transform.position.x + 5,transform.position.y + 1);
						doorwall.GetComponent<PolygonCollider2D>().isTrigger = false;
						boss.gamestate = "start";
						for (int i = 0; i < invisiblewalls.Length; i++) {
							invisiblewalls[i].active = true;
						}
						vsscreen.gameObject.SetActive(true);
						Global.songnum = -5;
						Global.playsong = true;
					}
					break;
				case "fight":
					// The boss HUD starts once the versus screen is gone; inboss keeps it from
					// restarting.
					if (!hud.inboss && !vsscreen.gameObject.activeSelf) {
						hud.killerhonker = boss;
						hud.StartBoss();
						
					}
					// The lowest health band is tested first, so each tick raises at most one step
					// and a large drop catches up one step per tick. With maxhp 100 the bands
					// start below 80, 60, 40 and 20, and below 20 songstepnum climbs to 4.
					if (boss.hp <= 0) {
						gamestate = "fightover";
						Global.endsong = true;
					}
					else if (boss.hp < boss.maxhp - boss.maxhp/5*4) {
						if (songstepnum <= 3) {
						songstepnum++;
						Global.songstep = true;
						}
					}
					else if (boss.hp < boss.maxhp - boss.maxhp/5*3) {
						if (songstepnum <= 2) {
						songstepnum++;
						Global.songstep = true;
						}
					}
					else if (boss.hp < boss.maxhp - boss.maxhp/5*2) {
						if (songstepnum <= 1) {
						songstepnum++;
						Global.songstep = true;
						}
					}
					else if (boss.hp < boss.maxhp - boss.maxhp/5) {
						if (songstepnum == 0) {
						songstepnum++;
						Global.songstep = true;
						}
					}
					break;
				case "fightover":
					wait++;
					// 151 ticks after the win, the exits open and the screen starts to darken.
					if (wait > 150) {
						gamestate = "waitfordark";
						turok.godark = true;
						turok.CantMove();
						doorwall.GetComponent<PolygonCollider2D>().isTrigger = true;
						exitwall.GetComponent<PolygonCollider2D>().isTrigger = true;
						wait = 0;
					}
					break;
				case "waitfordark":
					wait++;
					// Proceeds when the fade is nearly full or after 151 ticks, whichever comes
					// first, and repositions the cast while dark.
					if (hud.darkalpha >= 0.99 || wait > 150) {
						andar.vinetrap = false;
						hud.HideHUD();
						wait = 0;
						turok.SetPosAndDir(twalkpos.transform.position.x + 2, twalkpos.transform.position.y - 3, 4);
						andar.SetPosAndDir(twalkpos.transform.position.x + 4, twalkpos.transform.position.y - 3, 2);
						gamestate = "waitfortalk";
						boss.SetPosAndDir(twalkpos.transform.position.x - 1, twalkpos.transform.position.y + 1, 1);
						// Needs at least four monkeymen entries.
						monkeymen[0].SetJump(monkeymen[0].transform.position.x + 4, monkeymen[0].transform.position.y - 5, 3);
						monkeymen[1].SetJump(monkeymen[1].transform.position.x + 2, monkeymen[1].transform.position.y - 3, 0);
						monkeymen[2].SetJump(monkeymen[2].transform.position.x + 3, monkeymen[2].transform.position.y - 7, 2);
						monkeymen[3].SetJump(monkeymen[3].transform.position.x, monkeymen[3].transform.position.y - 4, 0);
					}
					break;
				case "waitfortalk":
					wait++;
					if (wait > 100) {
					wait = 0;
						gamestate = "t1";
						bubble.gameObject.SetActive(true);
						bubble.SetPerson(monkeymen[2].gameObject);
						bubble.NewActualText("Take and eat! eat!");
					}
					break;
				case "t1":
					// Each line waits for bubble.done before the next one is shown.
					if (bubble.done) {
						gamestate = "t2";
						bubble.SetPerson(andar.gameObject);
						bubble.NewActualText("Thanks for saving me.");
					}
					break;
				case "t2":
					if (bubble.done) {
						gamestate = "t3";
						bubble.SetPerson(andar.gameObject);
						bubble.NewActualText("Let us get out of this /jungle.");
						// Progress is saved here, while the last line is still showing.
						Global.andargone = false;
						Global.level3beatkillerhonker = true;
						Global.SavePoint();
						
					}
					break;
				case "t3":
					if (bubble.done) {
						bubble.Remove();
						gamestate = "waittoleave";
					}
					break;
				case "waittoleave":
					leavewait++;
					if (leavewait > 160) {
						gamestate = "walktonextlevel";
					}
					break;
				case "walktonextlevel":
					// Releases the invisible walls and moves to done, which no case handles, so
					// this runs once.
					Global.gotolevel = 5;
					Global.Achievement(2);
					gamestate = "done";
					for (int i = 0; i < invisiblewalls.Length; i++) {
						invisiblewalls[i].active = false;
					}
					break;
			}
		}
	}
	void OnTriggerEnter2D(Collider2D collision) {
		// start keeps the encounter from being triggered again once it has begun.
		if (gamestate == "wait" && collision.gameObject.tag == "Turok" && !start) {
			start = true;
			gamestate = "start";
			turok.CantMove();
		}
	}
}
