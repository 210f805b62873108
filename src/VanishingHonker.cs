/*
 * Drives an enemy that patrols a 4-by-5 isometric grid of spots and stays mostly invisible until
 * it speeds up, attacks or is hit. FixedUpdate runs a string state machine: "start" leads to
 * "walkout", Run heads for the target spot, NextTurn picks the next cell, Turning plays a turn,
 * and Attack lunges when the forward trigger touches the player. Draw copies position, sorting
 * order and a fading alpha onto a separate drawer sprite, picks its Animator frame by hand, and
 * keeps a shadow with it. Player attacks and arrows lower hp and raise the fast speed; on death
 * the partner lizard becomes permanently fast.
 */
using System;
using UnityEngine;

public class VanishingHonker : MonoBehaviour
{
	/// <summary>
	/// Prefab instantiated once in Awake as the shadow that follows this object in Draw.
	/// </summary>
	public GameObject shadow;
	/// <summary>
	/// Prefab instantiated once in Awake; its SpriteRenderer and Animator show this enemy, because
	/// the object's own sprite is made invisible.
	/// </summary>
	public GameObject drawer;
	public DinoAttack attackprefab;

	Turok turok;
	GameObject shade;
	GameObject draw;
	SpriteRenderer drawsr;
	SpriteRenderer sr;
	/// <summary>
	/// Slope of the grid's edges: y changes by 0.598 per unit of x. Movement scales its y step by
	/// it so the path follows those edges.
	/// </summary>
	float xratio = 0.598f;
	float framenum;
	public int hp = 1500;
	public int maxhp = 1500;
	/// <summary>
	/// Heading: 0 steps row+1, 1 steps col-1, 2 steps row-1, 3 steps col+1. Headings 0 and 1 use
	/// the front clips and 2 and 3 the back clips.
	/// </summary>
	int dir = 1;
	float X;
	float Y;
	bool dead;
	int hittime;
	bool flip;
	bool turning;
	bool running;
	bool attacking;
	public string gamestate = "wait";
	public Vector2[] spots;
	/// <summary>
	/// row and col name the cell being headed for. NextTurn, Walkout, Attack and the turnaround
	/// step update them when a new target is chosen, not when it is reached.
	/// </summary>
	int row = 2;
	int col = 4;
	/// <summary>
	/// Spacing between spots. One row step moves x by +3.7 and y by about -2.21 (3.7 × 0.598).
	/// </summary>
	float spotdist = 3.7f;
	int nextrow;
	int nextcol;
	float nextX;
	float nextY;
	float runcount;
	int runframe;
	float runspeed = 0.02f;
	float fastrunspeed = 0.1f;
	float turnspeed = 0.04f;
	public Trigger attacktrigger;
	int attackframe;
	int attackcount;
	int nextdir;
	/// <summary>
	/// Heading in which a sight trigger saw the player at the last spot, or -1 for none.
	/// </summary>
	int seedir = -1;
	int turncount;
	int turnframe;
	float acceleration = 0.01f;
	float deceleration = 0.01f;


	FXPOOL fxpool;
	/// <summary>
	/// Ticks of fast running left. While it is positive Run uses fastrunspeed and a faint 0.2
	/// alpha.
	/// </summary>
	int fasttime;
	public Trigger[] seetriggers;
	float currentspeed;
	/// <summary>
	/// Ticks left in a reversal caused by touching another enemy. The reversal happens in Run when
	/// the count is exactly 20.
	/// </summary>
	int turnaround;

	/// <summary>
	/// Picks the spawn cell and the first target: 1 uses row 2, any other value row 1, both in
	/// column 3.
	/// </summary>
	public int lizardnum = 1;

	void Awake()
	{
		// The attack hitbox is created here, before Difficulty sets its damage, so Difficulty must
		// run after this line.
		attack = Instantiate(attackprefab);
		fxpool = FindObjectOfType<FXPOOL>();
		
		gamestate = "wait";
		sr = GetComponent<SpriteRenderer>();
		X = transform.position.x;
		Y = transform.position.y;
		// The sprite tint is saved before the object's own renderer is hidden, and the drawer
		// reuses it.
		r = sr.color.r;
		g = sr.color.g;
		b = sr.color.b;
		sr.color = Global.invisible;
		shade = Instantiate(shadow);
		draw = Instantiate(drawer);
		drawsr = draw.GetComponent<SpriteRenderer>();
		shadesr = shade.GetComponent<SpriteRenderer>();
		// Sorting order is y × -60 (y = 2.5 gives -150), so objects lower on screen draw in front.
		// MoveY and SetXY repeat this.
		sr.sortingOrder = (int)(transform.position.y * -60);
		shade.transform.position = transform.position;
		draw.transform.position = transform.position;
		drawa = draw.GetComponent<Animator>();
		// At speed 0 the Animator never advances by itself; Draw picks each frame with Play and a
		// normalized time.
		drawa.speed = 0;
		drawsr = draw.GetComponent<SpriteRenderer>();
		drawsr.color = NColor(r,g,b,1);
		turok = FindObjectOfType<Turok>();
		pcol = GetComponent<PolygonCollider2D>();
		int cols = 5;
		int rows = 4;
		// The grid is 4 rows by 5 columns, indexed as row*5 + col, so i % 5 gives the column (0..4)
		// and i / 5 gives the row (0..3).
		spots = new Vector2[rows * cols]; 
		for (int i = 0; i < rows * cols; i++) {
			int x = i % cols;
			int y = i / cols;
			spots[i].x = X + spotdist*x + spotdist*y;
			spots[i].y = Y + spotdist*xratio*x - spotdist*xratio*y;
		}
		// spots[13] is row 2, column 3 and spots[8] is row 1, column 3, the same cells Walkout
		// targets. The first Run therefore arrives at once and goes to "nextturn".
		if (lizardnum == 1) {
			SetXY (spots [13].x, spots [13].y);
		} else {
			SetXY (spots [8].x, spots [8].y);
		}
		jmpfx = Instantiate(jmpfxprefab);
		jmpfx.gameObject.SetActive(false);
		jmpfxback = Instantiate(jmpfxbackprefab);
		jmpfxback.gameObject.SetActive(false);
		wlkfxs = new fx[5];
		wlkfxsback = new fx[5];
		rnfxs = new fx[5];
		rnfxsback = new fx[5];
		for (int i = 0; i < 5; i++) {
			wlkfxs[i] = Instantiate(wlkfxprefab);
			wlkfxs[i].gameObject.SetActive(false);
			wlkfxsback[i] = Instantiate(wlkfxbackprefab);
			wlkfxsback[i].gameObject.SetActive(false);
			rnfxs[i] = Instantiate(rnfxprefab);
			rnfxs[i].gameObject.SetActive(false);
			rnfxsback[i] = Instantiate(rnfxbackprefab);
			rnfxsback[i].gameObject.SetActive(false);
		}

		// The shadow starts inactive, and nothing in this class turns it back on.
		shade.gameObject.SetActive(false);
		printpool = new FootPrint[40];
		for (int i=0; i < printpool.Length; i++) {
			printpool[i] = Instantiate (printprefab);
			printpool[i].gameObject.SetActive (false);
		}

		// Difficulty must follow the creation of the attack object, because it writes
		// attack.damage.
		Difficulty ();
	}

	/// <summary>
	/// Levels 1 to 3 set hp to 60 and scale hit damage and the base fast speed. Any other level
	/// keeps the field defaults (1500 hp, 0.1 fast start).
	/// </summary>
	void Difficulty() {
		if (Global.difficultylevel == 1) {
			hp = 60;
			maxhp = 60;
			attack.damage = 2;
			faststartspeed = 0.06f;
		} else if (Global.difficultylevel == 2) {
			hp = 60;
			maxhp = 60;
			attack.damage = 3;
			faststartspeed = 0.1f;
		} else if (Global.difficultylevel == 3) {
			hp = 60;
			maxhp = 60;
			attack.damage = 4;
			faststartspeed = 0.12f;
		}
	}

	/// <summary>
	/// Called on arrival at a spot. It clears every trigger's hit flag and moves all triggers to
	/// the new target spot, so the CheckSee one tick later only counts sightings made from there.
	/// </summary>
	void ClearSee() {
		seedir = -1;
		for (int i = 0; i < seetriggers.Length; i++) {
			seetriggers [i].turokhit = false;
			seetriggers [i].Setpos (nextX, nextY);
		}
	}

	DinoAttack attack;

	void CheckSee() {
		for (int i = 0; i < seetriggers.Length; i++) {
			// The trigger whose index is the reverse of dir (0 and 2, 1 and 3) is ignored, so a
			// sighting never asks for a U-turn. If several triggers hit, the highest index wins.
			if (dir == 0 && i != 2 || dir == 1 && i != 3|| dir == 2 && i != 0 || dir == 3 && i != 1) {
				if (seetriggers [i].turokhit) {
					// A sighting starts 60 ticks of fast running, or tops an active run up to at
					// least 40. For example, 25 left becomes 40 and 50 left stays 50.
					if (fasttime <= 0) {
						fasttime = 60;
					} else {
						if (fasttime < 40) {
							fasttime = 40;
						}
					}
					seedir = i;
				}
			}
		}
	}

	public float newalpha;

	/// <summary>
	/// Faces heading 1 and targets the spawn cell, then hands over to Run.
	/// </summary>
	void Walkout() {
		dir = 1;
		if (lizardnum == 1) {
			nextrow = 2;
		} else {
			nextrow = 1;
		}
		nextcol = 3;
		nextX = spots[nextrow*5 + nextcol].x;
		nextY = spots[nextrow*5 + nextcol].y;
		col = nextcol;
		row = nextrow;
		gamestate = "run";
	}

	/// <summary>
	/// Chooses the next cell when the enemy reaches a spot. Corners force one turn and edges rule
	/// out moving off the grid. Otherwise a sighting the branch checks is followed, or a random
	/// choice is made among straight ahead and the two sides. The reverse heading is never chosen.
	/// </summary>
	void NextTurn() {
		CheckSee ();
		if (dir == 0) {
			if (row == 3) {
				if (col == 0) {
					nextdir = 3;
				} else if (col == 4) {
					nextdir = 1;
				} else if (seedir == 3) {
					nextdir = 3;
				} else if (seedir == 1) {
					nextdir = 1;
				} else {
					// Range(0, 100) on ints returns 0..99, so >= 50 is an even split.
					if (UnityEngine.Random.Range (0, 100) >= 50) {
						nextdir = 3;
					} else {
						nextdir = 1;
					}
				}
			} else if (col == 0) {
				if (seedir == 0) {
					nextdir = 0;
				} else if (seedir == 3) {
					nextdir = 3;
				} else {
					if (UnityEngine.Random.Range (0, 100) >= 50) {
						nextdir = 3;
					} else {
						nextdir = 0;
					}
				}
			} else if (col == 4) {
				if (seedir == 0) {
					nextdir = 0;
				} else if (seedir == 1) {
					nextdir = 1;
				} else {
					if (UnityEngine.Random.Range (0, 100) >= 50) {
						nextdir = 1;
					} else {
						nextdir = 0;
					}
				}
			} else {
				if (seedir == 3) {
					nextdir = 3;
				} else if (seedir == 1) {
					nextdir = 1;
				} else if (seedir == 0) {
					nextdir = 0;
				} else {
					// d below 33 covers 33 values, 33 to 65 covers 33 and 66 to 99 covers 34.
					int d = UnityEngine.Random.Range (0, 100);
					if (d < 33) {
						nextdir = 0;
					} else if (d < 66) {
						nextdir = 1;
					} else {
						nextdir = 3;
					}
				}
			}
		} else if (dir == 1) {
			if (col == 0) {
				if (row == 0) {
					nextdir = 0;
				} else if (row == 3) {
					nextdir = 2;
				} else if (seedir == 0) {
					nextdir = 0;
				} else if (seedir == 2) {
					nextdir = 2;
				} else {
					if (UnityEngine.Random.Range (0, 100) >= 50) {
						nextdir = 0;
					} else {
						nextdir = 2;
					}
				}
			} else if (row == 0) {
				if (seedir == 0) {
					nextdir = 0;
				} else if (seedir == 1) {
					nextdir = 1;
				} else {
					if (UnityEngine.Random.Range (0, 100) >= 50) {
						nextdir = 0;
					} else {
						nextdir = 1;
					}
				}
			} else if (row == 3) {
				if (seedir == 1) {
					nextdir = 1;
				} else if (seedir == 2) {
					nextdir = 2;
				} else {
					if (UnityEngine.Random.Range (0, 100) >= 50) {
						nextdir = 2;
					} else {
						nextdir = 1;
					}
				}
			} else {
				if (seedir == 0) {
					nextdir = 0;
				} else if (seedir == 2) {
					nextdir = 2;
				} else if (seedir == 0) {
					nextdir = 0;
				} else {
					int d = UnityEngine.Random.Range (0, 100);
					if (d < 33) {
						nextdir = 1;
					} else if (d < 66) {
						nextdir = 2;
					} else {
						nextdir = 0;
					}
				}
			}
		} else if (dir == 2) {
			if (row == 0) {
				if (col == 0) {
					nextdir = 3;
				} else if (col == 4) {
					nextdir = 1;
				} else if (seedir == 3) {
					nextdir = 3;
				} else if (seedir == 1) {
					nextdir = 1;
				} else {
					if (UnityEngine.Random.Range (0, 100) >= 50) {
						nextdir = 3;
					} else {
						nextdir = 1;
					}
				}
			} else if (col == 0) {
				if (seedir == 3) {
					nextdir = 3;
				} else if (seedir == 2) {
					nextdir = 2;
				} else {
					if (UnityEngine.Random.Range (0, 100) >= 50) {
						nextdir = 3;
					} else {
						nextdir = 2;
					}
				}
			} else if (col == 4) {
				if (seedir == 1) {
					nextdir = 1;
				} else if (seedir == 2) {
					nextdir = 2;
				} else {
					if (UnityEngine.Random.Range (0, 100) >= 50) {
						nextdir = 1;
					} else {
						nextdir = 2;
					}
				}
			} else {
				if (seedir == 1) {
					nextdir = 1;
				} else if (seedir == 2) {
					nextdir = 2;
				} else if (seedir == 3) {
					nextdir = 3;
				} else {
					int d = UnityEngine.Random.Range (0, 100);
					if (d < 33) {
						nextdir = 2;
					} else if (d < 66) {
						nextdir = 1;
					} else {
						nextdir = 3;
					}
				}
			}
		} else if (dir == 3) {
			if (col == 4) {
				if (row == 0) {
					nextdir = 0;
				} else if (row == 3) {
					nextdir = 2;
				} else if (seedir == 0) {
					nextdir = 0;
				} else if (seedir == 2) {
					nextdir = 2;
				} else {
					if (UnityEngine.Random.Range (0, 100) >= 50) {
						nextdir = 0;
					} else {
						nextdir = 2;
					}
				}
			} else if (row == 0) {
				if (seedir == 0) {
					nextdir = 0;
				} else if (seedir == 3) {
					nextdir = 3;
				} else {
					if (UnityEngine.Random.Range (0, 100) >= 50) {
						nextdir = 0;
					} else {
						nextdir = 3;
					}
				}
			} else if (row == 3) {
				if (seedir == 2) {
					nextdir = 2;
				} else if (seedir == 2) {
					nextdir = 2;
				} else {
					if (UnityEngine.Random.Range (0, 100) >= 50) {
						nextdir = 2;
					} else {
						nextdir = 3;
					}
				}
			} else {
				if (seedir == 0) {
					nextdir = 0;
				} else if (seedir == 2) {
					nextdir = 2;
				} else if (seedir == 3) {
					nextdir = 3;
				} else {
					int d = UnityEngine.Random.Range (0, 100);
					if (d < 33) {
						nextdir = 3;
					} else if (d < 66) {
						nextdir = 2;
					} else {
						nextdir = 0;
					}
				}
			}
		}

		// Both branches step one cell in nextdir and then set row and col to that cell. Example:
		// dir 3 at row 1, col 2, keeping its heading, targets col 3, index 1*5 + 3 = 8. A change
		// of heading goes through "turning" first.
		if (nextdir == dir) {
			if (dir == 0) {
				nextrow += 1;
			} else if (dir == 1) {
				nextcol -= 1;
			} else if (dir == 2) {
				nextrow -= 1;
			} else if (dir == 3) {
				nextcol += 1;
			}
			nextX = spots[nextrow*5 + nextcol].x;
			nextY = spots[nextrow*5 + nextcol].y;
			col = nextcol;
			row = nextrow;

			gamestate = "run";
		} else {
			if (nextdir == 0) {
				nextrow += 1;
			} else if (nextdir == 1) {
				nextcol -= 1;
			} else if (nextdir == 2) {
				nextrow -= 1;
			} else if (nextdir == 3) {
				nextcol += 1;
			}
			nextX = spots[nextrow*5 + nextcol].x;
			nextY = spots[nextrow*5 + nextcol].y;
			col = nextcol;
			row = nextrow;
			gamestate = "turning";
		}
	}

	/// <summary>
	/// turnframe advances every third tick. Going from 1 to past 8 takes 8 × 3 = 24 ticks before
	/// dir takes nextdir and running resumes.
	/// </summary>
	void Turning() {
		turning = true;
		turncount += 1;
		if (turncount > 2) {
			turncount = 0;
			turnframe += 1;
			if (turnframe > 8) {
				dir = nextdir;
				turnframe = 1;
				gamestate = "run";
			}
		}
		// The turn clip holds four bands of 8 frames (offsets 0, 8, 16, 24), one per pair of
		// headings; Draw divides by 33. Example: 0 to 3 at turnframe 4 gives frame 12, about 0.36
		// of the clip. Each tick also nudges the position along one axis by turnspeed.
		if (gamestate == "turning") {
			if (dir == 0) {
				if (nextdir == 1) {
					flip = true;
					framenum = turnframe;
					MoveY (-turnspeed);
				} else if (nextdir == 3) {
					flip = false;
					framenum = 8 + turnframe;
					MoveX (turnspeed);
				}
			} else if (dir == 1) {
				if (nextdir == 0) {
					flip = false;
					framenum = turnframe;
					MoveY (-turnspeed);
				} else if (nextdir == 2) {
					flip = true;
					framenum = 8 + turnframe;
					MoveX (-turnspeed);
				}
			} else if (dir == 2) {
				if (nextdir == 1) {
					flip = false;
					framenum = 24 + turnframe;
					MoveX (-turnspeed);
				} else if (nextdir == 3) {
					flip = true;
					framenum = 16 + turnframe;
					MoveY (turnspeed);
				}
			} else if (dir == 3) {
				if (nextdir == 2) {
					flip = false;
					framenum = 16 + turnframe;
					MoveY (turnspeed);
				} else if (nextdir == 0) {
					flip = true;
					framenum = 24 + turnframe;
					MoveX (turnspeed);
				}
			}
		}
	}

	/// <summary>
	/// Keeps the enemy in an attack for about 48 ticks while it slows, lunges and arms the hitbox,
	/// then returns to "run". It is half visible (0.6 alpha) throughout.
	/// </summary>
	void Attack() {
		newalpha = 0.6f;
		if (currentspeed > 0.04f) {
			currentspeed -= 0.01f;
		} else {
			currentspeed = 0f;
		}
		// On an edge cell facing outwards, the enemy only homes onto its current target.
		// Elsewhere, once within 0.1 of the target, it advances another cell in the same heading
		// so the lunge carries on across the grid.
		if (dir == 0 && row == 3 || dir == 1 && col == 0 || dir == 2 && row == 0 || dir == 3 && col == 4) {
			if (X < nextX -currentspeed) {
				MoveX (currentspeed);
			} else if (X > nextX + currentspeed) {
				MoveX (-currentspeed);
			} else {
				MoveX (nextX-X);
			}
			if (Y < nextY -currentspeed*xratio) {
				MoveY (currentspeed*xratio);
			} else if (Y > nextY + currentspeed*xratio) {
				MoveY (-currentspeed*xratio);
			} else {
				MoveY (nextY-Y);
			}
		} else {
			if (X < nextX -currentspeed) {
				MoveX (currentspeed);
			} else if (X > nextX + currentspeed) {
				MoveX (-currentspeed);
			} else {
				MoveX (nextX-X);
			}
			if (Y < nextY -currentspeed*xratio) {
				MoveY (currentspeed*xratio);
			} else if (Y > nextY + currentspeed*xratio) {
				MoveY (-currentspeed*xratio);
			} else {
				MoveY (nextY-Y);
			}
			if (Mathf.Abs (X - nextX) < 0.1f && Mathf.Abs (Y - nextY) < 0.1f ) {
				if (dir == 0) {
					row += 1;
				} else if (dir == 1) {
					col -= 1;
				} else if (dir == 2) {
					row -= 1;
				} else if (dir == 3) {
					col += 1;
				}
				nextcol = col;
				nextrow = row;
				nextX = spots[nextrow*5 + nextcol].x;
				nextY = spots[nextrow*5 + nextcol].y;
			}
		}

		attacking = true;
		attackcount += 1;
		// attackframe advances every sixth tick. From frame 1 it passes 8 after 8 × 6 = 48 ticks.
		if (attackcount > 5) {
			attackcount = 0;
			attackframe += 1;
			// During frames 3, 4 and 5 the hitbox is reset and placed in front of the enemy each
			// time. Frame 3 also plays the jump effect, behind the sprite for front headings and
			// in front of it for back headings.
			if (attackframe > 2 && attackframe < 6) {
				if (attackframe == 3) {
					if (dir < 2) {
						jmpfx.gameObject.SetActive (true);
						if (dir == 0) {
							jmpfx.flip = true;
						} else {
							jmpfx.flip = false;
						}
						jmpfx.Reset ();
						if (dir == 0) {
							jmpfx.SetPos (X, Y, sr.sortingOrder - 10);
						} else {
							jmpfx.SetPos (X, Y, sr.sortingOrder - 10);
						}
					} else {
						jmpfxback.gameObject.SetActive (true);
						if (dir == 2) {
							jmpfxback.flip = true;
						} else {
							jmpfxback.flip = false;
						}
						jmpfxback.Reset ();
						if (dir == 2) {
							jmpfxback.SetPos (X, Y, sr.sortingOrder + 10);
						} else {
							jmpfxback.SetPos (X, Y, sr.sortingOrder + 10);
						}
					}
					// The lunge speed of 0.25 decays by 0.01 per tick from the top of Attack and
					// drops to 0 once at or below 0.04.
					if (currentspeed < 0.25f) {
						currentspeed = 0.25f;
					}
				}
				attack.gameObject.SetActive (true);
				attack.Reset ();
				if (dir == 0) {
					attack.SetPos (X + 0.8f, Y - 0.3f, dir);
				} else if (dir == 1) {
					attack.SetPos (X - 0.8f, Y - 0.3f, dir);
				} else if (dir == 2) {
					attack.SetPos (X - 1f, Y + 0.5f, dir);
				} else if (dir == 3) {
					attack.SetPos (X + 1f, Y + 0.5f, dir);
				}
			} else if (attackframe > 8) {
				if (dir == 0) {
					flip = true;
					attacktrigger.Setpos (X + 2, Y - 2*xratio);
				} else if (dir == 1) {
					flip = false;
					attacktrigger.Setpos (X - 2, Y - 2*xratio);
				} else if (dir == 2) {
					flip = true;
					attacktrigger.Setpos (X - 2, Y + 2*xratio);
				} else if (dir == 3) {
					flip = false;
					attacktrigger.Setpos (X + 2, Y + 2*xratio);
				}
				
				gamestate = "run";
				attackframe = 1;
			}
		}
		if (gamestate == "attack") {
			if (dir == 0) {
				flip = true;
			} else if (dir == 1) {
				flip = false;
			} else if (dir == 2) {
				flip = true;
			} else if (dir == 3) {
				flip = false;
			}
		}
	}

	/// <summary>
	/// Each tick applies any pending reversal, sets speed and visibility from fasttime, steps the
	/// run animation with its footprints, dust and rumble, and moves toward the target. It then
	/// switches to "nextturn" on arrival or to "attack" when the forward trigger touches the
	/// player.
	/// </summary>
	void Run() {


		// At the moment turnaround is 20, the heading flips and the target becomes the cell it
		// came from. The remaining 19 ticks only count down, and during them new enemy contacts
		// cannot restart the count.
		if (turnaround > 0) {
			if (turnaround == 20) {
				if (dir == 0) {
					dir = 2;
					nextrow -= 1;
					row = nextrow;
				} else if (dir == 1) {
					dir = 3;
					nextcol += 1;
					col = nextcol;
				} else if (dir == 2) {
					dir = 0;
					nextrow += 1;
					row = nextrow;
				} else if (dir == 3) {
					dir = 1;
					nextcol -= 1;
					col = nextcol;
				}
				nextX = spots[nextrow*5 + nextcol].x;
				nextY = spots[nextrow*5 + nextcol].y;
			}
			turnaround -= 1;
		}

		turning = false;
		attacking = false;
		running = true;

		// With alwaysfast set, fasttime never drops, so GetFast makes fast running permanent.
		if (fasttime > 0) {
				if (!alwaysfast) {
					fasttime -= 1;
				}
			if (currentspeed < fastrunspeed - acceleration) {
				currentspeed += acceleration;
			} else {
				currentspeed = fastrunspeed;
			}
			newalpha = 0.2f;
		} else {
			newalpha = 0f;
			if (currentspeed < runspeed - acceleration) {
				currentspeed += acceleration;
			} else if (currentspeed > runspeed + deceleration) {
				currentspeed -= deceleration;
			} else {
				currentspeed = runspeed;
			}
		}

		float yoffset = 0.5f;
		// The frame rate follows speed. At runspeed 0.02, runcount gains 0.28 per tick and passes
		// 4 after 15 ticks. At 0.1 it gains 1.4 and passes 4 after 3 ticks. runframe cycles 1 to
		// 6.
		runcount += currentspeed*14;
		if (runcount > 4) {
			runcount = 0;
			runframe += 1;

			if (runframe == 1 || runframe == 2 || runframe == 4 || runframe == 5) {
				CreatPrint ();
			}
			if (runframe == 2 || runframe == 5) {
				// Rumble strength falls with the Manhattan distance to the player: at distance 5
				// it is (10 - 5) × 0.06 = 0.3.
				Global.Rumble ((10f-(Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y)))*0.06f,  5);
				if (fasttime > 0) {
					if (dir < 2) {
						for (int i = 0; i < rnfxs.Length; i++) {
							// The first inactive dust effect is used, and setting i to the array
							// length ends the search. If all five are active, no dust is shown.
							if (!rnfxs[i].gameObject.activeSelf) {
								rnfxs[i].gameObject.SetActive(true);
								if (dir == 0) {
									rnfxs[i].flip = true;
								} else {
									rnfxs[i].flip = false;
								}
								rnfxs[i].Reset();
								if (dir == 0) {
									if (runframe == 2) {
										rnfxs[i].SetPos(X -0.5f - yoffset, Y + yoffset, sr.sortingOrder - 10);
									} else {
										rnfxs[i].SetPos(X + 0.5f - yoffset, Y + yoffset, sr.sortingOrder - 10);
									}
								} else {
									if (runframe == 2) {
										rnfxs[i].SetPos(X -0.5f + yoffset, Y + yoffset, sr.sortingOrder - 10);
									} else {
										rnfxs[i].SetPos(X + 0.5f + yoffset, Y + yoffset, sr.sortingOrder - 10);
									}
								}
								i = rnfxs.Length;
							}
						}
					} else {
						for (int i = 0; i < rnfxsback.Length; i++) {
							if (!rnfxsback[i].gameObject.activeSelf) {
								rnfxsback[i].gameObject.SetActive(true);
								if (dir == 2) {
									rnfxsback[i].flip = true;
								} else {
									rnfxsback[i].flip = false;
								}
								rnfxsback[i].Reset();
								if (dir == 3) {
									if (runframe == 2) {
										rnfxsback[i].SetPos(X - 0.5f - yoffset, Y - yoffset, sr.sortingOrder + 10);
									} else {
										rnfxsback[i].SetPos(X + 0.5f - yoffset, Y - yoffset, sr.sortingOrder + 10);
									}
								} else {
									if (runframe == 2) {
										rnfxsback[i].SetPos(X -0.5f + yoffset, Y - yoffset, sr.sortingOrder + 10);
									} else {
										rnfxsback[i].SetPos(X + 0.5f + yoffset, Y - yoffset, sr.sortingOrder + 10);
									}
								}
								i = rnfxsback.Length;
							}
						}
					}
				}
			}
			if (runframe > 6) {
				runframe = 1;
			}
		}

		// Each axis steps by currentspeed, or currentspeed × xratio on y, and snaps to the target
		// once within one step, so it never overshoots.
		if (X < nextX -currentspeed) {
			MoveX (currentspeed);
		} else if (X > nextX + currentspeed) {
			MoveX (-currentspeed);
		} else {
			MoveX (nextX-X);
		}
		if (Y < nextY -currentspeed*xratio) {
			MoveY (currentspeed*xratio);
		} else if (Y > nextY + currentspeed*xratio) {
			MoveY (-currentspeed*xratio);
		} else {
			MoveY (nextY-Y);
		}

		// The forward trigger sits 2 units ahead along the heading, on the same slope as the grid.
		if (dir == 0) {
			flip = true;
			attacktrigger.Setpos (X + 2, Y - 2*xratio);
		} else if (dir == 1) {
			flip = false;
			attacktrigger.Setpos (X - 2, Y - 2*xratio);
		} else if (dir == 2) {
			flip = true;
			attacktrigger.Setpos (X - 2, Y + 2*xratio);
		} else if (dir == 3) {
			flip = false;
			attacktrigger.Setpos (X + 2, Y + 2*xratio);
		}

		// Arrival is tested before the attack check, so an enemy reaching a spot turns first even
		// if the player is in reach.
		if (Mathf.Abs (X - nextX) + Mathf.Abs (Y - nextY) < 0.9f) {
			gamestate = "nextturn";
			ClearSee ();
		} else if (attacktrigger.touchingturok) {
			gamestate = "attack";
		}
	}

	float faststartspeed = 0.1f;

	/// <summary>
	/// The fast speed grows with damage taken. Example: at level 2 with 30 of 60 hp, 0.1 + (1 -
	/// 0.5) × 0.15 = 0.175.
	/// </summary>
	void SetFastSpeed() {
		fastrunspeed = faststartspeed + (1-(float)hp/maxhp)*0.15f;
	}

	FootPrint[] printpool;
	public FootPrint printprefab;
	/// <summary>
	/// Takes the first inactive of the 40 pooled footprints; if all are in use, no print is made.
	/// The print lands 1.5 units to one side, chosen by runframe, and flipY marks back headings.
	/// </summary>
	private void CreatPrint() {
		FootPrint thisone = null;
		for (int i=0; i < printpool.Length; i++) {
			if (!printpool[i].gameObject.activeSelf) {
				printpool[i].gameObject.SetActive (true);
				thisone = printpool[i];
				i = printpool.Length;
			}
		}
		if (thisone != null) {
			float yoffset = -0.5f;
			SpriteRenderer psr = thisone.GetComponent<SpriteRenderer> ();
			if (dir < 2) {
				psr.flipY = false;
				if (dir == 0) {
					psr.flipX = true;
				} else {
					psr.flipX = false;
				}
				if (dir == 0) {
					if (runframe == 2 || runframe == 5) {
						thisone.New (X - 1.5f - yoffset, Y + yoffset);
					} else {
						thisone.New (X + 1.5f - yoffset, Y + yoffset);
					}
				} else {
					if (runframe == 2 || runframe == 5) {
						thisone.New (X -1.5f + yoffset, Y + yoffset);
					} else {
						thisone.New (X + 1.5f + yoffset, Y + yoffset);
					}
				}
			} else {
				psr.flipY = true;
				if (dir == 2) {
					psr.flipX = false;
				} else {
					psr.flipX = true;
				}
				if (dir == 3) {
					if (runframe == 2 || runframe == 5) {
						thisone.New (X - 1.5f - yoffset, Y - yoffset);
					} else {
						thisone.New (X + 1.5f - yoffset, Y - yoffset);
					}
				} else {
					if (runframe == 2 || runframe == 5) {
						thisone.New (X -1.5f + yoffset, Y - yoffset);
					} else {
						thisone.New (X + 1.5f + yoffset, Y - yoffset);
					}
				}
			}

		}
	}

	/// <summary>
	/// While the game is paused nothing updates, not even Draw. In "wait" only Draw runs; nothing
	/// in this class leaves "wait" or sets ready, and both fields are public.
	/// </summary>
	private void FixedUpdate()
	{
		if (!Global.gamepaused) {
			if (dead) {
				newalpha = 0.6f;
				if (dir == 0) {
					flip = true;
					framenum = 1;
				} else if (dir == 1) {
					flip = false;
					framenum = 1;
				} else if (dir == 2) {
					flip = true;
					framenum = 2;
				} else if (dir == 3) {
					flip = false;
					framenum = 2;
				}
			} else if (gamestate == "start") {
				// "start" only advances the state, so Walkout runs on the following tick.
				gamestate = "walkout";
			} else if (gamestate == "walkout") {
				Walkout ();
			} else if (gamestate == "nextturn") {
				NextTurn ();
			} else if (gamestate == "turning") {
				Turning ();
			} else if (gamestate == "attack") {
				Attack ();
			} else if (gamestate == "run") {
				Run ();
			}
			Draw ();
		}
	}

	Animator drawa;
	float alpha = 1;
	float r = 1;
	float g = 1;
	float b = 1;
	/// <summary>
	/// Until this is true, alpha does not fade and hits are ignored.
	/// </summary>
	public bool ready;
	int standcount;
	float standframe = 1;

	public fx jmpfxprefab;
	public fx jmpfxbackprefab;
	public fx rnfxprefab;
	public fx rnfxbackprefab;
	public fx wlkfxprefab;
	public fx wlkfxbackprefab;
	fx jmpfx;
	fx jmpfxback;
	fx[] rnfxs;
	fx[] rnfxsback;
	fx[] wlkfxs;
	fx[] wlkfxsback;


	SpriteRenderer shadesr;
	PolygonCollider2D pcol;

	/// <summary>
	/// Moves alpha toward newalpha by 0.004 per tick, or 0.015 while attacking, and snaps when
	/// within one step. Example: from 0 to 0.6 takes 40 attack ticks or 150 normal ticks. It then
	/// chooses the clip and mirrors position and sorting onto the drawer and shadow.
	/// </summary>
	private void Draw() {
		if (ready) {
			if (alpha != newalpha) {
				float speed = 0.004f;
				if (attacking) {
					speed = 0.015f;
				}
				if (alpha > newalpha + speed) {
					alpha -= speed;
				} else if (alpha < newalpha - speed) {
					alpha += speed;
				} else {
					alpha = newalpha;
				}
				drawsr.color = NColor(r, g, b, alpha);
			}
		}
		// A hit sets hittime to 5: four ticks of red, or cyan for a poison arrow, then the tint
		// and alpha come back on the last tick.
		if (hittime > 0) {
			if (hittime > 1) {
				if (poisoned) {
					drawsr.color = Color.cyan;
				} else {
					drawsr.color = Color.red;
				}
			} else {
				poisoned = false;
				drawsr.color = NColor (r, g, b, alpha);
			}
			hittime -= 1;
		}
		if (flip) {
			drawsr.flipX = true;
		} else {
			drawsr.flipX = false;
		}
		// Play takes a normalized time, so each frame index is divided by the clip's frame count
		// plus one, for example runframe 3 / 7.
		if (dead) {
			drawa.Play ("moonlizarddeath", 0, framenum / 3);
		} else if (turning) {
			drawa.Play ("moonlizardturn", 0, framenum / 33);
		} else if (attacking) {
			if (dir >= 2) {
				drawa.Play ("moonlizardattackback", 0, attackframe / 9f);
			} else {
				drawa.Play ("moonlizardattack", 0, attackframe / 9f);
			}
		} else if (running) {
			if (dir >= 2) {
				drawa.Play ("moonlizardrunback", 0, runframe / 7f);
			} else {
				drawa.Play ("moonlizardrun", 0, runframe / 7f);
			}
		} else {
			// running is only ever set to true, so this standing branch plays only before the
			// first Run. Only dir 3 takes the back pose.
			standcount += 1;
			if (standcount > 4) {
				standcount = 0;
				standframe += 1;
				if (standframe > 6) {
					standframe = 1;
				}
			}
			if (dir > 2) {
				drawa.Play ("moonlizardstandback", 0, 1f/3f);
			} else {
				drawa.Play ("moonlizardstand", 0, standframe / 7);
			}
		}
		// The drawer takes the hidden sprite's order and the shadow sits 10 below it, so the
		// shadow always draws behind.
		drawsr.sortingOrder = sr.sortingOrder;
		shadesr.sortingOrder = sr.sortingOrder - 10;
		draw.transform.position = transform.position;
		shade.transform.position = transform.position;
	}

	/// <summary>
	/// MoveX leaves sorting alone, because only y changes the order. Both moves keep the X and Y
	/// cache in step with the transform.
	/// </summary>
	void MoveX(float x) {
		transform.position = TPos(transform.position.x + x, transform.position.y, transform.position.z);
		X = transform.position.x;
	}

	void MoveY(float y) {
		transform.position = TPos(transform.position.x, transform.position.y + y, transform.position.z);
		sr.sortingOrder = (int)(transform.position.y * -60);
		Y = transform.position.y;
	}

	void SetXY(float x, float y) {
		transform.position = TPos (x, y, transform.position.z);
		X = transform.position.x;
		sr.sortingOrder = (int)(transform.position.y * -60);
		Y = transform.position.y;
	}

	/// <summary>
	/// Hides the drawer and shadow together with this object, since they are separate objects that
	/// the enemy's own deactivation would not hide.
	/// </summary>
	public void Remove() {
		draw.gameObject.SetActive (false);
		shade.gameObject.SetActive (false);
		gameObject.SetActive (false);
	}

	bool alwaysfast;
	/// <summary>
	/// Called on the partner when this enemy dies. It adds 0.05 to the fast start, recomputes
	/// fastrunspeed, and pins fasttime at 10 through alwaysfast.
	/// </summary>
	public void GetFast() {
		fasttime = 10;
		faststartspeed += 0.05f;
		alwaysfast = true;
		SetFastSpeed ();
	}

	bool poisoned;
	public VanishingHonker otherlizard;

	/// <summary>
	/// Hits count only while alive and ready. Player attacks and arrows deal damage once each,
	/// checked through their hit flags, and another enemy's contact starts a reversal.
	/// </summary>
	void OnTriggerEnter2D (Collider2D collision)
	{
		if (!dead) {
			if (ready) {
				if (collision.gameObject.tag == "TurokAttack") {
					TurokAttack ta = collision.gameObject.GetComponent<TurokAttack> ();
					if (!ta.hit) {
						// Hitting it while fast only tops fasttime up to 60. Hitting it while slow
						// sets 150 ticks of fast running.
						if (fasttime > 0) {
							fxpool.Slashfx (ta.charge, X, Y + 1, sr.sortingOrder + 1);
							hp -= ta.charge;
							// On death hp is clamped to 0, the partner becomes fast, the collider
							// turns into a trigger, and the tag is cleared so the enemy no longer
							// counts as an enemy.
							if (hp <= 0) {
								hp = 0;
								dead = true;
								otherlizard.GetFast ();
								pcol.isTrigger = true;
								gameObject.tag = "Untagged";
							} else {
								SetFastSpeed ();
							}
							turok.shakecamera = 5;
							turok.HitEnemy (ta.charge);
							hittime = 5;
							if (fasttime < 60) {
								fasttime = 60;
							}
						} else {
							fxpool.Slashfx (ta.charge, X, Y + 1, sr.sortingOrder + 1);
							hp -= ta.charge;
							if (hp <= 0) {
								hp = 0;
								dead = true;
								otherlizard.GetFast ();
								pcol.isTrigger = true;
								gameObject.tag = "Untagged";
							} else {
								SetFastSpeed ();
							}
							turok.shakecamera = 5;
							turok.HitEnemy (ta.charge);
							hittime = 5;
							fasttime = 150;
						}
					}
				} else if (collision.gameObject.tag == "Arrow") {
					Arrow ar = collision.gameObject.GetComponent<Arrow> ();
					if (!ar.destroy && !ar.hit) {
						if (fasttime > 0) {
							hp -= ar.strength;
							// Only this fast branch reads ar.poison; the branch below leaves
							// poisoned unchanged.
							if (ar.poison) {
								poisoned = true;
							}
							hittime = 5;
							ar.destroy = true;
							ar.hitenemy = true;
							ar.hit = true;
							if (hp <= 0) {
								hp = 0;
								dead = true;
								otherlizard.GetFast ();
								pcol.isTrigger = true;
								gameObject.tag = "Untagged";
							} else {
								SetFastSpeed ();
							}
							if (fasttime < 60) {
								fasttime = 60;
							}
						} else {
							hp -= ar.strength;
							hittime = 5;
							ar.destroy = true;
							ar.hitenemy = true;
							ar.hit = true;
							if (hp <= 0) {
								hp = 0;
								otherlizard.GetFast ();
								dead = true;
								pcol.isTrigger = true;
								gameObject.tag = "Untagged";
							} else {
								SetFastSpeed ();
							}
							fasttime = 150;
						}
					}
				} else if (collision.gameObject.tag == "Enemy") {
					// A count already running is not restarted, so one reversal is made per
					// contact window.
					if (turnaround <= 0) {
						turnaround = 20;
					}
				}
			}
		}

	}
	/// <summary>
	/// The same reversal for solid contacts, but without the dead and ready checks.
	/// </summary>
	void OnCollisionEnter2D(Collision2D collision) {
		if (collision.gameObject.tag == "Enemy") {
			if (turnaround <= 0) {
				turnaround = 20;
			}
		}
	}


	/// <summary>
	/// Destroys every helper object Awake created, because they are separate scene objects that
	/// outlive this one otherwise.
	/// </summary>
	void OnDestroy() {
		if (attack != null) {
			Destroy (attack.gameObject);
		}
		Destroy (shade);
		Destroy (draw);

		if (jmpfx != null) {
			Destroy (jmpfx.gameObject);
		}
		if (jmpfxback != null) {
			Destroy (jmpfxback.gameObject);
		}
		for (int i = 0; i < wlkfxs.Length; i++) {
			if (wlkfxs[i] != null) {
				Destroy (wlkfxs[i].gameObject);
			}
		}
		for (int i = 0; i < wlkfxsback.Length; i++) {
			if (wlkfxsback[i] != null) {
				Destroy (wlkfxsback[i].gameObject);
			}
		}
		for (int i = 0; i < rnfxs.Length; i++) {
			if (rnfxs[i] != null) {
				Destroy (rnfxs[i].gameObject);
			}
		}
		for (int i = 0; i < rnfxsback.Length; i++) {
			if (rnfxsback[i] != null) {
				Destroy (rnfxsback[i].gameObject);
			}
		}
		for (int i = 0; i < printpool.Length; i++) {
			if (printpool[i] != null) {
				Destroy (printpool[i].gameObject);
			}
		}
	}

	/// <summary>
	/// Color is a struct, so each call returns a copy of the shared field and callers never share
	/// state.
	/// </summary>
	private Color NColor(float nred, float ngreen, float nblue, float nalpha) {
		acolor.r = nred;
		acolor.g = ngreen;
		acolor.b = nblue;
		acolor.a = nalpha;
		return acolor;
	}

	private Color acolor = Color.white;

	/// <summary>
	/// Fills the shared Vector3 field and returns it. As a struct it is returned as a copy, and
	/// TempV works the same way for Vector2.
	/// </summary>
	private Vector3 TPos(float x, float y, float z) {
		tpos.x = x;
		tpos.y = y;
		tpos.z = z;
		return tpos;
	}
	private Vector3 tpos;

	private Vector2 TempV(float x, float y) {
		tempv.x = x;
		tempv.y = y;
		return tempv;
	}
	private Vector2 tempv;
}
