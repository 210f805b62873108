/*
 * Drives a creature that walks diagonally toward the Turok object and strikes at it, using one of
 * two behaviour sets chosen by thornhonker. On each FixedUpdate while the game is not paused, the
 * creature wakes once Turok is within Manhattan range. It then runs one behaviour step and draws.
 * The step is one of three things: knockback after a hit or death, an attack that spawns a
 * DinoAttack hitbox on a set frame, or walking toward nextpos with periodic replanning. The
 * visible sprite, its shadow and the hitbox are separate objects made in Awake, and MoveY keeps
 * them on this object's position. Physics callbacks set the shared flags and counters that the
 * step methods read: hit, dead, hp, hitv, camo, runintowallcount and gobacktostart.
 */
using UnityEngine;

public class Sfeh : MonoBehaviour {
	protected Transform form;
	protected Animator anim;
	protected SpriteRenderer sr;
	public GameObject shadow;
	public GameObject drawer;
	protected Turok turok;
	/// <summary>
	/// Shadow and visible sprite instances. They are not children of this object, so MoveY, Add,
	/// Remove and OnDestroy handle them explicitly.
	/// </summary>
	protected GameObject shade;
	protected GameObject draw;
	private SpriteRenderer drawsr;
	/// <summary>
	/// turnframe selects one of four turn poses (0 to 3), and turnflip mirrors it. turning shows
	/// the pose for a couple of draws, counted by turncount.
	/// </summary>
	private float turnframe = 0f;
	private bool turning = false;
	private int turncount = 0;
	private bool turnflip = false;
	/// <summary>
	/// Facing before the latest change. It is compared with dir/up to decide whether a turn pose is
	/// needed.
	/// </summary>
	private int olddir = 0;
	private bool oldup = false;
	protected float numframes = 56f;
	protected string animationstring = "sfeh";

	protected float framenum;
	protected float X;
	protected float Y;
	protected Vector2 nextpos;
	protected bool up;
	protected int dir;
	protected int count;
	public bool dead;
	protected int hitdir;
	protected int deadcount;
	/// <summary>
	/// Per-step walk speed. WaittoAttack and NewThornAttack overwrite it each step with
	/// walkrunspeed or attackrunspeed.
	/// </summary>
	protected float movespeed = 0.2f;
	protected Vector2 hitv;
	/// <summary>
	/// Set by SetStartPos. While true, the creature walks to nextpos without retargeting Turok and
	/// ignores trigger hits. The first arrival or close approach clears it.
	/// </summary>
	protected bool runtostart;
	/// <summary>
	/// Hit/death animation frame. It starts at 1, and the non-thorn hit recovery resets it to 1.
	/// </summary>
	private float deadframe = 1f;
	protected  bool attack;
	protected int attackframe;
	protected int attackcount;
	protected float lastmovex;
	protected float lastmovey;
	protected bool hit;
	protected int wait;
	/// <summary>
	/// Countdown of walking steps until the next attack is allowed. It is re-rolled to 30 to 199
	/// whenever an attack starts or a run to start ends, and it may go negative.
	/// </summary>
	private int attackwait;
	protected int turntime = 31;

	private int attacktype = 1;
	private int hittime;
	public bool maze;

	/// <summary>
	/// Knockback scale per axis. The smaller y factor flattens vertical knockback.
	/// </summary>
	protected float xratio = 0.625f;
	protected float yratio = 0.375f;

	public DinoAttack attackprefab;
	protected int hp = 100;
	public bool thornhonker;
	public RuntimeAnimatorController[] animations;

	public bool goattack = false;

	public AudioClip[] sounds;
	private AudioSource source;
	/// <summary>
	/// Home point used when gobacktostart is set. Awake takes it from the spawn position, and
	/// SetStartPos overrides it.
	/// </summary>
	private Vector2 startpos;
	public bool gobacktostart;

	/// <summary>
	/// NColor, TPos and TempV fill a reused field and return it; Color and Vector are structs, so
	/// each caller gets its own copy.
	/// </summary>
	private Color NColor (float nred, float ngreen, float nblue, float nalpha) {
		acolor.r = nred;
		acolor.g = ngreen;
		acolor.b = nblue;
		acolor.a = nalpha;
		return acolor;
	}

	private Vector3 TPos (float x, float y, float z) {
		tpos.x = x;
		tpos.y = y;
		tpos.z = z;
		return tpos;
	}

	private Vector2 TempV (float x, float y) {
		tempv.x = x;
		tempv.y = y;
		return tempv;
	}
	private Color acolor = Color.white;
	private int sheetnum;
	/// <summary>
	/// Raised by 2 per OnCollisionStay2D call when not in a maze and lowered by 1 per FixedUpdate,
	/// so it grows only while something is being pushed against.
	/// </summary>
	private int runintowallcount;
	private FXPOOL fxpool;
	private float movex;
	private float movey;
	private int runcount;
	private float walkrunspeed = 0.1f;
	private float attackrunspeed = 0.2f;
	private float runframe = 1f;
	private DinoAttack dinoattack;

	private Color drawcolor;
	/// <summary>
	/// Camouflage countdown. Camo contacts refresh it to 10, and it fades the sprite while above
	/// zero.
	/// </summary>
	private int camo;
	private SpriteRenderer shadesr;
	private Vector3 tpos;
	private Vector2 tempv;
	private int attackframedelay = 3;
	private Animator drawa;

	private bool poisoned;

	/// <summary>
	/// Applies per-difficulty hp, hitbox damage and speeds. It needs dinoattack, so it must run
	/// after Awake. Levels other than 1 to 3 keep hp at 100, the speed field defaults and the
	/// prefab's damage.
	/// </summary>
	private void Difficulty () {

		if (Global.difficultylevel == 1) {
			hp = 3;
			dinoattack.damage = 0;
			walkrunspeed = 0.1f;
			attackrunspeed = 0.2f;
		}
		else if (Global.difficultylevel == 2) {
			hp = 5;
			dinoattack.damage = 1;
			walkrunspeed = 0.12f;
			attackrunspeed = 0.22f;
		}
		else if (Global.difficultylevel == 3) {
			hp = 5;
			dinoattack.damage = 2;
			walkrunspeed = 0.14f;
			attackrunspeed = 0.24f;
		}

		if(thornhonker)
			attackframedelay = 3;
	}

	/// <summary>
	/// Changes the base tint, which is also what the hit flash and camo fade return to.
	/// </summary>
	public void SetColor (Color dc) {
		drawcolor = dc;
		drawsr.color = drawcolor;
	}
	/// <summary>
	/// Builds the companion objects and captures the spawn position. The hitbox instance is created
	/// inactive and only switched on during an attack.
	/// </summary>
	void Awake() {
		source = GetComponent<AudioSource> ();
		form = transform;
		sr = GetComponent <SpriteRenderer> ();
		X = form.position.x;
		Y = form.position.y;
		// The base tint is read before the own renderer is hidden, so the visible copy keeps the
		// original colour.
		drawcolor = sr.color;
		sr.color = Global.invisible;
		shade = Instantiate (shadow);
		shadesr = shade.GetComponent<SpriteRenderer>();
		draw = Instantiate (drawer);
		drawsr = draw.GetComponent<SpriteRenderer>();
		drawsr = draw.GetComponent<SpriteRenderer>();

		// Depth sorting from height, for example y = 2 gives order -120, so lower objects draw in
		// front. MoveY recomputes it after every move.
		sr.sortingOrder = (int)(form.position.y * -60f);
		shade.transform.position = form.position; 
		draw.transform.position = form.position; 
		drawa = draw.GetComponent<Animator>();
		// With speed 0 the animator never advances on its own. Draw picks every frame by calling
		// Play with a normalized time.
		drawa.speed = 0;
		drawsr.color = drawcolor;
		goattack = false;
		nextpos = TempV(0, 0);
		startpos.x = X;
		startpos.y = Y;
		dinoattack = Instantiate (attackprefab);
		dinoattack.gameObject.SetActive (false);
	}
	void Start () {
		// Looks up Turok and the effects pool once. The step methods dereference turok every
		// frame, so one must exist in the scene.
		turok = FindObjectOfType(typeof(Turok)) as Turok;
		fxpool = FindObjectOfType(typeof(FXPOOL)) as FXPOOL;
		if (maze)
			GetComponent<BoxCollider2D> ().isTrigger = true;
		Difficulty ();
	}
	/// <summary>
	/// Sends the creature to a new home point and makes it active at once. Because runtostart is
	/// set, replanning keeps nextpos at v instead of Turok.
	/// </summary>
	public void SetStartPos (Vector2 v) {
		runtostart = true;
		nextpos.x = v.x;
		nextpos.y = v.y;
		startpos.x = v.x;
		startpos.y = v.y;
		goattack = true;
	}

	private void RunStraight () {
		float movex = 0f, movey = 0f;
		if (dead || hit) {
			if (deadframe < 8) {
				if (!dead) {
					movex = hitv.x * 0.2f * xratio;
					movey = hitv.y * 0.2f * yratio;
					attack = false;
					turntime = 10;
				} else if (deadframe >= 3 &&  deadframe < 6) {
					movex = hitv.x * 0.3f * xratio;
					movey = hitv.y * 0.3f * yratio;
				} else if (deadframe >= 7) {
					movex = hitv.x * 0.1f * xratio;
					movey = hitv.y * 0.1f * yratio;
				}
				deadcount++;
				if (deadcount > 4) {
					deadcount = 0;
					deadframe ++;
					if (!dead && deadframe >= 4) {
						hit = false;
						deadframe = 0;
						if (!maze)
							GetComponent<BoxCollider2D>().isTrigger = false;
					}
				}
				if (up) {
					framenum = 31 + 16 + deadframe;
				} else {
					framenum = 19 +  deadframe;
				}
			}
		} else if (attack) {
			attackcount++;
			if (attackcount > 3) {
				attackcount = 0;
				attackframe ++;
				if (attackframe == 7) {
					dinoattack.gameObject.SetActive (true);
					dinoattack.Reset ();
					int d = 0;
					if (up) {
						if (dir == 0) {
							d = 6;
							dinoattack.SetPos (X + 0.5f, Y + 0.5f, d);
						}
						else {
							d = 4;
							dinoattack.SetPos (X - 0.5f, Y + 0.5f, d);
						}
					} else {
						if (dir == 1) {
							d = 2;
							dinoattack.SetPos (X - 0.5f, Y - 0.5f, d);
						}
						else {
							d = 0;
							dinoattack.SetPos (X + 0.5f, Y - 0.5f, d);
						}
					}
				}
				if (attackframe > 11) {
					attack = false;
				}
			}
			if (attack) {
				if (up) {
					framenum = 35 +  attackframe;
				} else {
					framenum = 7 +  attackframe;
				}
			}
		} else {
			turntime++;
			movex = lastmovex;
			movey = lastmovey;
			turntime++;
			if (movex != 0f && movey != 0) {
				if (up) {
					if (framenum < 28 || framenum > 33)
						framenum = 28f;
					count ++;
					if (count > 4) {
						count = 0;
						framenum ++;
						if (framenum > 33) {
							framenum = 28f;
						}
					}
				}
				else {
					if (framenum < 0 || framenum > 6)
						framenum = 0f;
					count ++;
					if (count > 4) {
						count = 0;
						framenum ++;
						if (framenum > 6) {
							framenum = 0f;
						}
					}
				}
			} 
			if (Mathf.Abs (turok.X - X) + Mathf.Abs (turok.Y - Y) < 1.5f) {
				if (runtostart) {
					runtostart = false;
				}
				else {
					attack = true;
					attackframe = 0; 
					attackcount = 0;
					if (turok.Y > Y)
						up = true; else up = false;
					if (turok.X > X)
						dir = 0; else dir = 1;
				}
			}
			if (turntime > 14) {
				turntime = 0;
				if (!runtostart) {
					nextpos.x = turok.X; nextpos.y = turok.Y;
				}
				if (Mathf.Abs (nextpos.x - X) + Mathf.Abs (nextpos.y - Y) < 1) {
					if (runtostart) {
						runtostart = false;
					}
					else {
						attack = true;
						attackframe = 0; 
						attackcount = 0;
						if (turok.Y > Y)
							up = true; else up = false;
						if (turok.X > X)
							dir = 0; else dir = 1;
					}
				}
				else {
					float dist = nextpos.x - X;
					float distY = nextpos.y - Y;
					Vector2 vector = TempV (dist, distY);
					vector.Normalize();
					movex = vector.x * movespeed;
					movey = vector.y * movespeed;
					if (movex > 0f) {							
						if (movey > 0f) {
							movex = 0.5f; movey = 0.5f;
						} else {
							movey = -0.5f;
							movex = 0.5f;
						}
					} else {
						if (movey > 0f) {
							movex = -0.5f; movey = 0.5f;
						} else {
							movey = -0.5f; movex = -0.5f;							
						}
					}
					movex *= movespeed;
					movey *= movespeed;
				}
				if (movex != 0f && movey != 0) {
					if (movex > 0) {
						dir = 0;
						if (movey > 0) { 
							up = true; dir = 0; 
						}
						else { 
							up = false; dir = 0;
						}
					}
					else {
						dir = 1;
						if (movey > 0) { 
							up = true; dir = 1;
						}
						else { 
							up = false; dir = 1;
						}
					}
					if (up) {
						if (framenum < 28 || framenum > 33)
							framenum = 28f;
					}
					else {
						if (framenum < 0 || framenum > 6)
							framenum = 0f;
					}
				}
			}

		}
		lastmovex = movex;
		lastmovey = movey;
		if (hit || dead) {
			MoveX (movex);
			MoveY (movey);
		} else {
			MoveX (movex);
			MoveY (movey * 0.625f);
		}
	}

	/// <summary>
	/// Hit stun and death step. deadframe advances every 5 steps, a hit recovers when deadframe
	/// reaches 5, and death stops advancing at 9.
	/// </summary>
	private void Dead () {
		turning = false;
		if (deadframe < 9) {
			if (!dead) {
				// Hit knockback fades with deadframe. For example, with hitv (0.5,-0.5) and
				// deadframe 1 the factor is 0.31, giving x 0.0969 and y -0.0581. At deadframe 4
				// the factor is only 0.04.
				movex = hitv.x * (0.4f - deadframe * 0.09f) * xratio;
				movey = hitv.y * (0.4f - deadframe * 0.09f) * yratio;
				attack = false;
			} else if (deadframe > 3 &&  deadframe < 7) {
				movex = hitv.x * 0.3f * xratio;
				movey = hitv.y * 0.3f * yratio;
			} else if (deadframe >= 7) {
				movex = hitv.x * 0.1f * xratio;
				movey = hitv.y * 0.1f * yratio;
			}
			deadcount++;
			if (deadcount > 4) {
				deadcount = 0;
				deadframe ++;
				if (!dead && deadframe >= 5) {
					hit = false;
					movex = 0f; movey = 0f;
					// turntime 60 exceeds the 30 limit, so WaittoAttack replans on the next step
					// instead of standing still with a zero last move.
					turntime = 60;
					deadframe = 1;
					if (!maze)
						GetComponent<BoxCollider2D>().isTrigger = false;
				} else if (deadframe == 6) {
					Global.PlaySound (GetComponent<AudioSource>(), sounds [1], 0.4f);
				} else if (deadframe == 8) {
					// Once the death animation is nearly over, the body stops blocking movement
					// and loses its tag.
					GetComponent<BoxCollider2D> ().isTrigger = true;
					gameObject.tag = "Untagged";
				}
			}
		}
	}
	/// <summary>
	/// Advances the attack one frame every attackframedelay+1 steps, for example every 4 steps with
	/// a delay of 3. The attack ends after frame 11, roughly 48 steps.
	/// </summary>
	private void Attack () {
		turning = false;
		attackcount++;
		if (attackcount > attackframedelay) {
			attackcount = 0;
			attackframe ++;

			if (attackframe == 5) {
				Global.PlaySound (source, sounds [0], 0.4f);
			}
			// On frame 7 the hitbox appears half a unit diagonally toward the facing. d is 0 for
			// down-right, 2 for down-left, 4 for up-left and 6 for up-right, and dinoattack.dir
			// gets d/2 (0 to 3).
			if (attackframe == 7) {
				dinoattack.gameObject.SetActive (true);
				dinoattack.Reset ();
				int d = 0;
				if (up) {
					if (dir == 0) {
						d = 6;
						dinoattack.SetPos (X + 0.5f, Y + 0.5f, d);
					}
					else {
						d = 4;
						dinoattack.SetPos (X - 0.5f, Y + 0.5f, d);
					}
				} else {
					if (dir == 1) {
						d = 2;
						dinoattack.SetPos (X - 0.5f, Y - 0.5f, d);
					}
					else {
						d = 0;
						dinoattack.SetPos (X + 0.5f, Y - 0.5f, d);
					}
				}
				dinoattack.dir = d / 2;
			}
			if (attackframe > 11) {
				attack = false;
			}
		}
		if (attack) {
			framenum = attackframe + 1;
		}
	}
	/// <summary>
	/// Cycles runframe through 1 to 6, one frame per 5 steps. The run only advances while both move
	/// components are non-zero.
	/// </summary>
	private void Run () {
		if (movex != 0f && movey != 0) {
			runcount++;
			if (runcount > 4) {
				runcount = 0;
				runframe ++;
				if (runframe > 6) {
					runframe = 1;
				}
			}
			framenum = runframe;
		}
	}
	/// <summary>
	/// Starts an attack when Turok is close. During a run to start it only ends that run instead.
	/// </summary>
	private void StartAttack () {
		if (runtostart) { 
			runtostart = false;
		} else {
			olddir = dir;
			oldup = up;
			// The int overload of Random.Range excludes the maximum, so the result is 30 to 199.
			attackwait = Random.Range (30, 200);
			attack = true;
			attackframe = 0; 
			attackcount = 0;
			if (turok.Y > Y)
				up = true; else up = false;
			if (turok.X > X)
				dir = 0; else dir = 1;
			// The turn pose depends on both old and new facing. For example, down-left to
			// down-right gives pose 0 unflipped. Attack clears turning on the next step, so this
			// pose is drawn at most once.
			if (oldup != up || olddir != dir) {
				turning = true;
				turncount = 0;
				if (olddir == 1 && !oldup) {
					if (dir == 0 && !up) { turnframe = 0; turnflip = false;}
					else if (dir == 0 && up) { turnframe = 0; turnflip = false;}
					else { turnframe = 1; turnflip = true;}
				}
				else if (olddir == 1 && oldup) {
					if (dir == 0 && !up) { turnframe = 0; turnflip = false;}
					else if (dir == 0 && up) { turnframe = 2; turnflip = true;}
					else { turnframe = 3; turnflip = false;}
				}
				else if (olddir == 0 && oldup) {
					if (dir == 0 && !up) { turnframe = 3; turnflip = true;}
					else if (dir == 1 && up) { turnframe = 2; turnflip = false;}
					else { turnframe = 3; turnflip = false;}
				} else {
					if (dir == 0 && up) { turnframe = 1; turnflip = false;}
					else if (dir == 1 && up) { turnframe = 2; turnflip = false;}
					else { turnframe = 0; turnflip = true;}
				}
			}
		}
	}


	/// <summary>
	/// Called when the creature is within 1.5 of nextpos. It either ends a run to start, launches
	/// an attack if the countdown has expired, or, when heading home, goes back to idle.
	/// </summary>
	private void DecideTurn () {
		if (runtostart) {
			runtostart = false;
			// Outside a maze the collider becomes solid again once the home point is reached.
			if (!maze)
				GetComponent<BoxCollider2D>().isTrigger = false;
			attackwait = Random.Range (30, 200);
		}
		else if (attackwait <= 0 && !gobacktostart) {
			attackwait = Random.Range (30, 200);
			attack = true;
			attackframe = 0; 
			attackcount = 0;
			olddir = dir;
			oldup = up;
			if (turok.Y > Y)
				up = true; else up = false;
			if (turok.X > X)
				dir = 0; else dir = 1;
			if (oldup != up || olddir != dir) {
				turning = true;
				turncount = 0;
				if (olddir == 1 && !oldup) {
					if (dir == 0 && !up) { turnframe = 0; turnflip = false;}
					else if (dir == 0 && up) { turnframe = 0; turnflip = false;}
					else { turnframe = 1; turnflip = true;}
				}
				else if (olddir == 1 && oldup) {
					if (dir == 0 && !up) { turnframe = 0; turnflip = false;}
					else if (dir == 0 && up) { turnframe = 2; turnflip = true;}
					else { turnframe = 3; turnflip = false;}
				}
				else if (olddir == 0 && oldup) {
					if (dir == 0 && !up) { turnframe = 3; turnflip = true;}
					else if (dir == 1 && up) { turnframe = 2; turnflip = false;}
					else { turnframe = 3; turnflip = false;}
				} else {
					if (dir == 0 && up) { turnframe = 1; turnflip = false;}
					else if (dir == 1 && up) { turnframe = 2; turnflip = false;}
					else { turnframe = 0; turnflip = true;}
				}
			}
		} else if (gobacktostart) {
			// Clearing goattack puts the creature back into the wake check in FixedUpdate, which
			// needs Turok within 16 again.
			goattack = false;
			gobacktostart = false;
			attack = false;
		}
	}
	/// <summary>
	/// The normalised vector is used only for its signs. Every move is a diagonal of 0.5 ×
	/// movespeed per axis. For example, a target up-left at speed 0.12 gives (-0.06, 0.06). When a
	/// component is exactly 0 it counts as negative, so a target at the current spot moves
	/// down-left.
	/// </summary>
	void Movement () {
		float dist = nextpos.x - X;
		float distY = nextpos.y - Y;
		Vector2 vector = TempV (dist, distY);
		vector.Normalize();
		movex = vector.x * movespeed;
		movey = vector.y * movespeed;

		if (movex > 0f) {							
			if (movey > 0f) {
				movex = 0.5f; movey = 0.5f;
			} else {
				movey = -0.5f;
				movex = 0.5f;
			}
		} else {
			if (movey > 0f) {
				movex = -0.5f; movey = 0.5f;
			} else {
				movey = -0.5f; movex = -0.5f;							
			}
		}
		movex = movex * movespeed;
		movey = movey * movespeed;
	}

	/// <summary>
	/// Converts the move signs into facing: dir 0 is right, dir 1 is left, and up follows a
	/// positive y. A zero component leaves the facing unchanged.
	/// </summary>
	void UpOrDown ()
	{
		if (movex != 0f && movey != 0) {
			if (movex > 0) {
				dir = 0;
				if (movey > 0) { 
					up = true; dir = 0; 
				} else { 
					up = false; dir = 0;
				}
			} else {
				dir = 1;
				if (movey > 0) { 
					up = true; dir = 1;
				} else { 
					up = false; dir = 1;
				}
			}
		}
	}

	/// <summary>
	/// Starts a turn pose only when the facing differs from olddir/oldup, which the caller saves
	/// just before UpOrDown.
	/// </summary>
	void Turn ()
	{
		if (oldup != up || olddir != dir) {
			turning = true;
			turncount = 0;
			if (olddir == 1 && !oldup) {
				if (dir == 0 && !up) {
					turnframe = 0; turnflip = false;
				} else if (dir == 0 && up) {
					turnframe = 0; turnflip = false;
				} else {
					turnframe = 1; turnflip = true;
				}
			} else if (olddir == 1 && oldup) {
				if (dir == 0 && !up) {
					turnframe = 0; turnflip = false;
				} else if (dir == 0 && up) {
					turnframe = 2; turnflip = true;
				} else {
					turnframe = 3; turnflip = false;
				}
			} else if (olddir == 0 && oldup) {
				if (dir == 0 && !up) {
					turnframe = 3; turnflip = true;
				} else if (dir == 1 && up) {
					turnframe = 2; turnflip = false;
				} else {
					turnframe = 3; turnflip = false;
				}
			} else {
				if (dir == 0 && up) {
					turnframe = 1; turnflip = false;
				} else if (dir == 1 && up) {
					turnframe = 2; turnflip = false;
				} else {
					turnframe = 0; turnflip = true;
				}
			}
		}
	}

	/// <summary>
	/// Walking-state step for the non-thorn creature. Hit/death and attack take priority. Otherwise
	/// it repeats the last move, starts an attack when Turok is within 1.5, and periodically
	/// chooses a new target.
	/// </summary>
	private void WaittoAttack () { 
		// The move is zeroed first, so attack steps and stun frames that set no move keep the
		// creature in place.
		movex = 0f; movey = 0f;
		// Once the attack countdown has run out, it chases at the faster attack speed.
		if (attackwait <= 0)
			movespeed = attackrunspeed;
		else
			movespeed = walkrunspeed;
		if (dead || hit) {
			Dead ();
		} else if (attack) {
			Attack ();
		} else {
			turntime++;
			// Between replans the creature keeps moving with the last step's values.
			movex = lastmovex;
			movey = lastmovey;
			Run ();
			if (Mathf.Abs (turok.X - X) + Mathf.Abs (turok.Y - Y) < 1.5f && !runtostart) {
				StartAttack ();
			}
			attackwait--;
			// Replanning happens every 15 steps while an attack is due and every 31 steps
			// otherwise.
			if ((attackwait <= 0 && turntime > 14) || turntime > 30) {
				turntime = 0;
				if (!runtostart) {
					// Picks the next target: Turok itself if an attack is due, otherwise a point
					// near Turok or the home point.
					ThornRunToStart ();
				}
				if (Mathf.Abs (nextpos.x - X) + Mathf.Abs (nextpos.y - Y) < 1.5f) {
					DecideTurn ();
				} else {
					Movement ();
				}
				// Facing is saved before UpOrDown so that Turn can detect the change.
				olddir = dir;
				oldup = up;
				UpOrDown ();
				Turn ();
			}

		}
		// Stored for the next step. After an attack these are zero, so the creature waits for the
		// next replan.
		lastmovex = movex;
		lastmovey = movey;
		// Walking moves shrink vertical speed to 0.625; knockback already applies yratio, so it is
		// not scaled again.
		if (hit || dead) {
			MoveX (movex);
			MoveY (movey);
		} else {
			MoveX (movex);
			MoveY (movey * 0.625f);
		}
	}

	/// <summary>
	/// Pushes the current state to the visible sprite: tint, mirroring, one frozen animator frame
	/// and depth order.
	/// </summary>
	private void Draw () {
		// A surviving hit sets hittime to 5, so the red tint (cyan if poisoned) shows for 4 draws.
		// The colour is then restored and the poison flag cleared.
		if (hittime > 0) {
			hittime--;
			if (hittime > 0) {
				if (poisoned)
					drawsr.color = Color.cyan;
				else
					drawsr.color = Color.red;
			} else {
				poisoned = false;
				drawsr.color = drawcolor;
			}
		} else if (camo > 0) {
			camo--;
			if ( camo > 0) {
				drawsr.color = NColor(drawcolor.r, drawcolor.g, drawcolor.b, 0.8f);
			} else {
				drawsr.color = drawcolor;
			}
		}

		if (turning) {
			if (turnflip)
				drawsr.flipX = true;
			else
				drawsr.flipX = false;
			// Selects a pose within the turn clip, for example turnframe 2 gives 0.6.
			drawa.Play ("sfehturn",0,(turnframe + 1) / 5);
		}
		else {
			// Up-right and down-left use mirrored art, so one set of clips covers all four
			// diagonals.
			if ((dir == 0 && up) || (dir == 1 && !up)) {
				drawsr.flipX = true;
			} else {
				drawsr.flipX = false;
			}
			if (dead) {
				if (up) {
					drawa.Play ("sfehdeathback",0,deadframe / 10);
				} else {
					drawa.Play ("sfehdeath",0,deadframe / 10);
				}
			} else if (hit) {
				if (up) {
					drawa.Play ("sfehhitback",0,deadframe / 10);
				} else {
					drawa.Play ("sfehhit",0,deadframe / 10);
				}
			}else if (attack) {
				if (up) {
					drawa.Play ("sfehattackback",0,attackframe / 9f);
				} else {
					drawa.Play ("sfehattack",0,attackframe / 9f);
				}
			} else if (movex == 0f && movey == 0f) {
				if (up) {
					drawa.Play ("sfehstandback",0,1f / 3f);
				} else {
					drawa.Play ("sfehstand",0,1f / 3f);
				}
			} else if (up) {
				drawa.Play ("sfehrunback",0,runframe / 7);
			} else {
				drawa.Play ("sfehrun",0,runframe / 7);
			}
		}
		// A corpse sorts just below living objects at the same height, and the shadow always sits
		// below the sprite.
		if (dead)
			drawsr.sortingOrder = sr.sortingOrder - 19;
		else
			drawsr.sortingOrder = sr.sortingOrder;
		shadesr.sortingOrder = sr.sortingOrder - 20;
	}


	/// <summary>
	/// Thorn version of Dead. Recovery resets deadframe to 0 instead of 1 and does not make the
	/// collider solid again.
	/// </summary>
	private void ThornDead () {
		turning = false;
		if (deadframe < 9) {
			if (!dead) {
				movex = hitv.x * (0.4f - deadframe * 0.09f) * xratio;
				movey = hitv.y * (0.4f - deadframe * 0.09f) * yratio;
				attack = false;
			} else if (deadframe > 3 &&  deadframe < 7) {
				movex = hitv.x * 0.3f * xratio;
				movey = hitv.y * 0.3f * yratio;
			} else if (deadframe >= 7) {
				movex = hitv.x * 0.1f * xratio;
				movey = hitv.y * 0.1f * yratio;
			}
			deadcount++;
			if (deadcount > 4) {
				deadcount = 0;
				deadframe ++;
				if (!dead && deadframe >= 5) {
					hit = false;
					movex = 0f; movey = 0f;
					turntime = 60;
					deadframe = 0;
				} else if (deadframe == 6) {
					Global.PlaySound (GetComponent<AudioSource>(), sounds [1], 0.4f);
				} else if (deadframe == 8) {
					GetComponent<BoxCollider2D> ().isTrigger = true;
					gameObject.tag = "Untagged";
				}
			}
			if (dead || hit) {
				if (up)
					framenum = 10 +  deadframe;
				else
					framenum = deadframe;
				sheetnum = 1;
			} else {
				sheetnum = -1;
			}
		}
	}
	/// <summary>
	/// Thorn attack. The sound plays on frame 4 and the hitbox on frame 6, and the attack ends
	/// after frame 8, after which attackframe is reset to 1.
	/// </summary>
	private void ThornAttack () {
		turning = false;
		attackcount++;
		if (attackcount > attackframedelay) {
			attackcount = 0;
			attackframe ++;

			if (attackframe == 4) {
			Global.PlaySound (source, sounds [0], 0.4f);
			}
			if (attackframe == 6) {
				dinoattack.gameObject.SetActive (true);
				dinoattack.Reset ();
				int d = 0;
				if (up) {
					if (dir == 0) {
						d = 6;
						dinoattack.SetPos (X + 0.5f, Y + 0.5f, d);
					}
					else {
						d = 4;
						dinoattack.SetPos (X - 0.5f, Y + 0.5f, d);
					}
				} else {
					if (dir == 1) {
						d = 2;
						dinoattack.SetPos (X - 0.5f, Y - 0.5f, d);
					}
					else {
						d = 0;
						dinoattack.SetPos (X + 0.5f, Y - 0.5f, d);
					}
				}
				dinoattack.dir = d / 2;
			}
			if (attackframe > 8) {
				attack = false;
				attackframe = 1;
			}
		}
	}
	/// <summary>
	/// Same run-frame cycle as Run. The caller checks for movement beforehand.
	/// </summary>
	private void ThornRun () {
		runcount++;
		if (runcount > 4) {
			runcount = 0;
			runframe ++;
			if (runframe > 6) {
				runframe = 1;
			}
		}
	}
	/// <summary>
	/// Same as StartAttack, but the attack begins at frame 1.
	/// </summary>
	private void ThornStartAttack () {
		if (runtostart) { 
			runtostart = false;
		} else {
			olddir = dir;
			oldup = up;
			attackwait = Random.Range (30, 200);
			attack = true;
			attackframe = 1; 
			attackcount = 0;
			if (turok.Y > Y)
				up = true; else up = false;
			if (turok.X > X)
				dir = 0; else dir = 1;
			if (oldup != up || olddir != dir) {
				turning = true;
				turncount = 0;
				if (olddir == 1 && !oldup) {
					if (dir == 0 && !up) { turnframe = 0; turnflip = false;}
					else if (dir == 0 && up) { turnframe = 0; turnflip = false;}
					else { turnframe = 1; turnflip = true;}
				}
				else if (olddir == 1 && oldup) {
					if (dir == 0 && !up) { turnframe = 0; turnflip = false;}
					else if (dir == 0 && up) { turnframe = 2; turnflip = true;}
					else { turnframe = 3; turnflip = false;}
				}
				else if (olddir == 0 && oldup) {
					if (dir == 0 && !up) { turnframe = 3; turnflip = true;}
					else if (dir == 1 && up) { turnframe = 2; turnflip = false;}
					else { turnframe = 3; turnflip = false;}
				} else {
					if (dir == 0 && up) { turnframe = 1; turnflip = false;}
					else if (dir == 1 && up) { turnframe = 2; turnflip = false;}
					else { turnframe = 0; turnflip = true;}
				}
			}
		}
	}

	/// <summary>
	/// Chooses nextpos. If an attack is due and the creature is not heading home, the target is
	/// Turok. Otherwise the target is a point 5 units from Turok.
	/// </summary>
	private void ThornRunToStart () {
		if (attackwait <= 0 && !gobacktostart) {
			nextpos.x = turok.X;
			nextpos.y = turok.Y;
		} else {
			tempv.x = X - turok.X;
			tempv.y = Y - turok.Y;
			tempv.Normalize ();
			// The angle is the Atan of the slope from Turok to the creature, plus a whole random
			// number of radians from -10 to 9. For example, offset (0.6,0.8) gives 0.927 rad;
			// adding 2 gives cos/sin of about (-0.977, 0.213), so the target is about (-4.89,
			// 1.07) from Turok.
			float ang = Mathf.Atan (tempv.y / tempv.x);
			ang += Random.Range (-10, 10);
			tempv.x = Mathf.Cos (ang);
			tempv.y = Mathf.Sin (ang);
			nextpos.x = turok.X + tempv.x * 5;
			nextpos.y = turok.Y + tempv.y * 5;
			// Heading home overrides the point near Turok.
			if (gobacktostart) {
				nextpos.x = startpos.x;
				nextpos.y = startpos.y;
			}
		}
	}
	/// <summary>
	/// Thorn version of DecideTurn. Ending a run to start does not touch the collider, and going
	/// home does not cancel an attack.
	/// </summary>
	private void ThornDecideTurn () {
		if (runtostart) {
			runtostart = false;
			attackwait = Random.Range (30, 200);
		}
		else if (attackwait <= 0 && !gobacktostart) {
			attackwait = Random.Range (30, 200);
			attack = true;
			attackframe = 0; 
			attackcount = 0;
			olddir = dir;
			oldup = up;
			if (turok.Y > Y)
				up = true; else up = false;
			if (turok.X > X)
				dir = 0; else dir = 1;
			if (oldup != up || olddir != dir) {
				turning = true;
				turncount = 0;
				if (olddir == 1 && !oldup) {
					if (dir == 0 && !up) { turnframe = 0; turnflip = false; }
					else if (dir == 0 && up) { turnframe = 0; turnflip = false; }
					else { turnframe = 1; turnflip = true; }
				}
				else if (olddir == 1 && oldup) {
					if (dir == 0 && !up) { turnframe = 0; turnflip = false;}
					else if (dir == 0 && up) { turnframe = 2; turnflip = true; }
					else { turnframe = 3; turnflip = false; }
				}
				else if (olddir == 0 && oldup) {
					if (dir == 0 && !up) { turnframe = 3; turnflip = true;}
					else if (dir == 1 && up) { turnframe = 2; turnflip = false; }
					else { turnframe = 3; turnflip = false; }
				} else {
					if (dir == 0 && up) { turnframe = 1; turnflip = false;}
					else if (dir == 1 && up) { turnframe = 2; turnflip = false; }
					else { turnframe = 0; turnflip = true;}
				}
			}
		} else if (gobacktostart) {
			goattack = false;
			gobacktostart = false;
		}
	}
	/// <summary>
	/// Identical diagonal step to Movement.
	/// </summary>
	void ThornMovement () {
		float dist = nextpos.x - X;
		float distY = nextpos.y - Y;
		Vector2 vector = TempV (dist, distY);
		vector.Normalize();
		movex = vector.x * movespeed;
		movey = vector.y * movespeed;

		if (movex > 0f) {							
			if (movey > 0f) {
				movex = 0.5f; movey = 0.5f;
			} else {
				movey = -0.5f;
				movex = 0.5f;
			}
		} else {
			if (movey > 0f) {
				movex = -0.5f; movey = 0.5f;
			} else {
				movey = -0.5f; movex = -0.5f;							
			}
		}
		movex = movex * movespeed;
		movey = movey * movespeed;
	}

	/// <summary>
	/// Same facing rule as UpOrDown.
	/// </summary>
	void ThornUpOrDown ()
	{
		if (movex != 0f && movey != 0) {
			if (movex > 0) {
				dir = 0;
				if (movey > 0) { 
					up = true; 
				} else { 
					up = false; 
				}
			} else {
				dir = 1;
				if (movey > 0) { 
					up = true; 
				} else { 
					up = false; 
				}
			}
		}
	}

	/// <summary>
	/// Unlike Turn, this does not check for a change, because NewThornAttack only calls it after
	/// comparing facings.
	/// </summary>
	void ThornTurn ()
	{
		turning = true;
		turncount = 0;
		if (olddir == 1 && !oldup) {
			if (dir == 0 && !up) {
				turnframe = 0; turnflip = false;
			} else if (dir == 0 && up) {
				turnframe = 0; turnflip = false;
			} else {
				turnframe = 1; turnflip = true;
			}
		} else if (olddir == 1 && oldup) {
			if (dir == 0 && !up) {
				turnframe = 0; turnflip = false;
			} else if (dir == 0 && up) {
				turnframe = 2; turnflip = true;
			} else {
				turnframe = 3; turnflip = false;
			}
		} else if (olddir == 0 && oldup) {
			if (dir == 0 && !up) {
				turnframe = 3; turnflip = true;
			} else if (dir == 1 && up) {
				turnframe = 2; turnflip = false;
			} else {
				turnframe = 3; turnflip = false;
			}
		} else {
			if (dir == 0 && up) {
				turnframe = 1; turnflip = false;
			} else if (dir == 1 && up) {
				turnframe = 2; turnflip = false;
			} else {
				turnframe = 0; turnflip = true;
			}
		}
	}

	/// <summary>
	/// Thorn walking-state step. It follows the same flow as WaittoAttack, but the close-range
	/// check also runs during a run to start, and ThornStartAttack then ends that run.
	/// </summary>
	private void NewThornAttack () { 
		movex = 0f; movey = 0f;
		if (attackwait <= 0)
			movespeed = attackrunspeed;
		else
			movespeed = walkrunspeed;
		if (dead || hit) {
			ThornDead ();
		} else if (attack) {
			ThornAttack ();
		} else {
			turntime++;
			movex = lastmovex;
			movey = lastmovey;
			if (movex != 0f && movey != 0)
				ThornRun ();
			// Within 1.5 Manhattan distance of Turok an attack can start. Once attack is set,
			// ThornAttack takes over on the next step.
			if (Mathf.Abs (turok.X - X) + Mathf.Abs (turok.Y - Y) < 1.5f) {
				ThornStartAttack ();
			}
			attackwait--;
			if ((attackwait <= 0 && turntime > 14) || turntime > 30) {
				turntime = 0;
				if (!runtostart) {
					ThornRunToStart ();
				}
				if (Mathf.Abs (nextpos.x - X) + Mathf.Abs (nextpos.y - Y) < 1.5f) {
					ThornDecideTurn ();
				} else {
					ThornMovement ();
				}
				olddir = dir;
				oldup = up;
				ThornUpOrDown ();
				// The turn pose is only started when UpOrDown actually changed the facing.
				if (oldup != up || olddir != dir) {
					ThornTurn ();
				}
			}

		}
		lastmovex = movex;
		lastmovey = movey;
		if (hit || dead) {
			MoveX (movex);
			MoveY (movey);
		} else {
			MoveX (movex);
			MoveY (movey * 0.625f);
		}
	}

	/// <summary>
	/// Physics-rate loop. It wakes the creature by distance to Turok (16 normally, 10 for thorn),
	/// runs one behaviour step and draws. While asleep only drawing happens.
	/// </summary>
	void FixedUpdate () {
		if (!Global.gamepaused) {
			if (!thornhonker) {
				if (!goattack) {
					if (Mathf.Abs (X - turok.X) + Mathf.Abs (Y - turok.Y) < 16) {
						goattack = true;
					}
				} else {
					// After more than 150 net steps of pushing against colliders, the creature
					// gives up and heads home.
					if (runintowallcount > 0){
						runintowallcount--;
						if (runintowallcount > 150)
							gobacktostart = true;
					}
					WaittoAttack ();
					// Ends the non-thorn turn pose. A turn set this step is drawn on this and the
					// next step. ThornDraw does its own count.
					if (turning) {
						turncount ++;
						if (turncount > 2) {
							turncount = 0;
							turning = false;
						}
	                }
				}
				Draw ();
			} else {
				if (!goattack) {
					if (Mathf.Abs (X - turok.X) + Mathf.Abs (Y - turok.Y) < 10) {
						goattack = true;
					}
				} else {
					// In a maze the thorn creature turns back once it is more than 20 units
					// (Manhattan) from home.
					if (maze && Mathf.Abs (X - startpos.x) + Mathf.Abs (Y - startpos.y) > 20)
						gobacktostart = true;
					if (runintowallcount > 0){
						runintowallcount--;
						if (runintowallcount > 150)
							gobacktostart = true;
					}
					NewThornAttack ();
				}
				ThornDraw ();
			}
		}
	}

	/// <summary>
	/// Thorn version of Draw, with weaker camo fade and no standing pose. A turn pose is not shown
	/// during an attack.
	/// </summary>
	void ThornDraw () {
		if (hittime > 0) {
			hittime--;
			if (hittime > 0) {
				if (poisoned)
					drawsr.color = Color.cyan;
				else
					drawsr.color = Color.red;
			} else {
				poisoned = false;
				drawsr.color = drawcolor;
			}
		} else if (camo > 0) {
			// On the last camo count a living thorn creature outside a maze becomes solid again.
			if (hp > 0 && camo == 1 && !maze)
				GetComponent<BoxCollider2D>().isTrigger	= false;
			camo--;
			if ( camo > 0) {
				drawsr.color = NColor(drawcolor.r, drawcolor.g, drawcolor.b, 0.9f);
			} else {
				drawsr.color = drawcolor;
			}
		}
		if (turning) {
			turncount ++;
			if (turncount > 2) {
				turncount = 0;
				turning = false;
			}
		}
		if (turning && !attack) {
			if (turnflip)
				drawsr.flipX = true;
			else
				drawsr.flipX = false;
			drawa.Play ("thornhonkerturn",0,(turnframe + 1) / 5);
		}
		else {
			if ((dir == 0 && up) || (dir == 1 && !up)) {
				drawsr.flipX = true;
			} else {
				drawsr.flipX = false;
			}
			if (dead) {
				if (up) {
					drawa.Play ("thornhonkerdeathback",0,deadframe / 10f);
				} else {
					drawa.Play ("thornhonkerdeath",0,deadframe / 10f);
				}
			} else if (hit) {
				if (up) {
					drawa.Play ("thornhonkerhitback",0,deadframe / 10f);
				} else {
					drawa.Play ("thornhonkerhit",0,deadframe / 10f);
				}
			} else if (attack) {
				if (up) {
					drawa.Play ("thornhonkerattackback",0,attackframe / 9f);
				} else {
					drawa.Play ("thornhonkerattack",0,attackframe / 9f);
				}
			} else if (up) {
				drawa.Play ("thornhonkerrunback",0,runframe / 7f);
			} else {
				drawa.Play ("thornhonkerrun",0,runframe / 7f);
			}
		}
		if (dead)
			drawsr.sortingOrder = sr.sortingOrder - 20;
		else
			drawsr.sortingOrder = sr.sortingOrder;
		shadesr.sortingOrder = sr.sortingOrder - 21;
	}

	/// <summary>
	/// Only moves the physics object. The sprite and shadow follow when MoveY runs, so MoveX must
	/// always be followed by MoveY.
	/// </summary>
	void MoveX (float x) {
		form.position = new Vector3 (form.position.x + x, form.position.y, form.position.z);
		X = form.position.x;
	}

	/// <summary>
	/// Applies the vertical move, then re-sorts by the new height and snaps the shadow and sprite
	/// onto this object.
	/// </summary>
	void MoveY (float y) {
		form.position = new Vector3 (form.position.x, form.position.y + y, form.position.z);
		sr.sortingOrder = (int)(form.position.y * -60f);
		Y = form.position.y;
		shade.transform.position = form.position;
		draw.transform.position = form.position; 
	}
	/// <summary>
	/// The companions and hitbox are separate scene objects, so they are destroyed here with the
	/// creature.
	/// </summary>
	void OnDestroy () {
		Destroy (draw);
		Destroy (shade);
		if (dinoattack != null)
			Destroy (dinoattack.gameObject);
	}

	/// <summary>
	/// Trigger hits are handled while the collider is a trigger. A GoBack zone always sends the
	/// creature home, even when dead.
	/// </summary>
	void OnTriggerEnter2D (Collider2D collision) {
		if (collision.gameObject.tag == "GoBack") {
			gobacktostart = true;
		}
		// hittime is 5 only between a hit and the next Draw, so this blocks repeated hits until
		// then. Dead creatures and runs to start take no damage.
		if (!dead && hittime < 5 && ! runtostart) {
			if (collision.gameObject.tag == "TurokAttack") {
				TurokAttack turokattack = collision.gameObject.GetComponent<TurokAttack> (); 
				// The attack's own hit flag is checked, which skips attacks that are already
				// marked as hit.
				if (!turokattack.hit) {
					// The effect is drawn one unit up and one depth step in front of the creature.
					fxpool.Slashfx (turokattack.charge, X, Y + 1, sr.sortingOrder + 1);
					hp -= turokattack.charge;
					turok.shakecamera = 5;
					hit = true;
					turok.HitEnemy(turokattack.charge);
					// A hit that kills sets no hittime, so a dying creature does not flash.
					if (hp > 0) {
						hittime = 5;
					}
					hitdir = turokattack.dir;
					if (hp <= 0) {
						dead = true;
						Global.PlaySound (source, sounds [2], 0.4f);
					}
					else
						Global.PlaySound (source, sounds [3], 0.4f);
					// The creature turns to face opposite the knockback. hitdir 0, 6 and 7 face
					// left, and 2 to 4 face right. Values 1 and 5 keep dir, and 3 and 7 keep up.
					if (hitdir == 0 || hitdir >= 6) {
						dir = 1; 
					} else if (hitdir >= 2 && hitdir < 5) {
						dir = 0; 
					}
					if (hitdir >= 4 && hitdir <= 6) {
						up = false; 
					} else if (hitdir >= 0 && hitdir <= 2) {
						up = true; 
					}
					// Knockback direction per hitdir 0 to 7, with diagonals at half strength. For
					// example, hitdir 0 pushes right and down by (0.5, -0.5). Other values keep
					// the previous hitv.
					if (hitdir == 0) {
						hitv = TempV (0.5f, -0.5f);
					} else if (hitdir == 1) {
						hitv = TempV (0f, -1f);
					} else if (hitdir == 2) {
						hitv = TempV (-0.5f, -0.5f);
					} else if (hitdir == 3) {
						hitv = TempV (-1f, 0f);
					} else if (hitdir == 4) {
						hitv = TempV (-0.5f, 0.5f);
					} else if (hitdir == 5) {
						hitv = TempV (0f, 1f);
					} else if (hitdir == 6) {
						hitv = TempV (0.5f, 0.5f);
					} else if (hitdir == 7) {
						hitv = TempV (1f, 0f);
					}
				}
			} else if (collision.gameObject.tag == "Arrow") {
				Arrow arrow = collision.gameObject.GetComponent<Arrow>(); 
				if (!arrow.destroy && !arrow.hit) {
					// An arrow wakes the creature even when Turok is out of the wake range.
					goattack = true;
					hp -= arrow.strength;
					if (arrow.poison)
						poisoned = true;
					hit = true;
					if (hp > 0) {
						hittime = 5;
					}
					// Marking the arrow makes any later contact with it skip the damage branch.
					arrow.destroy = true;
					arrow.hitenemy = true;
					arrow.hit = true;
					if (hp <= 0) {
						dead = true;
						Global.PlaySound (source, sounds [2], 0.4f);
					}
					else
						Global.PlaySound (source, sounds [3], 0.4f);
					hitdir = arrow.direction;
					if (hitdir == 0 || hitdir >= 6) {
						dir = 1; 
					} else if (hitdir >= 2 && hitdir < 5) {
						dir = 0; 
					}
					if (hitdir >= 4 && hitdir <= 6) {
						up = false; 
					} else if (hitdir >= 0 && hitdir <= 2) {
						up = true; 
					}
					if (hitdir == 0) {
						hitv = TempV (0.5f, -0.5f);
					} else if (hitdir == 1) {
						hitv = TempV (0f, -1f);
					} else if (hitdir == 2) {
						hitv = TempV (-0.5f, -0.5f);
					} else if (hitdir == 3) {
						hitv = TempV (-1f, 0f);
					} else if (hitdir == 4) {
						hitv = TempV (-0.5f, 0.5f);
					} else if (hitdir == 5) {
						hitv = TempV (0f, 1f);
					} else if (hitdir == 6) {
						hitv = TempV (0.5f, 0.5f);
					} else if (hitdir == 7) {
						hitv = TempV (1f, 0f);
					}
				}
			}

		}
	}

	/// <summary>
	/// Standing in a Camo trigger keeps the countdown at 10 every physics step, so the fade lasts
	/// about 9 steps after leaving.
	/// </summary>
	void OnTriggerStay2D (Collider2D collision) {
		if ( collision.gameObject.tag == "Camo") {
			camo = 10;
			if (maze)
				GetComponent<BoxCollider2D>().isTrigger	= true;
		}
	}

	/// <summary>
	/// Shows or hides the creature together with its separately created companions.
	/// </summary>
	public void Add () {
		gameObject.SetActive (true);
		shade.gameObject.SetActive (true);
		draw.gameObject.SetActive (true);
	}
		
	public void Remove () {
		draw.gameObject.SetActive (false);
		shade.gameObject.SetActive (false);
		gameObject.SetActive (false);
	}
		
	/// <summary>
	/// Solid-contact hits, used while the collider is not a trigger. Each one switches the collider
	/// to a trigger so further contacts pass through.
	/// </summary>
	void OnCollisionEnter2D(Collision2D coll) {
		if (!dead && !hit) {
			if (coll.gameObject.tag == "Arrow") {
				Arrow arrow = coll.gameObject.GetComponent<Arrow> ();
				if (!arrow.destroy && !arrow.hit) {
					// hp starts at 100 and only decreases, so this hit always kills.
					hp -= 100;
					hit = true;
					arrow.destroy = true;
					if (hp <= 0) {
						dead = true;
					}
					hitdir = arrow.direction;
					if (hitdir == 0 || hitdir >= 6) {
						dir =  1; 
					} else if (hitdir >= 2 && hitdir < 5) {
						dir = 0; 
					}
					if (hitdir >= 4 && hitdir <= 6) {
						up = false; 
					} else if (hitdir >= 0 && hitdir <= 2) {
						up = true; 
					}
					if (hitdir == 0) {
						hitv = TempV (0.5f, -0.5f); 
					} else if (hitdir == 1) {
						hitv = TempV (0f, -1f); 
					} else if (hitdir == 2) {
						hitv = TempV (-0.5f, -0.5f); 
					} else if (hitdir == 3) {
						hitv = TempV (-1f, 0f); 
					} else if (hitdir == 4) {
						hitv = TempV (-0.5f, 0.5f); 
					} else if (hitdir == 5) {
						hitv = TempV (0f, 1f); 
					} else if (hitdir == 6) {
						hitv = TempV (0.5f, 0.5f); 
					} else if (hitdir == 7) {
						hitv = TempV (1f, 0f); 
					}
					GetComponent<BoxCollider2D>().isTrigger = true;
				}
			} else if (coll.gameObject.tag == "TurokAttack") {
				// A solid TurokAttack contact kills outright, without touching hp or checking the
				// attack's hit flag.
				TurokAttack turokattack = coll.gameObject.GetComponent<TurokAttack> (); 
				hitdir = turokattack.dir;
				dead = true;
				if (hitdir == 0 || hitdir >= 6) {
					dir = 1; 
				} else if (hitdir >= 2 && hitdir < 5) {
					dir = 0; 
				}
				if (hitdir >= 4 && hitdir <= 6) {
					up = false; 
				} else if (hitdir >= 0 && hitdir <= 2) {
					up = true; 
				}
				if (hitdir == 0) {
					hitv = TempV (0.5f, -0.5f); 
				} else if (hitdir == 1) {
					hitv = TempV (0f, -1f); 
				} else if (hitdir == 2) {
					hitv = TempV (-0.5f, -0.5f); 
				} else if (hitdir == 3) {
					hitv = TempV (-1f, 0f); 
				} else if (hitdir == 4) {
					hitv = TempV (-0.5f, 0.5f); 
				} else if (hitdir == 5) {
					hitv = TempV (0f, 1f); 
				} else if (hitdir == 6) {
					hitv = TempV (0.5f, 0.5f); 
				} else if (hitdir == 7) {
					hitv = TempV (1f, 0f); 
				}
				GetComponent<BoxCollider2D>().isTrigger	= true;
			} else if (coll.gameObject.tag == "Camo") {
				camo = 10;
				if (maze)
					GetComponent<BoxCollider2D>().isTrigger	= true;
			}
		}
	}

	/// <summary>
	/// Outside a maze, every step of contact counts toward runintowallcount; 2 is added each time
	/// against the 1 removed per FixedUpdate.
	/// </summary>
	void OnCollisionStay2D (Collision2D collision) {
		if (maze) {
			if ( collision.gameObject.tag == "Camo") {
				camo = 10;
				if (maze)
					GetComponent<BoxCollider2D>().isTrigger	= true;
			}
		}
		else {
			runintowallcount += 2; 
		}
	}
}
