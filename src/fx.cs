/*
 * Plays a sprite animation frame by frame from FixedUpdate and deactivates itself when it ends,
 * which lets pools reuse it after calling Reset. The Animator is frozen and shown at framenum /
 * numframes. It can also drift at a constant speed, and a pause flag holds the current frame.
 */
using UnityEngine;

public class fx : MonoBehaviour {
	SpriteRenderer sr;
	Animator anim;
	public bool flip;
	public int framewait = 4;
	public int numframes;
	public string animationstring;
	public int endframe;
	public int startframe;
	public bool setframes;
	public int framenum;
	int count;
	public bool move;
	public float xvel;
	public float yvel;
	Vector3 tpos;
	Vector2 tempv;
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
	Vector2 TempV(float x, float y) {
		tempv.x = x;
		tempv.y = y;
		return tempv;
	}

    void Awake() {
		sr = GetComponent<SpriteRenderer>();
		anim = GetComponent<Animator>();
		anim.speed = 0;
		if (setframes) {
			framenum = startframe;
		}
		if (flip) {
			sr.flipX = true;
		}
		
		if (startframe == 0) {
			startframe = 1;
		}

		// Turns the inspector count N into N + 1, so frames 1 to N map to normalized times below
		// 1, and reaching N + 1 ends the effect.
		numframes ++;
	}

	public bool pause;
	void FixedUpdate () {
		if (!Global.gamepaused) {
			if (move) {
				MoveX(xvel);
				MoveY(yvel);
			}

			if (!pause) {
				count++;
			}

			// Each frame lasts framewait + 1 steps; for example, numframes 3 with framewait 4
			// shows frames 1, 2 and 3 and deactivates on step 15.
			if (count > framewait) {
				count = 0;
				framenum++;
				if (framenum >= numframes || (setframes && framenum >= endframe)) {
					framenum--;
					gameObject.SetActive(false);
				}
			}

			if (gameObject.activeSelf) {
				if (flip) {
					sr.flipX = true;
				}
				anim.Play(animationstring, 0, ((float)framenum / (float)numframes));
			}
		}
	}
	
	public void SetPos(float x, float y, int depth) {
		sr.sortingOrder = depth;
		transform.position = TPos(x, y, transform.position.z);
	}

	public void SetAlpha(float a) {
		sr.color = NColor(1f, 1f, 1f, a);
	}

	public void Depth() {
		sr.sortingOrder = (int)(transform.position.y*-60f);
	}

	void MoveX (float x) {
		transform.position = TPos(transform.position.x + x, transform.position.y, transform.position.z);
	}

	void MoveY (float y) {
		transform.position = TPos(transform.position.x, transform.position.y + y, transform.position.z);
	}

	/// <summary>
	/// Rewinds only the timing, frame and flip; position, rotation, scale and alpha keep their last
	/// values.
	/// </summary>
	public void Reset() {
		count = 0;
		if (setframes) {
			framenum = startframe;
		}
		else {
			framenum = 1;
		}

		if (flip) {
			sr.flipX = true;
		}
		else {
			sr.flipX = false;
		}
	}
}
