/*
 * Makes the composite collider a trigger while Turok's Jumpheight is above zero, and makes it
 * solid again only on the second consecutive fixed step at zero height, with framewait counting
 * that delay.
 */
using UnityEngine;

public class JumpableWall : MonoBehaviour
{
	private Turok turok;
	private CompositeCollider2D col;
	private int framewait;
		
	// Use this for initialization
	void Start ()
	{
		turok = (Turok) FindObjectOfType(typeof(Turok));
		col = GetComponent<CompositeCollider2D>();
	}
	
	void FixedUpdate ()
	{
		if (turok.Jumpheight() > 0)
		{
			col.isTrigger = true;
			framewait = 0;
		}
		else
		{
			if (framewait > 0)
			{
				if (col.isTrigger)
				{
					col.isTrigger = false;
				}
			}
			else
			{
				framewait++;
			}
		}
	}
}
