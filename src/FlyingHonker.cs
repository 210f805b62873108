/*
 * Drives an airborne enemy as a state machine stepped each physics tick. It waits until the player
 * is within a Manhattan distance of 21. Then it flies high along one of four diagonals, winds up,
 * dives to ground height, makes a low pass that can hit, climbs back and flies off. Once 30 away
 * it turns around or returns home. Its own sprite is invisible: a spawned shadow follows the
 * ground position, and a drawer object is drawn flyheight units above it. All movement goes
 * through MoveX, MoveY or SetXY, which keep the cached X and Y and the sort order in step.
 */
using UnityEngine;

public class FlyingHonker : MonoBehaviour {

	Transform  form;
	Animator anim;
	SpriteRenderer sr;
	bool fighting;
	public bool gobacktostart;
	int hp = 30;
	public int dir = 1;
	/// <summary>
	/// Phase flags; only one of flyinghigh, abouttodive, diving, flylow and flyup drives a tick, in
	/// that priority, with dead checked first.
	/// </summary>
	bool flyinghigh = true;
	/// <summary>
	/// Height of the drawn sprite above the ground position: 4 while cruising, 0 on the low pass,
	/// below 0 while falling dead. Hits only register at 0.
	/// </summary>
	float flyheight = 4;
	float highspeed = 0.35f, lowspeed = 0.35f, divespeed = 0.3f, correctionspeed = 0.1f;
	/// <summary>
	/// Screen-space scaling applied to every velocity and correction step.
	/// </summary>
	float yratio = 0.375f, xratio = 0.625f;
	Vector2 startpos;

	float framenum = 1;

	public GameObject shadow;
	public GameObject drawer;
	Turok turok;

	GameObject shade, draw;
	SpriteRenderer shadesr, drawsr;

	float X,Y;

	public bool dead;
	int hittime;
	bool leaving;
	float xvel, yvel;
	bool abouttodive, diving;
	int count;
	bool flylow, flyup;
	int flyupframe;
	int lowtime, flyupwait;
	FXPOOL fxpool;

	int deadcount;
	float deadframe = 1;
	float deadspeed = 0.2f;
	float deadvel = 0.4f;
	bool slowdown;
	bool remove;
	Color drawcolor;
	/// <summary>
	/// Ticks left before steering is checked again; set to 60 whenever the path is already lined
	/// up.
	/// </summary>
	int nocorrect;
	/// <summary>
	/// Per-tick slow-down of each velocity component during the climb.
	/// </summary>
	float slows = 0.02f;
	bool poisoned;

	public AudioClip[] sounds;
	AudioSource source;

	PolygonCollider2D[] collideshapes;

	Animator drawa;

	Vector3 tpos;
	Vector3 TPos(float x, float y, float z){
		tpos.x = x;
		tpos.y = y;
		tpos.z = z;
		return tpos;
	}

	int attackdamage;
	Vector2 tempv;
	Vector2 TempV(float x, float y){
		tempv.x = x;
		tempv.y = y;
		return tempv;
	}

	/// <summary>
	/// Levels 1 to 3 cut hp to 1 and set speeds and contact damage. Any other level keeps the
	/// defaults of 30 hp and an attackdamage of 0.
	/// </summary>
	void Difficulty(){
		if (Global.difficultylevel == 1) {
			hp = 1;
			lowspeed = 0.3f;
			attackdamage = 0;
		} else if (Global.difficultylevel == 2) {
			hp = 1;
			lowspeed = 0.35f;
			attackdamage = 1;
		} else if (Global.difficultylevel == 3) {
			hp = 1;
			highspeed = 0.38f;
			attackdamage = 2;
			lowspeed = 0.4f;
		}
	}

	void Start () {
		source = GetComponent<AudioSource> ();
		collideshapes = GetComponents<PolygonCollider2D> ();
		fxpool = FindObjectOfType<FXPOOL> ();
		form = transform;
		sr = GetComponent<SpriteRenderer> ();
		drawcolor = sr.color;
		X = form.position.x;
		Y = form.position.y;
		// The physics object's own sprite is hidden; it only supplies position and sort order for
		// the drawer and shadow.
		sr.color = Global.invisible;
		shade = Instantiate (shadow);
		shadesr = shade.GetComponent<SpriteRenderer> ();
		draw = Instantiate (drawer);
		drawsr = draw.GetComponent<SpriteRenderer> ();
		// Lower on screen sorts in front: for example, y = 2 gives order -120 and y = -1 gives 60.
		sr.sortingOrder = (int) (form.position.y * -60);
		shade.transform.position = form.position;
		draw.transform.position = form.position;
		drawa = draw.GetComponent<Animator> ();
		// Frozen animators let Draw pick exact frames by normalized time.
		drawa.speed = 0;

		turok = FindObjectOfType<Turok> ();

		startpos = TempV (transform.position.x, transform.position.y);

		GetComponent<Animator> ().speed = 0;

		drawsr.color = drawcolor;
		Difficulty ();
	}

	void OnDestroy(){
		Destroy (shade);
		Destroy (draw);
	}

	/// <summary>
	/// Shape 0 is never touched here. Of the rest, only the one at index dir + 1 is enabled, and
	/// only during the low pass before it slows; dir 2, for example, uses shape 3.
	/// </summary>
	void RefreshCollide(){
		for (int i = 1; i < collideshapes.Length; i++){
			if (flylow && !slowdown) {
				if (i == dir + 1) {
					collideshapes [i].enabled = true;
				} else {
					collideshapes [i].enabled = false;
				}
			} else {
				collideshapes [i].enabled = false;
			}
		}
	}

	void FixedUpdate () {
		if (!Global.gamepaused) {
			if (fighting) {
				if (dead) {
					// Death arc: the height rises by deadvel while deadvel drops 0.03 a tick.
					// Starting at 0.4, it climbs for about 13 ticks, then falls, and the enemy is
					// removed once below -10.
					flyheight += deadvel;
					deadvel -= 0.03f;
					if (flyheight < -10) {
						remove = true;
					}
					deadcount ++;
					if (deadcount > 4) {
						deadcount = 0;
						deadframe ++;
						if (deadframe > 4) {
							deadframe = 1;
						}
					}
					// While dead it drifts along a diagonal picked by dir, reversed if it had
					// already started slowing on its low pass.
					if (dir == 0) {
						if (slowdown) {
							xvel = deadspeed;
							yvel = -deadspeed * xratio;
						} else {
							xvel = -deadspeed;
							yvel = deadspeed * xratio;
						}
					} else if (dir == 1) {
						if (slowdown) {
							xvel = -deadspeed;
							yvel = -deadspeed * xratio;
						} else {
							xvel = deadspeed;
							yvel = deadspeed * xratio;
						}
					} else if (dir == 2) {
						if (slowdown) {
							xvel = -deadspeed;
							yvel = deadspeed * xratio;
						} else {
							xvel = deadspeed;
							yvel = -deadspeed * xratio;
						}
					}  else if (dir == 3) {
						if (slowdown) {
							xvel = deadspeed;
							yvel = deadspeed * xratio;
						} else {
							xvel = -deadspeed;
							yvel = -deadspeed * xratio;
						}
					}

				} else if (flyinghigh) {
					// Diagonal per dir: 0 is +x -y, 1 is -x -y, 2 is -x +y, 3 is +x +y.
					if (dir == 0) {
						xvel = highspeed;
						yvel = -highspeed;
					} else if (dir == 1) {
						xvel = -highspeed;
						yvel = -highspeed;
					} else if (dir == 2) {
						xvel = -highspeed;
						yvel = highspeed;
					} else if (dir == 3) {
						xvel = highspeed;
						yvel = highspeed;
					}
					framenum = 1;
					// Steers onto the diagonal line through the player that matches its heading.
					// If more than 0.5 off, it nudges sideways and shows bank frame 2 or 3.
					// Example: with the player at (0,0) and X = 10, the dir 0/2 line is at Y =
					// -6.25, so Y = -5 is 1.25 above and gets nudged down. Once within the band,
					// steering pauses for 60 ticks.
					if (nocorrect <= 0) {
						bool correct = true;
						if (dir == 0 || dir == 2) {
							if (Y - 0.5f > turok.Y - (X - turok.X) * xratio) {
								MoveX (-correctionspeed * xratio);
								MoveY (-correctionspeed * yratio);
								framenum = 2;
								correct = false;
							} else if (Y + 0.5f < turok.Y - (X - turok.X) * xratio) {
								MoveX (correctionspeed * xratio);
								MoveY (correctionspeed * yratio);
								framenum = 3;
								correct = false;
							}
						} else {
							if (Y - 0.5f > turok.Y + (X - turok.X) * xratio) {
								MoveX (correctionspeed * xratio);
								MoveY (-correctionspeed * yratio);
								framenum = 2;
								correct = false;
							} else if (Y + 0.5f < turok.Y + (X - turok.X) * xratio) {
								MoveX (-correctionspeed * xratio);
								MoveY (correctionspeed * yratio);
								framenum = 3;
								correct = false;
							}
						}
						if (correct) {
							nocorrect = 60;
						}
					} else {
						nocorrect--;
					}
					flyheight = 4;
					if (!leaving) {
						// Starts the wind-up when within Manhattan distance 13, or once it has
						// crossed the opposite diagonal through the player, meaning it is passing
						// level with them.
						if (Mathf.Abs (X - turok.X) + Mathf.Abs (Y - turok.Y) < 13) {
							flyinghigh = false;
							abouttodive = true;
							framenum = 4;
						} else if (dir == 0) {
							if (Y < turok.Y + (X - turok.X) * xratio) {
								flyinghigh = false;
								abouttodive = true;
								framenum = 4;
							}
						} else if (dir == 2) {
							if (Y > turok.Y + (X - turok.X) * xratio) {
								flyinghigh = false;
								abouttodive = true;
								framenum = 4;
							}
						} else if (dir == 1) {
							if (Y < turok.Y - (X - turok.X) * xratio) {
								flyinghigh = false;
								abouttodive = true;
								framenum = 4;
							}
						}else if (dir == 3) {
							if (Y > turok.Y - (X - turok.X) * xratio) {
								flyinghigh = false;
								abouttodive = true;
								framenum = 4;
							}
						}
					} else {
						// Once more than 30 away after an attack, it either goes home and stops
						// fighting (if an area asked it to) or reverses heading, 0 and 2 swapping,
						// 1 and 3 swapping.
						if (Mathf.Abs (X - turok.X) + Mathf.Abs (Y - turok.Y) > 30) {
							leaving = false;
							if (gobacktostart) {
								fighting = false;
								gobacktostart = false;
								SetXY (startpos.x, startpos.y);
							} else {
								if (dir == 0) {
									dir = 2;
								} else if (dir == 1) {
									dir = 3;
								} else if (dir == 2) {
									dir = 0;
								} else {
									dir = 1;
								}
							}
						}
					}
				} else if (abouttodive) {
					count ++;
					// Holds frame 4 for 6 ticks, then advances to 5 and dives.
					if (count > 5) {
						framenum ++;
						count = 0;
						diving = true;
						Global.PlaySound (source, sounds [4], 0.4f);
						abouttodive = false;
					}
				} else if (diving) {
					if (dir == 0) {
						xvel = highspeed/2;
						yvel = -highspeed/2;
					} else if (dir == 1) {
						xvel = -highspeed/2;
						yvel = -highspeed/2;
					} else if (dir == 2) {
						xvel = -highspeed/2;
						yvel = highspeed/2;
					}  else if (dir == 3) {
						xvel = highspeed/2;
						yvel = highspeed/2;
					}
					// Drops 0.3 a tick at half speed, so from 4 it reaches the ground in 14 ticks.
					flyheight -= divespeed;
					if (flyheight <= 0) {
						flyheight = 0;
						flylow = true;
						diving = false;
						lowtime = 0;
					}
				} else if (flylow) {
					framenum = 1;
					// slowdown is re-evaluated every tick of the low pass; it becomes true once
					// the enemy has crossed the diagonal through the player, which ends the pass.
					slowdown = false;
					if (dir == 0) {
						xvel = lowspeed;
						yvel = -lowspeed;
						if (nocorrect <= 0) {
							bool correct = true;
							if (Y - 0.5f > turok.Y - (X - turok.X) * xratio) {
								MoveX (-correctionspeed * xratio);
								MoveY (-correctionspeed * xratio);
								framenum = 2;
								correct = false;
							} else if (Y + 0.5f < turok.Y - (X - turok.X) * xratio) {
								MoveX (correctionspeed * xratio);
								MoveY (correctionspeed * xratio);
								framenum = 3;
								correct = false;
							}
							if (correct) {
								nocorrect = 60;
							}
						} else {
							nocorrect--;
						}
						if (Y < turok.Y + (X - turok.X) * xratio) {
							slowdown = true;
						}
					} else if (dir == 1) {
						xvel = -lowspeed;
						yvel = -lowspeed;
						if (nocorrect <= 0) {
							bool correct = true;
							if (Y - 0.5f > turok.Y + (X - turok.X) * xratio) {
								MoveX (correctionspeed * xratio);
								MoveY (-correctionspeed * xratio);
								framenum = 2;
								correct = false;
							} else if (Y + 0.5f < turok.Y + (X - turok.X) * xratio) {
								MoveX (-correctionspeed * xratio);
								MoveY (correctionspeed * xratio);
								framenum = 3;
								correct = false;
							}
							if (correct) {
								nocorrect = 60;
							}
						} else {
							nocorrect--;
						}
						if (Y < turok.Y - (X - turok.X) * xratio) {
							slowdown = true;
						}
					} else if (dir == 2) {
						xvel = -lowspeed;
						yvel = lowspeed;
						if (nocorrect <= 0) {
							bool correct = true;
							if (Y - 0.5f > turok.Y - (X - turok.X) * xratio) {
								MoveX (-correctionspeed * xratio);
								MoveY (-correctionspeed * xratio);
								framenum = 2;
								correct = false;
							} else if (Y + 0.5f < turok.Y - (X - turok.X) * xratio) {
								MoveX (correctionspeed * xratio);
								MoveY (correctionspeed * xratio);
								framenum = 3;
								correct = false;
							}
							if (correct) {
								nocorrect = 60;
							}
						} else {
							nocorrect--;
						}
						if (Y > turok.Y + (X - turok.X) * xratio) {
							slowdown = true;
						}
					} else if (dir == 3) {
						xvel = lowspeed;
						yvel = lowspeed;
						if (nocorrect <= 0) {
							bool correct = true;
							if (Y - 0.5f > turok.Y + (X - turok.X) * xratio) {
								MoveX (correctionspeed * xratio);
								MoveY (-correctionspeed * xratio);
								framenum = 2;
								correct = false;
							} else if (Y + 0.5f < turok.Y + (X - turok.X) * xratio) {
								MoveX (-correctionspeed * xratio);
								MoveY (correctionspeed * xratio);
								framenum = 3;
								correct = false;
							}
							if (correct) {
								nocorrect = 60;
							}
						} else {
							nocorrect--;
						}
						if (Y > turok.Y - (X - turok.X) * xratio) {
							slowdown = true;
						}
					}
					lowtime ++;
					if (slowdown) {
						flyup = true;
						flyupwait = 0;
						flylow = false;
						framenum = 6;
					}
				} else if (flyup) {
					count ++;
					// Wing frames 6 to 10 advance every 5 ticks; each wrap plays the flap sound.
					if (count > 4) {
						count = 0;
						flyupframe ++;
						if (flyupframe > 4) {
							flyupframe = 0;
							Global.PlaySound (source, sounds [1], 0.1f);
						}
					}
					framenum = 6 + flyupframe;

					// Each component shrinks by 0.02 a tick toward zero. At 0.35 that takes about
					// 18 ticks. Then it waits 50 ticks and climbs 0.1 a tick, 40 ticks back to 4,
					// before leaving.
					if (xvel != 0 || yvel != 0) {
						if (xvel > slows) {
							xvel -= slows;
						} else if (xvel < -slows) {
							xvel += slows;
						} else {
							xvel = 0;
						}
						if (yvel > slows) {
							yvel -= slows;
						} else if (yvel < -slows) {
							yvel += slows;
						} else {
							yvel = 0;
						}
					} else {
						if (flyupwait < 50) {
							flyupwait++;
						} else {
							flyheight += 0.1f;
							if (flyheight > 4) {
								flyheight = 4;
								count = 0;
								leaving = true;
								flyinghigh = true;
							}
						}
					}
				}
				// Phases only set velocity; movement, colliders and drawing all happen here, once
				// per tick.
				MoveX (xvel * xratio);
				MoveY (yvel * yratio);
				RefreshCollide ();
				Draw ();
			} else {
				// Idle until the player comes within 21. Clearing gobacktostart here means an
				// earlier area request does not send it home mid-fight.
				if (Mathf.Abs (X - turok.X) + Mathf.Abs (Y - turok.Y) < 21) {
					fighting = true;
					gobacktostart = false;
				}
			}
			if (remove) {
				draw.gameObject.SetActive (false);
				shade.gameObject.SetActive (false);
				gameObject.SetActive (false);
			}
		}
	}
	void Draw () {
		// With hittime 5, ticks at 4 down to 1 are tinted, and the tick reaching 0 restores the
		// colour and clears poisoned.
		if (hittime > 0) {
			hittime--;
			if (hittime > 0) {
				if (poisoned) {
					drawsr.color = Color.cyan;
				} else {
					drawsr.color = Color.red;
				}
			} else {
				poisoned = false;
				drawsr.color = drawcolor;
			}
		}
		if (dir == 1 || dir == 3) {
			drawsr.flipX = true;
		} else {
			drawsr.flipX = false;
		}

		if (dead) {
			if (dir >= 2) {
				drawa.Play ("flyinghonkerdeathback", 0, deadframe / 5);
			} else {
				drawa.Play ("flyinghonkerdeathback", 0, deadframe / 5);
			}
		} else {
			if (dir >= 2) {
				// Picks a frame from an 11-part strip: framenum 6 plays at 6/11 ≈ 0.55.
				drawa.Play ("flyinghonkerattackback", 0, framenum / 11);
			} else {
				drawa.Play ("flyinghonkerattack", 0, framenum / 11);
			}
		}
		// The shadow sits at the ground position, 10 orders behind. The drawer is lifted by
		// flyheight but keeps the ground sort order.
		shadesr.sortingOrder = sr.sortingOrder - 10;
		shade.transform.position = form.position;
		draw.transform.position = TPos(form.position.x, form.position.y + flyheight, form.position.z);
		drawsr.sortingOrder = sr.sortingOrder;
	}
	void MoveX(float x){
		form.position = TPos(form.position.x + x, form.position.y, form.position.z);
		X = form.position.x;
	}
	void MoveY(float y){
		form.position = TPos (form.position.x , form.position.y + y, form.position.z);
		sr.sortingOrder = (int) (form.position.y * -60);
		Y = form.position.y;
	}
	void SetXY(float x, float y){
		form.position = TPos (x , y, form.position.z);
		X = form.position.x;
		sr.sortingOrder = (int) (form.position.y * -60);
		Y = form.position.y;
	}

	void OnCollisionEnter2D(Collision2D collision) {
		// Body contact hurts only at ground height and while moving faster than 0.1 in combined
		// speed.
		if (flyheight == 0 && (Mathf.Abs (xvel) + Mathf.Abs (yvel) > 0.1f) 
			&& collision.gameObject.tag == "Turok") {
			Turok tur = collision.gameObject.GetComponent<Turok> ();
			tur.getHit (dir, 0.1f);
		}
	}


	void OnTriggerEnter2D(Collider2D collision) {
		// Hits count only while alive and at ground height, so it cannot be hurt while flying
		// high.
		if (!dead && flyheight == 0) {
			if (collision.gameObject.tag == "TurokAttack") {
				TurokAttack hit = collision.gameObject.GetComponent<TurokAttack> ();
				if (!hit.hit) {
					fxpool.Slashfx (hit.charge, X, Y + 1, sr.sortingOrder + 1);
					hittime = 5;
					hp -= hit.charge;
					turok.HitEnemy (hit.charge);
					turok.shakecamera = 5;
					if (hp <= 0) {
						hp = 0;
						dead = true;
						gameObject.tag = "Untagged";
						shadesr.color = Global.invisible;
						Global.PlaySound (source, sounds [0], 0.4f);
					} else {
						Global.PlaySound (source, sounds [2], 0.4f);
					}
				}
			} else if (collision.gameObject.tag == "Arrow") {
				Arrow hit = collision.gameObject.GetComponent<Arrow> ();
				// Flagging the arrow hit and destroyed keeps it from counting twice.
				if (!hit.destroy && !hit.hit) {
					hit.hit = true;
					hit.hitenemy = true;
					hittime = 5;
					turok.HitEnemy (hit.strength / 2);
					hit.destroy = true;
					// A poison arrow first sets hp to 1, so any strength of 1 or more kills.
					if (hit.poison) {
						hp = 1;
					}
					hp -= hit.strength;
					if (hit.poison) {
						poisoned = true;
					}
					if (hp <= 0) {
						hp = 0;
						dead = true;
						gameObject.tag = "Untagged";
						shadesr.color = Global.invisible;
						Global.PlaySound (source, sounds [0], 0.4f);
					} else {
						Global.PlaySound (source, sounds [3], 0.4f);
					}
				}
			} else if (collision.gameObject.tag == "Turok") {
				if (Mathf.Abs (xvel) + Mathf.Abs (yvel) > 0.1f) {
					Turok hurt = collision.gameObject.GetComponent<Turok> ();
					// Skipped while the player is already recovering or is off the ground.
					if (hurt.hittime <= 0 && hurt.Jumpheight() < 0.1f) {
						hurt.getHit (dir, 0.1f);
						hurt.hp -= attackdamage * 10;
					}
				}
			} else if (collision.gameObject.tag == "Andar") {
				if (Mathf.Abs (xvel) + Mathf.Abs (yvel) > 0.1f) {
					Andar andar = collision.gameObject.GetComponent<Andar> ();
					andar.GetHit (dir); 
				}
			}
		}
		// A dead enemy falling below ground over a "Behind" object moves to the Ground layer. The
		// Stay handler covers overlaps that began earlier.
		if (dead && flyheight < 0 && collision.gameObject.tag == "Behind") {
			drawsr.sortingLayerName = "Ground";
		}
	}

	void OnTriggerStay2D(Collider2D collision) {
		if (dead && flyheight < 0 && collision.gameObject.tag == "Behind") {
			drawsr.sortingLayerName = "Ground";
		}
	}
}
