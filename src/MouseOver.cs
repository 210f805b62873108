/*
 * Sets over while the mouse pointer is over this object's collider.
 */
using UnityEngine;

public class MouseOver : MonoBehaviour {
	
	public bool over;

	void Start () {
	
	}

	void OnMouseEnter() {
		over = true;
	}
	void OnMouseExit() {
		over = false;
	}
}
