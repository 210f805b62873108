/*
 * Builds a short stacked wall from block prefabs above this object when it wakes, and removes
 * those blocks again when it is destroyed. The type field chooses which of five slots are filled:
 * type 0 fills all five, type 1 leaves slots 2 and 3 empty and uses the second prefab in slot 1,
 * and type 2 leaves slot 0 empty and hides this object's own sprite in Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class LizardWalls : MonoBehaviour {

	public GameObject blockprefab;
	public GameObject blockprefab2;

	public float yoff;
	public int type;	//0=normal 1 = opening above 2== opening at second

	
	/// <summary>
	/// Holds the spawned blocks so OnDestroy can remove them.
	/// </summary>
	private List<GameObject> blocks;
	private Color acolor = Color.white;
	private Vector3 tpos;

	Color NColor(float nred,float ngreen,float nblue,float nalpha) {
		acolor.r = nred;
		acolor.g = ngreen;
		acolor.b = nblue;
		acolor.a = nalpha;
		return acolor;
	}
	Vector3 TPos(float x,float y,float z) {
		tpos.x = x;
		tpos.y = y;
		tpos.z = z;
		return tpos;
	}

	// Use this for initialization
	void Awake () {
		blocks = new List<GameObject>();
		// Lower objects draw in front. For example, y=2 with yoff=0 gives -120, and the blocks
		// then get -119 to -115.
		GetComponent<SpriteRenderer>().sortingOrder = (int)(transform.position.y * -60f + yoff);
		for (int a=0;a<5;a++) {
			if (type == 0 || (type == 1 && a != 2 && a !=3)  || (type == 2 && a > 0)) {
				GameObject ablock;
                if (type == 1 && a == 1) {
                    ablock = Instantiate(blockprefab2);
				} else {
					ablock = Instantiate(blockprefab);
				}
				// Slot a sits a+1 units above this object, and its sorting order is raised by the
				// same a+1.
				ablock.transform.position = TPos(transform.position.x,transform.position.y + (a+1),transform.position.z);
				ablock.GetComponent<SpriteRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + (a+1);
                blocks.Add(ablock);
			}
		}
    }

    // Start is called before the first frame update
    void Start () {
        if (type == 2) {
            GetComponent<SpriteRenderer>().color = NColor(1f, 1f, 1f, 0f);
        }
	}

	void OnDestroy() {
        for (int a = 0; a < blocks.Count; a++) {
			// Skips entries that have already been destroyed elsewhere.
			if (blocks[a] != null) {
				Destroy(blocks[a].gameObject);
			}
        }
    }
}
