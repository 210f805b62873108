/*
 * Moves the camera each fixed step toward a point that tracks Turok or a fixed target through a
 * dead zone, plus a random shake offset. It eases toward that point by linear interpolation. Boss
 * and trigger scripts steer it through targetturok, target, stop and slowcam, and start shakes
 * through Shake.
 */
using XInputDotNetPure;
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    public Turok turok;

    /// <summary>
    /// Right-stick velocity, clamped to ±maxspeed and decayed by drag each tick.
    /// </summary>
    protected float xv;
    protected float yv;
    protected float maxspeed = 0.2f;
    protected float drag = 0.054f;
    protected float width = 4, height = 1;
    protected Transform ct;
    protected float newx;
    protected float newy;
    private int newshaketime;
    protected float framewidth = 1;
    private float framewidth2 = 0.3f;
    protected float shakex;
    protected float shakey;
    public float shaketime;
    public bool targetturok = true;
    public Vector2 target;
    public bool stop;
    public bool slowcam;

    // Use this for initialization
    void Start ()
    {
        ct = transform;
        // Unity ignores targetFrameRate while vSync is on, so it is switched off first.
        QualitySettings.vSyncCount = 0; // VSync must be disabled
        Application.targetFrameRate = 120;
    }

    /// <summary>
    /// power is the number of fixed ticks the shake lasts.
    /// </summary>
    public void Shake(int power)
    {
        shaketime = power;
    }

    Vector3 tpos;

    void FixedUpdate ()
    {
        float h = Input.GetAxis("p1rsh");
        float v = -Input.GetAxis("p1rsv");

        // Each tick adds a fifth of the stick axis before clamping; full deflection gives 0.2,
        // which is already maxspeed.
        xv += h / 5;
        yv += v / 5;

        if(xv > maxspeed)
        {
            xv = maxspeed;
        }
        else if(xv < -maxspeed)
        {
            xv = -maxspeed;
        }

        if (yv > maxspeed)
        {
            yv = maxspeed;
        }
        else if (yv < -maxspeed)
        {
            yv = -maxspeed;
        }

        if (targetturok)
        {
            // Dead zone of 1 unit around Turok. For example, with newx 5 and turok.X 6.4, past 6,
            // newx becomes 5.4.
            if (turok.Y < newy - framewidth)
            {
                newy = turok.Y + framewidth;
            }
            else if (turok.Y > newy + framewidth)
            {
                newy = turok.Y - framewidth;
            }

            if (turok.X < newx - framewidth)
            {
                newx = turok.X + framewidth;
            }
            else if (turok.X > newx + framewidth)
            {
                newx = turok.X - framewidth;
            }
        }
        else
        {
            // stop freezes the point entirely; otherwise the fixed target uses a tighter 0.3-unit
            // dead zone.
            if(!stop)
            {
                if (target.y < newy - framewidth2)
                {
                    newy = target.y + framewidth2;
                }
                else if (target.y > newy + framewidth2)
                {
                    newy = target.y - framewidth2;
                }

                if (target.x < newx - framewidth2)
                {
                    newx = target.x + framewidth2;
                }
                else if (target.x > newx + framewidth2)
                {
                    newx = target.x - framewidth2;
                }
            }
        }

        if (shaketime > 0)
        {
            shaketime--;

            if (shaketime <= 0)
            {
                shakex = 0;
                shakey = 0;
            }
            else
            {
                newshaketime--;

                // A new integer offset within ±shakesetting is picked every shakesetting/3 ticks,
                // or at once if both offsets are zero.
                if (newshaketime <= 0 || (shakex == 0 && shakey == 0))
                {
                    newshaketime = Global.shakesetting / 3;
                    shakex = Random.Range(-Global.shakesetting, Global.shakesetting);
                    shakey = Random.Range(-Global.shakesetting, Global.shakesetting);
                }
            }
        }

        tpos.x = newx + shakex;
        tpos.y = newy + shakey;
        tpos.z = ct.position.z;

        // Lerp closes 5 percent of the gap each tick, or 1.8 percent with slowcam. A 10-unit gap
        // moves 0.5, or 0.18.
        if(slowcam)
            transform.position = Vector3.Lerp(ct.position, tpos, 0.018f);
        else
            transform.position = Vector3.Lerp(ct.position, tpos, 0.05f);

        // Drag pulls each velocity 0.054 toward zero and snaps it to zero when within that amount.
        if (xv > drag)
        {
            xv -= drag;
        }
        else if (xv < -drag)
        {
            xv += drag;
        }
        else
        {
            xv = 0;
        }

        if (yv > drag)
        {
            yv -= drag;
        }
        else if (yv < -drag)
        {
            yv += drag;
        }
        else
        {
            yv = 0;
        }
    }
}
