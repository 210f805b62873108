/*
 * Moves a pooled mud projectile across the ground plane while a separate height value traces a
 * falling arc, drawing the sprite at that height above a shadow. New resets and reactivates it,
 * then Direction or Direction2 aims it; calling New after aiming would zero the velocity again.
 * FixedUpdate runs the arc, spawns one smoke effect on landing, and parks the object inactive
 * instead of destroying it. OnDestroy removes the shadow, drawer and smoke objects it
 * instantiated. Trigger hits on Turok, Andar, walls or arrow falls each end the flight in their
 * own way.
 */
using UnityEngine;

public class Mudball : MonoBehaviour {
	protected float xvel;
	protected float yvel;
	protected Transform t;
	public bool hit;
	protected float speed = 0.2f;
	protected int livetime;
	public int direction;
	protected float xratio = 0.625f;
	protected float yratio = 0.375f;
	public bool destroy;
	public GameObject shadow;
	public GameObject drawer;
	protected GameObject shade;
	protected GameObject draw;
	SpriteRenderer drawsr;
	protected SpriteRenderer sr;
	float heightvel = 0.1f;
	protected float height = 1f;
	bool overraft;
	public AudioClip[] sounds;
	bool playsound;
	bool hitwall;
	public fx smokefx;
	bool fall;
	float a = 1f;
	Color acolor = Color.white;
	AudioSource source;
	fx smofx;
	/// <summary>
	/// Damage dealt to Turok is this times 10; only difficulty 3 sets it above zero.
	/// </summary>
	int attackstrength;
	SpriteRenderer shadesr;
	Vector3 tpos;
	Vector2 tempv;
	/// <summary>
	/// NColor, TPos and TempV fill one cached struct and return a copy of it.
	/// </summary>
	Color NColor(float nred, float ngreen, float nblue, float nalpha) {
			acolor.r = nred;
			acolor.g = ngreen;
			acolor.b = nblue;
			acolor.a = nalpha;
			return acolor;
		}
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
	void Difficulty() {
		if (Global.difficultylevel == 1) {
			attackstrength = 0;
		speed = 0.2f;
		}
		else if (Global.difficultylevel == 2) {
			attackstrength = 0;
		speed = 0.21f;
		}
		else if (Global.difficultylevel == 3) {
			attackstrength = 1;
		speed = 0.22f;
		}
		}
	void Awake() {
		source = GetComponent<AudioSource>();
		t = transform;
		sr = GetComponent<SpriteRenderer>();
		sr.color = Global.invisible;
		shade = Instantiate(shadow);
		draw = Instantiate(drawer);
		drawsr = draw.GetComponent<SpriteRenderer>();
		shadesr = shade.GetComponent<SpriteRenderer>();
		shade.transform.localScale = TPos(0.5f, 0.5f, 1f);
		smofx = Instantiate(smokefx);
		smofx.gameObject.SetActive(false);
		Difficulty();
		}
	void OnDestroy() {
		Destroy(shade);
		Destroy(draw);
		if (smofx != null) {
			Destroy(smofx.gameObject);
		}
		}
	void FixedUpdate() {
		if (!Global.gamepaused) {
		// height rises by heightvel, which drops 0.005 a tick. From 1 and 0.1 it peaks near tick
		// 20 and reaches -0.125 at tick 50, which starts the smoke; on tick 51 the second branch
		// clamps it and sets destroy.
		height += heightvel;
		heightvel -= 0.005f;
		// playsound only makes the smoke fire once; a falling mudball skips the smoke entirely.
		if ((height <= 0.01 || hitwall || destroy) && !playsound && !fall) {
				playsound = true;
				smofx.gameObject.SetActive(true);
				smofx.Reset();
				smofx.SetPos(transform.position.x, transform.position.y + height, sr.sortingOrder);
			}
		else if (height <= 0 || hitwall) {
				if (!fall) {
					height = 0;
					destroy = true;
				}
			}
		t.position = TPos(t.position.x + xvel, t.position.y + yvel, t.position.z);
		sr.sortingOrder = (int)((t.position.y) * -60);
		shade.transform.position = TPos(t.position.x, t.position.y, t.position.z);
		draw.transform.position = TPos(t.position.x, t.position.y + height, t.position.z);
		drawsr.sortingOrder = sr.sortingOrder;
			shadesr.sortingOrder = sr.sortingOrder-10;
		// After an ArrowFall hit, the drawn sprite fades by 0.04 alpha a tick and is removed after
		// 25 ticks.
		if (fall) {
			shade.gameObject.SetActive(false);
			a -= 0.04f;
			if (a <= 0) {
				destroy = true;
			}
			else {
			drawsr.color = NColor(1, 1, 1, a);
		    }
		}
		livetime++;
		// The object is parked 100 units away and deactivated until New and a Direction call place
		// it again; 200 ticks is the lifetime cap.
		if (livetime > 200 || destroy) {
		shade.gameObject.SetActive(false);
		draw.gameObject.SetActive(false);
		t.position = TPos(t.position.x + 100, t.position.y + 100, t.position.z);
		gameObject.SetActive(false);
		}
		}
		}
	public void New() {
	shade.gameObject.SetActive(true);
	draw.gameObject.SetActive(true);
		xvel = 0;
		yvel = 0;
		hit = false;
		destroy = false;
		hitwall = false;
		playsound = false;
		livetime = 0;
		fall = false;
		heightvel = 0.1f;
		height = 1;
		a = 1;
		drawsr.color = NColor(1, 1, 1, a);
		gameObject.SetActive(true);
	}
	public void Direction(float x, float y, int d) {
		// Starts 1 below the given point. At speed 0.2, d = 0 gives xvel -0.125 and yvel -0.075; d
		// outside 0 to 2 leaves the velocity as it was.
		t.position = TPos(x, y-1, t.position.z);
		if (d == 0) {
			xvel = 0 - (speed * xratio);
		yvel = 0 - (speed * yratio);
		}
		else if (d == 1) {
			xvel = speed * xratio;
		yvel = 0 - (speed * yratio);
		}
		else if (d == 2) {
			xvel = 0 - (speed * xratio);
		yvel = speed * yratio;
		}
		direction = d;
		shade.transform.position = TPos(t.position.x, t.position.y, t.position.z);
		draw.transform.position = TPos(t.position.x, t.position.y + height, t.position.z);
	}
	public void Direction2(float x, float y, float xv, float yv) {
		t.position = TPos(x, y, t.position.z);
		xvel = xv * speed;
		yvel = yv * speed;
		// Direction is taken from the velocity signs, with zero counting as non-positive.
		if (xvel > 0) {
			if (yvel > 0) {
				direction = 3;
			}
			else {
				direction = 0;
			}
		}
		else {
			if (yvel > 0) {
				direction = 2;
			}
			else {
				direction = 1;
			}
		}
		shade.transform.position = TPos(t.position.x, t.position.y, t.position.z);
		draw.transform.position = TPos(t.position.x, t.position.y + height, t.position.z);
	}
	void OnTriggerEnter2D(Collider2D collision) {
		if (collision.gameObject.tag == "Turok") {
			Turok tu = collision.gameObject.GetComponent<Turok>();
			// An invincible Turok lets the mudball pass without ending it.
			if (!tu.invincible) {
			tu.hp -= attackstrength * 10;
			tu.getHit(direction, -0.02f);
			destroy = true;
			tu.mudtime = 60;
			Global.PlaySound(source, sounds[0], 0.7f);
			}
		}
		else if (collision.gameObject.tag == "Andar") {
			Andar an = collision.gameObject.GetComponent<Andar>();
			// Andar in water is not hit, and the mudball keeps flying.
			if (!an.inwater) {
				an.GetHit(direction);
			destroy = true;
			Global.PlaySound(source, sounds[0], 0.7f);
		}
		}
			else if (collision.gameObject.tag == "Wall") {
			hitwall = true;
			Global.PlaySound(source, sounds[0], 0.4f);
			}
		else if (collision.gameObject.tag == "ArrowFall") {
			fall = true;
			Global.PlaySound(source, sounds[0], 0.4f);
		}
		}
	void OnTriggerExit2D(Collider2D collision) {
	}
}
