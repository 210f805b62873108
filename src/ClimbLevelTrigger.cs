/*
 * When Turok enters, copies climblevel to him and sets startclimb; other tags are ignored.
 */
using UnityEngine;

public class ClimbLevelTrigger : MonoBehaviour
{
	public int climblevel;

    void OnTriggerEnter2D(Collider2D collision)
    {
		if (collision.tag == "Turok")
		{
			Turok turok = collision.gameObject.GetComponent<Turok>();
			turok.climblevel = climblevel;
			turok.startclimb = true;
		}
    }
}
