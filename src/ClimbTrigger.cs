/*
 * Marks Turok or Andar as touching a climb spot and gives them its direction, plus, for Turok
 * only, its climblevel. This happens only while not blocked. On exit, touchingclimb is cleared and
 * climbdir is set to -1.
 */
using UnityEngine;

public class ClimbTrigger : MonoBehaviour
{
	public int dir;
	public bool blocked;
	public int climblevel;

    // Start is called before the first frame update
    void Start()
    {
	    
    }

    // Update is called once per frame
    void Update()
    {
    }

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (!blocked)
		{
			if (collision.tag == "Turok")
			{
				Turok turok = collision.gameObject.GetComponent<Turok>();
				turok.touchingclimb = true;
				turok.climbdir = dir;
				turok.climblevel = climblevel;
			}
			else if (collision.tag == "Andar")
			{
				Andar andar = collision.gameObject.GetComponent<Andar>();
				andar.touchingclimb = true;
				andar.climbdir = dir;
			}
		}
	}

	void OnTriggerExit2D(Collider2D collision)
	{
		// Exit ignores blocked, so a character who entered before the spot became blocked is still
		// cleared.
		if (collision.tag == "Turok")
		{
			Turok turok = collision.gameObject.GetComponent<Turok>();
			turok.touchingclimb = false;
			turok.climbdir = -1;
		}
		else if (collision.tag == "Andar")
		{
			Andar andar = collision.gameObject.GetComponent<Andar>();
			andar.touchingclimb = false;
			andar.climbdir = -1;
		}	
	}
}
