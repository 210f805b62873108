/*
 * Turns every listed GrassHonker on while an object tagged Turok is inside this trigger area, and
 * stops them all when it leaves.
 */
using UnityEngine;

public class LongGrassArea : MonoBehaviour {

	public GrassHonker[] grasshonkers;

	void Start () {
		
	}
	
	// FixedUpdate is called at a specific rate - try 60 fps
	void FixedUpdate () {
		
	}

	void OnTriggerEnter2D(Collider2D collision) {

		if (collision.gameObject.tag == "Turok") {
			for (int a=0;a<grasshonkers.Length;a++) {
				grasshonkers[a].stop = false;
			}
		}
	}

	void OnTriggerExit2D(Collider2D collision) {
		if (collision.gameObject.tag == "Turok") {
			for (int a=0;a<grasshonkers.Length;a++) {
				grasshonkers[a].stop = true;
			}
		}
	}
}
