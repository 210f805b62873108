/*
 * Moves a snowball diagonally down the screen, drops it vertically when it crosses tagged trigger
 * zones, and damages Turok on contact. Setup places it and sets its speed and direction; Add
 * reactivates it and clears the fall state. Trigger tags act only for the matching dir: Snowball,
 * Snowball2 and Snowballfall for dir 0, and Snowballturn and Snowballright for dir 1. It
 * deactivates after 500 steps, or right after a Snowballfall drop ends.
 */
using UnityEngine;

public class Snowball : MonoBehaviour
{
    float xvel = -0.2f;
    float yvel = -0.2f;
	float xratio = 0.625f;
	float yratio = 0.375f;
	int livetime;

	bool falling;
	float falldist;
	float fallvel;
	bool falllong;
	float fallheight = 1.2f;

	public int dir;

	SpriteRenderer sr;
	int attackstrength;

	void Difficulty()
	{
		if (Global.difficultylevel == 1) {
			// On entering contact Turok loses attackstrength times 10 (30, 40 or 100). Each later
			// overlapping step outside hit time costs attackstrength.
			attackstrength = 3;
		} else if (Global.difficultylevel == 2) {
			attackstrength = 4;
		} else if (Global.difficultylevel == 3) {
			attackstrength = 10;
		}
	}

	void Start () {
		sr = GetComponent<SpriteRenderer> ();
		Difficulty ();
	}

    Vector3 tpos;
    Vector2 tempv;
    Vector3 TPos(float x, float y, float z)
    {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }

    Vector2 TempV(float x, float y)
    {
        tempv.x = x;
        tempv.y = y;
        return tempv;
    }
	void FixedUpdate ()
    {
		if (falling) {
			// While falling with a horizontal speed below 0.1, the diagonal movement is 1.5 times
			// faster.
			if (Mathf.Abs (xvel) < 0.1f)
				transform.position = TPos (transform.position.x+xvel*1.5f*xratio, transform.position.y+yvel*1.5f*yratio, 0);
			else
				transform.position = TPos (transform.position.x+xvel*xratio, transform.position.y+yvel*yratio, 0);
		} else {
			transform.position = TPos (transform.position.x+xvel*xratio, transform.position.y+yvel*yratio, 0);
		}

		if (falling) {
			// The drop accelerates by 0.01 a step and is clamped so that falldist ends exactly at
			// fallheight. From 0 with height 1.2, the steps 0, 0.01, 0.02 and so on add up to 1.2
			// after about 16 steps.
			if (falldist < fallheight) {
				if (fallvel > fallheight-falldist)
					fallvel = fallheight - falldist;
				falldist += fallvel;
				transform.position = TPos (transform.position.x, transform.position.y - fallvel, 0);
				fallvel += 0.01f;
			} else {
				falling = false;
			}
		}else
			if (falllong) {
			livetime = 500;
		}
		sr.sortingOrder = (int)(transform.position.y * -60);

		if (dir != 0)
			sr.flipX = true;
		else
			sr.flipX = false;
		livetime++;
		if (livetime > 500) {
			gameObject.SetActive (false);
		}
	}

	public void Setup(float x, float y, float speed, int d)
	{
		dir = d;
		// The ball starts 0.5 left of the given x. Dir 0 moves left and any other dir moves right;
		// both move down.
		transform.position = TPos (x-0.5f, y, 0);
		if (dir == 0)
			xvel = -speed;
		else
			xvel = speed;
		yvel = -speed;
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (dir == 0) {
			if (collision.tag == "Snowball") {
				if (!falling && !falllong) {
					falling = true;
					falldist = 0;
					fallvel = 0;
				}
			} else if (collision.tag == "Snowball2") {
				if (!falling && !falllong) {
					falling = true;
					// Starting falldist at minus fallheight doubles the drop: 2.4 for Snowball2
					// and 60 for Snowballfall.
					falldist = -fallheight;
					fallvel = 0;
				}
			} else if (collision.tag == "Snowballfall") {
				falllong = true;
				falling = true;
				fallheight = 30;
				falldist = -fallheight;
			}
		} else if (dir == 1) {
			if (collision.tag == "Snowballturn") {
				// Snowballturn switches a right-moving ball to dir 0 and reverses its horizontal
				// speed, after which the dir 0 tags apply.
				dir = 0;
				xvel = -xvel;
			} else if (collision.tag == "Snowballright") {
				if (!falling && !falllong) {
					falling = true;
					falldist = 0;
					fallvel = 0;
				}
			}
		}

		if (collision.gameObject.tag == "Turok") {
			Turok turo = collision.gameObject.GetComponent<Turok> ();
			if (turo.hittime <= 0) {
				turo.hp -= attackstrength*10;
				if (dir == 0)
					turo.getHit (1, 0.1f);
				else
					turo.getHit (0, 0.1f);
			}
		}

	}

	/// <summary>
	/// Repeats the enter tests on every overlapping step, so a zone the ball is still inside after
	/// a turn still takes effect.
	/// </summary>
	void OnTriggerStay2D(Collider2D collision)
	{
		if (collision.gameObject.tag == "Turok") {
			Turok turo = collision.gameObject.GetComponent<Turok> ();
			if (turo.hittime <= 0) {
				turo.hp -= attackstrength;
				if (dir == 0)
					turo.getHit (1, 0.1f);
				else
					turo.getHit (0, 0.1f);
			}
		} else if (dir == 0) {
			if (collision.tag == "Snowball") {
				if (!falling && !falllong) {
					falling = true;
					falldist = 0;
					fallvel = 0;
				}
			} else if (collision.tag == "Snowball2") {
				if (!falling && !falllong) {
					falling = true;
					falldist = -fallheight;
					fallvel = 0;
				}
			} else if (collision.tag == "Snowballfall") {
				falling = true;
				falllong = true;
				fallheight = 30;
				falldist = -fallheight;
			}
		} else if (dir == 1) {
			if (collision.tag == "Snowballturn") {
				dir = 0;
				xvel = -xvel;
			} else if (collision.tag == "Snowballright") {
				if (!falling && !falllong) {
					falling = true;
					falldist = 0;
					fallvel = 0;
				}
			}
		}
	}

	/// <summary>
	/// Does not reset dir, velocity or position; Setup sets those.
	/// </summary>
	public void Add()
	{
		gameObject.SetActive (true);
		falling = false;
		falllong = false;
		fallvel = 0;
		fallheight = 1.2f;
		livetime = 0;

	}
}
