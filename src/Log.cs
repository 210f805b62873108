/*
 * Acts as a log that the player can jump over and walk around. Each physics step it checks whether
 * the Turok object is close by, then switches the collider and the draw order to match.
 */
using UnityEngine;

public class Log : MonoBehaviour {

	float X;
	float Y;

	Turok turok;
	SpriteRenderer sr;
	bool flip;
	PolygonCollider2D pcol;
	void Start () {
		// The position is stored once, so the checks assume that the log never moves.
		X = transform.position.x;
		Y = transform.position.y;
		pcol = GetComponent<PolygonCollider2D>();
		turok = FindObjectOfType<Turok>();
		sr = GetComponent<SpriteRenderer>();
		sr.sortingOrder = (int)(transform.position.y * -60f);
		if (sr.flipX) {flip=true;}
	}
	
	// FixedUpdate is called at a specific rate - try 60 fps
	void FixedUpdate () {

		// Uses the Manhattan distance, so the player is near when |dx|+|dy| is under 2.
		if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 2f) {
			if (turok.Jumpheight() > 0f) {
				// While airborne, the collider becomes a trigger so the player passes through, and
				// the log draws behind.
				pcol.isTrigger = true;
				GetComponent<SpriteRenderer>().sortingOrder = (int)(transform.position.y * -60f -30);
			} else {
				pcol.isTrigger = false;
				if (flip) {
					// Compares the player against a sloped line through the log with gradient
					// 0.625, mirrored when the sprite is flipped. Above the line the log draws in
					// front (+20), and otherwise it draws behind (-20).
					if (turok.Y > Y + (turok.X - X)*0.625f) {
						GetComponent<SpriteRenderer>().sortingOrder = (int)(transform.position.y * -60f  + 20);
					} else {
						GetComponent<SpriteRenderer>().sortingOrder = (int)(transform.position.y * -60f  - 20);
					}
				} else {
					if (turok.Y > Y + (X - turok.X)*0.625f) {
						GetComponent<SpriteRenderer>().sortingOrder = (int)(transform.position.y * -60f  + 20);
					} else {
						GetComponent<SpriteRenderer>().sortingOrder = (int)(transform.position.y * -60f  - 20);
					}
				}
			}
		}
	}
}
