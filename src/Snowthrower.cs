/*
 * Animates a snowman that gathers snow, then rolls and throws snowballs, choosing each animation
 * frame by hand every physics tick. A cycle runs frame numbers 1 to 13: frame 1 is the gather
 * pose, and reaching frame 9 launches the first inactive snowball from a pool of five made in
 * Awake. startdelay holds the cycle at frame 1 until it drops below zero. Sounds play only when
 * Turok is within a Manhattan distance of 15.
 */
using UnityEngine;

public class Snowthrower : MonoBehaviour
{
    int count;
    Animator anim;
    int framenum = 1;
    public int startdelay;
    public Snowball snowballprefab;
    Snowball[] snowballs;
    public int dir;
    public int framedelay = 8;
    public int throwdelay = 8;
    public float throwspeed = 0.2f;
    float gatherframe = 1;
    int gathercount;
    bool flip;
    Turok turok;
    public AudioClip[] sounds;
    AudioSource source;

    void Awake()
    {
        source = GetComponent<AudioSource>();

        anim = GetComponent<Animator>();
        // Speed 0 freezes the animator; FixedUpdate selects each frame with Play and a normalized
        // time.
        anim.speed = 0;
        // Lower positions get higher sorting orders and draw in front: y = 2 gives -120, y = -1
        // gives 60.
        GetComponent<SpriteRenderer>().sortingOrder = (int)(transform.position.y * -60f);

        if (GetComponent<SpriteRenderer>().flipX)
        {
            flip = true;
        }
        // At most five snowballs are in flight; when all are active, frame 9 throws none.
        snowballs = new Snowball[5];
        for (int i = 0; i < snowballs.Length; i++)
        {
            snowballs[i] = Instantiate(snowballprefab);
            snowballs[i].gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        for (int i = 0; i < snowballs.Length; i++)
        {
            if (snowballs[i] != null)
            {
                Destroy(snowballs[i].gameObject);
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        turok = FindObjectOfType<Turok>();
    }

    public void Remove()
    {
        gameObject.SetActive(false);
    }

    void FixedUpdate()
    {
        if (startdelay < 0)
        {
            count++;
            // Frame 1 waits for count to pass throwdelay, later frames for it to pass framedelay
            // or throwdelay, whichever is smaller; with both at 8 each frame lasts 9 ticks, so a
            // 13-frame cycle takes 117 ticks.
            if ((framenum > 1 && count > framedelay) || count > throwdelay)
            {
                count = 0;
                framenum++;
                if (framenum > 13)
                {
                    framenum = 1;
                }
                else if (framenum == 9)
                {
                    if (Mathf.Abs(transform.position.x - turok.X) + Mathf.Abs(transform.position.y - turok.Y) < 15)
                    {
                        Global.PlaySound(source, sounds[1], 0.4f);
                    }

                    for (int i = 0; i < snowballs.Length; i++)
                    {
                        if (!snowballs[i].gameObject.activeSelf)
                        {
                            snowballs[i].Add();
                            // A flipped sprite launches from 1.5 right of and 0.5 below its
                            // position instead of from the position itself.
                            if (flip)
                            {
                                snowballs[i].Setup(transform.position.x + 1.5f, transform.position.y - 0.5f, throwspeed, dir);
                            }
                            else
                            {
                                snowballs[i].Setup(transform.position.x, transform.position.y, throwspeed, dir);
                            }
                            // Setting i past the end stops the search after the first free
                            // snowball.
                            i = snowballs.Length;
                        }
                    }
                }
            }
        }
        else
        {
            startdelay--;
        }

        // Also runs during startdelay, since framenum starts at 1, so the thrower gathers while
        // waiting.
        if (framenum == 1)
        {
            gathercount++;
            // gatherframe steps every 5 ticks through 1, 2, 3, giving normalized times 0.25, 0.5
            // and 0.75; the gather sound plays each time it wraps back to 1.
            if (gathercount > 4)
            {
                gathercount = 0;
                gatherframe++;
                if (gatherframe > 3)
                {
                    gatherframe = 1;
                    if (Mathf.Abs(transform.position.x - turok.X) + Mathf.Abs(transform.position.y - turok.Y) < 15)
                    {
                        Global.PlaySound(source, sounds[0], 0.4f);
                    }

                }
            }
            anim.Play("snowmengathersnow", 0, gatherframe / 4);
        }
        else
        {
            // framenum / 14 places frames 2 to 13 in the roll clip; frame 9 gives about 0.64.
            anim.Play("snowmanballroll", 0, (float)framenum / 14);
        }
    }
}
