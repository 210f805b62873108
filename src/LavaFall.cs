using UnityEngine;

/// <summary>
/// Hides itself when a block lies at its spot, within a Manhattan distance below 1. This way the
/// only falls that show are those spawned when a block breaks.
/// </summary>
public class LavaFall : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        LavaBlock[] lavablocks = FindObjectsOfType<LavaBlock>();
        for(int num = 0; num < lavablocks.Length; num++)
        {
            if(Mathf.Abs(transform.position.x - lavablocks[num].transform.position.x) + Mathf.Abs(transform.position.y - lavablocks[num].transform.position.y) < 1)
            {
                gameObject.SetActive(false);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
