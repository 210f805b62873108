/*
 * Shows a chosen frame of a paused animation clip, so a sprite acts as a digit or icon display.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDIMAGE : MonoBehaviour {

	private Animator anim;
	public bool animated;
	public int numframes;
	public string stringname;
	
	void Awake () {
		anim = GetComponent<Animator>();
		if(anim != null) {
			anim.speed = 0;
		}		
	}

	// Use this for initialization
	void Start () {
		
	}

	void FixedUpdate () {

	}

	public void SetFrame(int frame) {
		if(anim == null) {
			anim = GetComponent<Animator>();			
		}
		if(anim != null && gameObject.activeInHierarchy == true) {
			// Frame f maps to normalized time f/(numframes+1): numframes 10, frame 3 gives 3/11.
			anim.Play(stringname, 0, (float)frame / (numframes + 1));
        }
	}
}
