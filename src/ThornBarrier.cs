/*
 * Sets its draw order from its height and damages Turok once on each physical collision.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ThornBarrier : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<SpriteRenderer>().sortingOrder = (int)(transform.position.y * -60);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if(collision.gameObject.tag == "Turok")
        {
            Turok turok = collision.gameObject.GetComponent<Turok>();
            // Touching the barrier costs Turok the same -1 as the plant, with a smaller 0.02
            // second argument.
            turok.getHit(-1, 0.02f);
        }
    }
}
