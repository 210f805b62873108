using System.Collections.Generic;
using UnityEngine;

public class BackgroundObject : MonoBehaviour
{
    public float speed = 1f;
    public float numframes = 1f;
    public string animationname = string.Empty;
    public float yoff;
    public bool background = false;

    Vector3 tpos;

    private SpriteRenderer sr;

    private void Awake()
    {

        sr = GetComponent<SpriteRenderer>();
        // Sorting order falls by 60 per world unit of height, so lower objects draw in front; for
        // example, y=2 with yoff=5 gives -115.
        sr.sortingOrder = (int)(transform.position.y * -60.0f + yoff);

        List<GameObject> gl = new List<GameObject>();
        foreach (Transform t in transform)
            gl.Add(t.gameObject);
        // Child i draws at the parent's order plus i+1, so children stack above the parent in
        // hierarchy order.
        for (int i = 0; i < gl.Count; i++) {
            gl[i].GetComponent<SpriteRenderer>().sortingOrder = (int)(transform.position.y * -60.0f + yoff) + i+1;
		}

        if (numframes > 1)
        {
            Animator a = GetComponent<Animator>();
            a.speed = speed;
            // A float between 1 and numframes, divided by numframes, gives each instance a random
            // normalized start time in the animation.
            float f = Random.Range(1, numframes);
            a.Play(animationname, 0, f / numframes);
        }
    }

    public void MovePos(float xdist, float ydist)
    {
        tpos.x = transform.position.x + xdist;
        tpos.y = transform.position.y + ydist;
        tpos.z = 0;
        transform.position = tpos;
        // The order is recomputed because it depends on y; child orders are not updated here.
        sr.sortingOrder = (int)(transform.position.y * -60.0f + yoff);
    }

    public void SetPos(float x, float y)
    {
        // z is forced to 0, as in MovePos.
        tpos.x = x;
        tpos.y = y;
        tpos.z = 0;
        transform.position = tpos;
        sr.sortingOrder = (int)(transform.position.y * -60.0f + yoff);
    }
}
