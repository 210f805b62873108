using UnityEngine;

public class groundblock : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<SpriteRenderer>().color = Color.white;
        // Same y-based ordering as the characters, pushed 1000 lower so ground always draws behind
        // anything at the same height.
        GetComponent<SpriteRenderer>().sortingOrder = (int)(transform.position.y * -60) - 1000;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
