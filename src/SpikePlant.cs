/*
 * A floor plant that damages Turok on a timed cycle once touched. Touching it starts a 60-tick
 * counter in FixedUpdate. At tick 20 it spawns a ring of thorn objects, and at tick 60 it removes
 * them and goes idle. The trigger callbacks start or restart the cycle and apply damage while the
 * counter is past 20.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SpikePlant : MonoBehaviour
{

    /// <summary>
    /// A value of -1 means idle; 0 to 59 is a running cycle, advanced once per FixedUpdate.
    /// </summary>
    int attacktime = -1;
    bool thorns;
    public GameObject thornprefab;
    List<GameObject> spikes;
    float X;
    float Y;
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
        spikes = new List<GameObject>();
        // Lower y gives a higher order, so things further down the screen draw in front; the extra
        // -30 keeps the plant behind objects at the same height.
        GetComponent<SpriteRenderer>().sortingOrder = (int)(transform.position.y * -60 - 30);
        X = transform.position.x;
        // The spawn position is cached so thorns always ring the plant's starting point.
        Y = transform.position.y;
    }

    void FixedUpdate()
    {
        if (attacktime >= 0)
        {
            attacktime++;
            if (attacktime >= 20)
            {
                // The thorns flag makes spawning happen once per cycle, although this block runs
                // on every tick from 20 to 59.
                if(thorns == false)
                {
                    thorns = true;
                    GameObject ob;
                    for (int i = 0; i < 4; i++)
                    {
                        ob = Instantiate(thornprefab);
                        // Sixteen thorns spawn, four around each point 0.9 units left, right,
                        // above and below. The integer Random.Range gives -20 to 19, so each axis
                        // is jittered by -0.3 to 0.285.
                        ob.transform.position = TPos(X - 0.9f + Random.Range(-20, 20) * 0.015f, Y + Random.Range(-20, 20) * 0.015f, 0);
                        ob.GetComponent<SpriteRenderer>().sortingOrder = (int)(ob.transform.position.y * -60);
                        spikes.Add(ob);
                    }
                    for (int i = 0; i < 4; i++)
                    {
                        ob = Instantiate(thornprefab);
                        ob.transform.position = TPos(X + 0.9f + Random.Range(-20, 20) * 0.015f, Y + Random.Range(-20, 20) * 0.015f, 0);
                        ob.GetComponent<SpriteRenderer>().sortingOrder = (int)(ob.transform.position.y * -60);
                        spikes.Add(ob);
                    }
                    for (int i = 0; i < 4; i++)
                    {
                        ob = Instantiate(thornprefab);
                        ob.transform.position = TPos(X + Random.Range(-20, 20) * 0.015f, Y + 0.9f + Random.Range(-20, 20) * 0.015f, 0);
                        ob.GetComponent<SpriteRenderer>().sortingOrder = (int)(ob.transform.position.y * -60);
                        spikes.Add(ob);
                    }
                    for (int i = 0; i < 4; i++)
                    {
                        ob = Instantiate(thornprefab);
                        ob.transform.position = TPos(X + Random.Range(-20, 20) * 0.015f, Y - 0.9f + Random.Range(-20, 20) * 0.015f, 0);
                        ob.GetComponent<SpriteRenderer>().sortingOrder = (int)(ob.transform.position.y * -60);
                        spikes.Add(ob);
                    }
                }
                // At 60 every thorn is destroyed, the list is cleared and the counter returns to
                // -1, ready for the next touch.
                if(attacktime >= 60)
                {
                    attacktime = -1;
                    thorns = false;
                    for (int i = 0; i < spikes.Count; i++)
                    {
                        Destroy(spikes[i]);
                    }
                    spikes.Clear();
                }
            }
        }
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Turok")
        {
            // From idle this moves -1 to 0 and starts the cycle; during a cycle it advances the
            // counter by one extra tick.
            attacktime++;
            if (attacktime > 20)
            {
                Turok turok = collision.gameObject.GetComponent<Turok>();
                if (turok.hittime <=0)
                {
                    turok.getHit(-1, 0.1f);
                }
            }
        }
    }
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.tag != "Turok")
        {
            return;
        }
        // Damage applies from tick 21 to 59 and only when Turok's hittime has run out. Standing on
        // an idle plant restarts the cycle.
        if (attacktime > 20)
        {
            Turok turok = collision.gameObject.GetComponent<Turok>();
            if (turok.hittime <= 0)
            {
                turok.getHit(-1, 0.1f);
            }
        }
        else if (attacktime < 0)
        {
            attacktime++;
        }
    }
}
