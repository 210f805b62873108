/*
 * Hit-detection component that turns physics contacts into public flags for other scripts to poll.
 * Trigger and collision callbacks set or clear the flags by the other object's tag (Turok,
 * WallCheck, TurokAttack or Arrow) and record the strength and kind of any attack that lands.
 * Flags raised on enter stay raised until a matching exit callback or Reset clears them.
 */
using UnityEngine;

public class Trigger : MonoBehaviour {
    public bool turokhit;
    public bool inwall;
    public bool hitbyturok;
    public bool turokairhit;

    public float X;
    public float Y;

    public PolygonCollider2D coll;

    public int livetime;
    public bool canthit;

    public bool turokjumphit;

    public int hitstrength;
    public int hittype;

    public bool touchingturok;

    private Vector3 tpos;
    /// <summary>
    /// Fills one reused field and returns it; Vector3 is a struct, so each caller gets its own
    /// copy.
    /// </summary>
    Vector3 TPos(float x, float y, float z) {
        tpos.x = x; tpos.y = y; tpos.z = z; return tpos;
    }
    private Vector2 tempv;
    Vector2 TempV(float x, float y) {
        tempv.x = x; tempv.y = y; return tempv;
    }

    // Use this for initialization
    void Start () {
        coll = GetComponent<PolygonCollider2D>();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    public void Setpos(float x, float y) {
        transform.position = TPos(x, y, 0);
    }
    /// <summary>
    /// Also caches the position shifted by the BoxCollider2D offset, so the object needs one; x = 2
    /// with offset.x = 0.5 gives X = 2.5.
    /// </summary>
    public void CavemanSetpos(float x, float y) {
        transform.position = TPos(x, y, 0);
        X = x + GetComponent<BoxCollider2D>().offset.x;
        Y = y + GetComponent<BoxCollider2D>().offset.y;
    }
    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.gameObject.tag == "Turok") {
            touchingturok = true;
            Turok turok = collision.gameObject.GetComponent<Turok>();
            if (!turok.invincible) {
                turokhit = true;
            }
            // Turok counts as an air hit at jump height 0.6 or less and as a jump hit above it.
            if (turok.Jumpheight() <= 0.6f) {
                turokairhit = true;
            }
            else {
                turokjumphit = true;
            }
        }
        if (collision.gameObject.tag == "WallCheck") {
            inwall = true;
        }
        // Melee attacks always register, with their charge as hitstrength and hittype 1; arrows
        // register only while canthit is false, with hittype 2, and are marked as spent.
        if (collision.gameObject.tag == "TurokAttack") {
            hitbyturok = true;
            TurokAttack attk = collision.gameObject.GetComponent<TurokAttack>();
            hittype = 1;
            hitstrength = attk.charge;
        }
        else if (collision.gameObject.tag == "Arrow" && !canthit) {
            hitbyturok = true;
            Arrow attk = collision.gameObject.GetComponent<Arrow>();
            attk.hit = true;
            attk.destroy = true;
            attk.hitenemy = true;
            hitstrength = attk.strength;
            hittype = 2;
        }
    }
    private void OnTriggerStay2D(Collider2D collision) {
        if (collision.gameObject.tag == "WallCheck") {
            inwall = true;
        }
        if (collision.gameObject.tag == "Turok") {
            Turok temp = collision.gameObject.GetComponent<Turok>();
            if (!temp.invincible) {
                turokhit = true;
            }
            // Unlike the enter callback, this runs every physics step and clears turokairhit once
            // Turok rises above 0.6.
            if (temp.Jumpheight() <= 0.6f) {
                turokairhit = true;
            }
            else {
                turokairhit = false;
            }
        }
    }
    private void OnCollisionStay2D(Collision2D collision) {
        // Solid contact with Turok sets turokhit without checking invincible.
        if (collision.gameObject.tag == "Turok") {
            turokhit = true;
            turokairhit = false;
        }
    }
    private void OnCollisionEnter2D(Collision2D collision) {
        if (collision.gameObject.tag == "WallCheck") {
            inwall = true;
        }
        if (collision.gameObject.tag == "Turok") {
            turokhit = true;
        }
    }
    private void OnCollisionExit2D(Collision2D collision) {
        if (collision.gameObject.tag == "WallCheck") {
            inwall = false;
        }
    }
    private void OnTriggerExit2D(Collider2D collision) {
        if (collision.gameObject.tag == "Turok") {
            touchingturok = false;
        }
        if (collision.gameObject.tag == "WallCheck") {
            inwall = false;
        }
        if (collision.gameObject.tag == "TurokAttack") {
            hitbyturok = false;
        }
    }
    /// <summary>
    /// Clears livetime and the hit flags only; inwall, touchingturok and turokjumphit keep their
    /// values.
    /// </summary>
    public void Reset() {
        livetime = 0;
        turokhit = false;
        hitbyturok = false;
        turokairhit = false;
    }
}
