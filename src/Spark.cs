/*
 * Makes a sprite drift upward and fade, then reappear at its starting point after a random pause.
 * Start randomizes alpha, pause and step phase, so a group of sparks does not move in unison.
 * Nothing runs while Global.gamepaused is set.
 */
using UnityEngine;

public class Spark : MonoBehaviour
{
    float a = 1;
    float height;
    float startx;
    float starty;
    int count;
    SpriteRenderer sr;
    Color acolor = Color.white;
    int gonecount;

    Vector3 tpos;
    Vector3 TPos(float x, float y, float z)
    {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }

    Vector2 tempv;
    Vector2 TempV(float x, float y)
    {
        tempv.x = x;
        tempv.y = y;
        return tempv;
    }

    Color NColor(float nred, float ngreen, float nblue, float nalpha)
    {
        acolor.r = nred;
        acolor.g = ngreen;
        acolor.b = nblue;
        acolor.a = nalpha;
        return acolor;
    }

    // Start is called before the first frame update
    void Start()
    {
        startx = transform.position.x;
        starty = transform.position.y;
        // Random.Range with ints excludes the maximum, so alpha starts between 0 and 0.99 and the
        // pause between 0 and 299 ticks.
        a = Random.Range(0, 100) * 0.01f;
        sr = GetComponent<SpriteRenderer>();
        gonecount = Random.Range(0, 300);
        count = Random.Range(0, 5);
    }

    void FixedUpdate()
    {
        if (!Global.gamepaused)
        {
            if (a > 0)
            {
                count++;
                // Moves once every 6 ticks, up by 0 to 0.099 and sideways by -0.02 to 0.019, and
                // fades by 0.005 each move, so a full fade from 1 takes 200 moves, 1200 ticks.
                if (count > 5)
                {
                    count = 0;

                    float height = Random.Range(0, 100) * 0.001f;
                    float movex = Random.Range(-20, 20) * 0.001f;

                    transform.position = TPos(transform.position.x + movex, transform.position.y + height, transform.position.z);

                    a -= 0.005f;
                    if (a < 0)
                    {
                        a = 0;
                    }
                    sr.color = NColor(1, 1, 1, a);
                }
    }
            else
            {
                // The color is rewritten only on the next move, so after the reset the sprite
                // stays transparent until that move six ticks later.
                gonecount--;
                if (gonecount <= 0)
                {
                    gonecount = Random.Range(0, 300);
                    transform.position = TPos(startx, starty, transform.position.z);
                    a = 1;
                }
            }
        }
    }
}
