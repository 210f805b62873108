using UnityEngine;

/// <summary>
/// The player. He reads one controller (input names built by Jstring, e.g. "p1jump"), runs and
/// walks in eight directions, jumps, rolls, swings his knife through a pool of TurokAttack
/// hitboxes, shoots pooled arrows, climbs, drops off ledges and throws rocks. Level scripts drive
/// him through CantMove/CanMove, Walk and the other public calls. As with Andar, the own
/// SpriteRenderer is kept invisible and only carries the sort order; a separate "draw" object
/// shows the animation, raised by the jump height, and a "shade" object shows the shadow.
/// </summary>
public class Turok : MonoBehaviour {
	public float X;
	public float Y;
	// Facing: 0 right-down, 1 down, 2 left-down, 3 left, 4 left-up, 5 up, 6 right-up, 7 right.
	public int dir;
	public float movex;
	public float movey;

	public GameObject shadow;
	public GameObject drawer;
	public GameObject shade;
	private GameObject draw;
	private SpriteRenderer sr;
	private SpriteRenderer drawsr;
	private SpriteRenderer shadesr;
	private Animator drawa;
	private CircleCollider2D ccol;
	private FXPOOL fxpool;
	private HUD hud;
	private BackgroundObject berrybush;

	public Arrow arrowprefab;
	private Arrow[] arrowpool;
	public TurokAttack attackprefab;
	private TurokAttack[] attackpool;
	public FootPrint snowprintprefab;
	private FootPrint[] snowprintpool;
	private bool snow;

	AudioSource source;
	public AudioClip[] sounds;

	public int hp;
	public int hittime;
	public bool invincible;
	public bool beararmor;
	public bool bonearmor;
	public bool lizardarmor;

	public bool cantcontrol;
	public bool hasmoved;
	public bool canjump = true;
	public bool canroll = true;
	public bool cannormal = true;
	public bool canbow = true;
	public float speedmultiplier = 1;
	public bool sprint;
	public bool slowwalk;

	public bool meleemode;
	public int attackcharge;
	public int attackstrengthwait;
	public bool attackbounce;

	public int arrowammo;
	public int maxarrowammo = 10;
	public int arrowtype;
	public bool poisonarrows;
	public int maxpoisonberries = 10;

	public bool touchingclimb;
	public int climbdir = -1;
	public int climblevel;
	public bool startclimb;
	public bool startjumpdown;

	public bool wakeup = true;
	public int wakeupcount;
	public bool pickingup;
	public bool berrypickup;

	public bool vinetrapped;
	public int vinestrength;
	public bool onraft;
	public bool tomahawk;
	public int mudtime;
	public int inlonggrass;
	public bool touchingrock;
	public bool lava;
	public bool snowjumper;

	public int shakecamera;
	public bool godark;

	private float yratio = 0.625f;
	private float runspeed = 0.1f;
	private float walkspeed = 0.04f;
	// Unit steps for the eight facings before y is squashed by yratio. Example: facing 6 moves
	// 0.7071 right and 0.7071 * 0.625 up per unit of speed.
	private float[] dirx = { 0.7071f, 0f, -0.7071f, -1f, -0.7071f, 0f, 0.7071f, 1f };
	private float[] diry = { -0.7071f, -1f, -0.7071f, 0f, 0.7071f, 1f, 0.7071f, 0f };

	private int controldevice;
	private float lsh;
	private float lsv;
	private bool jumpheld, rollheld, normalheld, interactheld, switchheld, bowheld;
	private bool lastjump, lastroll, lastnormal, lastinteract, lastswitch;
	private int jumppress, rollpress, normalpress, interactpress, switchpress;
	private bool stickheld;

	private bool flip;
	private bool running;
	private bool slowstep;
	private bool walked;
	private int moving;
	private float startx;
	private float starty;
	private float runvx;
	private float runvy;
	private float lastrunvx;
	private float lastrunvy;
	private int plantcount;
	private int runcount;
	private float runframe = 1f;
	private int standcount;
	private float standframe = 1f;

	private bool jumping;
	private bool dropping;
	private float jumpheight;
	private float jumpvel;
	private float jumpvx;
	private float jumpvy;
	private float jumpframe = 1f;
	private Vector3 shadescale = new Vector3(1, 1, 1);

	private bool rolling;
	private int rollcount;

	private bool charging;
	private bool chargescript;
	private int chargecount;
	private int chargelevel;
	private int combo;
	private bool swinging;
	private int swingcount;
	private float swingframe = 1f;
	private int swinglevel;
	private bool bounced;
	private int attackbouncetime;

	private bool bowdrawing;
	private bool bowinput;
	private int bowcharge;
	private int maxbowcharge = 50;
	private int bowshotcount;

	private bool climbing;
	private int climbcount;
	private float climbframe = 1f;

	private int hitstun;
	private float knockx;
	private float knocky;
	private float knockspeed;
	private int stuntime;
	private bool dead;
	private int deadcount;
	private float deadframe = 1f;
	private bool wakingup;
	private float wakeframe = 1f;
	private bool trapped;
	private int slowtime;

	private Rock touchedrock;
	private Rock carried;
	private int throwcount;

	Vector3 tpos;
	/// <summary>
	/// Fills one reused field, so building a position allocates nothing.
	/// </summary>
	Vector3 TPos(float x, float y, float z)
	{
		tpos.x = x;
		tpos.y = y;
		tpos.z = z;
		return tpos;
	}

	Vector2 tempv;
	Vector2 TempV(float x, float y)
	{
		tempv.x = x;
		tempv.y = y;
		return tempv;
	}

	/// <summary>
	/// Makes the shade, draw, arrow, hitbox and print objects, and takes armour, health and ammo
	/// from the save.
	/// </summary>
	private void Awake()
	{
		source = GetComponent<AudioSource>();
		sr = GetComponent<SpriteRenderer>();
		ccol = GetComponent<CircleCollider2D>();
		X = transform.position.x;
		Y = transform.position.y;
		sr.color = Global.invisible;
		shade = Instantiate(shadow);
		draw = Instantiate(drawer);
		drawsr = draw.GetComponent<SpriteRenderer>();
		shadesr = shade.GetComponent<SpriteRenderer>();
		// Sort order is -60 per world unit of y, so a lower character draws in front. Example: y =
		// 2 gives -120.
		sr.sortingOrder = (int)(transform.position.y * -60);
		shade.transform.position = transform.position;
		draw.transform.position = transform.position;
		drawa = draw.GetComponent<Animator>();
		// Speed 0 freezes the animator; Draw picks every frame through Play with a normalized time.
		drawa.speed = 0;
		arrowpool = new Arrow[30];
		for (int i = 0; i < arrowpool.Length; i++)
		{
			arrowpool[i] = Instantiate(arrowprefab);
			arrowpool[i].Remove();
		}
		// A hitbox lives two steps, so four cover any run of swings.
		attackpool = new TurokAttack[4];
		for (int i = 0; i < attackpool.Length; i++)
		{
			attackpool[i] = Instantiate(attackprefab);
			attackpool[i].gameObject.SetActive(false);
		}
		if (snowprintprefab != null)
		{
			snow = true;
			snowprintpool = new FootPrint[35];
			for (int i = 0; i < snowprintpool.Length; i++)
			{
				snowprintpool[i] = Instantiate(snowprintprefab);
				snowprintpool[i].gameObject.SetActive(false);
			}
		}
		// Armour comes from the save: 1 bear, 2 lizard, 3 bone. Lizard skin gives up the bow.
		beararmor = Global.armornum == 1;
		lizardarmor = Global.armornum == 2;
		bonearmor = Global.armornum == 3;
		canbow = !lizardarmor;
		hp = MaxHP();
		arrowammo = maxarrowammo;
		poisonarrows = Global.beatlevel3findpoison;
	}

	/// <summary>
	/// Finds the scene objects he reports to.
	/// </summary>
	private void Start()
	{
		fxpool = FindObjectOfType<FXPOOL>();
		hud = FindObjectOfType<HUD>();
		if (lizardarmor)
		{
			hud.NoBow();
		}
		// Only the jungle level has a berry bush.
		JungleLevel jungle = FindObjectOfType<JungleLevel>();
		if (jungle != null)
		{
			berrybush = jungle.berrybush;
		}
	}

	/// <summary>
	/// Bear and bone armour raise the most health from 100 to 140.
	/// </summary>
	private int MaxHP()
	{
		if (beararmor || bonearmor)
		{
			return 140;
		}
		return 100;
	}

	/// <summary>
	/// Full run speed with the armour worn: bear 0.085, lizard 0.12, bone 0.115, none 0.1.
	/// </summary>
	private float RunSpeed()
	{
		if (beararmor)
		{
			return runspeed * 0.85f;
		}
		else if (lizardarmor)
		{
			return runspeed * 1.2f;
		}
		else if (bonearmor)
		{
			return runspeed * 1.15f;
		}
		return runspeed;
	}

	/// <summary>
	/// Speed of a stick-driven step. A light push walks, a full one runs; sprint adds 40%, mud
	/// halves it, and speedmultiplier scales the result (0 holds him in place).
	/// </summary>
	private float InputSpeed(bool full)
	{
		float speed = walkspeed;
		if (full)
		{
			speed = RunSpeed();
		}
		if (sprint)
		{
			speed *= 1.4f;
		}
		if (mudtime > 0)
		{
			speed *= 0.5f;
		}
		return speed * speedmultiplier;
	}

	/// <summary>
	/// The facing nearest to a direction given unsquashed (y up). Within 22.5 degrees of an axis,
	/// where one part is under 0.414 of the other, it is straight; otherwise diagonal.
	/// </summary>
	private int DirFrom(float x, float y)
	{
		if (Mathf.Abs(y) < Mathf.Abs(x) * 0.414f)
		{
			if (x > 0)
			{
				return 7;
			}
			return 3;
		}
		if (Mathf.Abs(x) < Mathf.Abs(y) * 0.414f)
		{
			if (y > 0)
			{
				return 5;
			}
			return 1;
		}
		if (x > 0)
		{
			if (y > 0)
			{
				return 6;
			}
			return 0;
		}
		if (y > 0)
		{
			return 4;
		}
		return 2;
	}

	string Jstring(string type)
	{
		// Input names carry the player number: device 0 with "jump" gives "p1jump".
		return "p" + (controldevice + 1) + type;
	}

	/// <summary>
	/// Reads the controller once a step. A press is the step a button goes down, and it stays
	/// usable one step more, so a script that unlocks him in the same step after his own update
	/// does not lose it. Held buttons are read even while he is locked, so an attack or a bow the
	/// player began is still let go on release.
	/// </summary>
	private void ReadInput()
	{
		lsh = Input.GetAxis(Jstring("lsh"));
		// The stick's vertical axis is positive downward; it is turned so that up is positive.
		lsv = -Input.GetAxis(Jstring("lsv"));
		bowheld = Input.GetButton(Jstring("bow")) || Input.GetAxis(Jstring("bow2")) > 0.5f;
		jumpheld = Input.GetButton(Jstring("jump"));
		rollheld = Input.GetButton(Jstring("roll"));
		normalheld = Input.GetButton(Jstring("normal"));
		interactheld = Input.GetButton(Jstring("interact"));
		switchheld = Input.GetButton(Jstring("switch"));
		jumppress = Press(jumpheld, lastjump, jumppress);
		rollpress = Press(rollheld, lastroll, rollpress);
		normalpress = Press(normalheld, lastnormal, normalpress);
		interactpress = Press(interactheld, lastinteract, interactpress);
		switchpress = Press(switchheld, lastswitch, switchpress);
		lastjump = jumpheld;
		lastroll = rollheld;
		lastnormal = normalheld;
		lastinteract = interactheld;
		lastswitch = switchheld;
	}

	/// <summary>
	/// 2 on the step the button goes down, 1 on the next, then 0; using a press sets it to 0.
	/// </summary>
	private int Press(bool held, bool last, int press)
	{
		if (held && !last)
		{
			return 2;
		}
		if (press > 0)
		{
			return press - 1;
		}
		return 0;
	}

	/// <summary>
	/// True while the stick is pushed past the dead zone of 0.2 on either axis.
	/// </summary>
	private bool Stick()
	{
		// Dead zone 0.2 on either axis.
		return Mathf.Abs(lsh) > 0.2f || Mathf.Abs(lsv) > 0.2f;
	}

	/// <summary>
	/// True when no action holds him: he is on the ground, standing, walking, charging a swing or
	/// drawing the bow. Scripted actions start only from here.
	/// </summary>
	private bool Free()
	{
		return !dead && !wakeup && !climbing && !vinetrapped && stuntime <= 0 && !jumping && hitstun <= 0 && !rolling && !swinging && carried == null && throwcount <= 0 && !pickingup;
	}

	/// <summary>
	/// One step: input, then the one handler his state allows, then knockback, timers and drawing.
	/// </summary>
	private void FixedUpdate()
	{
		if (!Global.gamepaused)
		{
			// Level scripts may have moved the transform directly since the last step.
			X = transform.position.x;
			Y = transform.position.y;
			startx = X;
			starty = Y;
			running = false;
			lastrunvx = runvx;
			lastrunvy = runvy;
			runvx = 0;
			runvy = 0;
			ReadInput();
			if (hp <= 0 && !dead)
			{
				Die();
			}
			else if (hp > 0 && dead)
			{
				dead = false;
			}
			if (!wakeup)
			{
				wakingup = false;
			}
			if (vinetrapped && !trapped)
			{
				trapped = true;
				CancelAll();
			}
			else if (!vinetrapped)
			{
				trapped = false;
			}
			// One handler a step, in this priority order; Draw picks the animation in the same
			// order.
			if (dead)
			{
				Dead();
			}
			else if (wakeup)
			{
				WakingUp();
			}
			else if (climbing)
			{
				Climbing();
			}
			else if (vinetrapped)
			{
				VineTrapped();
			}
			else if (stuntime > 0)
			{
				Stunned();
			}
			else if (jumping)
			{
				Jumping();
			}
			else if (hitstun > 0)
			{
				Hit();
			}
			else if (rolling)
			{
				Rolling();
			}
			else if (swinging)
			{
				Swinging();
			}
			else if (carried != null)
			{
				Carrying();
			}
			else if (throwcount > 0)
			{
				Throwing();
			}
			else if (pickingup)
			{
				// The pick-up pose holds until CanMove.
			}
			else
			{
				Ground();
			}
			Knockback();
			Timers();
			movex = X - startx;
			movey = Y - starty;
			Draw();
		}
	}

	/// <summary>
	/// Countdowns that run whatever he is doing.
	/// </summary>
	private void Timers()
	{
		if (moving > 0)
		{
			moving--;
		}
		if (mudtime > 0)
		{
			mudtime--;
		}
		if (inlonggrass > 0)
		{
			inlonggrass--;
		}
		if (bowshotcount > 0)
		{
			bowshotcount--;
		}
		if (attackbouncetime > 0)
		{
			attackbouncetime--;
			if (attackbouncetime <= 0)
			{
				attackbounce = false;
			}
		}
		// The combo window: a swing begun before it runs out counts as the next in the chain.
		if (attackstrengthwait > 0)
		{
			attackstrengthwait--;
			if (attackstrengthwait <= 0)
			{
				attackcharge = 0;
				combo = 0;
			}
		}
	}

	/// <summary>
	/// Standing, walking or running by the stick; from here the buttons start a roll, a jump, a
	/// swing, the bow or an interaction. A swing being charged or a bow being drawn also lives
	/// here, and the stick then aims them and walks at 40% speed.
	/// </summary>
	private void Ground()
	{
		bool stick = Stick();
		int stickdir = DirFrom(lsh, lsv);
		if (!cantcontrol && rollpress > 0 && canroll)
		{
			rollpress = 0;
			hasmoved = true;
			if (stick)
			{
				StartRoll(stickdir);
			}
			else
			{
				StartRoll(dir);
			}
			return;
		}
		if (charging)
		{
			Charging();
		}
		else if (bowdrawing)
		{
			Drawing();
		}
		else if (!cantcontrol)
		{
			if (jumppress > 0 && canjump)
			{
				jumppress = 0;
				hasmoved = true;
				StartJump();
				return;
			}
			if (normalpress > 0 && cannormal)
			{
				normalpress = 0;
				StartCharge(false);
			}
			else if (bowheld && canbow && arrowammo > 0)
			{
				StartBow(true);
			}
			else if (interactpress > 0)
			{
				interactpress = 0;
				plantcount = 0;
				if (Interact())
				{
					return;
				}
				plantcount = 1;
			}
			else if (plantcount > 0 && interactheld)
			{
				Plant();
			}
			if (switchpress > 0)
			{
				switchpress = 0;
				SwitchArrows();
			}
		}
		if (!interactheld || cantcontrol)
		{
			plantcount = 0;
		}
		if (!cantcontrol && stick && !walked && !swinging)
		{
			dir = stickdir;
			// A push past 0.6 runs, a lighter one walks.
			bool full = Mathf.Abs(lsh) > 0.6f || Mathf.Abs(lsv) > 0.6f;
			float speed = InputSpeed(full);
			if (charging || bowdrawing)
			{
				speed *= 0.4f;
			}
			if (speed > 0)
			{
				runvx = dirx[dir] * speed;
				runvy = diry[dir] * speed * yratio;
				MoveX(runvx);
				MoveY(runvy);
				running = true;
				slowstep = !full;
				moving = 2;
				hasmoved = true;
			}
		}
		if (!stick || !rollheld || cantcontrol)
		{
			sprint = false;
		}
		if (running || walked)
		{
			RunFrames();
		}
		else
		{
			standcount++;
			if (standcount > 4)
			{
				standcount = 0;
				standframe++;
				if (standframe > 6f)
				{
					standframe = 1f;
				}
			}
		}
	}

	/// <summary>
	/// Six run frames of five steps each; frames 3 and 6 put a foot down, 0.1 to either side, with
	/// a dust puff, a mud splash while muddy and a print in snow.
	/// </summary>
	private void RunFrames()
	{
		runcount++;
		if (runcount > 4)
		{
			runcount = 0;
			runframe++;
			if (runframe == 3f || runframe == 6f)
			{
				float side = 0.1f;
				if (runframe == 6f)
				{
					side = -0.1f;
				}
				if (!slowstep)
				{
					fxpool.Runfx(X + side, Y, sr.sortingOrder);
				}
				if (mudtime > 0)
				{
					fxpool.Mudfx(X + side, Y, sr.sortingOrder);
				}
				if (snow)
				{
					SnowPrint(X + side, Y);
				}
			}
			if (runframe > 6f)
			{
				runframe = 1f;
			}
		}
	}

	/// <summary>
	/// If all 35 prints are in use, nothing is placed.
	/// </summary>
	private void SnowPrint(float x, float y)
	{
		for (int i = 0; i < snowprintpool.Length; i++)
		{
			if (!snowprintpool[i].gameObject.activeSelf)
			{
				snowprintpool[i].New(x, y);
				snowprintpool[i].Order(sr.sortingOrder);
				snowprintpool[i].SetDir(dir / 2);
				i = snowprintpool.Length;
			}
		}
	}

	/// <summary>
	/// Y/Q does the first thing that applies: climb, gather landed arrows, lift a rock or pick
	/// berries at the bush. False when none applies; holding the button on then eats the healing
	/// plant (see Plant).
	/// </summary>
	private bool Interact()
	{
		if (touchingclimb && climbdir >= 0 && climbdir <= 7)
		{
			StartClimb();
			return true;
		}
		if (PickUpArrows())
		{
			return true;
		}
		if (touchingrock && touchedrock != null && !touchedrock.thrown)
		{
			PickUpRock();
			return carried != null;
		}
		if (berrybush != null && berrybush.gameObject.activeInHierarchy && Mathf.Abs(berrybush.transform.position.x - X) + Mathf.Abs(berrybush.transform.position.y - Y) < 2f && (!Global.beatlevel3findpoison || Global.numberries < maxpoisonberries))
		{
			// The jungle level sees berrypickup, fades out, refills the berries and clears both
			// flags.
			CancelMelee();
			CancelBow();
			pickingup = true;
			berrypickup = true;
			CantMove();
			Global.PlaySound(source, sounds[6], 0.3f);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Y/Q held for 30 steps, when it had nothing else to do, eats the carried healing plant if he
	/// is hurt: full health. A tap, such as one that skips a speech bubble, does not.
	/// </summary>
	private void Plant()
	{
		plantcount++;
		if (plantcount >= 30)
		{
			plantcount = 0;
			if (Global.healingplant && hp < MaxHP())
			{
				hp = MaxHP();
				Global.healingplant = false;
				hud.Refresh();
				Global.PlaySound(source, sounds[6], 0.3f);
				Global.SavePoint();
			}
		}
	}

	/// <summary>
	/// Takes back every landed arrow of his own that lies within reach (Arrow marks those inrange
	/// and tints them red), one ammo each up to the most he can carry.
	/// </summary>
	private bool PickUpArrows()
	{
		bool got = false;
		for (int i = 0; i < arrowpool.Length; i++)
		{
			Arrow a = arrowpool[i];
			if (arrowammo < maxarrowammo && a.gameObject.activeSelf && a.hit && a.inrange && !a.broken && !a.destroy && !a.hitenemy)
			{
				a.Remove();
				arrowammo++;
				got = true;
			}
		}
		if (got)
		{
			hud.Refresh();
			Global.PlaySound(source, sounds[6], 0.3f);
		}
		return got;
	}

	/// <summary>
	/// Cycles 0 normal, 1 poison, 2 fire, skipping kinds he does not have: poison needs the berries
	/// found and at least one left, fire needs the flint.
	/// </summary>
	private void SwitchArrows()
	{
		int next = arrowtype;
		for (int i = 0; i < 3; i++)
		{
			next++;
			if (next > 2)
			{
				next = 0;
			}
			if (HasArrowType(next))
			{
				i = 3;
			}
		}
		if (next != arrowtype)
		{
			arrowtype = next;
			hud.Refresh();
			Global.PlaySound(source, sounds[9], 0.3f);
		}
	}

	private bool HasArrowType(int t)
	{
		if (t == 1)
		{
			return (poisonarrows || Global.beatlevel3findpoison) && Global.numberries > 0;
		}
		else if (t == 2)
		{
			return Global.foundflint;
		}
		return true;
	}

	/// <summary>
	/// Returns the first inactive arrow; when all thirty are out, the oldest slot is reused.
	/// </summary>
	private Arrow GetArrow()
	{
		Arrow a = arrowpool[0];
		for (int i = 0; i < arrowpool.Length; i++)
		{
			if (!arrowpool[i].gameObject.activeSelf)
			{
				a = arrowpool[i];
				i = arrowpool.Length;
			}
		}
		a.Reset();
		a.Add();
		return a;
	}

	/// <summary>
	/// Returns a free hitbox, or the first one if all four are out.
	/// </summary>
	private TurokAttack GetAttack()
	{
		for (int i = 0; i < attackpool.Length; i++)
		{
			if (!attackpool[i].gameObject.activeSelf)
			{
				return attackpool[i];
			}
		}
		return attackpool[0];
	}

	/// <summary>
	/// A charge grows with the steps held: strength 1 after 20 steps, 2 after 40 (hitbox charge 2
	/// and 3). A swing begun inside the combo window starts one strength higher than the last.
	/// </summary>
	private void StartCharge(bool script)
	{
		CancelBow();
		if (attackstrengthwait > 0)
		{
			combo++;
			if (combo > 2)
			{
				combo = 2;
			}
		}
		else
		{
			combo = 0;
		}
		attackstrengthwait = 0;
		charging = true;
		chargescript = script;
		chargecount = 0;
		chargelevel = combo;
		attackcharge = combo + 1;
		meleemode = true;
	}

	/// <summary>
	/// Counts a held charge and swings when the player lets go.
	/// </summary>
	private void Charging()
	{
		chargecount++;
		int level = 0;
		if (chargecount >= 40)
		{
			level = 2;
		}
		else if (chargecount >= 20)
		{
			level = 1;
		}
		if (combo > level)
		{
			level = combo;
		}
		chargelevel = level;
		attackcharge = level + 1;
		// A charge the player began is let go with the button, even while he is locked; a scripted
		// one waits for NRelease.
		if (!chargescript && !normalheld)
		{
			Swing(chargelevel);
		}
	}

	/// <summary>
	/// Starts a swing of strength level (0 to 2).
	/// </summary>
	private void Swing(int level)
	{
		CancelBow();
		charging = false;
		swinging = true;
		swingcount = 0;
		swingframe = 1f;
		swinglevel = level;
		bounced = false;
		meleemode = true;
		attackcharge = level + 1;
		attackstrengthwait = 0;
		Global.PlaySound(source, sounds[2], 0.3f);
	}

	/// <summary>
	/// Five frames of three steps. The hitbox comes out on frame 3, 0.8 ahead along the facing;
	/// frames 1 to 3 lunge forward, further for a stronger swing. When the swing ends, the combo
	/// window stays open for 20 steps unless the blow bounced.
	/// </summary>
	private void Swinging()
	{
		swingcount++;
		if (swingcount > 2)
		{
			swingcount = 0;
			swingframe++;
			if (swingframe == 3f)
			{
				TurokAttack ta = GetAttack();
				ta.Reset();
				ta.SetCharge(swinglevel);
				ta.SetPos(X + dirx[dir] * 0.8f, Y + diry[dir] * 0.8f * yratio, dir);
				ta.gameObject.SetActive(true);
			}
			if (swingframe > 5f)
			{
				swinging = false;
				swingframe = 1f;
				meleemode = false;
				if (bounced)
				{
					attackcharge = 0;
					combo = 0;
					attackstrengthwait = 0;
				}
				else
				{
					attackstrengthwait = 20;
				}
			}
		}
		if (swinging && !bounced && swingframe <= 3f)
		{
			// 0.02 a step, 0.03 and 0.04 for strengths 1 and 2.
			float lunge = 0.02f + swinglevel * 0.01f;
			MoveX(dirx[dir] * lunge);
			MoveY(diry[dir] * lunge * yratio);
		}
	}

	/// <summary>
	/// Starts a draw, owned by the player's button or by a script.
	/// </summary>
	private void StartBow(bool byinput)
	{
		CancelMelee();
		bowdrawing = true;
		bowinput = byinput;
		bowcharge = 0;
	}

	/// <summary>
	/// The draw gains one charge a step up to 50. A draw the player began is released with the
	/// button, even while he is locked; a scripted one is released by BowShoot or at full draw.
	/// </summary>
	private void Drawing()
	{
		if (bowinput)
		{
			if (bowheld)
			{
				if (bowcharge < maxbowcharge)
				{
					bowcharge++;
				}
			}
			else
			{
				Shoot();
			}
		}
	}

	/// <summary>
	/// Fires one arrow along the facing. A charge under 25 is a weak lob of damage 1; from 25 it
	/// flies at 0.15 + 0.022 per point over 24 (0.722 at 50) with damage 3, and 6 at full draw.
	/// Poison spends a berry and falls back to normal arrows when they run out.
	/// </summary>
	private void Shoot()
	{
		bowdrawing = false;
		bowshotcount = 10;
		if (arrowammo <= 0)
		{
			return;
		}
		Arrow a = GetArrow();
		if (arrowtype == 1 && HasArrowType(1))
		{
			a.poison = true;
			Global.numberries--;
		}
		else if (arrowtype == 2 && HasArrowType(2))
		{
			a.fire = true;
		}
		int damage = 1;
		if (bowcharge >= maxbowcharge)
		{
			damage = 6;
		}
		else if (bowcharge >= 25)
		{
			damage = 3;
		}
		a.Direction(X, Y, dir, bowcharge, damage);
		if (a.fire)
		{
			a.AddFire();
		}
		a.UpdateStrength();
		arrowammo--;
		if (arrowtype == 1 && !HasArrowType(1))
		{
			arrowtype = 0;
		}
		hud.Refresh();
		Global.PlaySound(source, sounds[0], 0.3f);
	}

	/// <summary>
	/// Leaves the ground at 0.15 a step.
	/// </summary>
	private void StartJump()
	{
		jumping = true;
		dropping = false;
		jumpheight = 0;
		jumpvel = 0.15f;
		jumpframe = 1f;
		// Without the stick the jump drifts on with the last step's run.
		jumpvx = lastrunvx;
		jumpvy = lastrunvy;
		fxpool.Jumpfx(X, Y, sr.sortingOrder);
		Global.PlaySound(source, sounds[3], 0.3f);
	}

	/// <summary>
	/// Starts the fall off a ledge: Andar's jump arc, drifting 0.05 a step along the ledge's
	/// direction, downward directions 1.6 times faster in y so the fall covers the drop.
	/// </summary>
	private void StartDrop(JumpDown j)
	{
		CancelMelee();
		CancelBow();
		jumping = true;
		dropping = true;
		jumpheight = 0;
		jumpvel = 0.15f;
		jumpframe = 1f;
		if (j.dir >= 0 && j.dir <= 7)
		{
			dir = j.dir;
		}
		climblevel = j.climblevel;
		jumpvx = dirx[dir] * 0.07f;
		jumpvy = diry[dir] * 0.07f * yratio;
		if (jumpvy < 0)
		{
			jumpvy *= 1.6f;
		}
		fxpool.Jumpfx(X, Y, sr.sortingOrder);
		Global.PlaySound(source, sounds[3], 0.3f);
	}

	/// <summary>
	/// From a start speed of 0.15, gravity 0.01 peaks a tap near 1.2. Holding jump while rising
	/// uses 0.007, which peaks near 1.7. The stick steers in the air; without it the jump drifts.
	/// </summary>
	private void Jumping()
	{
		jumpheight += jumpvel;
		if (jumpheld && jumpvel > 0 && !dropping)
		{
			jumpvel -= 0.007f;
		}
		else
		{
			jumpvel -= 0.01f;
		}
		if (!cantcontrol && Stick() && !dropping)
		{
			dir = DirFrom(lsh, lsv);
			float speed = InputSpeed(true);
			MoveX(dirx[dir] * speed);
			MoveY(diry[dir] * speed * yratio);
		}
		else
		{
			MoveX(jumpvx);
			MoveY(jumpvy);
		}
		if (jumpheight <= 0 && jumpvel < 0)
		{
			Land();
		}
		else
		{
			// Frames: 1 take-off, 2 rising, 3 apex, 4 falling.
			if (jumpvel > 0.1f)
			{
				jumpframe = 1f;
			}
			else if (jumpvel > 0.03f)
			{
				jumpframe = 2f;
			}
			else if (jumpvel > -0.03f)
			{
				jumpframe = 3f;
			}
			else
			{
				jumpframe = 4f;
			}
			// The shadow shrinks by a third per unit of height: height 1.5 gives scale 0.5.
			shadescale.x = 1f - (jumpheight / 3);
			shadescale.y = 1f - (jumpheight / 3);
			shade.transform.localScale = shadescale;
		}
	}

	private void Land()
	{
		jumping = false;
		jumpheight = 0;
		jumpvel = 0;
		jumpframe = 5f;
		shadescale.x = 1;
		shadescale.y = 1;
		shade.transform.localScale = shadescale;
		fxpool.Landfx(X, Y, sr.sortingOrder);
		Global.PlaySound(source, sounds[4], 0.3f);
		if (dropping)
		{
			// The level scripts re-tag their ledge walls for the new climb level.
			dropping = false;
			startjumpdown = true;
		}
	}

	/// <summary>
	/// Starts a roll along facing d, invincible from the first step.
	/// </summary>
	private void StartRoll(int d)
	{
		CancelMelee();
		CancelBow();
		rolling = true;
		rollcount = 0;
		if (d >= 0 && d <= 7)
		{
			dir = d;
		}
		invincible = true;
		fxpool.Rollfx(X, Y, sr.sortingOrder, 1f);
		Global.PlaySound(source, sounds[5], 0.3f);
	}

	/// <summary>
	/// 18 steps from 0.155 easing by 0.005 a step, about 2 units in all, invincible for the first
	/// 14. A roll ended with the button still held turns into a sprint.
	/// </summary>
	private void Rolling()
	{
		rollcount++;
		float speed = 0.16f - rollcount * 0.005f;
		MoveX(dirx[dir] * speed);
		MoveY(diry[dir] * speed * yratio);
		moving = 2;
		if (rollcount > 14)
		{
			invincible = false;
		}
		if (rollcount >= 18)
		{
			rolling = false;
			invincible = false;
			if (rollheld && !cantcontrol)
			{
				sprint = true;
			}
		}
	}

	private void StartClimb()
	{
		CancelMelee();
		CancelBow();
		climbing = true;
		climbcount = 0;
		climbframe = 1f;
		dir = climbdir;
		// As a trigger the body passes the ledge's edge; Climbing turns it back.
		ccol.isTrigger = true;
	}

	/// <summary>
	/// As Andar's climb: twelve frames of six steps, the shadow hidden from frame 6, then he is
	/// placed on top of the ledge, 0.45 toward the climb and 2.7 scaled by yratio up.
	/// </summary>
	private void Climbing()
	{
		climbcount++;
		if (climbcount >= 6)
		{
			climbcount = 0;
			climbframe++;
			if (climbframe == 6f)
			{
				shadesr.color = Global.invisible;
			}
			if (climbframe > 12f)
			{
				EndClimb();
				float side = 0;
				if (dirx[dir] > 0.1f)
				{
					side = 0.45f;
				}
				else if (dirx[dir] < -0.1f)
				{
					side = -0.45f;
				}
				SetXY(X + side, Y + 2.7f * yratio);
				startclimb = true;
			}
		}
	}

	/// <summary>
	/// Ends a climb where he is, body solid and shadow shown again.
	/// </summary>
	private void EndClimb()
	{
		climbing = false;
		climbframe = 1f;
		ccol.isTrigger = false;
		shadesr.color = Color.white;
	}

	/// <summary>
	/// Lifts the rock he touches; it stays on its grid and marks where it will be thrown.
	/// </summary>
	private void PickUpRock()
	{
		if (touchedrock.Pickup())
		{
			CancelMelee();
			CancelBow();
			carried = touchedrock;
			// The rock shows half see-through on the aimed cell, first the one next to it along his
			// facing.
			carried.throwx = carried.gx;
			carried.throwy = carried.gy;
			carried.throwtarget = true;
			carried.goinvisible();
			MoveTarget(dir);
			stickheld = Stick();
			Global.PlaySound(source, sounds[6], 0.3f);
		}
	}

	/// <summary>
	/// Moves the aim one cell; a move off the grid or onto a cell holding a rock is taken back.
	/// </summary>
	private void MoveTarget(int d)
	{
		carried.MoveThrow(d);
		if (carried.throwx < 0 || carried.throwx >= carried.gw || carried.throwy < 0 || carried.throwy >= carried.gh || carried.CheckTaken())
		{
			carried.MoveThrowBack(d);
		}
	}

	/// <summary>
	/// Holding a rock overhead: each push of the stick moves the aim one cell, Y/Q throws.
	/// </summary>
	private void Carrying()
	{
		if (!cantcontrol)
		{
			if (Stick())
			{
				if (!stickheld)
				{
					stickheld = true;
					dir = DirFrom(lsh, lsv);
					MoveTarget(dir);
				}
			}
			else
			{
				stickheld = false;
			}
			if (interactpress > 0)
			{
				interactpress = 0;
				dir = DirFrom(carried.Throwposx() - X, (carried.Throwposy() - Y) / yratio);
				carried.Throw(dir);
				carried = null;
				throwcount = 12;
				Global.PlaySound(source, sounds[7], 0.3f);
			}
		}
	}

	/// <summary>
	/// Aimed back at its own cell, a dropped rock hops in place and lands where it lay.
	/// </summary>
	private void DropRock()
	{
		if (carried != null)
		{
			carried.throwx = carried.gx;
			carried.throwy = carried.gy;
			carried.Throw(dir);
			carried = null;
		}
	}

	/// <summary>
	/// The throw pose of 12 steps.
	/// </summary>
	private void Throwing()
	{
		throwcount--;
	}

	/// <summary>
	/// Lies still while wakeupcount is under 60 (a negative count lies longer), then gets up over
	/// eight frames of five steps and clears wakeup.
	/// </summary>
	private void WakingUp()
	{
		if (!wakingup)
		{
			wakingup = true;
			CancelAll();
			hasmoved = false;
		}
		wakeupcount++;
		if (wakeupcount > 60)
		{
			wakeframe = 3 + (wakeupcount - 60) / 5;
			if (wakeframe > 10f)
			{
				wakeup = false;
				wakingup = false;
				wakeupcount = 0;
				wakeframe = 1f;
			}
		}
		else
		{
			wakeframe = 1f;
		}
	}

	/// <summary>
	/// Trapped in vines he cannot move. The vines weaken by 1 a step, 20 more for each press of a
	/// button, so 300 hold six seconds or fifteen presses.
	/// </summary>
	private void VineTrapped()
	{
		vinestrength--;
		if (!cantcontrol)
		{
			if (jumppress > 0 || rollpress > 0 || normalpress > 0 || interactpress > 0)
			{
				jumppress = 0;
				rollpress = 0;
				normalpress = 0;
				interactpress = 0;
				vinestrength -= 20;
			}
		}
		if (vinestrength <= 0)
		{
			vinestrength = 0;
			vinetrapped = false;
		}
	}

	private void Stunned()
	{
		stuntime--;
	}

	/// <summary>
	/// The hurt pose of 15 steps after getHit, without control.
	/// </summary>
	private void Hit()
	{
		hitstun--;
	}

	/// <summary>
	/// Knockback loses 15% a step, so a knock of 0.1 carries him about 0.65 in all.
	/// </summary>
	private void Knockback()
	{
		if (knockspeed > 0.001f || knockspeed < -0.001f)
		{
			if (!climbing && !vinetrapped && !dead)
			{
				MoveX(knockx * knockspeed);
				MoveY(knocky * knockspeed);
			}
			knockspeed *= 0.85f;
		}
		else
		{
			knockspeed = 0;
		}
	}

	/// <summary>
	/// hp reached 0: every action ends and the death animation starts.
	/// </summary>
	private void Die()
	{
		CancelAll();
		dead = true;
		deadframe = 1f;
		deadcount = 0;
		Global.PlaySound(source, sounds[8], 0.4f);
		Global.Rumble(1f, 30);
	}

	private void Dead()
	{
		// The death animation stops on frame 7; Global reloads the level.
		if (deadframe < 7f)
		{
			deadcount++;
			if (deadcount > 4)
			{
				deadcount = 0;
				deadframe++;
			}
		}
	}

	/// <summary>
	/// Ends a charge, a swing and the combo.
	/// </summary>
	private void CancelMelee()
	{
		charging = false;
		swinging = false;
		meleemode = false;
		attackcharge = 0;
		attackstrengthwait = 0;
		combo = 0;
	}

	/// <summary>
	/// Lowers the bow without firing.
	/// </summary>
	private void CancelBow()
	{
		bowdrawing = false;
	}

	/// <summary>
	/// Ends every action in progress, as when he is knocked out of it or teleported.
	/// </summary>
	private void CancelAll()
	{
		CancelMelee();
		CancelBow();
		DropRock();
		if (climbing)
		{
			EndClimb();
		}
		if (jumping)
		{
			StopJump();
		}
		rolling = false;
		invincible = false;
		hitstun = 0;
		stuntime = 0;
		knockspeed = 0;
		throwcount = 0;
	}

	/// <summary>
	/// Counts down hittime, plays the frame of the current state, places the shade and the raised
	/// sprite, and sorts.
	/// </summary>
	private void Draw()
	{
		if (hittime > 0)
		{
			hittime--;
		}
		if (dead)
		{
			drawa.Play("turokdeath", 0, (Side(deadframe, 7f) / 15f));
		}
		else if (wakeup)
		{
			flip = false;
			drawa.Play("turokwakeup", 0, (wakeframe / 11f));
		}
		else if (climbing)
		{
			// The climb art faces left-up; climbs to the right are flipped.
			flip = dirx[dir] > 0.1f;
			drawa.Play("turokclimb", 0, (climbframe / 13f));
		}
		else if (vinetrapped)
		{
			flip = false;
			drawa.Play("turokvinetrapped", 0, ((1 + (vinestrength / 10) % 2) / 3f));
		}
		else if (stuntime > 0)
		{
			flip = false;
			drawa.Play("turokstun", 0, ((1 + (stuntime / 5) % 4) / 5f));
		}
		else if (jumping)
		{
			drawa.Play("turokjump", 0, (Side(jumpframe, 5f) / 11f));
		}
		else if (hitstun > 0)
		{
			drawa.Play("turokhit", 0, (Side(1f, 1f) / 3f));
		}
		else if (rolling)
		{
			drawa.Play("turokroll", 0, (Side(1 + rollcount / 3, 6f) / 13f));
		}
		else if (swinging || charging)
		{
			drawa.Play("turokattack", 0, (Side(swingframe, 5f) / 11f));
		}
		else if (carried != null)
		{
			drawa.Play("turokcarry", 0, (Side(1f, 1f) / 3f));
		}
		else if (throwcount > 0)
		{
			drawa.Play("turokthrow", 0, (Side(1 + (12 - throwcount) / 4, 3f) / 7f));
		}
		else if (pickingup)
		{
			flip = false;
			drawa.Play("turokpickup", 0, (4f / 5f));
		}
		else if (bowdrawing || bowshotcount > 0)
		{
			// Frame 1 drawing, 2 at full draw, 3 the release.
			float bowframe = 1f;
			if (bowshotcount > 0)
			{
				bowframe = 3f;
			}
			else if (bowcharge >= maxbowcharge)
			{
				bowframe = 2f;
			}
			drawa.Play("turokbow", 0, (Side(bowframe, 3f) / 7f));
		}
		else if (running || walked)
		{
			if (slowstep)
			{
				drawa.Play("turokwalk", 0, (Side(runframe, 6f) / 13f));
			}
			else
			{
				drawa.Play("turokrun", 0, (Side(runframe, 6f) / 13f));
			}
		}
		else
		{
			drawa.Play("turokstand", 0, (Side(standframe, 6f) / 13f));
		}
		drawsr.flipX = flip;
		drawsr.sortingOrder = sr.sortingOrder;
		shadesr.sortingOrder = sr.sortingOrder - 10;
		shade.transform.position = transform.position;
		draw.transform.position = TPos(transform.position.x, transform.position.y + jumpheight, transform.position.z);
		// Sort order is recomputed after drawing, so the draw and shade objects use the order from
		// one step earlier, as Andar's do.
		sr.sortingOrder = (int)(transform.position.y * -60);
		walked = false;
	}

	/// <summary>
	/// Picks the sprite side for the facing. Each clip holds its front frames first, then as many
	/// back frames; left facings use the right-facing art flipped. Example: frame 2 of a six-frame
	/// run facing 4 (left-up) is 2 + 6 = 8, flipped.
	/// </summary>
	private float Side(float frame, float frames)
	{
		flip = dir >= 2 && dir <= 4;
		if (dir >= 4 && dir <= 6)
		{
			return frame + frames;
		}
		return frame;
	}

	/// <summary>
	/// Places him, his shadow and his sprite, and sorts them.
	/// </summary>
	private void SetXY(float x, float y)
	{
		transform.position = TPos(x, y, transform.position.z);
		X = transform.position.x;
		Y = transform.position.y;
		sr.sortingOrder = (int)(transform.position.y * -60);
		shade.transform.position = transform.position;
		draw.transform.position = TPos(X, Y + jumpheight, transform.position.z);
		drawsr.sortingOrder = sr.sortingOrder;
		shadesr.sortingOrder = sr.sortingOrder - 10;
	}

	/// <summary>
	/// Shifts him, his shadow and his sprite; the Raft calls it to carry him.
	/// </summary>
	public void MoveX(float x)
	{
		transform.position = TPos(transform.position.x + x, transform.position.y, transform.position.z);
		X = transform.position.x;
		shade.transform.position = transform.position;
		draw.transform.position = TPos(X, transform.position.y + jumpheight, transform.position.z);
	}

	public void MoveY(float y)
	{
		transform.position = TPos(transform.position.x, transform.position.y + y, transform.position.z);
		Y = transform.position.y;
		shade.transform.position = transform.position;
		draw.transform.position = TPos(transform.position.x, Y + jumpheight, transform.position.z);
	}

	/// <summary>
	/// Puts the sprite z above his feet.
	/// </summary>
	public void JumpZ(float z)
	{
		draw.transform.position = TPos(transform.position.x, transform.position.y + z, transform.position.z);
	}

	/// <summary>
	/// Height above the ground, 0 when grounded.
	/// </summary>
	public float Jumpheight()
	{
		return jumpheight;
	}

	/// <summary>
	/// Teleports and faces d. A knockback, jump, roll or climb in progress ends there.
	/// </summary>
	public void SetPosAndDir(float x, float y, int d)
	{
		knockspeed = 0;
		if (jumping)
		{
			StopJump();
		}
		if (climbing)
		{
			EndClimb();
		}
		rolling = false;
		invincible = false;
		SetXY(x, y);
		dir = d;
	}

	/// <summary>
	/// One scripted step toward target, at walking pace while slowwalk is set and running pace
	/// otherwise, facing the way he goes. Returns true once he stands on it: within 1.5 steps (x
	/// plus y) he is placed there. While an action holds him (a roll, a jump, a hit) it waits and
	/// returns false. A charge or bow draw in progress is dropped.
	/// </summary>
	public bool Walk(Vector2 target)
	{
		X = transform.position.x;
		Y = transform.position.y;
		if (!Free())
		{
			return false;
		}
		if (charging)
		{
			CancelMelee();
		}
		CancelBow();
		float speed = RunSpeed();
		if (slowwalk)
		{
			speed = walkspeed;
		}
		float dx = target.x - X;
		float dy = target.y - Y;
		if (Mathf.Abs(dx) + Mathf.Abs(dy) < speed * 1.5f)
		{
			SetXY(target.x, target.y);
			return true;
		}
		// Normalised with y unsquashed, then squashed again, so the pace matches the stick's while
		// the path stays straight.
		Vector2 v = TempV(dx, dy / yratio);
		v.Normalize();
		MoveX(v.x * speed);
		MoveY(v.y * speed * yratio);
		dir = DirFrom(dx, dy / yratio);
		walked = true;
		slowstep = slowwalk;
		moving = 2;
		return false;
	}

	/// <summary>
	/// Locks out the player's input. Cheap and repeatable: an action already under way goes on,
	/// and a swing or bow the player is holding still lets go on release.
	/// </summary>
	public void CantMove()
	{
		cantcontrol = true;
	}

	/// <summary>
	/// Gives input back; a pick-up pose ends with it.
	/// </summary>
	public void CanMove()
	{
		cantcontrol = false;
		pickingup = false;
		berrypickup = false;
	}

	/// <summary>
	/// Treats every button as already held, so the press that closed the pause screen does not
	/// also act in the game.
	/// </summary>
	public void NoInput()
	{
		lastjump = true;
		lastroll = true;
		lastnormal = true;
		lastinteract = true;
		lastswitch = true;
		jumppress = 0;
		rollpress = 0;
		normalpress = 0;
		interactpress = 0;
		switchpress = 0;
	}

	/// <summary>
	/// Ends a jump at once, back on the ground.
	/// </summary>
	public void StopJump()
	{
		jumping = false;
		dropping = false;
		jumpheight = 0;
		jumpvel = 0;
		shadescale.x = 1;
		shadescale.y = 1;
		shade.transform.localScale = shadescale;
		JumpZ(0);
	}

	/// <summary>
	/// One uncharged swing toward the facing now.
	/// </summary>
	public void Attack()
	{
		if (Free())
		{
			CancelMelee();
			Swing(0);
		}
	}

	/// <summary>
	/// Scripted press of the attack button: a charge that waits for NRelease.
	/// </summary>
	public void NCharge()
	{
		if (Free() && !charging)
		{
			StartCharge(true);
		}
	}

	/// <summary>
	/// Scripted release: swings at the strength reached. Does nothing unless charging.
	/// </summary>
	public void NRelease()
	{
		if (charging)
		{
			Swing(chargelevel);
		}
	}

	/// <summary>
	/// True while the bow is drawn.
	/// </summary>
	public bool ChargingBow()
	{
		return bowdrawing;
	}

	/// <summary>
	/// Scripted bow held aimed at d, one call a step. The draw gains a charge a call, and at full
	/// draw the arrow leaves by itself: true on that call.
	/// </summary>
	public bool Bow(int d)
	{
		if (!Free() || arrowammo <= 0)
		{
			return false;
		}
		if (!bowdrawing)
		{
			StartBow(false);
		}
		bowinput = false;
		if (d >= 0 && d <= 7)
		{
			dir = d;
		}
		if (bowcharge < maxbowcharge)
		{
			bowcharge++;
			return false;
		}
		Shoot();
		return true;
	}

	/// <summary>
	/// Scripted release of the bow: fires now at the charge reached.
	/// </summary>
	public void BowShoot()
	{
		if (bowdrawing)
		{
			Shoot();
		}
	}

	/// <summary>
	/// Scripted roll toward d; true if it started (he was free to roll).
	/// </summary>
	public bool Dodge(int d)
	{
		if (!Free())
		{
			return false;
		}
		StartRoll(d);
		return true;
	}

	/// <summary>
	/// Knockback only, the callers take the hp. d is the attack's way of travel (0 right-down, 1
	/// left-down, 2 left-up, 3 right-up): he is pushed along it and turned to face back at it. Any
	/// other value pushes him straight back from his facing. knock is the first step's push.
	/// The swing, bow or rock in hand is dropped, and hittime gives 40 steps of immunity.
	/// </summary>
	public void getHit(int d, float knock)
	{
		if (dead)
		{
			return;
		}
		hittime = 40;
		Global.PlaySound(source, sounds[1], 0.3f);
		Global.Rumble(0.5f, 15);
		if (climbing)
		{
			return;
		}
		CancelMelee();
		CancelBow();
		DropRock();
		rolling = false;
		invincible = false;
		if (vinetrapped)
		{
			return;
		}
		int kd = (dir + 4) % 8;
		if (d >= 0 && d <= 3)
		{
			kd = d * 2;
			dir = (kd + 4) % 8;
		}
		knockx = dirx[kd];
		knocky = diry[kd] * yratio;
		knockspeed = knock;
		hitstun = 15;
	}

	/// <summary>
	/// An arrow of Andar's (strength 2, ten hp a point) reached him; a roll or a recent hit avoids
	/// it. d is the arrow's direction.
	/// </summary>
	public void AndarArrowHit(int d)
	{
		if (invincible || hittime > 0 || dead)
		{
			return;
		}
		hp -= 20;
		getHit(d / 2, 0.1f);
		hud.Refresh();
	}

	/// <summary>
	/// A quake on the ground: 50 steps without control, and a camera shake.
	/// </summary>
	public void GroundStun()
	{
		if (dead || climbing)
		{
			return;
		}
		CancelAll();
		stuntime = 50;
		shakecamera = 10;
		Global.Rumble(0.8f, 20);
	}

	/// <summary>
	/// Wind pushes him f this step along d (0 right-down, 1 left-down, 2 left-up, 3 right-up).
	/// </summary>
	public void WindPush(int d, float f)
	{
		if (d >= 0 && d <= 3)
		{
			WindPush2(d * 2, f);
		}
	}

	/// <summary>
	/// Wind pushes him f this step along facing d (0 to 7).
	/// </summary>
	public void WindPush2(int d, float f)
	{
		if (d >= 0 && d <= 7 && !climbing && !dead)
		{
			MoveX(dirx[d] * f);
			MoveY(diry[d] * f * yratio);
		}
	}

	/// <summary>
	/// Called when his swing or arrow lands, with its strength. From 3 up (a full charge, a full
	/// draw) it asks the level for slow motion and a shake of twice the strength, taken by
	/// SlowTime.
	/// </summary>
	public void HitEnemy(int strength)
	{
		if (strength <= 0)
		{
			return;
		}
		Global.Rumble(0.2f + strength * 0.1f, 8);
		if (strength >= 3 && strength * 2 > slowtime)
		{
			slowtime = strength * 2;
		}
	}

	/// <summary>
	/// Returns the slow motion asked for since the last call, and clears it.
	/// </summary>
	public int SlowTime()
	{
		int t = slowtime;
		slowtime = 0;
		return t;
	}

	/// <summary>
	/// A hard target threw the blow back: he recoils, the combo ends, and attackbounce is raised
	/// for 10 steps.
	/// </summary>
	public void AttackBounce()
	{
		bounced = true;
		attackbounce = true;
		attackbouncetime = 10;
		combo = 0;
		attackstrengthwait = 0;
		if (!swinging)
		{
			attackcharge = 0;
		}
		knockx = -dirx[dir];
		knocky = -diry[dir] * yratio;
		knockspeed = 0.06f;
	}

	/// <summary>
	/// Rest at camp: full health and arrows, free of stun, vines and mud. The callers move him.
	/// </summary>
	public void Rest()
	{
		CancelAll();
		hp = MaxHP();
		dead = false;
		arrowammo = maxarrowammo;
		hittime = 0;
		vinetrapped = false;
		vinestrength = 0;
		mudtime = 0;
		hasmoved = false;
		hud.Refresh();
	}

	/// <summary>
	/// Stands up now instead of playing the wake-up.
	/// </summary>
	public void SkipWakup()
	{
		wakeup = false;
		wakingup = false;
		wakeupcount = 0;
	}

	/// <summary>
	/// Drops off a ledge he walks into, when its direction is his facing or next to it.
	/// </summary>
	private void TryDrop(JumpDown j)
	{
		int diff = (j.dir - dir + 8) % 8;
		if (moving > 0 && jumpheight <= 0 && Free() && (diff <= 1 || diff == 7))
		{
			StartDrop(j);
		}
	}

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.gameObject.tag == "DinoAttack")
		{
			DinoAttack dinoa = collision.gameObject.GetComponent<DinoAttack>();
			if (!dinoa.hit && hittime <= 0 && !invincible && !dead)
			{
				// Low attacks miss while he is over 0.2 off the ground.
				if (dinoa.low && jumpheight > 0.2f)
				{
					return;
				}
				dinoa.hit = true;
				// damage is 0 to 6 by difficulty, ten hp each.
				hp -= dinoa.damage * 10;
				getHit(dinoa.dir, dinoa.hitback);
				// Groups that attack together use a shorter immunity so each can land.
				if (dinoa.lowhittime)
				{
					hittime = 15;
				}
				hud.Refresh();
			}
		}
		else
		{
			Touching(collision.gameObject);
		}
	}

	private void OnTriggerStay2D(Collider2D collision)
	{
		Touching(collision.gameObject);
	}

	private void OnTriggerExit2D(Collider2D collision)
	{
		Leaving(collision.gameObject);
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		Touching(collision.gameObject);
	}

	private void OnCollisionStay2D(Collision2D collision)
	{
		Touching(collision.gameObject);
	}

	private void OnCollisionExit2D(Collision2D collision)
	{
		Leaving(collision.gameObject);
	}

	/// <summary>
	/// What he stands against: a ledge to drop from, a rock, the raft, long grass (a timer of 5
	/// steps kept up while he stays in it).
	/// </summary>
	private void Touching(GameObject other)
	{
		if (other.tag == "JumpDown")
		{
			TryDrop(other.GetComponent<JumpDown>());
		}
		else if (other.tag == "Rock")
		{
			Rock r = other.GetComponent<Rock>();
			if (!r.thrown && r != carried)
			{
				touchingrock = true;
				touchedrock = r;
			}
		}
		else if (other.tag == "Raft")
		{
			onraft = true;
		}
		else if (other.GetComponent<LongGrass>() != null || other.GetComponent<LongGrassArea>() != null)
		{
			inlonggrass = 5;
		}
	}

	private void Leaving(GameObject other)
	{
		if (other.tag == "Rock")
		{
			touchingrock = false;
			touchedrock = null;
		}
		else if (other.tag == "Raft")
		{
			onraft = false;
		}
	}

	/// <summary>
	/// The shade, draw, arrows, hitboxes and prints are separate root objects, so they are
	/// destroyed here.
	/// </summary>
	private void OnDestroy()
	{
		Destroy(shade);
		Destroy(draw);
		for (int i = 0; i < arrowpool.Length; i++)
		{
			if (arrowpool[i] != null)
			{
				Destroy(arrowpool[i].gameObject);
			}
		}
		for (int i = 0; i < attackpool.Length; i++)
		{
			if (attackpool[i] != null)
			{
				Destroy(attackpool[i].gameObject);
			}
		}
		if (snowprintpool != null)
		{
			for (int i = 0; i < snowprintpool.Length; i++)
			{
				if (snowprintpool[i] != null)
				{
					Destroy(snowprintpool[i].gameObject);
				}
			}
		}
	}
}
