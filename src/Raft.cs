/*
 * Moves a raft each physics tick by xvel and yvel, carrying Turok and Andar with it while Turok is
 * on it, and shows pooled water effects around it. Awake finds both characters, freezes the
 * Animator, and pre-creates 10 ripple and 12 splash effect objects, all deactivated; OnDestroy
 * destroys them with the raft. FixedUpdate does nothing while Global.gamepaused is set; otherwise
 * it moves the raft and riders, activates a ripple every 21 ticks and steps the animation frame by
 * hand every 5 ticks. Splash1 and Splash2 are called from outside to lay the splash objects out in
 * four rows of three and show them.
 */
using UnityEngine;

public class Raft : MonoBehaviour {
	public float X;
	public float Y;
	public GameObject[] walls;
	public float xvel;
	public float yvel;
	Turok turok;
	Andar andar;
	public fx watereffectprefab;
	/// <summary>
	/// Counts FixedUpdate ticks; WaterEffect runs when it passes 20, so once every 21 unpaused
	/// ticks.
	/// </summary>
	int effecttime;
	fx[] watereffects;
	public fx splashprefab;
	SpriteRenderer sr;
	fx[] splash;
	Animator anim;
	int framecount;
	/// <summary>
	/// Cycles 1..6 and is turned into a normalized Animator time as framenum/7.
	/// </summary>
	float framenum = 1;

	public bool effects = true;

	Vector3 tpos;
	/// <summary>
	/// Fills one reused Vector3 field; since Vector3 is a struct, callers receive their own copy.
	/// </summary>
	Vector3 TPos (float x, float y, float z )
	{
		tpos.x = x; tpos.y = y; tpos.z = z;
		return tpos;
	}

	void Awake ()
	{
		sr = GetComponent<SpriteRenderer>();
		X = transform.position.x;
		Y = transform.position.y;
		turok = FindObjectOfType<Turok>();
		andar = FindObjectOfType<Andar>();
		anim = GetComponent<Animator>();
		// Speed 0 stops the Animator from advancing by itself; FixedUpdate chooses the frame
		// through Play.
		anim.speed = 0;

		// WaterEffect activates the first inactive ripple in this pool; when all 10 are active,
		// that call spawns nothing.
		watereffects = new fx[10];
		for(int i = 0; i<watereffects.Length; i++)
		{
			watereffects[i] = Instantiate(watereffectprefab);
			watereffects[i].gameObject.SetActive (false);
		}
		
		splash = new fx[12];
		for(int i = 0; i<12; i++)
		{
			splash[i] = Instantiate(splashprefab);
			// Indices 0 to 5, the first two rows placed by Splash1 and Splash2, are flipped.
			if(i<6){splash[i].flip = true;}
			splash[i].gameObject.SetActive (false);
		}
	}

	void OnDestroy ()
	{
		for(int i = 0; i<watereffects.Length; i++)
		{
			if(watereffects[i]!=null){Destroy(watereffects[i].gameObject);}
		}
		for(int i = 0; i<splash.Length; i++)
		{
			if(splash[i]!=null){Destroy(splash[i].gameObject);}
		}
	}

	void WaterEffect ()
	{
		if(effects)
		{
			for(int i = 0; i<watereffects.Length; i++)
			{
				if(watereffects[i].gameObject.activeSelf==false)
				{
					watereffects[i].gameObject.SetActive(true);
					if(xvel>=0)
					{
						watereffects[i].flip = true;
					}else{
						watereffects[i].flip = false;
					}
					watereffects[i].Reset ();
					// A raft at rest gets a ripple 2 units to its left that drifts with its own
					// velocity; a moving raft gets a still ripple 2 units to the side opposite its
					// x motion (X+2 when xvel is negative, otherwise X-2).
					if(xvel==0 && yvel==0)
					{
						watereffects[i].SetPos (X-2, Y+1.2f, 15);
						watereffects[i].xvel = -0.01f;
						watereffects[i].yvel = 0.00625f;
					}else{
						if(xvel<0)
						{
							watereffects[i].SetPos (X+2, Y+1.2f, 15);
						}else{
							watereffects[i].SetPos (X-2, Y+1.2f, 15);
						}
						watereffects[i].xvel = 0;
						watereffects[i].yvel = 0;
					}
					// Forces the loop to end, so at most one ripple is activated per call.
					i = watereffects.Length;
				}
			}
		}
	}

	public void Splash1 ()
	{
		// Each row steps 1.25 in x and 0.78125 in y; for Y=0 the first row's third splash (i=2)
		// sits at X-0.5, y 1.9625, with sorting order (int)(-117.75) = -117.
		float spacing = 1.25f;
		for(int i = 0; i<3; i++)
		{
			splash[i].SetPos (X-3+i*spacing, Y+0.4f+i*spacing*0.625f, (int)((Y+0.4f+i*spacing*0.625f)*-60));
		}
		for(int i = 0; i<3; i++)
		{
			splash[i+3].SetPos (X+0.7f+i*spacing, Y-1.9f+i*spacing*0.625f, (int)((Y-1.9f+i*spacing*0.625f)*-60));
		}
		for(int i = 0; i<3; i++)
		{
			splash[i+6].SetPos (X-3.3f+i*spacing, Y-0.3f-i*spacing*0.625f, (int)((Y-0.3f-i*spacing*0.625f)*-60));
		}
		for(int i = 0; i<3; i++)
		{
			splash[i+9].SetPos (X+0.6f+i*spacing, Y+2-i*spacing*0.625f, (int)((Y-2-i*spacing*0.625f)*-60));
		}
		// Every splash except index 9 is reset and activated; index 9 is left as it was.
		for(int i = 0; i<splash.Length; i++)
		{
			if(i!=9)
			{
				splash[i].Reset();
				splash[i].gameObject.SetActive(true);
			}
		}
	}
	
	public void Splash2 ()
	{
		float spacing = 1.25f;
		for(int i = 0; i<3; i++)
		{
			splash[i].SetPos (X-3+i*spacing, Y+0.4f+i*spacing*0.625f, (int)((Y+0.4f+i*spacing*0.625f)*-60));
		}
		for(int i = 0; i<3; i++)
		{
			splash[i+3].SetPos (X+0.7f+i*spacing, Y-1.9f+i*spacing*0.625f, (int)((Y-1.9f+i*spacing*0.625f)*-60));
		}
		for(int i = 0; i<3; i++)
		{
			splash[i+6].SetPos (X-3.3f+i*spacing, Y-0.3f-i*spacing*0.625f, (int)((Y-0.3f-i*spacing*0.625f)*-60));
		}
		for(int i = 0; i<3; i++)
		{
			splash[i+9].SetPos (X+0.6f+i*spacing, Y+2-i*spacing*0.625f, (int)((Y-2-i*spacing*0.625f)*-60));
		}
		for(int i = 0; i<splash.Length; i++)
		{
			// Same layout as Splash1, but index 11 is the one left out.
			if(i!=11)
			{
				splash[i].Reset();
				splash[i].gameObject.SetActive(true);
			}
		}
	}
	
	void FixedUpdate ()
	{
		if(!Global.gamepaused)
		{
			if(xvel != 0 || yvel != 0)
			{
				transform.position = TPos (transform.position.x+xvel, transform.position.y+yvel, transform.position.z);
				X = transform.position.x;
				Y = transform.position.y;
				// Riders are shifted by the same delta as the raft, and Andar's nextpos moves with
				// him so it keeps the same offset from his position.
				if(turok.onraft)
				{
					turok.MoveX (xvel);
					turok.MoveY (yvel);
					if(turok.Jumpheight()>0)
					{
						// After the move, an airborne Turok (Jumpheight above 0) has JumpZ applied
						// again with his current jump height.
						turok.JumpZ(turok.Jumpheight());
					}
					andar.MoveX (xvel);
					andar.MoveY (yvel);
					andar.nextpos.x += xvel;
					andar.nextpos.y += yvel;
				}
				// Gives 60 sorting steps per world unit of y, offset by -300 so the raft sorts
				// under objects at the same y that use plain Y*-60; Y=1 gives -360.
				GetComponent<SpriteRenderer>().sortingOrder = (int)(Y*-60-300);
			}
			effecttime++;
			if(effecttime>20)
			{
				effecttime = 0;
				WaterEffect ();
			}
			framecount++;
			if(framecount>4)
			{
				framecount = 0;
				framenum++;
				if(framenum>6)
				{
					framenum = 1;
				}
				// For example, framenum 3 plays the "raft" state at normalized time 3/7 ≈ 0.43.
				anim.Play("raft", 0, framenum/7);
			}
		}
	}

	/// <summary>
	/// Teleports the raft and keeps X and Y in step; riders and the sorting order are left
	/// unchanged.
	/// </summary>
	public void Setpos (float x, float y)
	{
		transform.position = new Vector3 (x, y, transform.position.z);
		X = x;
		Y = y;
	}
}
