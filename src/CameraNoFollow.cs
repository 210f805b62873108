/*
 * Pauses the camera while Turok is inside this trigger and resumes following on exit. Both steps
 * are skipped while Turok is slow-walking, so a scripted walk keeps the camera settings its scene
 * set.
 */
using UnityEngine;

public class CameraNoFollow : MonoBehaviour
{

    CameraControl cam;
    Turok turok;

    // Use this for initialization
    void Start ()
    {
        cam = FindObjectOfType<CameraControl>();
        turok = FindObjectOfType<Turok>();

    }
	
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Turok")
        {
            if (!turok.slowwalk)
            {
                cam.targetturok = false;
                cam.stop = true;
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Turok")
        {
            if (!turok.slowwalk)
            {
                cam.targetturok = true;
                cam.stop = false;
            }
        }
    }

}
