/*
 * Changes how Turok's shade sprite interacts with sprite masks when the object tagged Turok enters
 * this trigger.
 */
using UnityEngine;

public class ShadeTrigger : MonoBehaviour
{
	public int type;

    Turok turok;
	void Start () {
	    turok = FindObjectOfType<Turok> ();
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
	    if (collision.gameObject.tag == "Turok") {
		    // Type 0 shows the shade only inside sprite masks. Any other value turns masking off.
		    if (type == 0)
			    turok.shade.GetComponent<SpriteRenderer> ().maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
		    else
			    turok.shade.GetComponent<SpriteRenderer> ().maskInteraction = SpriteMaskInteraction.None;

		}
	}
}
