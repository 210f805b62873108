/*
 * Drives one crab enemy on Unity's physics tick. The object's own sprite is hidden, and two
 * companion objects, a shadow and an animated drawer, are kept on its position; the drawer's
 * animator is frozen and posed by normalized time. In grid mode, FixedUpdate hands off to
 * GridMode. GridMode runs a string state machine (stand, nextturn, walk, attack, dead) and
 * alternates wander and chase phases through the randomtime and attacktime countdowns. The crab
 * walks cell to cell on the grid given by SetGrid and steps only into cells its occupancy array
 * marks free. Attacks reuse one pooled DinoAttack, and a low thrown Rock kills it through the
 * trigger or collision callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Crab : MonoBehaviour
{
	/// <summary>
	/// Frame count of the single clip named by animationstring. PointmMode divides framenum by it
	/// to get normalized time.
	/// </summary>
	protected float numframes = 40f;

	protected string animationstring = "crab";

	/// <summary>
	/// Cached transform. MoveX, MoveY and SetXY write it and copy the result into X and Y.
	/// </summary>
	protected Transform form;

	protected Animator anim;

	/// <summary>
	/// Sprite renderer on this object, made invisible in Awake. It still supplies the y-based
	/// sortingOrder that the drawer and shadow orders are derived from.
	/// </summary>
	protected SpriteRenderer sr;

	/// <summary>
	/// Prefab instantiated once in Awake as shade. Its position follows this object through MoveY
	/// and SetXY.
	/// </summary>
	public GameObject shadow;

	/// <summary>
	/// Prefab instantiated as draw. Its SpriteRenderer shows the visible crab and its Animator is
	/// posed frame by frame.
	/// </summary>
	public GameObject drawer;

	protected Turok turok;

	protected GameObject shade;

	protected GameObject draw;

	private SpriteRenderer drawsr;

	protected float framenum;

	/// <summary>
	/// Cached world position, refreshed after every move. All distance checks read these rather
	/// than the transform.
	/// </summary>
	protected float X;

	protected float Y;

	protected Vector2 nextpos;

	/// <summary>
	/// Selects the clips whose names end in back in Draw, and the 12–20 and 30+ frame ranges in
	/// PointmMode.
	/// </summary>
	protected bool up;

	/// <summary>
	/// Meaning depends on state. NextTurn and Walk use 0 for gy+1, 1 for gx-1, 2 for gy-1, 3 for
	/// gx+1, and -1 when blocked. Attack setup uses 0 when turok is to the right and 1 when to the
	/// left.
	/// </summary>
	protected int dir;

	/// <summary>
	/// Tick counter shared by every frame-advancing loop. It resets on reaching 5, so animation
	/// frames step once every five physics ticks.
	/// </summary>
	protected int count;

	public bool dead;

	protected float movespeed = 0.03f;

	/// <summary>
	/// Set when an attack starts. In grid mode the attack state itself is gamestate, and Attack
	/// clears this flag when it ends.
	/// </summary>
	private bool attack;

	/// <summary>
	/// attackframe advances once per four ticks of this counter, and frame 8 ends an attack.
	/// </summary>
	private int attackcount;

	private float attackframe;

	private int turntime;

	private float lastmovex;

	private float lastmovey;

	public DinoAttack attackprefab;

	/// <summary>
	/// Single pooled hit object for this crab, kept inactive until frame 4 of an attack. Difficulty
	/// writes its damage.
	/// </summary>
	private DinoAttack dinoattack;

	/// <summary>
	/// Refreshed once per 100 ticks through inrangecheck in the non-grid branch of FixedUpdate:
	/// true when turok is within Manhattan distance 16.
	/// </summary>
	private bool inrange;

	private int inrangecheck;

	/// <summary>
	/// Row-major pw by ph list from SetPoints, read by PointmMode and CurrentPoint.
	/// </summary>
	private List<Vector2> points;

	private int pw;

	private int ph;

	/// <summary>
	/// Selects the branch of FixedUpdate. "grid" sends each tick to GridMode or to the standing
	/// idle.
	/// </summary>
	private string type = "grid";

	/// <summary>
	/// Above 5, asks the free-moving modes to choose a new heading. OnCollisionStay2D raises it
	/// back to 6 whenever it has run down to 0 or below.
	/// </summary>
	private int hitsomething = 6;

	/// <summary>
	/// Ticks left during which RandomMode inverts its movement. A CrabArea trigger sets it to 5,
	/// and running out forces a new heading through hitsomething.
	/// </summary>
	private int reverse;

	/// <summary>
	/// Cooldown in ticks after some attacks. GridMode and RandomMode count it down, and the online
	/// attack checks refuse while it is above 0.
	/// </summary>
	private int justattck;

	/// <summary>
	/// PointmMode re-plans once this passes 100; its own increment stops at 100.
	/// </summary>
	private int walktime;

	/// <summary>
	/// Ticks of red tint left. Draw counts it down and restores white at 0.
	/// </summary>
	private int hittime;

	private bool walking;

	private float walkframe;

	private float standframe;

	public RuntimeAnimatorController[] animations;

	public AudioClip[] sounds;

	private AudioSource source;

	/// <summary>
	/// Cell centres, row-major: cell (gx, gy) is grid[gy * gw + gx].
	/// </summary>
	private Vector2[] grid;

	/// <summary>
	/// Occupancy flags parallel to grid, with 1 for a held cell. This is the array passed to
	/// SetGrid, so any crab given the same array sees this crab's reservations.
	/// </summary>
	private int[] taken;

	private int gw;

	private int gh;

	/// <summary>
	/// Current cell indices. NextTurn updates them before the walk starts, so while walking they
	/// name the target cell.
	/// </summary>
	private int gx;

	private int gy;

	/// <summary>
	/// While true, FixedUpdate only loops the idle animation; grid logic starts once it is false.
	/// </summary>
	public bool stand = true;

	/// <summary>
	/// State of the grid machine. GridMode and Draw compare it against fixed strings, so a value
	/// matching none of them runs no handler.
	/// </summary>
	private string gamestate = "stand";

	/// <summary>
	/// Ticks spent standing, compared with standtime by Stand.
	/// </summary>
	private int standwait;

	/// <summary>
	/// Also tilts the line Walk uses to choose up.
	/// </summary>
	private float xratio = 0.625f;

	/// <summary>
	/// World position of the target cell, copied from grid by NextTurn.
	/// </summary>
	private float nextX;

	private float nextY;

	private bool flip;

	/// <summary>
	/// Ticks left in a chase phase. While above 0, NextTurn steers toward turok, Stand waits three
	/// times faster and Draw shows the run clips.
	/// </summary>
	private int attacktime;

	/// <summary>
	/// Quadrant of turok latched at attack frame 2: 0 right-below, 1 left-below, 2 left-above, 3
	/// right-above.
	/// </summary>
	private int attackdir;

	/// <summary>
	/// Ticks spent on the current walk. Past 100, Walk stops even short of the target.
	/// </summary>
	private int rocktime;

	/// <summary>
	/// Ticks left in the wander phase; reaching 0 starts a chase phase.
	/// </summary>
	private int randomtime = 200;

	public FootPrint[] printprefabs;

	/// <summary>
	/// Sixty pre-made footprints reused by CreatePrint. A print is free while its GameObject is
	/// inactive.
	/// </summary>
	private List<FootPrint> printpool;

	private SpriteRenderer shadesr;

	private Animator drawa;

	/// <summary>
	/// Stand duration in ticks, set per level by Difficulty.
	/// </summary>
	private int standtime = 140;

	private PolygonCollider2D pcol;

	/// <summary>
	/// TPos and TempV fill these fields and return them by value, so callers get a copy. Code that
	/// writes tempv directly, as RandomMode does, changes the same scratch value.
	/// </summary>
	private Vector3 tpos;

	private Vector2 tempv;

	private Vector3 TPos(float x, float y, float z)
	{
		tpos.x = x;
		tpos.y = y;
		tpos.z = z;
		return tpos;
	}

	private Vector2 TempV(float x, float y)
	{
		tempv.x = x;
		tempv.y = y;
		return tempv;
	}

	/// <summary>
	/// Scales speed, stand time and hit damage by Global.difficultylevel. Level 1 gives 0.02, 180
	/// ticks and 0 damage; level 3 gives 0.035, 100 ticks and 2 damage. Any other level leaves the
	/// field initialisers (0.03, 140) and the prefab's damage. It writes dinoattack, so that object
	/// must exist first.
	/// </summary>
	private void Difficulty()
	{
		if (Global.difficultylevel == 1)
		{
			movespeed = 0.02f;
			standtime = 180;
			dinoattack.damage = 0;
		}
		else if (Global.difficultylevel == 2)
		{
			movespeed = 0.03f;
			standtime = 140;
			dinoattack.damage = 1;
		}
		else if (Global.difficultylevel == 3)
		{
			movespeed = 0.035f;
			standtime = 100;
			dinoattack.damage = 2;
		}
	}

	/// <summary>
	/// Builds the companion objects and pools. Difficulty runs last because it needs dinoattack.
	/// </summary>
	private void Awake()
	{
		source = GetComponent<AudioSource>();
		form = base.transform;
		sr = GetComponent<SpriteRenderer>();
		X = form.position.x;
		Y = form.position.y;
		// The collider's own sprite is hidden; the visible crab is the draw object.
		sr.color = Global.invisible;
		shade = UnityEngine.Object.Instantiate(shadow);
		draw = UnityEngine.Object.Instantiate(drawer);
		drawsr = draw.GetComponent<SpriteRenderer>();
		shadesr = shade.GetComponent<SpriteRenderer>();
		// Lower objects sort in front: y = 1.5 gives order -90, and y = -1 gives 60.
		sr.sortingOrder = (int)(form.position.y * -60f);
		shade.transform.position = form.position;
		draw.transform.position = form.position;
		drawa = draw.GetComponent<Animator>();
		// Speed 0 freezes the animator, so Draw and PointmMode choose each pose by normalized
		// time.
		drawa.speed = 0f;
		pcol = GetComponent<PolygonCollider2D>();
		turok = UnityEngine.Object.FindObjectOfType<Turok>();
		nextpos = TempV(X, Y);
		// Staggers the first chase phase to 200–399 ticks, since the int overload of Range
		// excludes its upper bound.
		randomtime = UnityEngine.Random.Range(200, 400);
		dinoattack = UnityEngine.Object.Instantiate(attackprefab);
		dinoattack.gameObject.SetActive(value: false);
		printpool = new List<FootPrint>();
		for (int i = 0; i < 60; i++)
		{
			// Picks prefab 0, 1 or 2, so printprefabs needs at least three entries.
			int index = UnityEngine.Random.Range(0, 3);
			printpool.Add(UnityEngine.Object.Instantiate(printprefabs[index]));
		}
		for (int j = 0; j < printpool.Count; j++)
		{
			printpool[j].gameObject.SetActive(value: false);
		}
		Difficulty();
	}

	/// <summary>
	/// Hides the crab with its shadow and drawer without destroying them; OnDestroy is what frees
	/// the companions.
	/// </summary>
	public void Remove()
	{
		shade.gameObject.SetActive(value: false);
		draw.gameObject.SetActive(value: false);
		base.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Free-moving behaviour driven by the stand, dead and attack flags instead of gamestate. Each
	/// tick it idles, holds a death pose, plays an attack on the pooled dinoattack, or keeps the
	/// heading in lastmovex/lastmovey. Headings reduce to one of four diagonals of half movespeed
	/// per axis: a random (0.8, -0.6) at speed 0.03 becomes (0.015, -0.015).
	/// </summary>
	private void RandomMode()
	{
		float movex = 0f;
		float movey = 0f;
		if (stand)
		{
		}
		else if (dead)
		{
			if (up)
			{
				framenum = 2f;
			}
			else
			{
				framenum = 1f;
			}
		}
		else if (attack)
		{
			attackcount++;
			// The frame advances once per four ticks. Frame 3 plays sounds[0], and frame 4 places
			// the hitbox half a unit out on the diagonal toward turok.
			if (attackcount > 3)
			{
				attackcount = 0;
				attackframe += 1f;
				if (attackframe == 3f)
				{
					Global.PlaySound(source, sounds[0], 0.4f);
				}
				if (attackframe == 4f)
				{
					dinoattack.gameObject.SetActive(value: true);
					dinoattack.Reset();
					// Direction codes pair with offsets: 0 right-below, 2 left-below, 4
					// left-above, 6 right-above.
					int direction = 0;
					if (up)
					{
						if (dir == 0)
						{
							direction = 6;
							dinoattack.SetPos(X + 0.5f, Y + 0.5f, direction);
						}
						else
						{
							direction = 4;
							dinoattack.SetPos(X - 0.5f, Y + 0.5f, direction);
						}
					}
					else if (dir == 1)
					{
						direction = 2;
						dinoattack.SetPos(X - 0.5f, Y - 0.5f, direction);
					}
					else
					{
						direction = 0;
						dinoattack.SetPos(X + 0.5f, Y - 0.5f, direction);
					}
				}
				// Frame 8 ends the attack, and hitsomething 6 forces a new heading on the next
				// moving tick.
				if (attackframe > 7f)
				{
					attack = false;
					hitsomething = 6;
				}
			}
			if (attack)
			{
				framenum = attackframe;
			}
			else
			{
				framenum = 0f;
			}
		}
		else
		{
			if (justattck > 0)
			{
				justattck--;
			}
			// Keeps last tick's heading; only the online check or hitsomething below replaces it.
			movex = lastmovex;
			movey = lastmovey;
			turntime++;
			// Walk frames cycle 0 to 10 while moving on both axes; stand frames cycle 0 to 6
			// otherwise.
			if (movex != 0f && movey != 0f)
			{
				count++;
				if (count > 4)
				{
					count = 0;
					walkframe += 1f;
					if (walkframe > 10f)
					{
						walkframe = 0f;
					}
				}
			}
			else
			{
				count++;
				if (count > 4)
				{
					count = 0;
					standframe += 1f;
					if (standframe > 6f)
					{
						standframe = 0f;
					}
				}
			}
			tempv.x = X - turok.X;
			tempv.y = Y - turok.Y;
			tempv.Normalize();
			// Angle of the crab as seen from turok. online is true within 0.15 radians of one
			// fixed angle in each of the four quadrants.
			float ang = Mathf.Atan2(tempv.y, tempv.x);
			bool online = false;
			if (Mathf.Abs(ang - -2.57f) < 0.15f)
			{
				online = true;
			}
			else if (Mathf.Abs(ang - 2.6f) < 0.15f)
			{
				online = true;
			}
			else if (Mathf.Abs(ang - -0.54f) < 0.15f)
			{
				online = true;
			}
			else if (Mathf.Abs(ang - 0.47f) < 0.15f)
			{
				online = true;
			}
			// Range(0, 100) > 50 holds for 49 of 100 values, so the 50-tick cooldown follows
			// slightly under half the attacks.
			if (online && Mathf.Abs(turok.X - X) + Mathf.Abs(turok.Y - Y) < 2.7f && justattck <= 0)
			{
				attack = true;
				if (UnityEngine.Random.Range(0, 100) > 50)
				{
					justattck = 50;
				}
				attackframe = 1f;
				attackcount = 0;
				if (turok.Y > Y)
				{
					up = true;
				}
				else
				{
					up = false;
				}
				if (turok.X > X)
				{
					dir = 0;
				}
				else
				{
					dir = 1;
				}
			}
			else if (online && UnityEngine.Random.Range(0, 100) > 96)
			{
				// Reached for 3 of 100 rolls while lined up: a diagonal step toward turok.
				Vector2 tohero = TempV(turok.X - X, turok.Y - Y);
				tohero.Normalize();
				movex = tohero.x * movespeed;
				movey = tohero.y * movespeed;
				if (movex > 0f)
				{
					if (movey > 0f)
					{
						movex = 0.5f;
						movey = 0.5f;
					}
					else
					{
						movey = -0.5f;
						movex = 0.5f;
					}
				}
				else if (movey > 0f)
				{
					movex = -0.5f;
					movey = 0.5f;
				}
				else
				{
					movey = -0.5f;
					movex = -0.5f;
				}
				movex *= movespeed;
				movey *= movespeed;
			}
			// hitsomething drops by one each tick from 6, so this re-plan runs on one tick after
			// each reset.
			if (hitsomething > 5)
			{
				if (online && Mathf.Abs(turok.X - X) + Mathf.Abs(turok.Y - Y) < 3f && justattck <= 0)
				{
					attack = true;
					if (UnityEngine.Random.Range(0, 100) > 50)
					{
						justattck = 50;
					}
					attackframe = 1f;
					attackcount = 0;
					if (turok.Y > Y)
					{
						up = true;
					}
					else
					{
						up = false;
					}
					if (turok.X > X)
					{
						dir = 0;
					}
					else
					{
						dir = 1;
					}
				}
				else
				{
					float dirx = UnityEngine.Random.Range(-50, 50);
					float diry = UnityEngine.Random.Range(-50, 50);
					Vector2 heading = TempV(dirx, diry);
					heading.Normalize();
					movex = heading.x * movespeed;
					movey = heading.y * movespeed;
					if (movex > 0f)
					{
						if (movey > 0f)
						{
							movex = 0.5f;
							movey = 0.5f;
						}
						else
						{
							movey = -0.5f;
							movex = 0.5f;
						}
					}
					else if (movey > 0f)
					{
						movex = -0.5f;
						movey = 0.5f;
					}
					else
					{
						movey = -0.5f;
						movex = -0.5f;
					}
					movex *= movespeed;
					movey *= movespeed;
				}
				// Facing is derived from the heading's diagonal and turok's side.
				if (movex != 0f && movey != 0f && movex > 0f)
				{
					if (movey > 0f)
					{
						if (turok.X > X)
						{
							up = true;
							dir = 1;
						}
						else
						{
							up = false;
							dir = 0;
						}
					}
					else if (turok.X > X)
					{
						up = true;
						dir = 0;
					}
					else
					{
						up = false;
						dir = 1;
					}
				}
				else if (movex != 0f && movey != 0f && movex <= 0f)
				{
					if (movey > 0f)
					{
						if (turok.X > X)
						{
							up = true;
							dir = 0;
						}
						else
						{
							up = false;
							dir = 1;
						}
					}
					else if (turok.X > X)
					{
						up = true;
						dir = 1;
					}
					else
					{
						up = false;
						dir = 0;
					}
				}
			}
			hitsomething--;
		}
		lastmovex = movex;
		lastmovey = movey;
		if (movex != 0f || movey != 0f)
		{
			walking = true;
		}
		else
		{
			walking = false;
		}
		if (dead)
		{
			return;
		}
		// While reverse counts down, the heading is inverted; reaching 0 forces a new heading.
		if (reverse > 0)
		{
			reverse--;
			if (reverse <= 0)
			{
				hitsomething = 6;
			}
			movex = 0f - movex;
			movey = 0f - movey;
		}
		MoveX(movex);
		// Vertical moves are scaled by xratio (0.625) to keep the isometric
		// foreshortening.
		MoveY(movey * xratio);
	}

	/// <summary>
	/// Second free-moving behaviour. It walks between the points from SetPoints and poses the clip
	/// named by animationstring by frame number: 2–11 and 12–20 are walk ranges, 22+ and 30+
	/// attack, and 38 and 39 death. Unlike RandomMode, it instantiates a new DinoAttack at frame 5
	/// and sets the drawer's flip and sorting itself.
	/// </summary>
	private void PointmMode()
	{
		float movex = 0f;
		float movey = 0f;
		if (dead)
		{
			if (up)
			{
				framenum = 39f;
			}
			else
			{
				framenum = 38f;
			}
		}
		else if (attack)
		{
			attackcount++;
			if (attackcount > 3)
			{
				attackcount = 0;
				attackframe += 1f;
				if (attackframe == 5f)
				{
					DinoAttack newattack = UnityEngine.Object.Instantiate(attackprefab);
					int direction = 0;
					if (up)
					{
						if (dir == 0)
						{
							direction = 6;
							newattack.SetPos(X + 0.5f, Y + 0.5f, direction);
						}
						else
						{
							direction = 4;
							newattack.SetPos(X - 0.5f, Y + 0.5f, direction);
						}
					}
					else if (dir == 1)
					{
						direction = 2;
						newattack.SetPos(X - 0.5f, Y - 0.5f, direction);
					}
					else
					{
						direction = 0;
						newattack.SetPos(X + 0.5f, Y - 0.5f, direction);
					}
				}
				if (attackframe > 7f)
				{
					attack = false;
					hitsomething = 6;
				}
			}
			if (attack)
			{
				if (up)
				{
					framenum = 30f + attackframe;
				}
				else
				{
					framenum = 22f + attackframe;
				}
			}
		}
		else
		{
			movex = lastmovex;
			movey = lastmovey;
			turntime++;
			if (movex != 0f && movey != 0f)
			{
				if (up)
				{
					if (movex > 0f)
					{
						// Re-enters the range if framenum lies outside 12–16, then cycles 12 to
						// 16, one frame per five ticks.
						if (framenum < 12f || framenum > 16f)
						{
							framenum = 12f;
						}
						count++;
						if (count > 4)
						{
							count = 0;
							framenum += 1f;
							if (framenum > 16f)
							{
								framenum = 12f;
							}
						}
					}
					else
					{
						if (framenum < 17f || framenum > 20f)
						{
							framenum = 17f;
						}
						count++;
						if (count > 4)
						{
							count = 0;
							framenum += 1f;
							if (framenum > 20f)
							{
								framenum = 17f;
							}
						}
					}
				}
				else if (movex > 0f)
				{
					if (framenum < 2f || framenum > 6f)
					{
						framenum = 2f;
					}
					count++;
					if (count > 4)
					{
						count = 0;
						framenum += 1f;
						if (framenum > 6f)
						{
							framenum = 2f;
						}
					}
				}
				else
				{
					if (framenum < 7f || framenum > 11f)
					{
						framenum = 7f;
					}
					count++;
					if (count > 4)
					{
						count = 0;
						framenum += 1f;
						if (framenum > 11f)
						{
							framenum = 7f;
						}
					}
				}
			}
			// Within Manhattan distance 2, an attack starts at frame 0 with no angle or cooldown
			// check.
			if (Mathf.Abs(turok.X - X) + Mathf.Abs(turok.Y - Y) < 2f)
			{
				attack = true;
				attackframe = 0f;
				attackcount = 0;
				if (turok.Y > Y)
				{
					up = true;
				}
				else
				{
					up = false;
				}
				if (turok.X > X)
				{
					dir = 0;
				}
				else
				{
					dir = 1;
				}
			}
			else if (Mathf.Abs(nextpos.x - X) + Mathf.Abs(nextpos.y - Y) < 0.3f || walktime > 100 || hitsomething > 5)
			{
				walktime = 0;
				Vector2 nearest = CurrentPoint();
				int col = 0;
				int row = 0;
				// 49 of 100 rolls pick a random column in the nearest point's row; the rest pick a
				// random row in its column.
				if (UnityEngine.Random.Range(0, 100) > 50)
				{
					col = UnityEngine.Random.Range(0, pw);
					row = (int)nearest.y;
				}
				else
				{
					col = (int)nearest.x;
					row = UnityEngine.Random.Range(0, ph);
				}
				nextpos.x = points[row * pw + col].x;
				nextpos.y = points[row * pw + col].y;
				// nearest held indices; this turns them into the point itself.
				nearest = points[(int)nearest.y * pw + (int)nearest.x];
				// More than 0.1 off the lattice, the whole offset becomes this tick's move, and
				// walktime 101 forces another plan next tick.
				if (Mathf.Abs(X - nearest.x) + Mathf.Abs(Y - nearest.y) > 0.1f)
				{
					movex = nearest.x - X;
					movey = nearest.y - Y;
					walktime = 101;
				}
				else
				{
					float diffx = nextpos.x - X;
					float diffy = nextpos.y - Y;
					Vector2 heading = TempV(diffx, diffy);
					heading.Normalize();
					movex = heading.x * movespeed;
					movey = heading.y * movespeed;
					if (movex > 0f)
					{
						if (movey > 0f)
						{
							movex = 0.5f;
							movey = 0.5f;
						}
						else
						{
							movey = -0.5f;
							movex = 0.5f;
						}
					}
					else if (movey > 0f)
					{
						movex = -0.5f;
						movey = 0.5f;
					}
					else
					{
						movey = -0.5f;
						movex = -0.5f;
					}
					movex *= movespeed;
					movey *= movespeed;
					if (movex != 0f && movey != 0f)
					{
						if (movex > 0f)
						{
							if (movey > 0f)
							{
								if (turok.X > X)
								{
									up = true;
									dir = 1;
								}
								else
								{
									up = false;
									dir = 0;
								}
							}
							else if (turok.X > X)
							{
								up = true;
								dir = 0;
							}
							else
							{
								up = false;
								dir = 1;
							}
						}
						else if (movey > 0f)
						{
							if (turok.X > X)
							{
								up = true;
								dir = 0;
							}
							else
							{
								up = false;
								dir = 1;
							}
						}
						else if (turok.X > X)
						{
							up = true;
							dir = 1;
						}
						else
						{
							up = false;
							dir = 0;
						}
						if (up)
						{
							if (framenum < 12f || framenum > 20f)
							{
								framenum = 12f;
							}
						}
						else if (framenum < 2f || framenum > 11f)
						{
							framenum = 2f;
						}
					}
				}
			}
			if (walktime < 100)
			{
				walktime++;
			}
			if (hitsomething > 0)
			{
				hitsomething--;
			}
		}
		lastmovex = movex;
		lastmovey = movey;
		if (!dead)
		{
			MoveX(movex);
			MoveY(movey * xratio);
		}
		if ((dir == 1 && up) || (dir == 0 && !up))
		{
			drawsr.flipX = true;
		}
		else
		{
			drawsr.flipX = false;
		}
		// Adding 0.001 keeps the time just past the frame start: frame 12 of 40 plays at 0.301.
		drawa.Play(animationstring, 0, framenum / numframes + 0.001f);
		if (dead)
		{
			// A dead crab sorts 9 below its live order; the shadow stays 10 below.
			drawsr.sortingOrder = sr.sortingOrder - 9;
		}
		else
		{
			drawsr.sortingOrder = sr.sortingOrder;
		}
		shadesr.sortingOrder = sr.sortingOrder - 10;
	}

	/// <summary>
	/// Activates the first idle footprint at a point jittered up to 0.3 on each axis. With all 60
	/// active no print appears, but the step sound sounds[2] still plays.
	/// </summary>
	private void CreatePrint()
	{
		FootPrint footPrint = null;
		for (int i = 0; i < printpool.Count; i++)
		{
			if (!printpool[i].gameObject.activeSelf)
			{
				footPrint = printpool[i];
				// Setting i to Count ends the loop after the first free print.
				i = printpool.Count;
			}
		}
		if (footPrint != null)
		{
			footPrint.New(X + UnityEngine.Random.Range(-0.3f, 0.3f), Y + UnityEngine.Random.Range(-0.3f, 0.3f));
		}
		Global.PlaySound(GetComponent<AudioSource>(), sounds[2], 0.1f);
	}

	/// <summary>
	/// Idle state: loops the seven stand frames and counts standwait toward standtime, three per
	/// tick during a chase. When the wait runs out, 80 of 100 rolls set standwait to standtime, so
	/// the next stand ends on its first tick; the rest restart at 0–19 (start 10 with standtime 140
	/// waits 131 ticks). Until then it checks for an attack each tick.
	/// </summary>
	private void Stand()
	{
		count++;
		if (count > 4)
		{
			count = 0;
			standframe += 1f;
			if (standframe > 6f)
			{
				standframe = 0f;
			}
		}
		standwait++;
		if (attacktime > 0)
		{
			standwait += 2;
		}
		if (standwait > standtime)
		{
			standwait = UnityEngine.Random.Range(0, 20);
			if (UnityEngine.Random.Range(0, 100) < 80)
			{
				standwait = standtime;
			}
			gamestate = "nextturn";
		}
		else
		{
			CheckAttack();
		}
	}

	/// <summary>
	/// Chooses and reserves the next grid cell. The start direction is random; during a chase it
	/// becomes a step toward the cell nearest turok. Half the calls favour columns and half rows,
	/// each allowing one cell of slack on the favoured axis. Up to four directions are tried,
	/// rotating 0→1→2→3→0, and the first in bounds and free in taken wins. Blocked everywhere, it
	/// returns to stand; otherwise nextX/nextY get the new cell's position.
	/// </summary>
	private void NextTurn()
	{
		int roll = UnityEngine.Random.Range(0, 100);
		int trydir = 0;
		if (roll < 25)
		{
			trydir = 0;
		}
		else if (roll < 50)
		{
			trydir = 1;
		}
		else if (roll < 75)
		{
			trydir = 2;
		}
		else
		{
			trydir = 3;
		}
		if (attacktime > 0)
		{
			// 99 is only a start value larger than any Manhattan distance expected on the grid. If
			// the grid is empty, cell stays 0.
			float closest = 99f;
			int cell = 0;
			for (int i = 0; i < grid.Length; i++)
			{
				if (Mathf.Abs(turok.X - grid[i].x) + Mathf.Abs(turok.Y - grid[i].y) < closest)
				{
					closest = Mathf.Abs(turok.X - grid[i].x) + Mathf.Abs(turok.Y - grid[i].y);
					cell = i;
				}
			}
			// Row-major index back to indices: with gw 5, cell 13 is column 3, row 2.
			int col = cell % gw;
			int row = cell / gw;
			if (UnityEngine.Random.Range(0, 100) < 50)
			{
				// gx below col - 1 means at least two columns short of turok's cell, so step +x
				// (trydir 3).
				if (gx < col - 1)
				{
					trydir = 3;
				}
				else if (gx > col + 1)
				{
					trydir = 1;
				}
				else if (gy < row)
				{
					trydir = 0;
				}
				else if (gy > row)
				{
					trydir = 2;
				}
			}
			else if (gy < row - 1)
			{
				trydir = 0;
			}
			else if (gy > row + 1)
			{
				trydir = 2;
			}
			else if (gx < col)
			{
				trydir = 3;
			}
			else if (gx > col)
			{
				trydir = 1;
			}
		}
		dir = -1;
		for (int j = 0; j < 4; j++)
		{
			switch (trydir)
			{
			case 0:
				// With gw 5 at (2, 1), trydir 0 checks taken[12], frees taken[7] and claims
				// taken[12].
				if (gy < gh - 1 && taken[(gy + 1) * gw + gx] == 0)
				{
					// j = 4 ends the loop once a move is made.
					j = 4;
					dir = 0;
					taken[gy * gw + gx] = 0;
					gy++;
					taken[gy * gw + gx] = 1;
				}
				break;
			case 1:
				if (gx > 0 && taken[gy * gw + gx - 1] == 0)
				{
					j = 4;
					dir = 1;
					taken[gy * gw + gx] = 0;
					gx--;
					taken[gy * gw + gx] = 1;
				}
				break;
			case 2:
				if (gy > 0 && taken[(gy - 1) * gw + gx] == 0)
				{
					j = 4;
					dir = 2;
					taken[gy * gw + gx] = 0;
					gy--;
					taken[gy * gw + gx] = 1;
				}
				break;
			case 3:
				if (gx < gw - 1 && taken[gy * gw + gx + 1] == 0)
				{
					j = 4;
					dir = 3;
					taken[gy * gw + gx] = 0;
					gx++;
					taken[gy * gw + gx] = 1;
				}
				break;
			}
			trydir++;
			if (trydir > 3)
			{
				trydir = 0;
			}
		}
		// All four directions were blocked or out of bounds; gx, gy and taken are unchanged.
		if (dir == -1)
		{
			gamestate = "stand";
			return;
		}
		nextX = grid[gy * gw + gx].x;
		nextY = grid[gy * gw + gx].y;
		gamestate = "walk";
	}

	/// <summary>
	/// Moves toward nextX/nextY at movespeed horizontally and movespeed * xratio vertically,
	/// landing exactly once within one step (0.03 and 0.01875 at the default speed). Every five
	/// ticks it lays a footprint and advances walkframe. It ends on arrival within Manhattan
	/// movespeed, or after 101 ticks wherever it is: to nextturn during a chase, to stand
	/// otherwise. On other ticks CheckAttack can switch it to attack.
	/// </summary>
	private void Walk()
	{
		// walking stays true if an attack interrupts the walk, which is how Attack knows to resume
		// walking.
		walking = true;
		count++;
		if (count > 4)
		{
			count = 0;
			walkframe += 1f;
			if (walkframe > 5f)
			{
				walkframe = 0f;
			}
			CreatePrint();
		}
		if (dir == 0)
		{
			// up is true when turok lies above a line through the crab with slope -xratio for dirs
			// 0 and 2, +xratio for dirs 1 and 3. flip is set for dirs 0 and 2.
			if (turok.Y > Y - (turok.X - X) * xratio)
			{
				up = true;
				framenum = walkframe;
				flip = true;
			}
			else
			{
				up = false;
				framenum = walkframe;
				flip = true;
			}
		}
		else if (dir == 1)
		{
			if (turok.Y > Y + (turok.X - X) * xratio)
			{
				up = true;
				framenum = walkframe;
				flip = false;
			}
			else
			{
				up = false;
				framenum = walkframe;
				flip = false;
			}
		}
		else if (dir == 2)
		{
			if (turok.Y > Y - (turok.X - X) * xratio)
			{
				up = true;
				framenum = walkframe + 5f;
				flip = true;
			}
			else
			{
				up = false;
				framenum = walkframe + 5f;
				flip = true;
			}
		}
		else if (dir == 3)
		{
			if (turok.Y > Y + (turok.X - X) * xratio)
			{
				up = true;
				framenum = walkframe + 5f;
				flip = false;
			}
			else
			{
				up = false;
				framenum = walkframe + 5f;
				flip = false;
			}
		}
		if (X < nextX - movespeed)
		{
			MoveX(movespeed);
		}
		else if (X > nextX + movespeed)
		{
			MoveX(0f - movespeed);
		}
		else
		{
			MoveX(nextX - X);
		}
		if (Y < nextY - movespeed * xratio)
		{
			MoveY(movespeed * xratio);
		}
		else if (Y > nextY + movespeed * xratio)
		{
			MoveY((0f - movespeed) * xratio);
		}
		else
		{
			MoveY(nextY - Y);
		}
		if (Mathf.Abs(X - nextX) + Mathf.Abs(Y - nextY) < movespeed || rocktime > 100)
		{
			walking = false;
			rocktime = 0;
			if (attacktime > 0)
			{
				gamestate = "nextturn";
			}
			else
			{
				gamestate = "stand";
			}
		}
		else
		{
			rocktime++;
			CheckAttack();
		}
	}

	/// <summary>
	/// Holds the death pose: framenum 2 facing up, 1 otherwise, which Draw plays at 2/3 or 1/3 of
	/// crabdeath. flip follows dirs 0 and 2.
	/// </summary>
	private void Dead()
	{
		if (up)
		{
			framenum = 2f;
			if (dir == 0 || dir == 2)
			{
				flip = true;
			}
			else
			{
				flip = false;
			}
		}
		else
		{
			framenum = 1f;
			if (dir == 0 || dir == 2)
			{
				flip = true;
			}
			else
			{
				flip = false;
			}
		}
	}

	/// <summary>
	/// Starts an attack when the crab sits within 0.15 radians of one of four fixed angles from
	/// turok, within Manhattan distance 2.5, and off cooldown. It turns toward turok and switches
	/// gamestate to attack at frame 1. 49 of 100 rolls also set a 50-tick cooldown.
	/// </summary>
	private void CheckAttack()
	{
		Vector2 fromhero = TempV(X - turok.X, Y - turok.Y);
		fromhero.Normalize();
		float ang = Mathf.Atan2(fromhero.y, fromhero.x);
		bool online = false;
		if (Mathf.Abs(ang - -2.57f) < 0.15f)
		{
			online = true;
		}
		else if (Mathf.Abs(ang - 2.6f) < 0.15f)
		{
			online = true;
		}
		else if (Mathf.Abs(ang - -0.54f) < 0.15f)
		{
			online = true;
		}
		else if (Mathf.Abs(ang - 0.47f) < 0.15f)
		{
			online = true;
		}
		if (online && Mathf.Abs(turok.X - X) + Mathf.Abs(turok.Y - Y) < 2.5f && justattck <= 0)
		{
			attack = true;
			if (UnityEngine.Random.Range(0, 100) > 50)
			{
				justattck = 50;
			}
			attackframe = 1f;
			attackcount = 0;
			if (turok.Y > Y)
			{
				up = true;
			}
			else
			{
				up = false;
			}
			if (turok.X > X)
			{
				dir = 0;
			}
			else
			{
				dir = 1;
			}
			gamestate = "attack";
		}
	}

	/// <summary>
	/// Advances attackframe once every four ticks, so frames 1 to 8 take 28 ticks. Frame 2 latches
	/// attackdir, and frame 3 plays sounds[0]. Frame 4 activates the pooled dinoattack half a unit
	/// out on that diagonal, with direction code 0, 2, 4 or 6. After frame 7 it resumes walk if a
	/// walk was interrupted, else stands.
	/// </summary>
	private void Attack()
	{
		attackcount++;
		if (attackcount <= 3)
		{
			return;
		}
		attackcount = 0;
		attackframe += 1f;
		if (attackframe == 2f)
		{
			// Ties on equal X or Y fall to the left or lower side.
			if (turok.X > X)
			{
				if (turok.Y > Y)
				{
					attackdir = 3;
				}
				else
				{
					attackdir = 0;
				}
			}
			else if (turok.Y > Y)
			{
				attackdir = 2;
			}
			else
			{
				attackdir = 1;
			}
		}
		else if (attackframe == 3f)
		{
			Global.PlaySound(source, sounds[0], 0.4f);
		}
		else if (attackframe == 4f)
		{
			dinoattack.gameObject.SetActive(value: true);
			dinoattack.Reset();
			if (attackdir == 0)
			{
				dinoattack.SetPos(X + 0.5f, Y - 0.5f, 0);
			}
			else if (attackdir == 1)
			{
				dinoattack.SetPos(X - 0.5f, Y - 0.5f, 2);
			}
			else if (attackdir == 2)
			{
				dinoattack.SetPos(X - 0.5f, Y + 0.5f, 4);
			}
			else if (attackdir == 3)
			{
				dinoattack.SetPos(X + 0.5f, Y + 0.5f, 6);
			}
		}
		if (attackframe > 7f)
		{
			attack = false;
			if (walking)
			{
				gamestate = "walk";
			}
			else
			{
				gamestate = "stand";
			}
		}
		else if (attackdir == 0)
		{
			flip = false;
			up = false;
		}
		else if (attackdir == 1)
		{
			flip = true;
			up = false;
		}
		else if (attackdir == 2)
		{
			flip = false;
			up = true;
		}
		else if (attackdir == 3)
		{
			flip = true;
			up = true;
		}
	}

	/// <summary>
	/// One tick of the grid machine: cooldown and phase timers, the handler for gamestate, then
	/// Draw. When randomtime reaches 5, 84 of 100 rolls restart it at 200–499, so wandering
	/// continues. Otherwise it reaches 0 and attacktime gets 200–499; when that runs out,
	/// randomtime is re-armed.
	/// </summary>
	private void GridMode()
	{
		if (justattck > 0)
		{
			justattck--;
		}
		if (randomtime > 0)
		{
			randomtime--;
			if (randomtime == 5 && UnityEngine.Random.Range(0, 100) > 15)
			{
				randomtime = UnityEngine.Random.Range(200, 500);
			}
			if (randomtime <= 0)
			{
				attacktime = UnityEngine.Random.Range(200, 500);
			}
		}
		if (attacktime > 0)
		{
			attacktime--;
			if (attacktime <= 0)
			{
				randomtime = UnityEngine.Random.Range(200, 500);
			}
		}
		// One handler runs per tick, so a state a handler sets takes effect on the next tick.
		if (gamestate == "stand")
		{
			Stand();
		}
		else if (gamestate == "nextturn")
		{
			NextTurn();
		}
		else if (gamestate == "walk")
		{
			Walk();
		}
		else if (gamestate == "dead")
		{
			Dead();
		}
		else if (gamestate == "attack")
		{
			Attack();
		}
		Draw();
	}

	/// <summary>
	/// Physics-tick entry; nothing runs while Global.gamepaused is set.
	/// </summary>
	private void FixedUpdate()
	{
		if (Global.gamepaused)
		{
			return;
		}
		// In grid mode a standing crab only loops idle frames and draws; otherwise GridMode takes
		// the tick and the rest is skipped.
		if (type == "grid")
		{
			if (stand)
			{
				count++;
				if (count > 4)
				{
					count = 0;
					standframe += 1f;
					if (standframe > 6f)
					{
						standframe = 0f;
					}
				}
				Draw();
			}
			else
			{
				GridMode();
			}
			return;
		}
		// Non-grid branch with PointmMode's frame layout. In range, it re-aims at turok every 31
		// ticks; out of range, it drifts slowly.
		float movex = 0f;
		float movey = 0f;
		if (dead)
		{
			if (up)
			{
				framenum = 39f;
			}
			else
			{
				framenum = 38f;
			}
		}
		else if (attack)
		{
			attackcount++;
			if (attackcount > 3)
			{
				attackcount = 0;
				attackframe += 1f;
				if (attackframe == 5f)
				{
					DinoAttack newattack = UnityEngine.Object.Instantiate(attackprefab);
					int direction = 0;
					if (up)
					{
						if (dir == 0)
						{
							direction = 6;
							newattack.SetPos(X + 0.5f, Y + 0.5f, direction);
						}
						else
						{
							direction = 4;
							newattack.SetPos(X - 0.5f, Y + 0.5f, direction);
						}
					}
					else if (dir == 1)
					{
						direction = 2;
						newattack.SetPos(X - 0.5f, Y - 0.5f, direction);
					}
					else
					{
						direction = 0;
						newattack.SetPos(X + 0.5f, Y - 0.5f, direction);
					}
				}
				if (attackframe > 7f)
				{
					attack = false;
				}
			}
			if (attack)
			{
				if (up)
				{
					framenum = 30f + attackframe;
				}
				else
				{
					framenum = 22f + attackframe;
				}
			}
		}
		else
		{
			// Range is re-checked once per 100 ticks, not every tick.
			inrangecheck--;
			if (inrangecheck <= 0)
			{
				inrangecheck = 100;
				if (Mathf.Abs(turok.X - X) + Mathf.Abs(turok.Y - Y) < 16f)
				{
					inrange = true;
				}
				else
				{
					inrange = false;
				}
			}
			if (inrange)
			{
				movex = lastmovex;
				movey = lastmovey;
				turntime++;
				if (movex != 0f && movey != 0f)
				{
					if (up)
					{
						if (movex > 0f)
						{
							if (framenum < 12f || framenum > 16f)
							{
								framenum = 12f;
							}
							count++;
							if (count > 4)
							{
								count = 0;
								framenum += 1f;
								if (framenum > 16f)
								{
									framenum = 12f;
								}
							}
						}
						else
						{
							if (framenum < 17f || framenum > 20f)
							{
								framenum = 17f;
							}
							count++;
							if (count > 4)
							{
								count = 0;
								framenum += 1f;
								if (framenum > 20f)
								{
									framenum = 17f;
								}
							}
						}
					}
					else if (movex > 0f)
					{
						if (framenum < 2f || framenum > 6f)
						{
							framenum = 2f;
						}
						count++;
						if (count > 4)
						{
							count = 0;
							framenum += 1f;
							if (framenum > 6f)
							{
								framenum = 2f;
							}
						}
					}
					else
					{
						if (framenum < 7f || framenum > 11f)
						{
							framenum = 7f;
						}
						count++;
						if (count > 4)
						{
							count = 0;
							framenum += 1f;
							if (framenum > 11f)
							{
								framenum = 7f;
							}
						}
					}
				}
				// Within 10.5, an attack starts at frame 0 on every in-range tick that is not
				// already attacking.
				if (Mathf.Abs(turok.X - X) + Mathf.Abs(turok.Y - Y) < 10.5f)
				{
					attack = true;
					attackframe = 0f;
					attackcount = 0;
					if (turok.Y > Y)
					{
						up = true;
					}
					else
					{
						up = false;
					}
					if (turok.X > X)
					{
						dir = 0;
					}
					else
					{
						dir = 1;
					}
				}
				// Every 31 ticks, re-aims at turok's current position.
				if (turntime > 30)
				{
					turntime = 0;
					nextpos.x = turok.X;
					nextpos.y = turok.Y;
					if (Mathf.Abs(nextpos.x - X) + Mathf.Abs(nextpos.y - Y) < 10.5f)
					{
						attack = true;
						attackframe = 0f;
						attackcount = 0;
						if (turok.Y > Y)
						{
							up = true;
						}
						else
						{
							up = false;
						}
						if (turok.X > X)
						{
							dir = 0;
						}
						else
						{
							dir = 1;
						}
					}
					else
					{
						float diffx = nextpos.x - X;
						float diffy = nextpos.y - Y;
						Vector2 heading = TempV(diffx, diffy);
						heading.Normalize();
						movex = heading.x * movespeed;
						movey = heading.y * movespeed;
						if (movex > 0f)
						{
							if (movey > 0f)
							{
								movex = 0.5f;
								movey = 0.5f;
							}
							else
							{
								movey = -0.5f;
								movex = 0.5f;
							}
						}
						else if (movey > 0f)
						{
							movex = -0.5f;
							movey = 0.5f;
						}
						else
						{
							movey = -0.5f;
							movex = -0.5f;
						}
						movex *= movespeed;
						movey *= movespeed;
					}
					if (movex != 0f && movey != 0f)
					{
						if (movex > 0f)
						{
							if (movey > 0f)
							{
								if (turok.X > X)
								{
									up = true;
									dir = 1;
								}
								else
								{
									up = false;
									dir = 0;
								}
							}
							else if (turok.X > X)
							{
								up = true;
								dir = 0;
							}
							else
							{
								up = false;
								dir = 1;
							}
						}
						else if (movey > 0f)
						{
							if (turok.X > X)
							{
								up = true;
								dir = 0;
							}
							else
							{
								up = false;
								dir = 1;
							}
						}
						else if (turok.X > X)
						{
							up = true;
							dir = 1;
						}
						else
						{
							up = false;
							dir = 0;
						}
						if (up)
						{
							if (framenum < 12f || framenum > 20f)
							{
								framenum = 12f;
							}
						}
						else if (framenum < 2f || framenum > 11f)
						{
							framenum = 2f;
						}
					}
				}
			}
			else
			{
				movex = lastmovex;
				movey = lastmovey;
				turntime++;
				if (movex != 0f && movey != 0f)
				{
					if (up)
					{
						if (movex > 0f)
						{
							if (framenum < 12f || framenum > 16f)
							{
								framenum = 12f;
							}
							count++;
							if (count > 4)
							{
								count = 0;
								framenum += 1f;
								if (framenum > 16f)
								{
									framenum = 12f;
								}
							}
						}
						else
						{
							if (framenum < 17f || framenum > 20f)
							{
								framenum = 17f;
							}
							count++;
							if (count > 4)
							{
								count = 0;
								framenum += 1f;
								if (framenum > 20f)
								{
									framenum = 17f;
								}
							}
						}
					}
					else if (movex > 0f)
					{
						if (framenum < 2f || framenum > 6f)
						{
							framenum = 2f;
						}
						count++;
						if (count > 4)
						{
							count = 0;
							framenum += 1f;
							if (framenum > 6f)
							{
								framenum = 2f;
							}
						}
					}
					else
					{
						if (framenum < 7f || framenum > 11f)
						{
							framenum = 7f;
						}
						count++;
						if (count > 4)
						{
							count = 0;
							framenum += 1f;
							if (framenum > 11f)
							{
								framenum = 7f;
							}
						}
					}
				}
				// Every 61 ticks out of range, it keeps the diagonal of the current heading at a
				// third of movespeed. A zero heading falls to the last branch and becomes (-0.005,
				// -0.005) at speed 0.03.
				if (turntime > 60)
				{
					turntime = 0;
					if (UnityEngine.Random.Range(0, 100) > 80)
					{
						nextpos.x = X + (float)UnityEngine.Random.Range(-3, 3);
						nextpos.y = Y + (float)UnityEngine.Random.Range(-3, 3);
					}
					if (movex > 0f)
					{
						if (movey > 0f)
						{
							movex = 0.5f;
							movey = 0.5f;
						}
						else
						{
							movey = -0.5f;
							movex = 0.5f;
						}
					}
					else if (movey > 0f)
					{
						movex = -0.5f;
						movey = 0.5f;
					}
					else
					{
						movey = -0.5f;
						movex = -0.5f;
					}
					movex = movex * movespeed / 3f;
					movey = movey * movespeed / 3f;
					if (movex != 0f && movey != 0f)
					{
						if (movex > 0f)
						{
							if (movey > 0f)
							{
								if (turok.X > X)
								{
									up = true;
									dir = 1;
								}
								else
								{
									up = false;
									dir = 0;
								}
							}
							else if (turok.X > X)
							{
								up = true;
								dir = 0;
							}
							else
							{
								up = false;
								dir = 1;
							}
						}
						else if (movey > 0f)
						{
							if (turok.X > X)
							{
								up = true;
								dir = 0;
							}
							else
							{
								up = false;
								dir = 1;
							}
						}
						else if (turok.X > X)
						{
							up = true;
							dir = 1;
						}
						else
						{
							up = false;
							dir = 0;
						}
						if (up)
						{
							if (framenum < 12f || framenum > 20f)
							{
								framenum = 12f;
							}
						}
						else if (framenum < 2f || framenum > 11f)
						{
							framenum = 2f;
						}
					}
				}
			}
		}
		lastmovex = movex;
		lastmovey = movey;
		if (!dead)
		{
			MoveX(movex);
			MoveY(movey * xratio);
		}
		if ((dir == 1 && up) || (dir == 0 && !up))
		{
			drawsr.flipX = true;
		}
		else
		{
			drawsr.flipX = false;
		}
		if (dead)
		{
			drawsr.sortingOrder = sr.sortingOrder - 9;
		}
		else
		{
			drawsr.sortingOrder = sr.sortingOrder;
		}
		shadesr.sortingOrder = sr.sortingOrder - 10;
	}

	/// <summary>
	/// Applies the grid state to the drawer: hit tint, flip, the clip for gamestate posed by
	/// normalized time, and sorting. nextturn is drawn as standing outside a chase and as the run
	/// during one. Frames divide by clip length: stand over 7, walk over 11, death over 3, attack
	/// over 8, so attack frame 4 plays at 0.5.
	/// </summary>
	private void Draw()
	{
		// hittime 5 from a death gives four red draws, then white on the fifth.
		if (hittime > 0)
		{
			hittime--;
			if (hittime > 0)
			{
				drawsr.color = Color.red;
			}
			else
			{
				drawsr.color = Color.white;
			}
		}
		if (flip)
		{
			drawsr.flipX = true;
		}
		else
		{
			drawsr.flipX = false;
		}
		if (gamestate == "stand" || (gamestate == "nextturn" && attacktime <= 0))
		{
			if (up)
			{
				drawa.Play("crabstandback", 0, standframe / 7f);
			}
			else
			{
				drawa.Play("crabstand", 0, standframe / 7f);
			}
		}
		else if (gamestate == "walk" || (gamestate == "nextturn" && attacktime > 0))
		{
			if (attacktime > 0)
			{
				if (up)
				{
					drawa.Play("crabattackrunback", 0, walkframe / 11f);
				}
				else
				{
					drawa.Play("crabattackrun", 0, walkframe / 11f);
				}
			}
			else if (up)
			{
				drawa.Play("crabwalkback", 0, walkframe / 11f);
			}
			else
			{
				drawa.Play("crabwalk", 0, walkframe / 11f);
			}
		}
		else if (gamestate == "dead")
		{
			drawa.Play("crabdeath", 0, framenum / 3f);
		}
		else if (gamestate == "attack")
		{
			if (up)
			{
				drawa.Play("crabattackback", 0, attackframe / 8f);
			}
			else
			{
				drawa.Play("crabattack", 0, attackframe / 8f);
			}
		}
		if (dead)
		{
			// A dead crab sorts 100 below its live order and the shadow 110 below, so nearby live
			// sprites draw over it.
			drawsr.sortingOrder = sr.sortingOrder - 100;
		}
		else
		{
			drawsr.sortingOrder = sr.sortingOrder;
		}
		shadesr.sortingOrder = sr.sortingOrder - 110;
	}

	/// <summary>
	/// Shifts x only. The shadow and drawer move in MoveY, so every caller here follows MoveX with
	/// MoveY in the same tick.
	/// </summary>
	private void MoveX(float x)
	{
		form.position = TPos(form.position.x + x, form.position.y, form.position.z);
		X = form.position.x;
	}

	/// <summary>
	/// Shifts y, recomputes sortingOrder from the new y, and carries the shadow and drawer to the
	/// full position.
	/// </summary>
	private void MoveY(float y)
	{
		form.position = TPos(form.position.x, form.position.y + y, form.position.z);
		sr.sortingOrder = (int)(form.position.y * -60f);
		Y = form.position.y;
		shade.transform.position = form.position;
		draw.transform.position = form.position;
	}

	/// <summary>
	/// Teleports to (x, y), keeping z, with the same sorting and companion updates as MoveY.
	/// </summary>
	private void SetXY(float x, float y)
	{
		form.position = TPos(x, y, form.position.z);
		sr.sortingOrder = (int)(form.position.y * -60f);
		X = form.position.x;
		Y = form.position.y;
		shade.transform.position = form.position;
		draw.transform.position = form.position;
	}

	/// <summary>
	/// A TurokAttack does not hurt the crab: its first contact marks it hit and bounces turok.
	/// Arrows not yet destroyed or hit are marked broken and destroyed. CrabArea starts
	/// RandomMode's five-tick reverse. A thrown Rock kills: dead state, red flash, sounds[1], 0.9
	/// drawer scale, a rumble, and the polygon collider turned into a trigger.
	/// </summary>
	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (dead)
		{
			return;
		}
		if (collision.gameObject.tag == "TurokAttack")
		{
			TurokAttack ta = collision.gameObject.GetComponent<TurokAttack>();
			if (!ta.hit)
			{
				turok.AttackBounce();
				ta.hit = true;
			}
		}
		else if (collision.gameObject.tag == "Arrow")
		{
			Arrow arrow = collision.gameObject.GetComponent<Arrow>();
			if (!arrow.destroy && !arrow.hit)
			{
				arrow.broken = true;
				arrow.destroy = true;
			}
		}
		else if (collision.gameObject.tag == "CrabArea")
		{
			reverse = 5;
		}
		else if (collision.gameObject.tag == "Rock")
		{
			Rock rock = collision.gameObject.GetComponent<Rock>();
			// !(height > 0.4) admits heights up to and including 0.4.
			if (rock.thrown && !(rock.height > 0.4f) && !dead)
			{
				gamestate = "dead";
				dead = true;
				hittime = 5;
				Global.PlaySound(source, sounds[1], 0.4f);
				draw.transform.localScale = TPos(0.9f, 0.9f, 1f);
				Global.Rumble(0.7f, 12);
				pcol.isTrigger = true;
			}
		}
	}

	/// <summary>
	/// Repeats the rock kill for a rock already overlapping, so one that becomes thrown or drops to
	/// 0.4 while inside still kills.
	/// </summary>
	private void OnTriggerStay2D(Collider2D collision)
	{
		if (collision.gameObject.tag == "Rock")
		{
			Rock rock = collision.gameObject.GetComponent<Rock>();
			if (rock.thrown && !(rock.height > 0.4f) && !dead)
			{
				gamestate = "dead";
				dead = true;
				hittime = 5;
				Global.PlaySound(source, sounds[1], 0.4f);
				draw.transform.localScale = TPos(0.9f, 0.9f, 1f);
				Global.Rumble(0.7f, 12);
				pcol.isTrigger = true;
			}
		}
	}

	/// <summary>
	/// Same arrow and rock handling for solid contacts; this rock kill sets the BoxCollider2D to a
	/// trigger.
	/// </summary>
	private void OnCollisionEnter2D(Collision2D coll)
	{
		if (dead)
		{
			return;
		}
		if (coll.gameObject.tag == "Arrow")
		{
			Arrow arrow = coll.gameObject.GetComponent<Arrow>();
			if (!arrow.destroy && !arrow.hit)
			{
				arrow.broken = true;
				arrow.destroy = true;
			}
		}
		else if (coll.gameObject.tag == "Rock")
		{
			Rock rock = coll.gameObject.GetComponent<Rock>();
			if (rock.thrown && !(rock.height > 0.4f) && !dead)
			{
				gamestate = "dead";
				dead = true;
				hittime = 5;
				Global.PlaySound(source, sounds[1], 0.4f);
				draw.transform.localScale = TPos(0.9f, 0.9f, 1f);
				Global.Rumble(0.7f, 12);
				GetComponent<BoxCollider2D>().isTrigger = true;
			}
		}
	}

	/// <summary>
	/// Any ongoing contact re-arms hitsomething once it has run down to 0, which forces a new
	/// heading in the free-moving modes. This rock kill leaves the drawer's scale as it is.
	/// </summary>
	private void OnCollisionStay2D(Collision2D coll)
	{
		if (hitsomething <= 0)
		{
			hitsomething = 6;
		}
		if (coll.gameObject.tag == "Rock")
		{
			Rock rock = coll.gameObject.GetComponent<Rock>();
			if (rock.thrown && !(rock.height > 0.4f) && !dead)
			{
				dead = true;
				gamestate = "dead";
				Global.PlaySound(source, sounds[1], 0.4f);
				hittime = 5;
				Global.Rumble(0.7f, 12);
				GetComponent<BoxCollider2D>().isTrigger = true;
			}
		}
	}

	/// <summary>
	/// Stores the lattice for PointmMode. pts must hold at least w * h entries, read row-major.
	/// </summary>
	public void SetPoints(List<Vector2> pts, int w, int h)
	{
		points = pts;
		pw = w;
		ph = h;
	}

	/// <summary>
	/// Returns the column in x and the row in y, not a position, of the nearest point by Manhattan
	/// distance. Only points within 10 count; with none that close it returns (0, 0).
	/// </summary>
	private Vector2 CurrentPoint()
	{
		Vector2 result = TempV(0f, 0f);
		float closest = 10f;
		for (int i = 0; i < ph; i++)
		{
			for (int j = 0; j < pw; j++)
			{
				Vector2 pt = points[i * pw + j];
				float dist = Mathf.Abs(X - pt.x) + Mathf.Abs(Y - pt.y);
				if (dist < closest)
				{
					closest = dist;
					result.x = j;
					result.y = i;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Destroys the companions Awake created, since they were instantiated as separate objects, not
	/// children of the crab.
	/// </summary>
	private void OnDestroy()
	{
		UnityEngine.Object.Destroy(shade);
		UnityEngine.Object.Destroy(draw);
		if (dinoattack != null)
		{
			UnityEngine.Object.Destroy(dinoattack.gameObject);
		}
		for (int i = 0; i < printpool.Count; i++)
		{
			if (printpool[i] != null)
			{
				UnityEngine.Object.Destroy(printpool[i].gameObject);
			}
		}
	}

	/// <summary>
	/// Places the crab on a grid: stores the cell positions, their gridwidth by gridheight size and
	/// the taken array, then claims the start cell and teleports to it. With gridwidth 4, start (1,
	/// 2) is index 9. It must run before the first NextTurn, which reads these fields.
	/// </summary>
	public void SetGrid(Vector2[] gri, int gridwidth, int gridheight, int[] take, int startx, int starty)
	{
		grid = gri;
		gw = gridwidth;
		gh = gridheight;
		taken = take;
		gx = startx;
		gy = starty;
		taken[gy * gw + gx] = 1;
		SetXY(grid[gy * gw + gx].x, grid[gy * gw + gx].y);
	}
}
