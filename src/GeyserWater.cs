/*
 * Moves one water drop along a fake 3D arc. The root sprite is invisible and only sets the sort
 * order; a shadow clone stays at ground position, and a drawer clone is raised by the current
 * height. Height starts at 1, rises by a random 0.1 to 0.2 per step and loses 0.005 of that speed
 * each step. The drop is destroyed when it lands or after 200 steps.
 */
using UnityEngine;

public class GeyserWater : MonoBehaviour {
	protected float speed = .2f;
	protected float xvel;
	protected float yvel;
	protected float xratio = .625f;
	protected float yratio = .375f;
	protected Transform t;
	public bool hit;
	protected int livetime;
	public int direction;
	public bool destroy;
	float heightvel = .1f;
	protected float height = 1;
	public GameObject shadow;
	public GameObject drawer;
	protected GameObject shade;
	protected GameObject draw;
	SpriteRenderer drawsr;
	protected SpriteRenderer sr;
	SpriteRenderer shadesr;

	Vector3 tpos;
	Vector3 TPos(float x, float y, float z) {
		tpos.x = x;
		tpos.y = y;
		tpos.z = z;
		return tpos;
	}

	Color acolor = Color.white;
	Color NColor(float nred, float ngreen, float nblue, float nalpha) {
		acolor.r = nred;
		acolor.g = ngreen;
		acolor.b = nblue;
		acolor.a = nalpha;
		return acolor;
	}

	void Awake () {
		t = transform;
		sr = GetComponent<SpriteRenderer>();
		sr.color = Global.invisible;
		shade = Instantiate(shadow);
		shadesr = shade.GetComponent<SpriteRenderer>();
		draw = Instantiate(drawer);
		drawsr = draw.GetComponent<SpriteRenderer>();
		shadesr.color = NColor(1, 1, 1, .3f);
		heightvel = Random.Range(.1f, .2f);
		xvel = Random.Range(-.03f, .03f);
		yvel = Random.Range(-.03f, .03f);
	}

	/// <summary>
	/// The clones are separate root objects, so they are removed here along with the drop.
	/// </summary>
	void OnDestroy () {
		Destroy(shade);
		Destroy(draw);
	}

	void FixedUpdate () {
		if (!Global.gamepaused) {
			height += heightvel;
			// With heightvel 0.1, height = 1 + 0.1n - 0.0025n(n-1) reaches 0 near step 50, well
			// before the 200-step limit.
			heightvel -= .005f;
			if (height <= 0) {
				height = 0;
				destroy = true;
			}

			t.position = TPos(t.position.x + xvel, t.position.y + yvel, t.position.z);

			sr.sortingOrder = (int)(t.position.y*-60f);
			shade.transform.position = TPos(t.position.x, t.position.y, t.position.z);
			draw.transform.position = TPos(t.position.x, t.position.y + height, t.position.z);

			drawsr.sortingOrder = sr.sortingOrder;
			// The shadow sorts 10 steps behind the drop and its drawer.
			shadesr.sortingOrder = sr.sortingOrder - 10;

			livetime++;
			if (livetime > 200 || destroy) {
				Destroy(gameObject);
			}
		}
	}

	public void SetPos(float x, float y) {
		t.position = TPos(x, y, t.position.z);
	}

	void OnTriggerEnter2D (Collider2D collision) {

	}
}
