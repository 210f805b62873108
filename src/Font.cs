/*
 * One glyph sprite. Its Animator is frozen so SetChar can choose a frame by normalized time, and
 * SetPos places the glyph and sets its draw order.
 */
using UnityEngine;

public class Font : MonoBehaviour {

	Animator anim;
	float framenum = 1;

	SpriteRenderer sr;
	Vector3 tpos;

	void Awake () {
		anim = GetComponent<Animator> ();
		anim.speed = 0;
		sr = GetComponent<SpriteRenderer> ();
	}
	
	void FixedUpdate () {
	}
	public void SetPos(float X, float Y, int depth){
		tpos.x = X;
		tpos.y = Y;
		tpos.z = 0;
		transform.position = tpos;
		sr.sortingOrder = depth;
	}
	public void SetChar(char letter){
		// The char code picks one of 58 frames: 'A' (65) gives 27, 'a' (97) gives 1, a space gives
		// 57, and unlisted codes give 56. 'A' plays at 27/58 ≈ 0.47.
		framenum = letter;
		if (framenum == 32) {
			framenum = 57;
		} else if (framenum == 33) {
			framenum = 55;
		} else if (framenum == 63) {
			framenum = 54;
		} else if (framenum == 46) {
			framenum = 53;
		} else if (framenum >= 65 && framenum <= 91) {
			framenum -= 38;
		} else if (framenum >= 97 && framenum <= 124) {
			framenum -= 96;
		} else {
			framenum = 56;
		}
		anim.Play ("newtext", 0, framenum / 58);
	}
	public void SetColor(Color c){
		sr.color = c;
	}
}
