/*
 * Builds a segmented boss health bar from sprite prefabs. Awake creates the end cap, and Setup
 * lays out the middle segments leftwards from this object, 5.09 units apart scaled by
 * localScale.x, then puts the cap beyond the last one.
 */
using UnityEngine;

public class BossHP : MonoBehaviour
{
    public GameObject middleprefab;
    public GameObject startprefab;
    private GameObject[] middle;
    private GameObject start;
    private Vector3 tempv;

    private void Awake()
    {
        start = Instantiate(startprefab);
        start.transform.parent = transform;
    }

    public void Setup(int num)
    {
        // Two units count as the ends, and each middle piece stands for two more, using integer
        // division. Example: num 10 gives 4 pieces at offsets of 5.09 to 20.36 times the scale,
        // and the cap at 2.8 + 20.36 = 23.16 times the scale.
        num -= 2;
        middle = new GameObject[num / 2];
        for (int i = 0; i < middle.Length; i++)
        {
            middle[i] = Instantiate(middleprefab);
            middle[i].transform.parent = transform;
            tempv.x = transform.position.x - 5.09f * transform.localScale.x - i * 5.09f * transform.localScale.x;
            tempv.y = transform.position.y;
            middle[i].transform.position = tempv;
            // Each middle piece sorts one step above the previous one, starting from this object's
            // own sorting order.
            middle[i].GetComponent<SpriteRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + i;
        }
        tempv.x = transform.position.x - 2.8f * transform.localScale.x - num / 2 * 5.09f * transform.localScale.x;
        tempv.y = transform.position.y;
        start.transform.position = tempv;
    }

    private void OnDestroy()
    {
        if (start != null)
        {
            Destroy(start);
        }
        if (middle != null)
        {
            for (int i = 0; i < middle.Length; i++)
            {
                if (middle[i] != null)
                {
                    Destroy(middle[i]);
                }
            }
        }
    }
}
