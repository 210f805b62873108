/*
 * While move is set, each water effect scrolls 0.02 left and 0.012 up per fixed step. Any effect
 * that drifts more than 25 units left of this object is jumped about 87 units right and 52.2 down.
 */
using UnityEngine;

public class OceanEffects : MonoBehaviour {

	public GameObject[] watereffects;
	public bool move;
	float speed = 0.02f;
	float xratio = 0.6f;
	float distance = 87;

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
	// Use this for initialization
	void Start () {
	
	}
	
	void FixedUpdate () {
		if (move) {
			for (int i = 0; i < watereffects.Length; i++) {
				watereffects [i].transform.position = TPos (watereffects [i].transform.position.x - speed,
				                                    watereffects [i].transform.position.y + speed * xratio, 0);
				if (watereffects [i].transform.position.x < transform.position.x - 25) {
					// r is how far past the left bound the effect went, and it is taken off the
					// jump; e.g. 0.02 past gives 86.98 right and 52.188 down.
					float r = transform.position.x - watereffects [i].transform.position.x - 25;
					watereffects [i].transform.position = TPos (watereffects [i].transform.position.x + distance - r,
					watereffects [i].transform.position.y - distance * xratio + r * xratio, 0);
				}
			}
		}
	}
}
