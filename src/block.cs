using UnityEngine;

public class block : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Lower objects get a higher order and draw in front: y = 2 gives -120, y = -1 gives 60.
        // Boomerang uses the same factor of -60, so the two sort against each other.
        GetComponent<SpriteRenderer>().sortingOrder =
                            (int)(transform.position.y * -60);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
