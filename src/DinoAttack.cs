/*
 * A short-lived hit volume. SetPos places it and sets its direction; two physics ticks later it
 * drops 1000 units, plays its clip if marked hit, and deactivates. Reset rewinds it so the object
 * can be reused.
 */
using UnityEngine;

public class DinoAttack : MonoBehaviour {

	protected int livetime;
	public bool hit, low;
	public int dir = -1, damage;
	public float hitback = 0.1f;
	public bool hiteveryone;
	public bool hitsound;
	public bool arrowthrough;
	AudioSource source;
	public bool lowhittime;
	Vector3 tpos;

	Vector3 TPos(float x, float y, float z){
		tpos.x = x;
		tpos.y = y;
		tpos.z = z;
		return tpos;
	}

	void Start () {
		dir = -1;
		if (hitsound){
			source = GetComponent<AudioSource> ();
		}
	}

	void FixedUpdate () {
		livetime ++;
		// The second tick ends the hit (livetime goes 1, then 2); moving it far down first keeps
		// it off other colliders.
		if (livetime > 1){
			if (hit && hitsound) {
				Global.PlaySound (source, source.clip, source.volume);
			}
			transform.position = TPos (transform.position.x, transform.position.y-1000, 0);
			gameObject.SetActive (false);
		}
	}
	public void SetPos(float x, float y, int d){
		transform.position = TPos (x, y, 0);
		dir = d;
	}
	public void Reset(){
		transform.position = TPos (transform.position.x, transform.position.y - 1000, 0);
		livetime = 0;
		hit = false;
	}
}
