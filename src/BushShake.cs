using UnityEngine;

public class BushShake : MonoBehaviour {

    bool shook;
    // Use this for initialization
    void Start ()
    {
        // Sprites lower on screen sort in front. At y = 2 the order is -120, and at y = -1 it is
        // 60.
        GetComponent<SpriteRenderer>().sortingOrder = (int)(transform.position.y * -60);
	}

    // Update is called once per frame
    void Update () {
		
	}

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // shook makes the rustle play only once, on the first enemy contact.
        if(collision.gameObject.tag == "Enemy" && !shook)
        {
            GetComponent<AudioSource>().Play();
            shook = true;
        }
    }
}
