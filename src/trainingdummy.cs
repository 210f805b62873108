/*
 * Target dummy that shows one frozen animation frame chosen from its type and strength. Type 0
 * breaks when a melee attack's charge exceeds its strength, advancing one frame and calling Add on
 * its broken pieces, and Fix undoes that; type 1 counts arrows and reports damage to Turok.
 */
using System.Collections.Generic;
using UnityEngine;

public class trainingdummy : MonoBehaviour {
    public int type;
    public int strength;

    float framenum;
    public bool broken;
    float X;
    float Y;
    public bool hit;

    SpriteRenderer sr;
    FXPOOL fxpool;
    public ObjectFall brokenprefab;
    List<ObjectFall> brokensticks;
    Turok turok;
    AudioSource source;

    Animator anim;
	
	void Awake () {
        sr = GetComponent<SpriteRenderer>();
        anim = GetComponent<Animator>();
        X = transform.position.x;
        Y = transform.position.y;
        // Lower objects get higher sorting orders and draw in front; y = 1.5 gives -90.
        sr.sortingOrder = (int)(transform.position.y * -60);
        // Speed 0 freezes the animator, so Play only selects the frame at normalized time framenum
        // / 12.
        anim.speed = 0;
        brokensticks = new List<ObjectFall>();
        if (type == 0) {
            // Type 0 with strength 2 gives frame 5; type 1 with strength 3 gives frame 10, and
            // strength 5 uses frame 10 mirrored.
            framenum = 1 + strength * 2;
        }
        else {
            framenum = 7 + strength;
            if (strength == 5) {
                sr.flipX = true;
                framenum = 10;
            }
        }
        anim.Play("targets", 0, framenum/12);
        if (type == 0) {
            // One piece per strength level plus one, each placed at the dummy, given a random
            // speed and then Remove.
            for (int i = 0; i < strength + 1; i++) {
                brokensticks.Add(Instantiate(brokenprefab));
            }
            for (int i = 0; i < brokensticks.Count; i++) {
                brokensticks[i].SetPos(X, Y);
                brokensticks[i].RandSpeed((strength + 1) * 0.01f + 0.1f);
                brokensticks[i].Remove();
            }
        }

	}
    // Use this for initialization
    void Start () {
        source = GetComponent<AudioSource>();
        turok = FindObjectOfType<Turok>();
        fxpool = FindObjectOfType<FXPOOL>();
	}
    private void OnDestroy() {
        for (int i = 0; i < brokensticks.Count; i++) {
            // Pieces already destroyed compare equal to null in Unity, so they are skipped.
            if (brokensticks[i] != null) {
                Destroy(brokensticks[i].gameObject);
            }
        }
    }
    void FixedUpdate () {
		
	}
    public void Fix() {
        if (broken) {
            broken = false;
            framenum--;
            anim.Play("targets", 0, framenum / 12);
            for (int j = 0; j < brokensticks.Count; j++) {
                brokensticks[j].Restart();
                // Pieces get a larger speed factor here than in Awake: strength 2 gives 0.25
                // against 0.13.
                brokensticks[j].RandSpeed((strength + 1) * 0.05f + 0.1f);
                brokensticks[j].Remove();
            }
        }
    }
    private void OnTriggerEnter2D(Collider2D collision) {
        if (!broken && type == 0 && collision.gameObject.tag == "TurokAttack") {
            TurokAttack temp = collision.gameObject.GetComponent<TurokAttack>();
            // The attack's hit flag stops one swing from counting twice; a charge equal to
            // strength does not break the dummy and bounces Turok instead.
            if (!temp.hit) {
                temp.hit = true;
                fxpool.Slashfx(temp.charge, X, Y + 1, sr.sortingOrder + 1);
                if (temp.charge > strength) {
                    turok.HitEnemy(temp.charge);
                    broken = true;
                    framenum++;
                    anim.Play("targets", 0, framenum / 12);
                    for (int i = 0; i < brokensticks.Count; i++) {
                        brokensticks[i].Add();
                    }
                    source.Play();
                }
                else {
                    turok.AttackBounce();
                }
            }
        }
        else if(type == 1 && collision.gameObject.tag == "Arrow") {
            Arrow temp = collision.gameObject.GetComponent<Arrow>();
            if (!temp.destroy && !temp.hit && temp.height > 0.4f) {
                temp.hit = true;
                hit = true;
                // Damage uses integer halving, so an arrow strength of 5 reports 2.
                turok.HitEnemy(temp.strength / 2);
            }
        }
    }
}
