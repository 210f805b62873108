/*
 * When the player enters, it flags every FlyingHonker to go home at its next turn-around, with a
 * 60-tick cooldown between sends.
 */
using UnityEngine;

public class FlyingHonkerArea : MonoBehaviour {

	FlyingHonker[] honkers;
	int waitcount;

	void Start () {
		honkers = FindObjectsOfType<FlyingHonker> ();
	}

	void FixedUpdate () {
		if (waitcount > 0){
			waitcount --;
		}
	}

	void OnTriggerEnter2D(Collider2D collision) {
		if (collision.tag == "Turok" && waitcount <=0){
			waitcount = 60;
			for (int i = 0; i < honkers.Length; i++){
				honkers[i].gobacktostart = true;
			}
		}
	}
}
