/*
 * Shows and hides background objects near the camera, checking only one slice of them on each
 * physics step so the whole set is covered over about 40 steps. A startup countdown of 100 steps
 * gathers the objects after 10 steps and hides the preloader after 90. Checking begins once the
 * countdown reaches 0.
 */
using UnityEngine;

public class ShowDecider : MonoBehaviour
{

    int checktime = 40;
	int numobjects;
	BackgroundObject[] objects;
	int numperframe;
	int groupnum;
    float xdistance = 22;
    float ydistance = 14;
	CameraControl cam;
	int starttime = 100;
	public GameObject preloader;

	// Use this for initialization
	void Start ()
    {
		cam = FindObjectOfType<CameraControl> ();
	}

	void FixedUpdate ()
    {
		if (starttime <= 0) {
			// With 200 objects numperframe is 5, so group 0 checks objects 0 to 4 and group 1
			// checks 5 to 9. A group that runs past the end is clipped, and groupnum wraps to 0.
			int firstnum = groupnum * numperframe;
			int lastnum = (groupnum * numperframe) + numperframe;
			groupnum++;
			if (lastnum> numobjects) {
				lastnum = numobjects;
				groupnum = 0;
			}
			for (int i = firstnum; i < lastnum; i++) {

				if (objects [i].background) {
					if (Mathf.Abs (cam.transform.position.x - objects [i].transform.position.x) < xdistance) {
						// An object is visible when it is within 22 of the camera horizontally and
						// between 14 above and 24 below it.
						if (cam.transform.position.y - objects [i].transform.position.y > -ydistance) {
							if (cam.transform.position.y - objects [i].transform.position.y < ydistance + 10) {
								if (!objects [i].gameObject.activeSelf) {

								    objects [i].gameObject.SetActive (true);
								}
								continue;
							}
						}
					} 
					if (objects [i].gameObject.activeSelf) {

					    objects [i].gameObject.SetActive (false);
					}
				}
			}
		} else {
			starttime--;
			if (starttime ==90) {
				objects = FindObjectsOfType<BackgroundObject> ();
				numobjects = objects.Length;
				numperframe = numobjects / checktime;
			} else if (starttime == 10) {
				preloader.gameObject.SetActive (false);
			}
		}
	}

	void OnDestroy()
	{
	}
}
