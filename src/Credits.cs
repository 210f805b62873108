/*
 * Scrolls the credits object upward each physics tick after a 100-tick delay. It moves faster
 * while any jump, interact, bow or normal button is held, and stops once y reaches 380. At that
 * point it ends the song, waits 250 more ticks, sets done and clears Global.gamecredits. Outside
 * game-credits mode, Cancel or p1start ends it at once.
 */
using UnityEngine;

public class Credits : MonoBehaviour
{
    int waitcount;

    int controldevice;
    public bool done;

    int time;
    int leavecount;
    private Vector3 tpos;

    /// <summary>
    /// Fills and returns the one reused tpos vector instead of building a new one.
    /// </summary>
    Vector3 TPos(float x, float y, float z)
    {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }

    void Start()
    {

    }

    void FixedUpdate()
    {
        time++;
        if (time == 1200)
        {
            Global.songnum = -8;
            Global.playsong = true;
        }

        if (!Global.gamecredits)
        {
            if (Input.GetButton("Cancel") || Input.GetButton("p1start"))
            {
                done = true;
            }
        }


        if (waitcount > 100)
        {
            if (transform.position.y < 380)
            {
                if (Input.GetButton(Jstring("jump")) || Input.GetButton(Jstring("interact")) || Input.GetButton(Jstring("bow")) || Input.GetButton(Jstring("normal")))
                {
                    // Held buttons scroll 0.4 per tick, eight times the idle 0.05.
                    transform.position = TPos(transform.position.x, transform.position.y + 0.4f, 0);
                }
                else
                {
                    transform.position = TPos(transform.position.x, transform.position.y + 0.05f, 0);
                }
            }
            else
            {
                // The first tick at the top signals the song to end, and ticks 2 to 250 only
                // count.
                if (leavecount == 0)
                {
                    leavecount++;
                    Global.endsong = true;
                }
                else if (leavecount < 250)
                {
                    leavecount++;
                }
                else
                {
                    done = true;
                    Global.gamecredits = false;
                }
            }
        }
        else
        {
            waitcount++;
        }
    }

    private string Jstring(string type)
    {

        // controldevice is never assigned here, so it stays 0 and "jump" becomes "p1jump".
        return "p" + (controldevice+ 1) + type;
    }
}
