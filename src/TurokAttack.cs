/*
 * A short-lived hit area for one of Turok's attacks. A caller places it with SetPos and sets its
 * strength with SetCharge, and after Reset it stays active for two physics ticks before switching
 * itself off.
 */
using UnityEngine;

public class TurokAttack : MonoBehaviour
{

    protected int livetime;

    public int dir;
    public bool hit;

    public int charge;

    private Vector3 tpos;
    private Vector2 tempv;

    protected Vector3 TPos(float x, float y, float z)
    {

        tpos.x = x;
        tpos.y = y;
        tpos.z = z;

        return tpos;

    }

    protected Vector2 TempV(float x, float y)
    {

        tempv.x = x;
        tempv.y = y;
        return tempv;

    }


    // Use this for initialization
    void Awake()
    {


    }

    private void FixedUpdate()
    {

        // Counts ticks since Reset. On the second tick livetime reaches 2 and the object
        // deactivates, so it must be Reset before reuse.
        livetime += 1;

        if(livetime > 1)
        {

            gameObject.SetActive(false);

        }

    }

    public void SetCharge(int c)
    {

       // Stored one higher, so SetCharge(0) gives a charge of 1.
       charge = c + 1;

    }

    public void SetPos(float x, float y, int d)
    {

        transform.position = TPos(x, y, 0);
        dir = d;

    }

    private void OnCollisionStay2D(Collision2D collision)
    {

        if (collision.gameObject.tag == "TurokAttack")
        {

            
            Trigger t = collision.gameObject.GetComponent<Trigger>();
            
            t.hitbyturok = true;

            
        }
        


    }

    public void Reset()
    {

        livetime = 0;
        hit = false;
        charge = 0;


    }


}
