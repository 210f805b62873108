/*
 * Moves a shockwave in a straight line chosen by SetPos and trails pooled fx sprites behind it on
 * each unpaused physics step. The wave hides itself after about 70 steps or when it touches a wall
 * or boss border. Awake builds a pool of 40 hidden fx instances that FixedUpdate reuses, and
 * OnDestroy destroys them with the wave. Callers activate the object, then call SetPos with a
 * direction from 0 to 7 and Reset to restart its lifetime. Touching Turok or Andar applies a hit
 * through their own methods.
 */
using UnityEngine;

public class Shockwave : MonoBehaviour
{

    SpriteRenderer sr;
    Animator anim;

    float framenum;
    int count;
    float xvel;
    float yvel;
    public fx effect;
	private int direction;
    int livetime;

	// Use this for initialization
	void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        anim = GetComponent<Animator>();
        // The wave's own sprite is set to Global.invisible and its animator is frozen at speed 0.
        // What the player sees is the trail of fx spawned in FixedUpdate.
        anim.speed = 0;
        sr.color = Global.invisible;
		pool = new fx[40];
		// Each fx is instantiated without a parent, so it is not destroyed along with the wave.
		// OnDestroy destroys them explicitly.
		for(int i = 0; i<pool.Length; i++)
		{
			pool[i] = Instantiate (effect);
			pool [i].gameObject.SetActive (false);
		}
    }

	fx[] pool;
	fx[] pool2;

	void OnDestroy()
	{
		for(int i = 0; i<pool.Length; i++)
		{
			if (pool [i] != null) 
				Destroy (pool[i].gameObject);
		}
	}
	public int damage;

    float movespeed = 0.8f;

    void FixedUpdate()
    {
	    if (!Global.gamepaused) {
		    // the "wick" of the shockwaves
		    MoveX (xvel);
		    MoveY (yvel);
		    // generate fxs
		    if (direction < 4) {
			    count++;
			    // count is always 1 after the increment, so an fx is spawned on every unpaused
			    // step.
			    if (count > 0) {
				    count = 0;
				    fx use = null;
				    // Takes the first inactive pool entry, and setting i to pool.Length ends the
				    // loop. If all 40 entries are active, no fx is spawned this step.
				    for (int i = 0; i < pool.Length; i++) {
					    if (!pool [i].gameObject.activeSelf) {
						    use = pool [i];
						    i = pool.Length;
					    }
				    }
				    if (use != null) {
					    use.gameObject.SetActive (true);
					    use.Reset ();
					    use.SetPos (transform.position.x, transform.position.y, sr.sortingOrder);
				    }
			    }
		    } else {
			    count++;
			    if (count > 0) {
				    count = 0;
				    fx use = null;
				    fx use2 = null;
				    for (int i = 0; i < pool.Length; i++) {
					    if (!pool [i].gameObject.activeSelf) {
						    use = pool [i];
						    i = pool.Length;
					    }
				    }
				    if (use != null) {
					    use.gameObject.SetActive (true);
					    use.flip = false;
					    use.Reset ();
					    if (direction == 4)
						    use.SetPos (transform.position.x - 1.2f, transform.position.y + 1.5f, sr.sortingOrder);
					    else if (direction == 5)
						    use.SetPos (transform.position.x + 1f, transform.position.y - 0.1f, sr.sortingOrder);
					    else if (direction == 6)
						    use.SetPos (transform.position.x + 1.3f, transform.position.y, sr.sortingOrder);
					    else if (direction == 7)
						    use.SetPos (transform.position.x - 1.1f, transform.position.y + 1.5f, sr.sortingOrder);
				    }
				    // This search runs after the first fx has been activated, so it picks a
				    // different entry.
				    for (int i = 0; i < pool.Length; i++) {
					    if (!pool [i].gameObject.activeSelf) {
						    use2 = pool [i];
						    i = pool.Length;
					    }
				    }
				    if (use2 != null) {
					    use2.gameObject.SetActive (true);
					    use2.flip = true;
					    use2.Reset ();
					    if (direction == 4)
						    use2.SetPos (transform.position.x + 1.6f, transform.position.y + 1.5f, sr.sortingOrder);
					    else if (direction == 5)
						    use2.SetPos (transform.position.x + 1.2f, transform.position.y + 1.5f, sr.sortingOrder);
					    else if (direction == 6)
						    use2.SetPos (transform.position.x - 0.7f, transform.position.y, sr.sortingOrder);
					    else if (direction == 7)
						    use2.SetPos (transform.position.x - 0.9f, transform.position.y - 0.1f, sr.sortingOrder);
				    }
			    }
		    }
		    livetime++;
		    // livetime is 0 after Reset, so the wave deactivates on its 71st unpaused step.
		    if (livetime > 70) {
			    gameObject.SetActive (false);
		    }
	    }

    }

	float xratio = 0.6f;
    /// <summary>
    /// Directions 0 to 3 move 0.8 horizontally and 0.48 vertically, so dir 0 gives (0.8, -0.48);
    /// dir 2 uses 0.61 for a vertical speed of 0.488. Directions 4 to 7 move 1.28 along one axis
    /// only, so dir 4 gives (0, -1.28). Any other value keeps the previous velocity.
    /// </summary>
    public void SetPos(float x, float y, int dir)
    {
        transform.position = new Vector3(x, y, 0);

        if (dir == 0)
        {
            xvel = movespeed;
            yvel = -movespeed * xratio;
        }
        else if (dir == 1)
        {
            xvel = -movespeed;
            yvel = -movespeed * xratio;
        }
        else if (dir == 2)
        {
            xvel = -movespeed;
            yvel = movespeed * (xratio +0.01f);
        }
        else if (dir == 3)
        {
            xvel = movespeed;
            yvel = movespeed * xratio;
        }
        else if (dir == 4)
        {
            xvel = 0;
            yvel = -movespeed * (1 + xratio);
        }
        else if (dir == 5)
        {
            xvel = -movespeed * (1 + xratio);
            yvel = 0;
        }
        else if (dir == 6)
        {
            xvel = 0;
            yvel = movespeed * (1 + xratio);
        }
        else if (dir == 7)
        {
            xvel = movespeed * (1 + xratio);
            yvel = 0;
        }

        // Sorting order is y times -60: at y = 2 the order is -120, so lower objects draw over
        // higher ones.
        sr.sortingOrder = (int)(transform.position.y * -60);

		direction = dir;
    }

    public void Reset()
    {
        livetime = 0;
    }

    Vector3 tpos;
    Vector2 tempv;
    /// <summary>
    /// Writes into the reused field and returns it. Vector3 is a struct, so the caller receives a
    /// copy.
    /// </summary>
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

    void MoveX(float x)
    {
        transform.position = TPos(transform.position.x + x, transform.position.y, transform.position.z);
    }

    void MoveY(float y)
    {
        transform.position = TPos(transform.position.x, transform.position.y + y, transform.position.z);
        sr.sortingOrder = (int)(transform.position.y * -60);
    }

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.gameObject.tag == "Turok") {
			Turok turo = collision.gameObject.GetComponent<Turok> ();
			// Damage applies only when Turok is not in hit time and not invincible. Straight waves
			// (direction above 3) pass -1 to getHit, and diagonal waves pass their own direction.
			if (turo.hittime <= 0 && turo.invincible == false) {
				turo.hp-= damage;
				if (direction > 3)
					turo.getHit (-1, 0.1f);
				else
					turo.getHit (direction, 0.1f);
			}
		} else if (collision.gameObject.tag == "Andar") {
			Andar andar = collision.gameObject.GetComponent<Andar> ();
			andar.GetHit (-1);
		}else if (collision.gameObject.tag == "Wall") {
			gameObject.SetActive (false);
		}else if (collision.gameObject.tag == "BossBorder") {
			gameObject.SetActive (false);
		}
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.gameObject.tag == "Wall") {
			gameObject.SetActive (false);
		}
	}
}
