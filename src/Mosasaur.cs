/*
 * Drives a sea enemy that hides underwater, surfaces at one of four diagonal offsets around the
 * raft, swims at it and bites. Its state lives in boolean flags that FixedUpdate advances once per
 * physics tick. The object's own sprite is made invisible, and a separately instantiated drawer
 * object shows it instead. That drawer's Animator is frozen, and each tick a frame index
 * (framenum) is picked from state and direction and shown by seeking the clip to it. MoveX, MoveY
 * and SetXY keep the cached X and Y, the sort order and the drawer position in step with the
 * transform. The trigger and collision handlers set the hit state that FixedUpdate then plays out.
 */
using UnityEngine;

public class Mosasaur : MonoBehaviour {
	protected Transform form;
	protected Animator anim;
	protected SpriteRenderer sr;
	public GameObject drawer;
	public DinoAttack attackprefab;
	protected Turok turok;
	Raft raft;
	protected GameObject draw;
	SpriteRenderer drawsr;
	protected float framenum;
	protected float X;
	protected float Y;
	float movespeed = 0.1f;
	float yratio = 0.625f;
	bool flip;
	int hp = 10;
	bool swimming;
	int belowtime;
	bool below;
	int swimcount;
	int swimframe;
	bool attacking;
	int attackcount;
	int attackframe;
	/// <summary>
	/// Facing is 0, 2, 4 or 6 and is fixed when surfacing; each value pairs an x and a y sign used
	/// for movement, attack spawn offset and sprite flip.
	/// </summary>
	int dir;
	bool hit;
	bool gotoraft;
	int hittime;
	/// <summary>
	/// 0 means no override; 1 or 2 shows an attack-clip frame while still swimming near the raft.
	/// </summary>
	int openmouth;
	public bool dead;
	Animator drawa;
	public RuntimeAnimatorController[] animations;
 void Awake() {
		form = transform;
		sr = GetComponent<SpriteRenderer>();
		X = form.position.x;
		Y = form.position.y;
		sr.color = Global.invisible;
		draw = Instantiate(drawer);
		drawsr = draw.GetComponent<SpriteRenderer>();
	// Sorting order falls as y rises, so lower objects draw in front; y = 2 gives -120.
	sr.sortingOrder = (int)((form.position.y) * -60);
		draw.transform.position = form.position;
	drawa = draw.GetComponent<Animator>();
	// Speed zero freezes the Animator, so the Play calls in FixedUpdate act as frame selectors
	// rather than running clips.
	drawa.speed = 0;
		turok = FindObjectOfType<Turok>();
		raft = FindObjectOfType<Raft>();
		below = true;
		drawsr.color = Global.invisible;
	
	}
	void FixedUpdate() {
		if (below) {
			// A dead mosasaur's timer never advances, so once it dives it stays below and hidden.
			if (!dead) {
				belowtime++;
			}
			// Resurfaces 101 ticks after diving. swimframe starts at 8, so the count passes 14
			// (start of the approach) and never hits 7 (dive).
			if (belowtime > 100) {
				belowtime = 0;
				below = false;
				swimframe = 8;
				swimming = true;
				// Each spawn point is 10 units in x and 6.25 in y from the raft, with dir chosen
				// to head back toward it; e.g. tt = 0 places it at raft.X + 10 below the raft, and
				// dir 4 moves it -x, +y.
				int tt = Random.Range(0,4);
				if (tt == 0) {
					SetXY(raft.X + 10, raft.Y - 10 * yratio);
					dir = 4;
				}
				else if (tt == 1) {
					SetXY(raft.X - 10, raft.Y - 10 * yratio);
					dir = 6;
				}
				else if (tt == 2) {
					SetXY(raft.X - 10, raft.Y + 10 * yratio);
					dir = 0;
				}
				else if (tt == 3) {
					SetXY(raft.X + 10, raft.Y + 10 * yratio);
					dir = 2;
				}
				drawsr.color = Color.white;
			}
		}
		if (hit) {
			hittime++;
			// The hit lasts 21 ticks and then turns into a swim from frame 0, which reaches
			// swimframe 7 and dives.
			if (hittime > 20) {
				hittime = 0;
				hit = false;
				swimming = true;
				attacking = false;
				swimframe = 0;
				swimcount = 0;
				openmouth = 0;
			}
			if (dir == 0) {
				flip = true;
				framenum = 1;
			}
			else if (dir == 2) {
				flip = false;
				framenum = 1;
			}
			else if (dir == 4) {
				flip = true;
				framenum = 2;
			}
			else if (dir == 6) {
				flip = false;
				framenum = 2;
			}
			// Runs on the tick the hit ends, so the frame matches the swim clip chosen further
			// down.
			if (swimming) {
				if (dir == 0) {
					flip = true;
					framenum = 1 + swimframe;
				}
				else if (dir == 2) {
					flip = false;
					framenum = 1 + swimframe;
				}
				else if (dir == 4) {
					flip = true;
					framenum = 17 + swimframe;
				}
				else if (dir == 6) {
					flip = false;
					framenum = 17 + swimframe;
				}
			}
		}
		else if (attacking) {
			swimming = false;
			attackcount++;
			// attackframe advances every 13 ticks and wraps from 3 back to 0, so one DinoAttack
			// spawns per 52-tick cycle, on each step to frame 1.
			if (attackcount > 12) {
				attackcount = 0;
				attackframe++;
				if (attackframe == 1) {
					DinoAttack da = Instantiate(attackprefab);
					if (dir == 0) {
						
							// The attack appears 0.5 ahead along the facing direction, with the y
							// offset scaled by yratio.
							da.SetPos(X+0.5f, Y-0.5f*yratio, 0);
					}
					else if (dir == 2) {
						
							da.SetPos(X-0.5f, Y-0.5f*yratio, 0);
					}
					else if (dir == 4) {
						
							da.SetPos(X-0.5f, Y+0.5f*yratio, 0);
					}
					else if (dir == 6) {
						
							da.SetPos(X+0.5f, Y+0.5f*yratio, 0);
					}
				}
				
				if (attackframe >= 4) {
					attackframe = 0;
				}
			}
			if (dir == 0) {
				flip = true;
				framenum = 1 + attackframe;
			}
			else if (dir == 2) {
				flip = false;
				framenum = 1 + attackframe;
			}
			else if (dir == 4) {
				flip = true;
				framenum = 5 + attackframe;
			}
			else if (dir == 6) {
				flip = false;
				framenum = 5 + attackframe;
			}
		}
		else if (swimming) {
			// Each tick moves 0.1 in x and 0.0625 in y, cutting the Manhattan distance by 0.1625
			// toward a still raft; from the 16.25 start it is under 9.3 after 43 ticks and under 4
			// after 76.
			if (gotoraft) {
				if (dir == 0){
					// MoveX does not move the drawer; MoveY, called right after, syncs it, so this
					// order must be kept.
					MoveX(movespeed);
					MoveY(0-movespeed*yratio);
				}
				else if (dir == 2){
					MoveX(0-movespeed);
					MoveY(0-movespeed*yratio);
				}
				else if (dir == 4){
					MoveX(0-movespeed);
					MoveY(movespeed*yratio);
				}
				else if (dir == 6){
					MoveX(movespeed);
					MoveY(movespeed*yratio);
				}
				if ((Mathf.Abs(X-raft.X)+Mathf.Abs(Y-raft.Y)) < 4) {
					gotoraft = false;
					attacking = true;
					attackcount = 0;
					attackframe = 0;
					openmouth = 0;
					swimming = false;
				}
				else if ((Mathf.Abs(X-raft.X)+Mathf.Abs(Y-raft.Y)) < 9) {
					openmouth = 2;
				}
				else if ((Mathf.Abs(X-raft.X)+Mathf.Abs(Y-raft.Y)) < 9.3f) {
					openmouth = 1;
				}
			}
			else {
			swimcount++;
			// swimframe steps every 6 ticks; 7 ends the post-hit swim with a dive, 14 ends the
			// surfacing rise and starts the approach, during which the count no longer advances.
			if (swimcount > 5) {
				swimcount = 0;
				swimframe++;
				if (swimframe == 7) {
					below = true;
					belowtime = 0;
					drawsr.color = Global.invisible;
					swimming = false;
				}
				if (swimframe == 14) {
					gotoraft = true;
				}
			}
			}
			if (dir == 0) {
				flip = true;
				framenum = 1 + swimframe;
			}
			else if (dir == 2) {
				flip = false;
				framenum = 1 + swimframe;
			}
			else if (dir == 4) {
				flip = true;
				framenum = 17 + swimframe;
			}
			else if (dir == 6) {
				flip = false;
				framenum = 17 + swimframe;
			}
			// attacking may have been set earlier this same tick, so its first frame is shown at
			// once.
			if (attacking) {
				if (dir == 0) {
				flip = true;
				framenum = 1 + attackframe;
				}
				else if (dir == 2) {
					flip = false;
					framenum = 1 + attackframe;
				}
				else if (dir == 4) {
					flip = true;
					framenum = 5 + attackframe;
				}
				else if (dir == 6) {
					flip = false;
					framenum = 5 + attackframe;
				}
			}
		}
		// Picks the clip by state, with openmouth showing the attack clip while swimming.
		// Normalized time is framenum over the clip's frame count plus 0.001 to land inside the
		// frame; framenum 15 in the swim clip gives about 0.470.
		if (swimming) {
			if (openmouth > 0) {
				if (dir == 0) {
		flip = true;
					if (openmouth == 1) {
		framenum = 4f;
}
					else {
		framenum = 1f;
						}
}
				else if (dir == 2) {
		flip = false;
					if (openmouth == 1) {
		framenum = 4f;
}
					else {
		framenum = 1f;
						}
}
				else if (dir == 4) {
		flip = true;
					if (openmouth == 1) {
		framenum = 8f;
}
					else {
		framenum = 5f;
						}
}
				else if (dir == 6) {
		flip = false;
					if (openmouth == 1) {
		framenum = 8f;
}
					else {
		framenum = 5f;
						}
}
				drawa.runtimeAnimatorController = animations[2];
				drawa.Play("mosasaurattack", 0, (framenum / 9 + 0.001f));
			}
			else {
				drawa.runtimeAnimatorController = animations[0];
				drawa.Play("mosasaurswim", 0, (framenum / 32 + 0.001f));
			}
		}
		else if (hit) {
			drawa.runtimeAnimatorController = animations[1];
			drawa.Play("mosasaurhit", 0, (framenum / 3 + 0.001f));
		}
		else if (attacking) {
			drawa.runtimeAnimatorController = animations[2];
			drawa.Play("mosasaurattack", 0, (framenum / 9 + 0.001f));
		}
		if (flip) {
			drawsr.flipX = true;
		}
		else {
			drawsr.flipX = false;
		}
		drawsr.sortingOrder = sr.sortingOrder;
	}
	void MoveX(float x) {
		form.position = new Vector3(form.position.x + x, form.position.y, form.position.z);
		// Only X is refreshed here; the callers follow with MoveY, which updates sort order and
		// drawer.
		X = form.position.x;
	}
	void MoveY(float y) {
		form.position = new Vector3(form.position.x, form.position.y + y, form.position.z);
		sr.sortingOrder = (int)((form.position.y) * -60);
		Y = form.position.y;
		draw.transform.position = form.position;
		
	}
	void SetXY(float x, float y) {
		form.position = new Vector3(x, y, form.position.z);
		sr.sortingOrder = (int)((form.position.y) * -60);
		X = form.position.x;
		Y = form.position.y;
		draw.transform.position = form.position;
	}
	void OnTriggerEnter2D(Collider2D collision) {
		// A blow only counts while surfaced and not already being hit, and while swimming only at
		// swimframe 14, the approach. With hp 10, a single blow sets dead.
		if (collision.gameObject.tag == "TurokAttack" && hittime <= 0 && !below) {
			if (!swimming || swimframe == 14) {
				TurokAttack ta = collision.gameObject.GetComponent<TurokAttack>();
				if (!ta.hit) {
					hit = true;
					hp -= 10;
					if (hp <= 0) {
						dead = true;
					}
					swimming = false;
					gotoraft = false;
				}
			}
		}
		if (collision.gameObject.tag == "Arrow" && hittime <= 0 && !below) {
			if (!swimming || swimframe == 14) {
				Arrow ta = collision.gameObject.GetComponent<Arrow>();
				if (!ta.hit) {
					hit = true;
					hp -= 10;
					if (hp <= 0) {
						dead = true;
					}
					// A counted arrow is flagged for removal.
					ta.destroy = true;
					swimming = false;
					gotoraft = false;
				}
			}
		}
	}
	void OnCollisionEnter2D(Collision2D collision) {
		// On this path a TurokAttack is not checked against the swimming state, unlike the trigger
		// path.
		if (collision.gameObject.tag == "TurokAttack" && hittime <= 0 && !below) {
			TurokAttack ta = collision.gameObject.GetComponent<TurokAttack>();
			if (!ta.hit) {
				hit = true;
				hp -= 10;
				if (hp <= 0) {
					dead = true;
				}
				swimming = false;
				gotoraft = false;
			}
		}
		if (collision.gameObject.tag == "Arrow" && hittime <= 0 && !below) {
			if (!swimming || swimframe == 14) {
				Arrow ta = collision.gameObject.GetComponent<Arrow>();
				if (!ta.hit) {
					hit = true;
					hp -= 10;
					if (hp <= 0) {
						dead = true;
					}
					ta.destroy = true;
					swimming = false;
					gotoraft = false;
				}
			}
		}
	}
}
