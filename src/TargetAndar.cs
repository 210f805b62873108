/*
 * A practice target that runs back and forth along a diagonal until an arrow hits it. Each tick it
 * moves 0.1 units split 5:3 between x and y, and it turns after covering about 9 units. It flips
 * the sprite and steps through a paused animation by normalised time. A valid arrow stops it and
 * sets the public hit flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TargetAndar : MonoBehaviour
{
    float runspeed = 0.1f;
    /// <summary>
    /// 5 / 8f is float division, giving 0.625; with 3 / 8f, each tick moves about 0.0625 in x and
    /// 0.0375 in y.
    /// </summary>
    float xratio = 5 / 8f;
    float yratio = 3 / 8f;
    float rundist;
    int dir;
    float runframe;
    int count;
    float framenum;
    Animator anim;
    SpriteRenderer sr;
    bool stop;
    public bool hit;

    Vector3 tpos;
    Vector2 tempv;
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
    // Start is called before the first frame update
    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        anim = GetComponent<Animator>();
        anim.speed = 0;
    }

    void FixedUpdate()
    {
        if (stop == false)
        {
            count++;
            // The run frame advances every fifth tick and cycles from 0 to 5.
            if (count > 4)
            {
                count = 0;
                runframe++;
                if (runframe > 5)
                {
                    runframe = 0;
                }
            }
            if (dir == 0)
            {
                // Direction 0 shows frames 1 to 6 and direction 1 shows frames 7 to 12 of the
                // 13-frame clip.
                framenum = 1 + runframe;
            }
            else
            {
                framenum = 7 + runframe;
            }
            rundist += runspeed;
            // rundist grows by 0.1 per tick, so the target turns about every 90 ticks and retraces
            // the same line.
            if (rundist > 9)
            {
                if (dir == 0)
                {
                    dir = 1;
                }
                else
                {
                    dir = 0;
                }
                rundist = 0;
            }
            if (dir == 0)
            {
                transform.position = TPos(transform.position.x + runspeed * xratio, transform.position.y - runspeed * yratio, 0);
                sr.flipX = false;
            }
            else
            {
                transform.position = TPos(transform.position.x - runspeed * xratio, transform.position.y + runspeed * yratio, 0);
                sr.flipX = true;
            }
        }

        anim.Play("andarrun", 0, framenum / 13);
        sr.sortingOrder = (int)(transform.position.y * -60);
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Arrow")
        {
            Arrow ar = collision.gameObject.GetComponent<Arrow>();
            // Each arrow counts once: marking it hit stops other targets from claiming it. A
            // stopped target keeps showing its last frame.
            if (ar.destroy == false && ar.hit == false)
            {
                ar.hit = true;
                hit = true;
                stop = true;
            }
        }
    }
}
