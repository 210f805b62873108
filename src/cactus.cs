using UnityEngine;

public class cactus : MonoBehaviour
{

	// Use this for initialization
	void Start ()
    {
        // The same y-based depth sorting as the bushes, so the two interleave correctly.
        GetComponent<SpriteRenderer>().sortingOrder = (int)(transform.position.y * -60);
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
