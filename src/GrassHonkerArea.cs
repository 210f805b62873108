/*
 * Releases every GrassHonker in its array the first time Turok enters its trigger, by clearing
 * their waitforstart flags. The start flag makes this happen only once.
 */
using System.Collections.Generic;
using UnityEngine;

public class GrassHonkerArea : MonoBehaviour
{
    public GrassHonker[] grasshonkers;
    private List<Vector2> blocks;
    bool start;

    // Start is called before the first frame update
    void Start()
    {
    }

    void FixedUpdate()
    {
        
    }

    void OnTriggerEnter2D(Collider2D collision) {
        if (!start && collision.gameObject.tag == "Turok") {
            start = true;
            for(int i = 0; i < grasshonkers.Length; i++) {
                grasshonkers[i].waitforstart = false;
            }
        }
    }
}
