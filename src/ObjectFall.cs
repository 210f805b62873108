/*
 * Simulates a sprite tossed upward that falls back to a ground point. Each fixed step adds
 * heightvel to height and lowers heightvel by gravity while it is above -1, and X and Y drift by
 * xvel and yvel. A separate shade object sits at the ground point. Sorting order comes from the
 * drawn Y and the height, and on landing the sprite turns to 0.7 alpha and may be hidden. Restart
 * replays the fall from values captured in Start and SetPos.
 */
using UnityEngine;

public class ObjectFall : MonoBehaviour {

	public float height;	
	public float heightvel;
	public float xvel, yvel;
	public float gravity = 0.01f;
	public GameObject shadeprefab;
	GameObject shade;
	SpriteRenderer sr;
	SpriteRenderer shadesr;
	public bool destroyonground;
	public float size = 1.0f;
	float startheight;
	float startheightvel;
	float startX, startY;
	bool fall;
	Color acolor = Color.white;
	float X, Y, rotation;
	public float yoff;
	public bool leaffall;
	float floatoff;
	int floatdir;
	Vector3 tpos;
	Vector2 tempv;

	Color NColor(float nred, float ngreen, float nblue, float nalpha)
	{
		acolor.r = nred;
		acolor.g = ngreen;
		acolor.b = nblue;
		acolor.a = nalpha;
		return acolor;
	}
	Vector3 TPos(float x, float y, float z)
	{
		tpos.x = x;
		tpos.y = y;
		tpos.z = z;
		return tpos;
	}
	
	Vector2 TempV(float x, float y)
	{
		tempv.x = x;
		tempv.y = y;
		return tempv;
	}
	
	// Use this for initialization
	void Awake () {
		shade = Instantiate (shadeprefab);
		X = transform.position.x;
		Y = transform.position.y;
	}
	void Start () {
		sr = GetComponent<SpriteRenderer> ();
		shadesr = shade.GetComponent<SpriteRenderer> ();
		shade.transform.localScale = TPos (size, size, 1);
		startheight = height;
		startheightvel = heightvel;
		// Random.Range with int arguments excludes the upper bound, so floatoff starts at -1 or 0
		// and floatdir at 0 or 1.
		floatoff = Random.Range (-1, 1);
		floatdir = Random.Range (0, 2);
	}
	void OnDestroy()
	{
		if (shade != null)
			Destroy (shade);
	}
	public void RandSpeed(float speed)
	{
		xvel = Random.Range (-speed, speed);
		yvel = Random.Range (-speed, speed) * 0.6f;
		// Launch speed scales with speed, e.g. speed 1 gives 0.06 up per step, and rotation in
		// degrees per step is up to 600 times speed either way.
		heightvel = 0.06f * speed;
		rotation = Random.Range (-speed, speed) * 600;
	}
	public void Add()
	{
		gameObject.SetActive (true);
		shade.gameObject.SetActive (true);
	}
	public void Remove()
	{
		shade.gameObject.SetActive (false);
		gameObject.SetActive (false);
	}
	public void SetPos(float x, float y)
	{
		X = x;	
		Y = y;
		transform.position = TPos (X, Y, 0);
		startX = X;
		startY = Y;
	}
	void FixedUpdate () {
		// Updates stop once height reaches 0, so a landed object stays put until Restart restores
		// a height.
		if (height > 0 && !Global.gamepaused) {
			height += heightvel;
			if(heightvel > -1.0f)
				heightvel -= gravity * 1;
			if(height <= 0)
			{
				height = 0;
				if(fall)
					Remove();
			}
			if(leaffall)
			{
				// Leaf sway moves X 0.1 per step toward an offset of -1 or 1 and reverses at the
				// limit, a full swing of 20 steps.
				float max = 1;
				if(floatdir == 0)
				{
					if(floatoff > -max)
					{
					floatoff -= 0.1f;
					X -= 0.1f;
						if(floatoff <= -max)
							floatdir = 1;
					}
				}
				else
				{
					if(floatoff < max)
					{
					floatoff += 0.1f;
					X += 0.1f;
						if(floatoff >= max)
							floatdir = 0;
					}
				}
			}
			X += xvel;
			Y += yvel;
			transform.position = TPos (X, Y + height, 0);
			transform.Rotate(TPos (0, 0, rotation));
			shade.transform.position = TPos (X, Y, 0);
			if(height > 0)
				sr.sortingOrder = (int)(transform.position.y * -60 + yoff + height * 60);
			else
			{
				// A landed sprite sorts 100 below one at the same Y and is tinted to 0.7 alpha.
				sr.sortingOrder = (int)(transform.position.y * -60 - 100 + yoff);
				sr.color=NColor(1.0f,1.0f,1.0f,0.7f);
				if(destroyonground)
				{
					shade.gameObject.SetActive(false);
					gameObject.SetActive(false);
				}
			}
			shadesr.sortingOrder = sr.sortingOrder - 200;
			if(fall && height <= 0)
			{
				Remove();
			}
		}
	}
	public void Restart()
	{
		height = startheight;
		heightvel = startheightvel;
		SetPos (startX, startY);
		sr.color = Color.white;
	}
	void OnTriggerEnter2D(Collider2D collision)
	{
		// fall is set only while the object is inside an ArrowFall-tagged trigger, which makes it
		// hide itself on landing.
		if (collision.gameObject.tag == "ArrowFall") {
			fall = true;
		}
	}	
	
	void OnTriggerExit2D(Collider2D collision)
	{
		if (collision.gameObject.tag == "ArrowFall") {
			fall = false;
		}
	}
}
