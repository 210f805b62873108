/*
 * A spider web that fades while the player stands on it and burns when a fire arrow that has hit
 * the ground touches it. Burning steps its animation by hand, spreads to touching webs and finally
 * hides the object. Reset restores its starting look and state, and SetXY places it and plays a
 * sound.
 */
using UnityEngine;

public class Web : MonoBehaviour {
    private float walktime = 0;
    public bool onfire = false;
    private Animator anim;
    private int framecount = 0;
    private float framenum = 1;
    private SpriteRenderer sr;
    private AudioSource source;
    public AudioClip[] sounds;
    private Color acolor = Color.white;
    private Vector3 tpos;
    private Vector2 tempv;
    private Color NColor(float nred, float ngreen, float nblue, float nalpha) {
        acolor.r = nred;
        acolor.g = ngreen;
        acolor.b = nblue;
        acolor.a = nalpha;
        return acolor;
    }
    private Vector3 TPos(float x, float y, float z) {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }
    private Vector2 TempV(float x, float y) {
        tempv.x = x;
        tempv.y = y;
        return tempv;
    }
    private void Awake() {
        source = GetComponent<AudioSource>();
        anim = GetComponent<Animator>();
        // Speed zero freezes playback, so frames are picked only through anim.Play with normalized
        // time framenum/7.
        anim.speed = 0;
        sr = GetComponent<SpriteRenderer>();
    }
    private void FixedUpdate() {
        if (!Global.gamepaused) {
            if (onfire) {
                framecount++;
                // Burning advances one frame every six physics steps. Frame 2 plays the burn
                // sound, and past frame 6 walktime jumps to 201 so the check below hides the web
                // in the same step.
                if (framecount > 5) {
                    framecount = 0;
                    framenum++;
                    if (framenum == 2) {
                        Global.PlaySound(source, sounds[0], 0.3f);
                    }
                    if (framenum > 6) {
                        walktime = 201;
                    }
                }
                anim.Play("spiderweb", 0, framenum / 7);
            }
            if (walktime >= 200) {
                gameObject.SetActive(false);
            } else if (walktime > 100) {
                walktime += 5;
                sr.color = NColor(1, 1, 1, 1 - walktime * 0.005f);
            }

        }
    }
    public void Reset() {
        walktime = 0;        
        onfire = false;
        framecount = 0;
        framenum = 1;
        anim.Play("spiderweb", 0, framenum / 7);
        sr.color = Color.white;
    }
    public void SetXY(float x, float y) {
        transform.position = TPos (x, y, transform.position.z);
        Global.PlaySound(source, sounds[1], 0.3f);
    }
    void OnTriggerStay2D(Collider2D collision) {
        if (collision.tag == "Turok") {
            Turok thiscontroller = collision.gameObject.GetComponent<Turok>();
            // Only grounded contact (jump height zero or less) wears the web down, one unit per
            // physics step.
            if (thiscontroller.Jumpheight() <= 0) {
                walktime++;
                sr.color = NColor(1, 1, 1, 1 - walktime * 0.005f);
            }
        } else if (collision.tag == "Arrow") {
            Arrow thiscontroller = collision.gameObject.GetComponent<Arrow>();
            if (thiscontroller.fire && thiscontroller.hitground) {
                onfire = true;
            }
        }
        // Fire spreads to overlapping webs only once this web's burn has reached frame 3.
        if (onfire && framenum > 2) {
            if (collision.tag == "Web") {
                Web thiscontroller = collision.gameObject.GetComponent<Web>();
                thiscontroller.onfire = true;
            }
        }
    }
}
