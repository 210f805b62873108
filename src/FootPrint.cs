/*
 * A fading sprite mark: New places and shows it, then FixedUpdate counts down its life, fades it
 * over the last 120 steps and hides it at zero so it can be shown again.
 */
using UnityEngine;

public class FootPrint : MonoBehaviour {
	SpriteRenderer sr;
	Vector3 tpos;
	int livetime = 300;
	public int life = 300;
	public float alpha = 1;
	Color acolor = Color.white;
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
    void Awake() {
		sr = GetComponent<SpriteRenderer>();
		sr.color = NColor(1, 1, 1, alpha);
	}
	
	void FixedUpdate() {
		if (livetime > 0) {
			livetime--;
			if (livetime < 120) {
				// Fades in a straight line scaled by the base alpha; for example, livetime 60 with
				// alpha 0.8 gives 0.5 * 0.8 = 0.4.
				float newalpha = (livetime/120f);
				newalpha *= alpha;
				sr.color = NColor(1f, 1f, 1f, newalpha);
			}
			if (livetime <= 0) {
				gameObject.SetActive(false);
			}
		}
	}

	public void New(float X, float Y) {
		gameObject.SetActive(true);
		transform.position = TPos(X, Y, 0f);
		sr.color = sr.color = NColor(1, 1, 1, alpha);
		livetime = life;
	}

	public void Order(int o) {
		// The 500 offset puts marks far behind objects that share the same order.
		sr.sortingOrder = o - 500;
	}

	/// <summary>
	/// Values 0 to 3 pick the four flip combinations; any other value keeps the current flips.
	/// </summary>
	public void SetDir(int d) {
		if (d == 0) {
			sr.flipX = false;
			sr.flipY = false;
		}
		else if (d == 1) {
			sr.flipX = true;
			sr.flipY = false;
		}
		else if (d == 2) {
			sr.flipX = true;
			sr.flipY = true;
		}
		else if (d == 3) {
			sr.flipX = false;
			sr.flipY = true;
		}
	}


}
