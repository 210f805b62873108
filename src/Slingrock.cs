/*
 * Simulates a thrown rock that moves in a straight line along the ground while its visible sprite
 * arcs above a ground shadow. On landing it shows a splash, or plays a sound and smoke when over a
 * raft. Awake creates the shadow, the drawer and both landing effects as separate objects. Add
 * resets the flight, and Direction or Direction2 sets the start point and velocity. FixedUpdate
 * advances the arc and calls Remove on landing or after 200 steps, and hitting Turok or Andar
 * spawns an FXPOOL effect and ends the flight.
 */
using UnityEngine;

public class Slingrock : MonoBehaviour
{
    protected float speed = 0.2f;
	protected float xvel;
	protected float yvel;
	protected float xratio = 0.625f;
	protected float yratio = 0.375f;
	protected Transform t;

	protected float height = 1;
	float heightvel = 0.1f;

	public bool hit;
	protected int livetime;

	public int direction;

	public bool destroy;

	public GameObject shadow;
	public GameObject drawer;
	protected GameObject shade;
	protected GameObject draw;
	SpriteRenderer drawsr;
	protected SpriteRenderer sr;

	bool overraft;

	public AudioClip[] sounds;
	bool playsound;

	public fx splashfrontprefab;
	fx splash;
	public fx smokefxprefab;
	fx smoke;
	FXPOOL fxpool;
	SpriteRenderer shadesr;
	int extradamage;

	void Difficulty()
	{
		// Damage to Turok is extradamage times 10: 0, 10 or 20 hp for difficulty 1, 2 or 3. Any
		// other level leaves extradamage at 0.
		if (Global.difficultylevel == 1) {
			extradamage = 0;
		} else if (Global.difficultylevel == 2) {
			extradamage = 1;
		} else if (Global.difficultylevel == 3) {
			extradamage = 2;
		}
	}

	void Awake()
    {
        t = transform;
        sr = GetComponent<SpriteRenderer>();
        sr.color = Global.invisible;

		shade = Instantiate (shadow);
		shadesr = shade.GetComponent<SpriteRenderer> ();
		draw = Instantiate (drawer);
		drawsr = draw.GetComponent<SpriteRenderer> ();

		smoke = Instantiate (smokefxprefab);
		smoke.gameObject.SetActive(false);
		splash = Instantiate (splashfrontprefab);
		splash.gameObject.SetActive (false);

		shade.transform.localScale = TPos (0.5f, 0.5f, 1);
		fxpool = FindObjectOfType<FXPOOL> ();

		Difficulty ();
	}

	void OnDestroy()
	{
		Destroy (shade);
		Destroy (draw);

		if (smoke != null)
			Destroy (smoke.gameObject);
		if (splash != null)
			Destroy (splash.gameObject);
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

	void FixedUpdate()
    {
		if (!Global.gamepaused) {
			// Starting from height 1 with heightvel 0.1, falling by 0.005 a step, the height is
			// 0.02 on the 49th step and about -0.125 on the 50th. The landing effect therefore
			// plays on step 50, and the rock is removed on step 51.
			height += heightvel;
			heightvel -= 0.005f;

			// playsound lets the landing effect play only once. After that, the else branch
			// catches a height at or below 0, clamps it and marks the rock for removal.
			if (height <= 0.01 && !playsound) {
				if (!playsound) {
					playsound = true;
					if (overraft) {
						// Over a raft the rock plays sounds[0] and shows smoke at its drawn
						// height. Anywhere else a front splash is placed 5 sorting steps in front
						// of the rock.
						Global.PlaySound (GetComponent<AudioSource> (), sounds [0], 0.3f);
						smoke.gameObject.SetActive (true);
						smoke.Reset ();
						smoke.SetPos (transform.position.x, transform.position.y + height, sr.sortingOrder);
					} else {
						splash.gameObject.SetActive (true);
						splash.Reset ();
						splash.SetPos (transform.position.x, transform.position.y, sr.sortingOrder + 5);
					}
				}
			} else if (height <= 0) {
				height = 0;
				destroy = true;
			}

			t.position = TPos (t.position.x + xvel, t.position.y + yvel, t.position.z);
			sr.sortingOrder = (int)(t.position.y * -60);
			shade.transform.position = TPos (t.position.x, t.position.y, t.position.z);
			// The drawer is raised by height to show the arc, while the shadow stays at the ground
			// position and sorts 10 below.
			draw.transform.position = TPos (t.position.x, t.position.y + height, t.position.z);
			drawsr.sortingOrder = sr.sortingOrder;
			shadesr.sortingOrder = sr.sortingOrder - 10;
			livetime++;

			// rid of the damn thing off the screen
			if (livetime > 200 || destroy) {
				Remove ();
			}
		}
    }

	public void Add()
	{
		// Resets the arc to height 1 and rising, and clears the landing, removal, raft and
		// lifetime state so a pooled rock can fly again.
		gameObject.SetActive (true);
		draw.gameObject.SetActive (true);
		shade.gameObject.SetActive (true);
		height = 1;
		heightvel = 0.1f;
		playsound = false;
		destroy = false;
		overraft = false;
		livetime = 0;
	}

	public void Remove()
	{
		draw.gameObject.SetActive (false);
		shade.gameObject.SetActive (false);
		gameObject.SetActive (false);
	}

	public void Direction(float x, float y, int d)
	{
		// The rock starts 1 below the given point. With speed 0.2 the components are 0.125 and
		// 0.075: d 0 gives (-0.125, -0.075), d 1 gives (0.125, -0.075) and d 2 gives (-0.125,
		// 0.075). Any other d keeps the previous velocity.
		t.position = TPos (x, y-1, t.position.z);
		if (d == 0) {
			xvel = -speed*xratio;
			yvel = -speed*yratio;
		} else if (d == 1) {
			xvel = speed*xratio;
			yvel = -speed*yratio;
		} else if (d == 2) {
			xvel = -speed*xratio;
			yvel = speed*yratio;
		}
		direction = d;

		sr.sortingOrder = (int)(t.position.y * -60);
		shade.transform.position = TPos (t.position.x, t.position.y, t.position.z);
		draw.transform.position = TPos (t.position.x, t.position.y + height, t.position.z);
		drawsr.sortingOrder = sr.sortingOrder;
		shadesr.sortingOrder = sr.sortingOrder - 10;
	}

	// second setup for roaming cavemen who know the isometric math
	public void Direction2(float x, float y, float xv, float yv)
	{
		// Velocity is the given vector times speed. Direction becomes 3 for positive x and y, 0
		// for positive x with y at or below 0, 2 for x at or below 0 with positive y, and 1
		// otherwise.
		t.position = TPos (x, y, t.position.z);
		xvel = xv*speed;
		yvel = yv * speed;
		if (xvel > 0) {
			if (yvel > 0)
				direction = 3;
			else
				direction = 0;
		} else if (yvel > 0) {
			direction = 2;
		}else
			direction = 1;

		sr.sortingOrder = (int)(t.position.y * -60);
		shade.transform.position = TPos (t.position.x, t.position.y, t.position.z);
		draw.transform.position = TPos (t.position.x, t.position.y + height, t.position.z);
		drawsr.sortingOrder = sr.sortingOrder;
		shadesr.sortingOrder = sr.sortingOrder - 10;
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.gameObject.tag == "Turok") {
			Turok turo = collision.gameObject.GetComponent<Turok> ();
			// Against Turok, damage applies only outside hit time, but the fx and removal happen
			// whenever he is not invincible.
			if (turo.invincible == false) {
				if (turo.hittime <= 0) {
					turo.hp -= extradamage*10;
					turo.getHit (direction, 0.1f);
				}
				fxpool.Arrowfx (1, transform.position.x, transform.position.y, sr.sortingOrder);
				destroy = true;
			}
		} else if (collision.gameObject.tag == "Andar") {
			Andar andar = collision.gameObject.GetComponent<Andar> ();
			// Andar is hit, and the rock removed, only when he is not in water.
			if (andar.inwater == false) {
				andar.GetHit (direction);
				fxpool.Arrowfx (1, transform.position.x, transform.position.y, sr.sortingOrder);
				destroy = true;
			}
		} else if (collision.gameObject.tag == "Raft") {
			// overraft follows raft enter and exit, so the landing effect can tell a raft apart
			// from anywhere else.
			overraft = true;
		} 
	}

	void OnTriggerExit2D(Collider2D collision)
	{
		if (collision.gameObject.tag == "Raft") {
			overraft = false;
		} 
	}
}
