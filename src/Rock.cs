/*
 * Handles a throwable rock that sits on a flattened grid of cell positions and shares an occupancy
 * array (2 means taken, 0 means free) with whoever calls SetGrid. The rock's own sprite is hidden;
 * a separate shadow object and a separate drawn object, created in Awake and destroyed in
 * OnDestroy, show it, and every move keeps them in place and in sorting order. A picked-up rock
 * follows a target cursor (throwx, throwy) that MoveThrow and MoveThrowBack shift; Throw launches
 * it there, and FixedUpdate flies it in an arc until it lands and marks the cell taken. SetGrid
 * must be called before any of the grid-indexing methods.
 */
using UnityEngine;

public class Rock : MonoBehaviour { 
	bool pickedup;
	public bool thrown;
	/// <summary>
	/// Lifts the drawn sprite above the ground position while the shadow stays on the ground.
	/// </summary>
	public float height; //used for z position
	float movex;
	float movey;
	public GameObject shadow; //prefab
	public GameObject drawer; //prefab
	protected GameObject shade; //created on spawn
	protected GameObject draw; //created on spawn
	SpriteRenderer drawsr;
	PolygonCollider2D pcol;
	Turok turok;
	AudioSource source;
	public AudioClip sound;
	public fx sandprefab;
	/// <summary>
	/// Indexed row-major as y*gw + x, like the shared taken array.
	/// </summary>
	Vector2[] grid;
	int[] taken;
	public int gw;
	public int gh;
	public int gx;
	public int gy;
	SpriteRenderer sr;
	public int throwx;
	public int throwy;
	public bool throwtarget;
	float vel;
	SpriteRenderer shadesr;
	
	protected float xratio = 0.625f;
	protected float yratio = 0.375f;
	float speed = 0.09f;
	Color acolor = Color.white;
	
	Color NColor (float nred, float ngreen, float nblue, float nalpha)
	{
		acolor.r = nred;
		acolor.g = ngreen;
		acolor.b = nblue;
		acolor.a = nalpha;
		return acolor;
	}
	
	Vector3 tpos;
	Vector3 TPos (float x, float y, float z )
	{
		tpos.x = x; tpos.y = y; tpos.z = z;
		return tpos;
	}

	Vector2 tempv;
	Vector2 TempV (float x, float y)
	{
		tempv.x = x; tempv.y = y;
		return tempv;
	}

	public void goinvisible ()
	{
		drawsr.color = NColor (1, 1, 1, 0.5f);
		shadesr.color = Global.invisible;
	}
	
	void Awake ()
	{
		source = GetComponent<AudioSource>();
		sr = GetComponent<SpriteRenderer>();
		// Gives 60 sorting steps per world unit of y, so lower objects draw on top; y=2 gives
		// -120.
		GetComponent<SpriteRenderer>().sortingOrder = (int)(transform.position.y*-60);
		sr.color = Global.invisible;
		shade = Instantiate(shadow);
		shadesr = shade.GetComponent<SpriteRenderer>();
		draw = Instantiate(drawer);
		drawsr = draw.GetComponent<SpriteRenderer>();
		shade.transform.position = transform.position;
		draw.transform.position = transform.position;
		// The drawn sprite sits one step above the base order and the shadow ten steps below it.
		drawsr.sortingOrder = sr.sortingOrder+1;
		shadesr.sortingOrder = sr.sortingOrder-10;

		turok = FindObjectOfType<Turok>();
		pcol = GetComponent<PolygonCollider2D>();
	}
	
	void OnDestroy ()
	{
		Destroy(shade);
		Destroy(draw);
	}

	void OnTriggerEnter2D (Collider2D collision)
	{
		// Stops horizontal travel inside a crab area; a thrown rock then only falls, landing where
		// it is rather than at its cell.
		if(collision.gameObject.tag == "CrabArea")
		{
			movex = 0;
			movey = 0;
		}
	}

	void OnTriggerStay2D (Collider2D collision)
	{
		if(collision.gameObject.tag == "CrabArea")
		{
			movex = 0;
			movey = 0;
		}
	}

	void FixedUpdate ()
	{
		if(!Global.gamepaused)
		{
			if(thrown)
			{
				// Height starts at 0.5 with vel 0.3, and vel drops 0.03 per tick, so after n ticks
				// height is 0.5 + 0.3n - 0.015n(n-1), which first reaches zero on tick 23.
				height+=vel;
				vel-=0.03f;
				if(height<=0)
				{
					thrown = false;
					height = 0;
					Global.Rumble(0.7f, 12);
					turok.shakecamera = 5;
					Global.PlaySound(source, sound, 0.8f);
					fx temp = Instantiate(sandprefab);
					temp.SetPos (transform.position.x, transform.position.y, sr.sortingOrder+4);
					// Landing marks the target cell taken and makes the collider solid again.
					taken[gy*gw + gx] = 2;
					pcol.isTrigger = false;
				}
				// Once within 0.1 Manhattan distance of the cell, the rock snaps to it and
				// MoveY(0) refreshes the sprites; the 1/20 steps from Throw reach it in about 20
				// ticks, before the landing on tick 23.
				if(Mathf.Abs(grid[gy*gw + gx].x-transform.position.x)+Mathf.Abs(grid[gy*gw + gx].y-transform.position.y) < 0.1f)
				{
					SetPos (grid[gy*gw + gx].x, grid[gy*gw + gx].y);
					MoveY (0);
				}else{
					MoveX (movex);
					MoveY (movey);
				}
			}else if(throwtarget)
			{
				// While aiming, the rock is shown at the cursor cell each tick.
				SetPos (grid[throwy*gw + throwx].x, grid[throwy*gw + throwx].y);
			}
		}
	}

	public float Throwposx ()
	{
		return grid[throwy*gw + throwx].x;
	}

	public float Throwposy ()
	{
		return grid[throwy*gw + throwx].y;
	}
	
	/// <summary>
	/// Returns false when the rock is already held, so it cannot be picked up twice.
	/// </summary>
	public bool Pickup ()
	{
		if(pickedup){return false;}
		pickedup = true;
		pcol.isTrigger = true;
		height = 0;
		return true;
	}

	public bool CheckTaken ()
	{
		if(taken[throwy*gw + throwx] == 2)
		{
			return true;
		}
		return false;
	}
	
	public void Throw (int d)
	{
		SetPos (grid[gy*gw + gx].x, grid[gy*gw + gx].y);
		throwtarget = false;
		taken[gy*gw + gx] = 0;
		pcol.isTrigger = true;
		// The per-tick step is a twentieth of the distance; from cell (0,0) to a cell at (2,1)
		// gives movex 0.1 and movey 0.05.
		movex = (grid[throwy*gw + throwx].x-grid[gy*gw + gx].x)/20;
		movey = (grid[throwy*gw + throwx].y-grid[gy*gw + gx].y)/20;
		vel = 0.3f;
		// The rock's own cell becomes the target now, so the snap and the landing in FixedUpdate
		// both use the target cell.
		gx = throwx;
		gy = throwy;
		drawsr.color = Color.white;
		shadesr.color = Color.white;
		pickedup = false;
		thrown = true;
		height = 0.5f;
	}
	
	public void SetPos (float x, float y)
	{
		transform.position = TPos (x, y, transform.position.z);
		sr.sortingOrder = (int)(transform.position.y*-60);
		shade.transform.position = transform.position;
		if(pickedup)
		{
			draw.transform.position = TPos(transform.position.x, transform.position.y+height, transform.position.z);
		}else{
			draw.transform.position = transform.position;
		}
		drawsr.sortingOrder = sr.sortingOrder+1;
		shadesr.sortingOrder = sr.sortingOrder-10;
	}
	
	/// <summary>
	/// Moves only the transform; FixedUpdate follows every MoveX with MoveY, which updates the
	/// shadow, drawn sprite and sorting.
	/// </summary>
	void MoveX (float x)
	{
		transform.position = TPos (transform.position.x+x, transform.position.y, transform.position.z);
	}
	
	void MoveY (float y)
	{
		transform.position = TPos (transform.position.x, transform.position.y+y, transform.position.z);
		sr.sortingOrder = (int)(transform.position.y*-60);
		shade.transform.position = transform.position;
		draw.transform.position = TPos(transform.position.x, transform.position.y+height, transform.position.z);
		drawsr.sortingOrder = sr.sortingOrder;
		shadesr.sortingOrder = sr.sortingOrder-10;
	}
	
	/// <summary>
	/// Direction codes run 0:+y, 2:-x, 4:-y, 6:+x, with odd codes as the diagonals between them;
	/// there is no bounds check, so callers must keep the cursor inside the gw by gh grid.
	/// </summary>
	public void MoveThrow (int dir)
	{
		if(dir == 0)
		{
			throwy++;
		}else if(dir == 1)
		{
			throwy++;throwx--;
		}else if(dir == 2)
		{
			throwx--;
		}else if(dir == 3)
		{
			throwy--;throwx--;
		}else if(dir == 4)
		{
			throwy--;
		}else if(dir == 5)
		{
			throwy--;throwx++;
		}else if(dir == 6)
		{
			throwx++;
		}else if(dir == 7)
		{
			throwx++;throwy++;
		}
	}

	/// <summary>
	/// Undoes MoveThrow for the same direction code.
	/// </summary>
	public void MoveThrowBack (int dir)
	{
		if(dir == 0)
		{
			throwy--;
		}else if(dir == 1)
		{
			throwy--;throwx++;
		}else if(dir == 2)
		{
			throwx++;
		}else if(dir == 3)
		{
			throwy++;throwx++;
		}else if(dir == 4)
		{
			throwy++;
		}else if(dir == 5)
		{
			throwy++;throwx--;
		}else if(dir == 6)
		{
			throwx--;
		}else if(dir == 7)
		{
			throwx--;throwy--;
		}
	}

	/// <summary>
	/// Keeps references to the caller's arrays, so changes to taken are seen by every holder; it
	/// marks the start cell taken and snaps the rock onto it.
	/// </summary>
	public void SetGrid (Vector2[] gri, int gridwidth, int gridheight, int[] take, int startx, int starty)
	{
		grid = gri;
		gw = gridwidth;
		gh = gridheight;
		taken = take;
		gx = startx;
		gy = starty;
		taken[gy*gw+gx] = 2;
		SetPos (grid[gy*gw+gx].x, grid[gy*gw+gx].y);
	}
}
