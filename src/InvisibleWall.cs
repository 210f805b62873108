/*
 * Fades its sprite in while an object tagged "Turok" stays in its trigger and the wall is active,
 * and fades it back out every fixed step otherwise; its draw order is set once at Start from its
 * height.
 */
using UnityEngine;

public class InvisibleWall : MonoBehaviour
{
	float alpha;
	public bool active;
	private float X;
	private float Y;
	private Color acolor = Color.white;
	private SpriteRenderer sr;
	public bool top;
	public int yoff;
	
	Color NColor(float nred, float ngreen, float nblue, float nalpha)
	{
		acolor.r = nred;
		acolor.g = ngreen;
		acolor.b = nblue;
		acolor.a = nalpha;
		return acolor;
	}
	
	void Start ()
	{
		if (top)
		{
			// Sorting order drops 60 per world unit of height, so y = 2 gives -120 + yoff; the
			// non-top case adds 80, giving -40 + yoff.
			GetComponent<SpriteRenderer>().sortingOrder = (int) (transform.position.y * -60) + yoff;
		}
		else
		{
			GetComponent<SpriteRenderer>().sortingOrder = (int) (transform.position.y * -60 + 80) + yoff;
		}

		sr = GetComponent<SpriteRenderer>();
		sr.color = NColor(1,1,1,0);
	}
	
	void FixedUpdate ()
	{
		if (alpha > 0)
		{
			alpha -= 0.03f;
			if (alpha <= 0)
			{
				alpha = 0;
			}

			sr.color = NColor(1,1,1,alpha);
		}
	}
	
	void OnTriggerStay2D (Collider2D collision)
	{
		if (active && collision.gameObject.tag == "Turok")
		{
			// Rising 0.1 per trigger step against a fall of 0.03 per fixed step, alpha climbs to
			// the 0.7 cap while Turok stays inside.
			alpha += 0.1f;
			if (alpha > 0.7f)
			{
				alpha = 0.7f;
			}
		}
	}
}
