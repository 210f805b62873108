/*
 * Acts as grass that sways when touched. The Animator is frozen and a chosen frame is shown by
 * playing the clip at a fixed normalized time. Trigger contacts also add to a counter shared on
 * JungleLevel, so a rustle sound plays only on every fifth trigger entry across all grass.
 */
using UnityEngine;

public class LongGrass : MonoBehaviour {

    Animator anim;
    public float numframes=9f;

    public string animstring = "newlonggrass";

    float framenum;
    int count;
    AudioSource source;

    public AudioClip sound;
    JungleLevel jungle;
    private Vector3 tpos;

    Vector3 TPos(float x, float y, float z)
    {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }

    // Use this for initialization
    void Start () {
	    anim = GetComponent<Animator>();
        GetComponent<SpriteRenderer>().sortingOrder = (int)(transform.position.y * -60f);
        // With speed 0 the clip never advances, so the Play calls below act as frame selectors.
        anim.speed = 0f;
        framenum = Random.Range(0f, numframes - 1);
        framenum = 0;
        // Each clump gets a random height between 0.6 and 1 of full size.
        transform.localScale = TPos(1f, Random.Range(0.6f, 1f), 1f);
        // With framenum 0 and 9 frames, this gives time 0.0001. The small offset keeps the time
        // just past the frame's start.
        anim.Play(animstring, 0, (framenum) / numframes + 0.0001f); //stops the animation at the appropriate time
        source = GetComponent<AudioSource>();
        jungle = FindObjectOfType<JungleLevel>();
    }
	
	// FixedUpdate is called at a specific rate - try 60 fps
	void FixedUpdate () {
		
	}

	void OnCollisionEnter2D(Collision2D collision) 
	{
        float oldframenum;
        oldframenum = framenum;
        // Picks a new position from 0 to numframes-1. If it equals the old one, it is stepped by
        // one and wraps back to 0 past the end.
        framenum = Random.Range(0f, numframes - 1);
        if (oldframenum == framenum)
        {
            framenum++;
            if (framenum > numframes - 1)
            {
                framenum = 0;
            }
        }
        anim.Play(animstring, 0, (framenum) / numframes + 0.0001f); //stops the animation at the appropriate time
    }

	void OnTriggerEnter2D(Collider2D collision) {
        float oldframenum;
        oldframenum = framenum;
        framenum = Random.Range(0f, numframes - 1);
        if (oldframenum == framenum)
        {
            framenum++;
            if (framenum > numframes - 1)
            {
                framenum = 0;
            }
        }
        jungle.soundcount++;
        // The counter lives on JungleLevel, so the fifth trigger entry by any grass plays the
        // sound and resets the counter.
        if (jungle.soundcount>4)
		{
            Global.PlaySound(source, sound, 0.9f);
            jungle.soundcount = 0;
        }
        anim.Play(animstring, 0, (framenum ) / numframes + 0.0001f); //stops the animation at the appropriate time
    }
}
