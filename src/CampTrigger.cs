/*
 * Opens the camp menu when the object tagged "Turok" stands in this trigger and presses jump.
 * While the player is inside and the menu is closed, the optional camp image bobs up and down. On
 * a checkenter press, once the tutorial is beaten and Turok can move and has moved, it resets the
 * image, sets cm.inmenu, stops Turok, calls cm.PopUp and records this camp in Global by levelnum
 * and campnum. The same opening runs from both FixedUpdate and OnTriggerStay2D; whichever runs
 * first sets cm.inmenu, which makes the other skip.
 */
using UnityEngine;

public class CampTrigger : MonoBehaviour
{
	public CampMenu cm;

	bool touchingturok;
	Turok turok;



	public GameObject camp;

	SpriteRenderer campsr;
	public int campnum;

	public int levelnum;

	public GameObject campimage;

	/// <summary>
	/// Rest position of the camp image, captured in Start and restored whenever the bobbing stops.
	/// </summary>
	float campx;
	float campy;
	void Start()
    {

		turok = FindObjectOfType<Turok>();
		if (camp != null)
		{
			campsr = camp.GetComponent<SpriteRenderer>();
		}


		if (campimage != null)
		{
			campx = campimage.transform.position.x;
			campy = campimage.transform.position.y;
		}
	}

	/// <summary>
	/// offy is the bob offset; offdir 0 means rising and 1 means falling.
	/// </summary>
	float offy;
	float offdir;
	private void FixedUpdate()
	{
		if (touchingturok == true && cm.inmenu == false)
		{
			// MOVE THE CAMP FIRE AROUND
			if (Global.beatlevel1tutorial == true && turok.cantcontrol == false && turok.hasmoved == true)
			{
				if (campimage != null)
                {
					if (offdir == 0)
                    {
						// Moves 0.003 per step and turns once it passes ±0.03, so each sweep from
						// one side to the other takes about 20 steps.
						offy += .003f;
						if (offy > .03f)
                        {
							offdir = 1;
                        }
                    }
                    else
                    {
						offy -= .003f;
						if (offy < -.03f)
						{
							offdir = 0;
						}
					}
					campimage.transform.position = TPos(campx, campy + offy, campimage.transform.position.z);
				}
			}

			if (cm.checkenter == true)
			{
				if (Global.beatlevel1tutorial == true && turok.cantcontrol == false && turok.hasmoved == true)
				{
					if (campimage != null)
					{
						campimage.transform.position = TPos(campx, campy, campimage.transform.position.z);
					}
					cm.inmenu = true;


					turok.CantMove();
					turok.StopJump();
					cm.PopUp();
					// campnum 1 records campsite 1 and any other number records campsite 2; levels
					// outside 1 to 6 record nothing.
					if (levelnum == 1)
					{
						if (campnum == 1)
						{
							Global.level1campsite = 1;
						}
						else
						{
							Global.level1campsite = 2;
						}
					}
					else if (levelnum == 2)
                    {
						if (campnum == 1)
						{
							Global.level2campsite = 1;
						}
						else
						{
							Global.level2campsite = 2;
						}
					}
					else if (levelnum == 3)
					{
						if (campnum == 1)
						{
							Global.level3campsite = 1;
						}
						else
						{
							Global.level3campsite = 2;
						}
					}
					else if (levelnum == 4)
					{
						if (campnum == 1)
						{
							Global.level4campsite = 1;
						}
						else
						{
							Global.level4campsite = 2;
						}
					}
					else if (levelnum == 5)
					{
						if (campnum == 1)
						{
							Global.level5campsite = 1;
						}
						else
						{
							Global.level5campsite = 2;
						}
					}
					else if (levelnum == 6)
					{
						if (campnum == 1)
						{
							Global.level6campsite = 1;
						}
						else
						{
							Global.level6campsite = 2;
						}
					}




				}

			}
		}
		if (campsr != null)
		{
		}
	}

	Vector3 tpos;
	Vector3 TPos(float x, float y, float z)
    {
		tpos.x = x;
		tpos.y = y;
		tpos.z = z;
		return tpos;
    }


	void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.gameObject.tag == "Turok")
		{
			touchingturok = true;


		}
	}

	void OnTriggerExit2D(Collider2D collision)
	{
		if (collision.gameObject.tag == "Turok")
		{
			// Puts the image back at rest so leaving mid-bob does not leave it offset.
			touchingturok = false;
			if (campimage != null)
			{
				campimage.transform.position = TPos(campx, campy, campimage.transform.position.z);
			}
		}
	}

	void OnTriggerStay2D(Collider2D collision)
	{
		if (cm.inmenu == false)
		{
			if (collision.gameObject.tag == "Turok")
			{
				if (cm.checkenter == true)
				{



					if (Global.beatlevel1tutorial == true && turok.cantcontrol == false && turok.hasmoved == true)
					{
						cm.inmenu = true;
						// This local hides the turok field and uses the Turok component of the
						// colliding object.
						Turok turok = collision.gameObject.GetComponent<Turok>();
						turok.CantMove();
						turok.StopJump();
						cm.PopUp();
						if (levelnum == 1)
						{
							if (campnum == 1)
							{
								Global.level1campsite = 1;
							}
							else
							{
								Global.level1campsite = 2;
							}
						}
						else if (levelnum == 2)
						{
							if (campnum == 1)
							{
								Global.level2campsite = 1;
							}
							else
							{
								Global.level2campsite = 2;
							}
						}
						else if (levelnum == 3)
						{
							if (campnum == 1)
							{
								Global.level3campsite = 1;
							}
							else
							{
								Global.level3campsite = 2;
							}
						}
						else if (levelnum == 4)
						{
							if (campnum == 1)
							{
								Global.level4campsite = 1;
							}
							else
							{
								Global.level4campsite = 2;
							}
						}
						else if (levelnum == 5)
						{
							if (campnum == 1)
							{
								Global.level5campsite = 1;
							}
							else
							{
								Global.level5campsite = 2;
							}
						}
						else if (levelnum == 6)
						{
							if (campnum == 1)
							{
								Global.level6campsite = 1;
							}
							else
							{
								Global.level6campsite = 2;
							}
						}

					}
				}
			}
		}
	}
}
