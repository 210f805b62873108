/*
 * Fades its sprite in by 0.01 alpha per fixed step while counting livetime. After more than
 * staytime steps it fades out at the same rate and deactivates itself. The RGB values cached in
 * Start stay fixed, so only alpha changes.
 */
using UnityEngine;

public class ChapterTitle : MonoBehaviour
{
	private float a, r = 1.0f, g = 1.0f, b = 1.0f;
	private int livetime;
	public int staytime = 300;
	private SpriteRenderer sr;

	private Color acolor = Color.white;

	private Color NColor(float nred, float ngreen, float nblue, float nalpha) { acolor.r = nred; acolor.g = ngreen; acolor.b = nblue; acolor.a = nalpha; return acolor; }


	// Use this for initialization
	void Start()
	{
		sr = GetComponent<SpriteRenderer>();
		r = sr.color.r;
		b = sr.color.b;
		g = sr.color.g;
	}

	void FixedUpdate()
	{
		if (livetime > staytime)
		{
			if (a > 0)
			{
				a -= 0.01f;
				// The object deactivates on the step where alpha drops below zero; from full
				// opacity this takes about 100 steps.
				if (a < 0) { a = 0.0f; gameObject.SetActive(false);  }
				else
				{
					sr.color = NColor(r, g, b, a);
				}
			}
		}
		else
		{
			livetime++;
			if (a < 1.0f)
			{
				a += 0.01f;
				if (a > 1.0f) { a = 1.0f; }
				sr.color = NColor(r, g, b, a);
			}
		}
	}
}
