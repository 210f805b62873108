/*
 * Runs an ambush of five Sfeh spawned around this object and driven by a string state machine.
 * Awake spawns, tints and removes all five. Turok entering the trigger moves the state from "out"
 * to "start", which brings in the first Sfeh and goes to "first". In "first", grouptrigger being
 * touched brings in the other four, sets the song and marks the level beaten. In "second", the
 * hall waits until no Sfeh is still alive, attacking and not heading back, then moves to "third".
 */
using System.Collections.Generic;
using UnityEngine;

public class HallofSmall : MonoBehaviour
{
    protected string gamestate;
    protected Turok turok;
    public bool start, done;
    public Sfeh sfehprefab;
    protected List<Sfeh> sfehs;
    protected int count;
    protected float X, Y;
    public Trigger grouptrigger;
    protected bool groupsent;
    private Andar andar; 
    public SpeechBubble bubbleprefab;
    public bool andarsaysomething = true;
    private Vector3 tpos;
    private Vector2 tempv;

    private Color acolor = Color.white;
    /// <summary>
    /// NColor, TPos and TempV fill one reused field and return it. The types are structs, so each
    /// caller gets its own copy.
    /// </summary>
    private Color NColor(float nred, float ngreen, float nblue, float nalpha) {
        acolor.r = nred;
        acolor.g = ngreen;
        acolor.b = nblue;
        acolor.a = nalpha;
        return acolor;
    }
    private Vector3 TPos(float x, float y, float z) {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }
    private Vector2 TempV(float x, float y) {
        tempv.x = x;
        tempv.y = y;
        return tempv;
    }

    // Start is called before the first frame update
    void Awake()
    {
        sfehs = new List<Sfeh>();
        
        Sfeh sfeh;
        X = transform.position.x;
        Y = transform.position.y;

        // Five Sfeh are spawned off to the sides, and each is given a separate start position
        // through SetStartPos.
        sfeh = Instantiate(sfehprefab);
        sfeh.transform.position = TPos(X - 15, Y + 2, 0);
        sfeh.SetStartPos(TempV(X - 10, Y - 2));
        sfehs.Add(sfeh);

        sfeh = Instantiate(sfehprefab);
        sfeh.transform.position = TPos(X - 3, Y - 8, 0);
        sfeh.SetStartPos(TempV(X - 5, Y - 5));
        sfehs.Add(sfeh);

        sfeh = Instantiate(sfehprefab);
        sfeh.transform.position = TPos(X - 4, Y + 4, 0);
        sfeh.SetStartPos(TempV(X - 1, Y + 1));
        sfehs.Add(sfeh);

        sfeh = Instantiate(sfehprefab);
        sfeh.transform.position = TPos(X + 8, Y - 2, 0);
        sfeh.SetStartPos(TempV(X + 4, Y + 1));
        sfehs.Add(sfeh);

        sfeh = Instantiate(sfehprefab);
        sfeh.transform.position = TPos(X + 10, Y + 4, 0);
        sfeh.SetStartPos(TempV(X + 9, Y + 3));
        sfehs.Add(sfeh);

        // Sfeh 0 keeps its default tint while 1–4 get faint shades. Every one is removed straight
        // away and comes back only when FixedUpdate calls Add.
        for (int i = 0; i < sfehs.Count; i++) {
            if (i == 1) {
                sfehs[i].SetColor(NColor(1, .95f, .95f, 1));
            } else if (i == 2) {
                sfehs[i].SetColor(NColor(.95f, 1, 1, 1));
            } else if (i == 3) {
                sfehs[i].SetColor(NColor(1, .95f, 1, 1));
            } else if (i == 4) {
                sfehs[i].SetColor(NColor(1, 1, .95f, 1));
            }
            sfehs[i].Remove();
        }
    }

    void Start()
    {
        gamestate = "out";
        turok = FindObjectOfType<Turok>();
        andar = FindObjectOfType<Andar>();
        // A hall that was already beaten starts in state "first" with start set. Entering the
        // trigger then does nothing, only grouptrigger can send the group, and Andar stays quiet.
        if (Global.beatlevel1hallofsmall) {
            andarsaysomething = false;
            gamestate = "first";
            start = true;
        }
    }

    private void OnDestroy() {
        // The Sfeh are separate scene objects, so they are destroyed along with the hall, skipping
        // any null entries.
        for (int i = 0; i < sfehs.Count; i++) {
            if (sfehs[i] != null) {
                Destroy(sfehs[i].gameObject);
            }
        }
    }

    private void FixedUpdate() {
        switch (gamestate) {
            case "start":
                sfehs[0].Add();
                gamestate = "first";
                break;
            case "first":
                // groupsent keeps the group from being added twice.
                if (!groupsent) {
                    if (grouptrigger.turokhit)
                    {
                        sfehs[1].Add();
                        sfehs[2].Add();
                        sfehs[3].Add();
                        sfehs[4].Add();
                        // State "second" checks songnum and ends the song only if it is still -9.
                        Global.songnum = -9;
                        Global.playsong = true;
                        gamestate = "second";
                        Global.beatlevel1hallofsmall = true;
                        groupsent = true;
                    }
                    else if (andarsaysomething && sfehs[0].dead) {
                        andar.spbubble.Add();
                        andar.spbubble.SetPerson(andar.gameObject);
                        andar.spbubble.NewActualText("I thought small flesh /eating honkers travel /in packs.");
                        andarsaysomething = false;
                    }
                }
                break;
            case "second":
                // An Sfeh blocks progress only while it is alive, attacking and not heading back.
                // For example, one retreating to its start does not hold the hall in "second".
                bool alldead = true;
                for (int i = 0; i < sfehs.Count; i++) {
                    if (!sfehs[i].dead && sfehs[i].goattack && !sfehs[i].gobacktostart) {
                        alldead = false;
                    }
                }
                if (alldead) {
                    gamestate = "third";
                    if (Global.songnum == -9)
                    {
                        Global.endsong = true;
                    }
                }
                break;
        }
    }

    void OnTriggerEnter2D(Collider2D coll) {
        if (!start && coll.gameObject.tag == "Turok") {
            if (!start) {
                gamestate = "start";
            }
            start = true;
        }
    }

    

}
