/*
 * A breakable barricade on a climb route. Start marks the linked ClimbTrigger blocked and makes
 * the wall solid. A Turok attack with charge above 2 unblocks both, drops six pre-made falling
 * sticks and hides the barricade, while weaker attacks bounce Turok off.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClimbBlocker : MonoBehaviour
{
	public ClimbTrigger climbtrigger;
	private Turok turok;
	public ObjectFall brokenprefab;
	private List<ObjectFall> brokensticks;
	public GameObject wall;
	private PolygonCollider2D pcol;
	public int levelheight = 1;

	void Awake()
	{
		brokensticks = new List<ObjectFall>();
		// The sticks are made up front at this position with random speeds, then removed until the
		// barricade breaks.
		for (int i = 0; i < 6; i++)
		{
			brokensticks.Add(Instantiate(brokenprefab));
		}
		for (int i = 0; i < brokensticks.Count; i++)
		{
			brokensticks[i].SetPos(transform.position.x, transform.position.y);
			brokensticks[i].RandSpeed(0.12f);
			brokensticks[i].destroyonground = true;
			brokensticks[i].Remove();
		}
	}

	// Use this for initialization
	void Start()
	{
		// Sorting order is y times -60; for example, y=2 gives -120, so objects lower on screen
		// draw in front.
		GetComponent<SpriteRenderer>().sortingOrder = (int)((transform.position.y) * -60);

		climbtrigger.blocked = true;
		turok = FindObjectOfType<Turok>();
		wall.GetComponent<PolygonCollider2D>().isTrigger = false;
		pcol = GetComponent<PolygonCollider2D>();
	}

	void OnDestroy()
	{
		// Null checks skip sticks Unity has already destroyed, such as ones that hit the ground
		// with destroyonground set.
		for (int i = 0; i < brokensticks.Count; i++)
		{
			if (brokensticks[i] != null)
			{
				Destroy(brokensticks[i].gameObject);
			}
		}
	}

	void FixedUpdate()
	{
		
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.tag == "TurokAttack")
		{
			if (turok.Y > transform.position.y)//hit from under
			{
				TurokAttack ta = collision.gameObject.GetComponent<TurokAttack>();
				// Charge must be at least 3 to break the barricade.
				if (ta.charge > 2)
				{
					UnBlock();
					turok.HitEnemy(ta.charge);
					Global.level1clearedclimb = true;
					for (int i = 0; i < brokensticks.Count; i++)
					{
						brokensticks[i].Add();
					}
					gameObject.SetActive(false);
				}
				else
				{
					turok.AttackBounce();
				}
			}
		}
	}

	/// <summary>
	/// Turns both colliders into triggers, unblocks the climb and makes the sprite invisible. The
	/// object itself is deactivated separately by the caller.
	/// </summary>
	public void UnBlock()
	{
		pcol.isTrigger = true;
		climbtrigger.blocked = false;
		GetComponent<SpriteRenderer>().color = Global.invisible;
		wall.GetComponent<PolygonCollider2D>().isTrigger = true;
	}
}
