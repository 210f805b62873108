/*
 * Pre-spawns a pool of 30 leaves at this object's position, each from one of three prefabs at
 * roughly one-third odds, and calls Remove on each. While an Enemy-tagged collider stays in the
 * trigger, the next pooled leaf is added near it until the pool runs out.
 */
using System.Collections.Generic;
using UnityEngine;

public class LeafTrigger : MonoBehaviour
{
    public ObjectFall leafprefab;   //시작하면 이 게임오브젝트를 씬상의 리스트에 넣을거임.
    public ObjectFall leafprefab2;
    public ObjectFall leafprefab3;
    List<ObjectFall> leafs;
    AudioSource source;
    int leafnum;    //다음에 참조할 나뭇잎 인덱스
    void Awake()
    {
        leafs = new List<ObjectFall>();
        for (int i = 0; i < 30; i++)
        {
            int randnum = Random.Range(0, 100);
            // Integer Random.Range yields 0–99, so 67–99 picks the first prefab, 34–66 the second,
            // 0–33 the third.
            if (randnum > 66)
                leafs.Add(Instantiate(leafprefab));
            else if (randnum > 33)
                leafs.Add(Instantiate(leafprefab2));
            else
                leafs.Add(Instantiate(leafprefab3));
        }
        for (int i=0;i<leafs.Count;i++)
        {
            leafs[i].SetPos(this.transform.position.x, this.transform.position.y);
            leafs[i].RandSpeed(0.1f);
            leafs[i].Remove();
        }
        
    }
    private void Start()
    {
        source = GetComponent<AudioSource>();
    }
    void OnDestroy()
    {
        for (int i=0;i<leafs.Count;i++)
        {
            if(leafs[i]!=null)
                Destroy(leafs[i].gameObject);
        }
    }
    private void OnTriggerStay2D(Collider2D collision)
    {
        // This fires every physics step while overlapping, and leafnum never resets, so all 30
        // leaves are used up.
        if (collision.gameObject.tag=="Enemy"&&leafnum< leafs.Count)
        {
            leafs[leafnum].Add();
            // Integer Range(-10,10) gives -10..9, so the offset spans -0.10 to 0.09.
            leafs[leafnum].SetPos(collision.gameObject.transform.position.x+Random.Range(-10,10)*0.01f, collision.gameObject.transform.position.y+Random.Range(-10, 10) * 0.01f);
            leafnum++;
            // This keeps repeated steps from restarting the clip.
            if (source.isPlaying==false)
            {
                Global.PlaySound(source, source.clip, 0.4f);
            }
            
        }
    }
}
