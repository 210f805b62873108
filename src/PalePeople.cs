/*
 * Drives one enemy that chases the Turok object, swings a DinoAttack hitbox at close range, and
 * reacts to the Turok's attacks, arrows and light. Its own SpriteRenderer is made invisible. A
 * separately spawned drawer object shows the animation, and a shadow object follows its position.
 * Each unpaused FixedUpdate runs in order: a stun countdown, then a proximity check on Manhattan
 * distance, then WaittoAttack, which picks hit, attack, chase or idle and moves the body, then
 * Draw, which sets the drawer Animator to the frame held in the counters. Trigger callbacks set
 * the hit, stun and facing state that the next step reads.
 */
using UnityEngine;

public class PalePeople : MonoBehaviour {

	float xratio = (float)5/8;
	float yratio = (float)3/8;

	private Transform form;
	private Animator anim;
	private SpriteRenderer sr;

	int hp = 100;

	/// <summary>
	/// Tint countdown read by Draw: above 1 the drawn sprite is red, at 1 it goes back to white,
	/// then it stays at 0.
	/// </summary>
	int hittime = 0;

	public GameObject shadow;
	public GameObject drawer;
	public DinoAttack attackprefab;
	DinoAttack dinoattack;
	SpriteRenderer shadesr;
	Animator drawa;

	Turok turok;
	GameObject shade;
	GameObject draw;
	SpriteRenderer drawsr;

	/// <summary>
	/// WaittoAttack sets this to 0.09 on every call, so this starting value is replaced before the
	/// first move.
	/// </summary>
	float movespeed = 0.1f;
	float hitspeed = 0.1f;

	float framenum = 0;

	float X;
	float Y;

	Vector2 nextpos;
	bool hit;
	bool goattack;

	/// <summary>
	/// Animation counters are 1-based; Draw divides each by a clip span to get the Animator's
	/// normalized time.
	/// </summary>
	float hitframe = 1;
	float walkframe = 1;
	float standframe = 1;

	bool attack = false;
	bool running = false;

	int attackwait = 0;

	bool dead;

	bool up;

	int hitcount=0;
	int attackcount=0;
	int attackframe=0;
	/// <summary>
	/// Horizontal facing, where 1 places attacks to the right (X + 0.5) and 0 to the left; together
	/// with up it decides flipX in Draw.
	/// </summary>
	int dir=0;
	int turntime=0;
	float lastmovex = 0;
	float lastmovey = 0;
	int count =0;
	bool oldup;
	int olddir;

	bool fight = false;
	/// <summary>
	/// Set to 15 while inside a Light trigger; while it is positive and no hit is running,
	/// FixedUpdate skips the AI and only draws.
	/// </summary>
	int stunned = 0;

	/// <summary>
	/// Knockback direction picked from the incoming eight-way direction, and its speed; Hit
	/// multiplies them into the move each step.
	/// </summary>
	Vector2 hitv;
	float hitvel;

	FXPOOL fxpool;

	float movey;
	float movex;

	int walkcount = 0;
	int standcount = 0;

	//SOUND
	AudioSource source;
	public AudioClip[] sounds;
	/// <summary>
	/// Scratch vectors filled by TPos and TempV; Vector2 and Vector3 are structs, so each return
	/// hands the caller a copy.
	/// </summary>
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

	/// <summary>
	/// The hitbox is created once and kept inactive; Attack enables and places it on strike frames,
	/// and OnDestroy removes it.
	/// </summary>
	void Awake () {
		dinoattack = Instantiate (attackprefab);
		dinoattack.gameObject.SetActive (false);
	}

	void Start () {
		source = GetComponent<AudioSource> ();
		fxpool = FindObjectOfType<FXPOOL> ();
		form = transform;
		sr = GetComponent<SpriteRenderer> ();
		X = form.position.x;
		Y = form.position.y;

		// The body renderer is used only for its sortingOrder; what is seen comes from the drawer
		// instance.
		sr.color = Global.invisible;

		shade = Instantiate (shadow);
		draw = Instantiate (drawer);
		drawsr = draw.GetComponent<SpriteRenderer> ();

		shadesr = shade.GetComponent<SpriteRenderer> ();

		// Sorting is -60 per world unit of y, so objects lower on screen draw on top; y = 2 gives
		// -120.
		sr.sortingOrder = (int)(form.position.y * -60);

		shade.transform.position = form.position;
		draw.transform.position = form.position;

		drawa = draw.GetComponent<Animator> ();
		// Speed 0 freezes playback, and Draw picks the exact frame with Play on each step.
		drawa.speed = 0;

		turok = FindObjectOfType<Turok> ();

		goattack = false;
		nextpos = TempV (0, 0);
	}

	/// <summary>
	/// Instantiate without a parent puts these at the scene root, so they do not go away with this
	/// object and are destroyed here.
	/// </summary>
	void OnDestroy() {
		Destroy (shade);
		Destroy (draw);
		if (dinoattack != null)
			Destroy (dinoattack.gameObject);
	}

	/// <summary>
	/// Advances the hit pose one frame every 5 calls and ends the hit after frame 5 wraps to 1. The
	/// move meanwhile is the knockback: with hitspeed 0.1 the steps are 0.1, 0.097, 0.094 and so on
	/// along hitv, until hitvel is at or below 0.01 and drops to 0.
	/// </summary>
	void Hit() {
		hitcount++;
		if (hitcount > 4) {
			hitcount = 0;
			hitframe++;
			if (hitframe > 5) {
				hitframe = 1;
				hit = false;
			}
		}
		movex = hitv.x * hitvel;
		movey = hitv.y * hitvel;
		if (hitvel > 0.01F) {
			hitvel -= 0.003F;
		} else {
			hitvel = 0;
		}
	}

	/// <summary>
	/// Steps the attack one frame every 5 calls. Frames 2 and 4 each reset the hitbox, play a swing
	/// sound and place it half a unit diagonally toward the facing quadrant, as pos 0, 2, 4 or 6
	/// with dir = pos / 2. After frame 4 the attack ends. If the Turok is still within Manhattan
	/// distance 1, the same call restarts it at frame 1 and re-aims at the Turok.
	/// </summary>
	void Attack() {
		attackcount++;
		if (attackcount > 4) {
			attackcount = 0;
			attackframe++;
			if (attackframe == 2 || attackframe == 4) {
				int pos = 0;
				dinoattack.gameObject.SetActive (true);
				dinoattack.Reset ();

				if (attackframe == 2)
					Global.PlaySound (source, sounds [2], 0.3f);
				else
					Global.PlaySound (source, sounds [3], 0.3f);
				
				if (up) {
					if (dir == 1) {
						pos = 6;
						dinoattack.SetPos (X + 0.5f, Y + 0.5f, pos);
					} else {
						pos = 4;
						dinoattack.SetPos (X - 0.5f, Y + 0.5f, pos);
					}

				} else {
					if (dir == 0) {
						pos = 2;
						dinoattack.SetPos( X - 0.5f, Y - 0.5f, pos);

					} else {
						pos = 0;
						dinoattack.SetPos (X + 0.5f, Y - 0.5f, pos);
					}

				}
				dinoattack.dir = pos / 2;
			}
			if (attackframe > 4) {
				attack = false;
			}
		}

		if (!attack && Mathf.Abs(turok.X-X) + Mathf.Abs(turok.Y-Y) < 1) {
			olddir = dir;
			oldup = up;
			attackwait = Random.Range (30, 200);
			attack = true;
			attackframe = 1;
			attackcount = 0;
			if (turok.Y > Y)
				up = true;
			else
				up = false;
			if (turok.X > X)
				dir = 1;
			else
				dir = 0;
		}

	}

	/// <summary>
	/// Per-step AI with priority hit, then attack, then chase while fight is set, else standing
	/// still. In chase, the previous step's move is reused. Because attackwait is set to 0 just
	/// before the test, the target is re-aimed at the Turok's position once turntime passes 14,
	/// which is every 15 chase steps.
	/// </summary>
	void WaittoAttack() {
		movex = 0;
		movey = 0;
			
		movespeed = 0.09F;
			
		if (hit)
			Hit ();
		else if (attack)
			Attack ();
		else if (fight) {
			turntime++;


				movex = lastmovex;
				movey = lastmovey;
				running = false;
				// running needs both axes non-zero; chase moves are always diagonal, so a zero
				// move counts as standing.
				if (movex != 0 && movey != 0) {
					running = true;
					walkcount++;
					if (walkcount > 4) {
						walkcount = 0;
						walkframe++;
						// Footstep sound on walk frames 2 and 5 of the 6-frame cycle.
						if (walkframe == 2 || walkframe == 5)
							Global.PlaySound (source, sounds [4], 0.3f);
						if (walkframe > 6)
							walkframe = 1;
					}
				} else {
					standcount++;
					if (standcount > 4) {
						standcount = 0;
						standframe++;
						if (standframe > 6)
							standframe = 1;
					}
				}
				if (Mathf.Abs (turok.X - X) + Mathf.Abs (turok.Y - Y) < 1) {
					olddir = dir;
					oldup = up;
					attackwait = Random.Range (30, 200);
					attack = true;
					attackframe = 1;
					attackcount = 0;
					if (turok.Y > Y)
						up = true;
					else
						up = false;
					if (turok.X > X)
						dir = 1;
					else
						dir = 0;
				}
				attackwait--;
				attackwait = 0;
				if (attackwait <= 0 && turntime > 14 || turntime > 30) {
					turntime = 0;
					if (attackwait <= 0) {
						nextpos.x = turok.X;
						nextpos.y = turok.Y;
					} else {
						

						Vector2 dirv;
						dirv.x = X - turok.X;
						dirv.y = Y - turok.Y;

						dirv.Normalize ();

						float newangle = Mathf.Atan (dirv.y / dirv.x);
						newangle += Random.Range (-10, 10);

						dirv.x = Mathf.Cos (newangle);
						dirv.y = Mathf.Sin (newangle);

						nextpos.x = turok.X + dirv.x * 5;
						nextpos.y = turok.Y + dirv.y * 5;
					}
					// Within Manhattan distance 1 of the target no move is made, and an attack
					// starts instead.
					if (Mathf.Abs (nextpos.x - X) + Mathf.Abs (nextpos.y - Y) < 1) {

						if (attackwait <= 0) {
							attackwait = Random.Range (30, 200);
							attack = true;
							attackframe = 1;
							attackcount = 0;
							olddir = dir;
							oldup = up;
							if (turok.Y > Y)
								up = true;
							else
								up = false;
							if (turok.X > X)
								dir = 0;
							else
								dir = 1;
						}

					} else {
						// The normalized direction only chooses a quadrant. The move is snapped to
						// ±0.5 per axis and then scaled by movespeed, giving 0.045 per axis; a
						// target up and to the left yields (-0.045, 0.045). An axis of exactly 0
						// is treated as negative.
						float nx = nextpos.x - X;
						float ny = nextpos.y - Y;

						Vector2 nextv = TempV (nx, ny);					
						nextv.Normalize ();

						movex = nextv.x * movespeed;
						movey = nextv.y * movespeed;

						if (movex > 0) {
							if (movey > 0) {
								movex = 0.5f;
								movey = 0.5f;
							} else {
								movey = -0.5f;
								movex = 0.5f;
							}
						} else {
							if (movey > 0) {
								movex = -0.5f;
								movey = 0.5f;
							} else {
								movey = -0.5f;
								movex = -0.5f;
							}
						}
							

						movex = movex * movespeed;
						movey = movey * movespeed; 

					}
					//direction
					olddir = dir;
					oldup = up;
					// Facing changes only when the move is diagonal, so a zero move keeps the last
					// facing.
					if (movex != 0 && movey != 0) {
						
						if (movex > 0) {
							dir = 1;
							if (movey > 0) {
								up = true;
							} else {
								up = false;
							}
							
						} else {
							dir = 0;
							if (movey > 0) {
								up = true;
							} else {
								up = false;
							}
						}
					}
				}
		} else if (!fight) {
			movex = 0;
			movey = 0;
		}
		lastmovex = movex;
		lastmovey = movey;
		// Outside hit or death, vertical speed is scaled by 0.625, so a chase step covers 0.045
		// horizontally and about 0.028 vertically.
		if (hit || dead) {
			MoveX (movex);
			MoveY (movey);

		} else {
			MoveX (movex);
			MoveY (movey * 0.625f);
		}


	}

	void FixedUpdate () {
		if (!Global.gamepaused) {

			// While stunned the AI step is skipped, but Draw still runs and shows the block pose.
			if (stunned > 0 && !hit)
				stunned--;
			else {


				// Hysteresis: fight turns on under distance 6 and off above 9, so between them the
				// previous mode holds.
				if (fight == false) {
					if (Mathf.Abs (X - turok.X) + Mathf.Abs (Y - turok.Y) < 6)
						fight = true;
				}
				if (fight == true) {
					if (Mathf.Abs (X - turok.X) + Mathf.Abs (Y - turok.Y) > 9)
						fight = false;
				}

				WaittoAttack ();
			}
			Draw();
		}

	}

	void Draw() {
		if (hittime > 0) {
			if (hittime> 1)
				drawsr.color = Color.red;
			else 
				drawsr.color = Color.white;
			hittime--;
		}
		// flipX is false when facing right and down or left and up, and true for the other two
		// quadrants.
		if ((dir == 1 && !up) || (up == true && dir == 0))
			drawsr.flipX = false;
		else
			drawsr.flipX = true;
		// Each branch scrubs one clip by frame; walkframe 3, for example, plays the walk clip at
		// time 3/7.
		if (hit) {
			if (up)
				drawa.Play ("palepeoplehitback", 0, hitframe/6);
			else
				drawa.Play ("palepeoplehit", 0, hitframe / 3);
		} else if (attack) {
			if (up)
				drawa.Play ("palepeopleattackback", 0, attackframe / 5f);
			else
				drawa.Play ("palepeopleattack", 0, attackframe / 5f);
		} else if (stunned > 0) {
			if (up)
				drawa.Play ("palepeopleblock", 0, 2f/3f);
			else
				drawa.Play ("palepeopleblock", 0, 1f/3f);
		} else if (running) {
			if (up)
				drawa.Play ("palepeoplewalkback", 0, walkframe / 7);
			else
				drawa.Play ("palepeoplewalk", 0, walkframe / 7);
		} else {
			if (up)
				drawa.Play ("palepeoplestandback", 0, standframe / 7);
			else
				drawa.Play ("palepeoplestand", 0, standframe / 7);
		}
		
		// The drawer copies the body's order, and the shadow sits 10 below it so it stays
		// underneath.
		drawsr.sortingOrder = sr.sortingOrder;
		shadesr.sortingOrder = sr.sortingOrder - 10;
	}

	void MoveX(float x) {
		form.position = TPos (form.position.x + x, form.position.y, form.position.z);
		X = form.position.x;
	}
	/// <summary>
	/// Only MoveY updates sorting and moves the drawer and shadow; WaittoAttack always calls MoveX
	/// first, so both axes reach them.
	/// </summary>
	void MoveY(float y) {
		form.position = TPos (form.position.x, form.position.y + y, form.position.z);
		sr.sortingOrder = (int)(form.position.y * -60);
		Y = form.position.y;
		shade.transform.position = form.position;
		draw.transform.position = form.position;
	}

	/// <summary>
	/// Stays at 15 while overlapping a Light-tagged trigger and counts down once the overlap ends.
	/// </summary>
	private void OnTriggerStay2D(Collider2D collision) {
		if (collision.gameObject.tag == "Light")
			stunned = 15;
	}

	/// <summary>
	/// Ignored while dead or already in a hit. The incoming direction index 0-7 sets facing and
	/// knockback; for example, index 3 leaves up unchanged, sets dir to 1 and gives hitv (-1, 0).
	/// </summary>
	private void OnTriggerEnter2D(Collider2D collision) {
		if (!dead) {
			if (!hit) {
			if (collision.gameObject.tag == "TurokAttack") {
				TurokAttack ta = collision.gameObject.GetComponent<TurokAttack> ();
				// Only an attack whose hit flag is still clear takes effect; it spawns slash
				// effects, shakes the camera and reports the charge to the Turok.
				if (!ta.hit) {
					fxpool.Slashfx (ta.charge, X, Y + 1, sr.sortingOrder + 1);
					turok.shakecamera = 5;
					hit = true;
					turok.HitEnemy (ta.charge);

					Global.PlaySound (source, sounds[0], 0.3f);


					int i = ta.dir;

					if (i >= 4 && i <= 6)
						up = false;
					else if (i >= 0 && i <= 2)
						up = true;

					if (i == 0 || i > 5)
						dir = 0;
					else if (i >= 2 && i <= 4)
						dir = 1;

					if (i == 0)
						hitv = TempV (0.5f, -0.5f);
					else if (i == 1)
						hitv = TempV (0, -1F);
					else if (i == 2)
						hitv = TempV (-0.5f, -0.5f);
					else if (i == 3)
						hitv = TempV (-1F, 0);
					else if (i == 4)
						hitv = TempV (-0.5f, 0.5f);
					else if (i == 5)
						hitv = TempV (0F, 1F);
					else if (i == 6)
						hitv = TempV (0.5f, 0.5f);
					else if (i == 7)
						hitv = TempV (1F, 0);

					hitvel = hitspeed;
				}
			} else if (collision.gameObject.tag == "Arrow") {
					Arrow arr = collision.gameObject.GetComponent<Arrow> ();
					// The arrow's destroy and hit flags are set here, so the same arrow passes
					// this check only once.
					if (!arr.destroy && !arr.hit) {
						goattack = true;
						hit = true;
						arr.destroy = true;
						arr.hitenemy = true;
						arr.hit = true;
						if (hp <= 0)
							dead = true;

						Global.PlaySound (source, sounds[0], 0.3f);

						int i = arr.direction;

						if (i >= 4 && i <= 6)
							up = false;
						else if (i >= 0 && i <= 2)
							up = true;

						if (i == 0 || i > 5)
							dir = 0;
						else if (i >= 2 && i <= 4)
							dir = 1;

						if (i == 0)
							hitv = TempV (0.5f, -0.5f);
						else if (i == 1)
							hitv = TempV (0, -1F);
						else if (i == 2)
							hitv = TempV (-0.5f, -0.5f);
						else if (i == 3)
							hitv = TempV (-1F, 0);
						else if (i == 4)
							hitv = TempV (-0.5f, 0.5f);
						else if (i == 5)
							hitv = TempV (0F, 1F);
						else if (i == 6)
							hitv = TempV (0.5f, 0.5f);
						else if (i == 7)
							hitv = TempV (1F, 0);

						hitvel = hitspeed;
					}
			} else if (collision.gameObject.tag == "Turok") {
					// Touching the Turok body while not stunned sets its hp to 0 and calls getHit.
					if (stunned <= 0) {
						turok.hp = 0;
						turok.getHit (-1, 0.1F);
					}
				}
			}
		}
	}
}
