/*
 * Loops a falling water drop and its splash. After a hidden wait, the drop falls from 20 units
 * above its placed spot and moves from the Foreground sorting layer back to its own below height
 * 2. On landing it plays a sound and steps through splash frames 2 to 7 before starting over. No
 * drop is launched while the camera is more than 8 units above the spot.
 */
using UnityEngine;

public class WaterDrip : MonoBehaviour
{
    private int wait;
    private Animator anim;
    private int count;
    /// <summary>
    /// Height above the rest point; 0 means landed or idle.
    /// </summary>
    private float height;
    private float X;
    private float Y;
    public int waittime;
    private CameraControl cam;
    private SpriteRenderer sr;
    private int sortingorder;
    public AudioClip sound;
    private AudioSource source;
    private Color gone;
    private Vector3 tpos;
    private Vector2 tempv;
    public float fallspeed = .3f;
    /// <summary>
    /// Animator frame, shown at framenum/8 with speed 0: 1 while falling, 2 to 7 for the splash.
    /// </summary>
    private float framenum = 1f;

    private Vector3 TPos(float x, float y, float z)
    {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }
    private Vector2 TempV(float x, float y)
    {
        tempv.x = x;
        tempv.y = y;
        return tempv;
    }
    // Use this for initialization
    void Start()
    {
        source = GetComponent<AudioSource>();
        gone = Global.invisible;
        sr = GetComponent<SpriteRenderer>();
        sortingorder = sr.sortingOrder;
        cam = GameObject.FindObjectOfType<CameraControl>();
        anim = GetComponent<Animator>();
        anim.speed = 0f;
        X = transform.position.x;
        Y = transform.position.y;
        if (waittime == 0)
        {
            // Zero in the inspector means a random delay of 100 to 259 ticks; the integer
            // Random.Range excludes its upper bound.
            waittime = Random.Range(100, 260);
        }
    }
    void FixedUpdate()
    {
        if (!Global.gamepaused)
        {
            if (height > 0)
            {
                if (wait > 0)
                {
                    wait--;
                    if (wait <= 0)
                    {
                        sr.color = Color.white;
                    }
                }
                else
                {
                    // At fallspeed .3 the drop crosses height 2 on the 61st falling tick (1.7) and
                    // lands on the 67th.
                    height -= fallspeed;
                }
                if (height < 2)
                {
                    sr.sortingLayerName = "Default";
                    sr.sortingOrder = sortingorder;
                }
                if (height <= 0)
                {
                    height = 0;
                    framenum = 2f;
                    Global.PlaySound(source, sound, 1);
                }
            }
            else
            {
                // Landed: a new frame every six ticks; after frame 7 the cycle restarts hidden at
                // frame 1.
                count++;
                if (count > 5)
                {
                    count = 0;
                    framenum++;
                    if (framenum > 7)
                    {
                        framenum = 1;
                        // With the camera far above, height stays 0, so this branch repeats
                        // invisibly and checks again each cycle.
                        if (cam.transform.position.y > Y + 8)
                        {
                            height = 0;
                        }
                        else
                        {
                            height = 20;
                            sr.sortingLayerName = "Foreground";
                            sr.sortingOrder = 10;
                        }
                        wait = waittime;
                        sr.color = gone;
                    }
                }
            }
            anim.Play("waterdrop", 0, framenum / 8f);
            transform.position = TPos(X, Y + height, 0);
        }
    }
}
