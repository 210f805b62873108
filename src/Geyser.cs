/*
 * Spawns GeyserWater drops in bursts at the position cached in Start: after a first wait of 60
 * steps, it makes two drops per fixed step for 30 steps, then waits 150 steps between bursts.
 */
using UnityEngine;

public class Geyser : MonoBehaviour {
	int waittime = 60;
	int watertime = 0;
	int numwater = 2;
	int waterlength = 30;

	public GeyserWater waterprefab;

	float X;
	float Y;

	void Start () {
		X = transform.position.x;
		Y = transform.position.y;
	}

	void FixedUpdate () {
		if (watertime > 0) {
			watertime--;
			for (int i = 0; i < numwater; i++) {
				GeyserWater t = Instantiate(waterprefab);
				t.SetPos(X, Y);
			}
		}
		else {
			waittime--;
			if (waittime <= 0) {
				watertime = waterlength;
				waittime = 150;
			}
		}
	}
}
