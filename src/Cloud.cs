/*
 * Bobs a sprite up and down around a base height. It moves by floatspeed each fixed step and
 * reverses at plus or minus maxfloat. Boss clouds sort 2010 further back, bob over a smaller range
 * at half speed, and sit maxfloat plus 0.5 below where they were placed.
 */
using UnityEngine;

public class Cloud : MonoBehaviour
{
	public float yoff;
	private float floatspeed = 0.01f;
	private float floatposy;
	private int dir;
	private float maxfloat;
	private float Y;
	public bool bosscloud;
	private Vector3 tpos;

    // Start is called before the first frame update
    void Start()
    {
		if (bosscloud)
		{
			GetComponent<SpriteRenderer>().sortingOrder = (int)(transform.position.y * -60 - 2000 - 10);
			maxfloat = UnityEngine.Random.Range(0.1f, 0.3f);
			floatposy = UnityEngine.Random.Range(-maxfloat, maxfloat);
			// The integer Range excludes its max, giving 0 to 99. Only 51 to 99 start the cloud
			// moving up, slightly under half the time.
			if (UnityEngine.Random.Range(0, 100) > 50) { dir = 1; }
			// The integer Range gives 1 to 4, so the speed is 0.001 to 0.004 per step; normal
			// clouds use 0.002 to 0.008.
			floatspeed = UnityEngine.Random.Range(1, 5) * 0.001f;
			Y = transform.position.y - maxfloat - 0.5f;
		}
		else
		{
			GetComponent<SpriteRenderer>().sortingOrder = (int)(transform.position.y * -60 + yoff);
			maxfloat = UnityEngine.Random.Range(0.1f, 1);
			floatposy = UnityEngine.Random.Range(-maxfloat, maxfloat);
			if (UnityEngine.Random.Range(0, 100) > 50) { dir = 1; }
			floatspeed = UnityEngine.Random.Range(1, 5) * 0.002f;
			Y = transform.position.y;
		}
	}

	void FixedUpdate()
    {
		if (maxfloat > 0)
		{
			if (dir == 1)
			{
				if (floatposy < maxfloat)
				{
					floatposy += floatspeed;
				}
				else
				{
					dir = 0;
				}
			}
			else
			{
				if (floatposy > -maxfloat)
				{
					floatposy -= floatspeed;
				}
				else
				{
					dir = 1;
				}
			}
			tpos.x = transform.position.x;
			// Only y is driven; x and z keep whatever the transform has, so other code moving the
			// cloud sideways is not overridden.
			tpos.y = Y + floatposy;
			tpos.z = transform.position.z;
			transform.position = tpos;
		}
    }
}
