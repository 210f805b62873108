/*
 * Swaps which object group is active when the player enters this trigger: type 0 shows the inside
 * group, any other type shows the outside one.
 */
using UnityEngine;

public class InCave : MonoBehaviour {
    public GameObject outobjects;
    public GameObject inobjects;
    public int type;

    void OnTriggerEnter2D(Collider2D collision) {
        if(collision.gameObject.tag == "Turok") {
            if(type == 0) {
                outobjects.gameObject.SetActive(false);
                inobjects.gameObject.SetActive(true);
            } else {
                outobjects.gameObject.SetActive(true);
                inobjects.gameObject.SetActive(false);
            }
        }
    }
}
