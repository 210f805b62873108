/*
 * Makes lava blocks crumble once Turok stands on them and spreads the crumbling to neighbouring
 * blocks. OnTriggerStay2D calls Crumble, which flags this block and recursively flags every block
 * within Manhattan distance 2. FixedUpdate then advances each flagged block's crumbletime, jitters
 * the block, scrubs its break animation, and finally swaps it for the hidden fall object made in
 * Awake.
 */
using UnityEngine;

public class LavaBlock : MonoBehaviour
{
    bool crumbling;
    int crumbletime;
    /// <summary>
    /// This amount is added to crumbletime on each unpaused tick. Global.difficultylevel 1, 2 or 3
    /// sets it to 1, 2 or 3, so a block breaks after 100, 50 or 34 ticks; any other level keeps 1.
    /// </summary>
    int crumblespeed = 1;

    public GameObject fallprefab;
    GameObject fall;
    SpriteRenderer sr;
    LavaBlock[] lavablocks;
    Animator anim;
    float X;
    float Y;
    public LavaFall lavafallprefab;

    AudioSource source;
    public AudioClip sound;
    bool crumblesound;

    Vector3 tpos;
    private Vector3 TPos(float x, float y, float z) { tpos.x = x; tpos.y = y; tpos.z = z; return tpos; }
    Vector2 tempv;
    private Vector2 TempV(float x, float y) { tempv.x = x; tempv.y = y; return tempv; }


    void Awake()
    {
        fall = Instantiate(fallprefab);
        fall.transform.position = transform.position;
        fall.gameObject.SetActive(false);

        if(Global.difficultylevel == 1)
        {
            crumblespeed = 1;
        }
        else if(Global.difficultylevel == 2)
        {
            crumblespeed = 2;
        }
        else if (Global.difficultylevel == 3)
        {
            crumblespeed = 3;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        source = GetComponent<AudioSource>();
        sr = GetComponent<SpriteRenderer>();
        // Lower blocks get a higher sortingOrder and so draw in front: y = 1 gives -2070, and y =
        // -1 gives -1950.
        sr.sortingOrder = (int)(transform.position.y * -60 - 2000 - 10);
        lavablocks = FindObjectsOfType<LavaBlock>();
        anim = GetComponent<Animator>();
        // Speed 0 freezes the animator, so frames are chosen by hand through anim.Play's
        // normalized time.
        anim.speed = 0;
        X = transform.position.x;
        Y = transform.position.y;
    }

    private void OnDestroy()
    {
        if(fall != null)
        {
            Destroy(fall);
        }
    }

    void FixedUpdate()
    {
        if(!Global.gamepaused)
        {
            // At speed 3, crumbletime steps from 99 to 102, which still reaches the >= 100 end
            // check.
            if (crumbling && crumbletime < 100)
            {
                crumbletime += crumblespeed;

                float timef = 1;
                if (crumbletime > 99)
                {
                    timef = 7.0f;
                }
                else if (crumbletime > 90)
                {
                    timef = 6.0f;
                }
                else if (crumbletime > 80)
                {
                    timef = 5.0f;
                }
                else if (crumbletime > 70)
                {
                    timef = 4.0f;
                }
                else if (crumbletime > 60)
                {
                    timef = 3.0f;
                }
                else if (crumbletime > 50)
                {
                    timef = 2.0f;
                }
                else
                {
                    timef = 1.0f;
                }

                // Jitter stays within ±0.02 units of the position saved in Start.
                transform.position = TPos(X + Random.Range(-0.2f, 0.2f) * 0.1f, Y + Random.Range(-0.2f, 0.2f) * 0.1f, 0);
                // timef values 1 to 7 map to normalized times 0.125 to 0.875; for example,
                // crumbletime 75 gives timef 4 and time 0.5.
                anim.Play("breakingrock", 0, timef / 8.0f);

                if (crumbletime >= 50 && !crumblesound)
                {
                    Global.PlaySound(source, sound, 0.9f);
                    crumblesound = true;
                }
                if (crumbletime >= 100)
                {
                    fall.gameObject.SetActive(true);
                    // A deactivated block stops getting FixedUpdate, so it stays gone.
                    gameObject.SetActive(false);
                }
            }
        }
    }

    private void Crumble()
    {
        if (!crumbling)
        {
            crumbling = true;
            for (int num = 0; num < lavablocks.Length; num++)
            {
                // Setting the crumbling flag before the loop stops this block, and any block
                // already crumbling, from recursing again.
                if (Mathf.Abs(lavablocks[num].transform.position.x - transform.position.x) + Mathf.Abs(lavablocks[num].transform.position.y - transform.position.y) < 2)
                {
                    lavablocks[num].Crumble();
                }
            }
        }

    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (!crumbling && collision.gameObject.tag == "Turok")
        {
            Turok turok = collision.gameObject.GetComponent<Turok>();
            // Crumbling starts only when Turok's Jumpheight() is zero or below.
            if (turok.Jumpheight() <= 0)
            {
                Crumble();
            }
        }   
    }
}
