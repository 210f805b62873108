/*
 * Runs a scripted encounter as a string state machine stepped in FixedUpdate. Turok entering the
 * trigger starts it, and Andar is pulled into a vine trap unless he was already captured. The
 * versus screen is then shown and monkeymen join the fight in phases. Once every fighting
 * monkeyman is dead, the screen darkens, the bridge appears and a chain of speech bubbles plays
 * before progress is saved. Start reads Global flags so a reloaded level can place Andar in the
 * trap or skip straight to "done". The machine halts while Global.gamepaused is set, which the
 * versus screen does for its own duration.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class VineVillage : MonoBehaviour
{
    /// <summary>
    /// Used by fixed slots: 0 to 6 and 9 join the fight, 7 gives the vine sound and 9 speaks
    /// afterwards; Awake reads indices 0 to 9, so at least ten entries are needed.
    /// </summary>
    public MonkeyMen[] monkeymen;

    /// <summary>
    /// Latches the first Turok trigger so the sequence starts only once.
    /// </summary>
    private bool start;

    private Turok turok;
    private Andar andar;

    /// <summary>
    /// Stays "wait" until the trigger fires; no case matches it, so FixedUpdate does nothing before
    /// then.
    /// </summary>
    private string gamestate = "wait";

    public GameObject twalkpos;
    public GameObject awalkpos;
    public GameObject door;
    public GameObject andartrappos;

    /// <summary>
    /// Set to 20 when the fight begins and counted down to zero during the fight state.
    /// </summary>
    private int fallwait;

    private int wait;

    private HUD hud;
    public GameObject bridge;

    private SpeechBubble bubble;
    public SpeechBubble bubbleprefab;
    
    private int count;

    public GameObject vinetrap;
    private SpriteRenderer vinesr;
    private Animator vineanim;
    /// <summary>
    /// Animator frame index; frame n is shown at normalized time n/8 because the animator speed is
    /// 0.
    /// </summary>
    private float vineframe = 1;
    /// <summary>
    /// Ticks since the last vine frame change, reused as a hold counter once frame 7 is reached.
    /// </summary>
    private int vinecount;

    public InvisibleWall invisiblewall;
    public VersusScreen vsscreen;

    public ObjectFall leafprefab;
    /// <summary>
    /// Seventy pooled leaves; leaf i belongs to monkeyman slot i % 10, so each slot has seven.
    /// </summary>
    private ObjectFall[] leafs;

    public MonkeyMen[] monkeymenwave2;

    /// <summary>
    /// Ticks spent in the current phase; each of phases 0 to 2 ends after more than 1250 of them,
    /// even if its monkeymen are still alive.
    /// </summary>
    private int fighttime;
    private int fightphase;

    public GameObject rocks;

    private Vector3 tpos;
    private Vector2 tempv;

    private Vector3 TPos(float x, float y, float z)
    {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }
    private Vector2 TempV(float x, float y)
    {
        tempv.x = x;
        tempv.y = y;
        return tempv;
    }
    private void Awake()
    {
        // The bubble and the leaves are instantiated without a parent, so they sit at the scene
        // root, and OnDestroy destroys them explicitly.
        bubble = Instantiate(bubbleprefab);
        bubble.gameObject.SetActive(false);

        leafs = new ObjectFall[70];
        for (int i = 0; i < leafs.Length; i++)
        {
            leafs[i] = Instantiate(leafprefab);
            // Each leaf starts over its slot's monkeyman with a random speed and stays removed
            // until a phase adds it.
            leafs[i].SetPos(monkeymen[i % 10].transform.position.x, monkeymen[i % 10].transform.position.y);
            leafs[i].RandSpeed(.05f);
            leafs[i].Remove();
        }
    }
    private void Start()
    {
        turok = GameObject.FindObjectOfType<Turok>();
        andar = GameObject.FindObjectOfType<Andar>();

        hud = GameObject.FindObjectOfType<HUD>();

        // Reload path: Andar was captured earlier and the next boss is not yet beaten, so Andar
        // goes straight into the trap pose with following and attacking off and his collider
        // turned into a trigger.
        if (Global.level3andarcaptured && !Global.level3beatkillerhonker)
        {
            andar.SetPosAndDir(andartrappos.transform.position.x, andartrappos.transform.position.y, 0);
            andar.vinetrap = true;
            andar.followturok = false;
            andar.dontattack = true;
            andar.followturok = false;
            andar.GetComponent<PolygonCollider2D>().isTrigger = true;
        }
        // The bridge stays invisible and solid until this fight is won. Once it is won, the state
        // starts at "done", so the trigger and the machine stay inert, and monkeyman 9 stands
        // beside the walk point.
        if (!Global.beatlevel3monkeymen)
        {
            bridge.GetComponent<SpriteRenderer>().color = Global.invisible;
            bridge.GetComponent<PolygonCollider2D>().isTrigger = false;
            if (rocks.gameObject.activeSelf)
            {
                rocks.gameObject.SetActive(false);
            }
        } else
        {
            bridge.GetComponent<PolygonCollider2D>().isTrigger = true;
            gamestate = "done";
            monkeymen[9].SetStand(twalkpos.transform.position.x +2,twalkpos.transform.position.y - 1.5f);
        }

        vinesr = vinetrap.GetComponent<SpriteRenderer>();
        vineanim = vinetrap.GetComponent<Animator>();
        // Speed 0 freezes the animator, so each Play call below shows one chosen frame; the vine
        // stays invisible until Andar is caught.
        vineanim.speed = 0;
        vinesr.color = Global.invisible;
    }
    private void OnDestroy()
    {
        if (bubble != null)
        {
            Destroy(bubble.gameObject);
        }
        for(int i = 0; i < leafs.Length; i++)
        {
            if (leafs[i] != null)
            {
                Destroy(leafs[i].gameObject);
            }
        }
    }
    private void FixedUpdate()
    {
        if (!Global.gamepaused)
        {
            switch (gamestate)
            {
                // Turok walks toward twalkpos until Walk returns true. If Andar was already
                // captured, the trap scene is skipped. Otherwise it waits until Andar is not
                // running and within 2 units of awalkpos, measured as x distance plus y distance:
                // 1.2 on x and 0.5 on y gives 1.7, which is close enough.
                case "start":
                    if (turok.Walk(TempV(twalkpos.transform.position.x, twalkpos.transform.position.y)))
                    {
                        if (Global.level3andarcaptured)
                        {
                            gamestate = "gotofight";
                        }
                        else if (!andar.runningto)
                        {
                            if (Mathf.Abs(andar.X - awalkpos.transform.position.x) + Mathf.Abs(andar.Y - awalkpos.transform.position.y) < 2)
                            {
                                andar.followturok = false;
                                andar.dontattack = true;
                                andar.followturok = false;
                                andar.GetComponent<PolygonCollider2D>().isTrigger = true;
                                gamestate = "andarflyup";
                                vinesr.color = Color.white;
                                // Draws the vine five sorting orders behind Andar.
                                vinesr.sortingOrder = andar.GetComponent<SpriteRenderer>().sortingOrder - 5;
                            }
                        }
                    }
                    break;
                // Trap scene on its own tick count. At frame 1 the vine follows Andar's x and
                // drops 0.5 per tick until level with him, then holds six ticks before frame 2,
                // when Andar moves to the trap point. Frames 2 to 7 last six ticks each (30 ticks
                // in all). At frame 7 the vine waits 21 ticks, then rises 0.3 per tick until the
                // state ends.
                case "andarflyup":
                    count++;
                    if (count == 2)
                    {
                        monkeymen[7].VineSound();
                    }
                    if (vineframe < 2)
                    {
                        if (vinetrap.transform.position.x != andar.X)
                        {
                            vinetrap.transform.position = TPos(andar.X, vinetrap.transform.position.y, 0);
                        }
                        if (vinetrap.transform.position.y > andar.Y)
                        {
                            vinetrap.transform.position = TPos(vinetrap.transform.position.x, vinetrap.transform.position.y - .5f, 0);
                        }
                        else
                        {
                            andar.vinetrap = true;
                            vinetrap.transform.position = TPos(vinetrap.transform.position.x, andar.Y, 0);

                            vinecount++;
                            // vinecount > 5 means the sixth tick since the last reset.
                            if (vinecount > 5)
                            {
                                vinecount = 0;
                                vineframe++;
                                if (vineframe == 2)
                                {
                                    andar.SetPosAndDir(andartrappos.transform.position.x, andartrappos.transform.position.y, 0);
                                }
                                vineanim.Play("vinetrap", 0, vineframe / 8);
                            }
                        }
                    }
                    else if (vineframe < 7)
                    {
                        vinecount++;
                        if (vinecount > 5)
                        {
                            vinecount = 0;
                            vineframe++;
                            vineanim.Play("vinetrap", 0, vineframe / 8);
                        }
                    }
                    else
                    {
                        if (vinecount > 20)
                        {
                            vinetrap.transform.position = TPos(vinetrap.transform.position.x, vinetrap.transform.position.y + .3f, 0);
                        }
                        else
                        {
                            vinecount++;
                        }
                    }
                    // Timed beats on count: Turok's line at 130, the leaves of slots 0 and 1 at
                    // 257, and the end of the scene at 271.
                    if (count == 130)
                    {
                        bubble.Add();
                        bubble.SetPerson(turok.gameObject);
                        bubble.NewActualText("Andar!");
                        turok.SetPosAndDir(turok.X, turok.Y, 5);
                    }
                    else if (count == 257)
                    {
                        for(int i = 0; i < leafs.Length; i++)
                        {
                            if (i % 10 == 0 || i % 10 == 1)
                            {
                                leafs[i].Add();
                            }
                        }
                    }
                    // Resets count and records the capture in Global, which lets Start restore the
                    // trap pose on a later load.
                    if (count > 270)
                    {
                        count = 0;
                        gamestate = "gotofight";
                        vinetrap.gameObject.SetActive(false);
                        Global.level3andarcaptured = true;
                        Global.andargone = true;
                        andar.SetPosAndDir(andartrappos.transform.position.x, andartrappos.transform.position.y, 0);
                    }
                    break;
                // Lasts one tick: the activated versus screen sets Global.gamepaused ten ticks
                // later, so this machine idles until the screen clears the flag at its count 225.
                case "gotofight":
                    vsscreen.gameObject.SetActive(true);
                    Global.songnum = 12;
                    Global.playsong = true;

                    gamestate = "fight";
                    turok.CanMove();
                    // The door collider is made solid and the invisible wall switched on for the
                    // fight; the door reopens on the win, and the wall turns off when the talk
                    // ends. The first wave is slots 0 and 1.
                    door.GetComponent<PolygonCollider2D>().isTrigger = false;
                    invisiblewall.active = true;
                    for (int i = 0; i < 2; i++)
                    {
                        monkeymen[i].fight = true;
                    }
                    fallwait = 20;
                    break;
                case "fight":
                    // Removes a bubble still showing from the trap scene once it reports done.
                    if(bubble.gameObject.activeSelf && bubble.done)
                    {
                        bubble.Remove();
                    }
                    if (fallwait > 0)
                    {
                        fallwait--;
                    }
                    // Win check: impossible before phase 3, then true only if every monkeyman with
                    // fight set is dead, including any still alive from a phase that timed out.
                    bool beatthewave = true;
                    if (fightphase < 3)
                    {
                        beatthewave = false;
                    }
                    for (int i = 0; i < monkeymen.Length; i++)
                    {
                        if (!monkeymen[i].dead && monkeymen[i].fight)
                        {
                            beatthewave = false;
                        }
                    }
                    // fighttime stops counting in phase 3, so that phase ends only by kills.
                    if (fightphase < 3)
                    {
                        fighttime++;
                    }
                    // Each phase brings a new wave and its leaves: 0 to 1 adds slots 2 to 4, 1 to
                    // 2 adds 5 and 6, and 2 to 3 adds slot 9. The kill condition covers all
                    // earlier slots, but the timer does not: if phase 1 times out at tick 1251
                    // with slot 0 alive, slots 5 and 6 still join.
                    if (fightphase == 0)
                    {
                        if (fighttime > 1250 || (monkeymen[0].dead && monkeymen[1].dead))
                        {
                            fighttime = 0;
                            fightphase = 1;
                            for (int i = 2; i < 5; i++)
                            {
                                monkeymen[i].fight = true;
                            }
                            for (int i = 0; i < leafs.Length; i++)
                            {
                                if (i % 10 == 2 || i % 10 == 3 || i % 10 == 4)
                                {
                                    leafs[i].Add();
                                }
                            }
                        }
                    }
                    else if (fightphase == 1)
                    {
                        if (fighttime > 1250 || (monkeymen[0].dead && monkeymen[1].dead && monkeymen[2].dead && monkeymen[3].dead && monkeymen[4].dead))
                        {
                            fighttime = 0;
                            fightphase = 2;
                            for (int i = 5; i < 7; i++)
                            {
                                monkeymen[i].fight = true;
                            }
                            for (int i = 0; i < leafs.Length; i++)
                            {
                                if (i % 10 == 5 || i % 10 == 6)
                                {
                                    leafs[i].Add();
                                }
                            }
                        }
                    }
                    else if (fightphase == 2)
                    {
                        if (fighttime > 1250 || (monkeymen[0].dead && monkeymen[1].dead && monkeymen[2].dead && monkeymen[3].dead && monkeymen[4].dead && monkeymen[5].dead && monkeymen[6].dead))
                        {
                            fighttime = 0;
                            fightphase = 3;
                            monkeymen[9].fight = true;
                            for (int i = 0; i < leafs.Length; i++)
                            {
                                if (i % 10 == 9)
                                {
                                    leafs[i].Add();
                                }
                            }
                        }
                    }
                    // Win: the door collider becomes a trigger again, Turok is frozen and godark
                    // is set, and the song is ended.
                    if (beatthewave)
                    {
                        door.GetComponent<PolygonCollider2D>().isTrigger = true;
                        turok.godark = true;
                        turok.CantMove();
                        gamestate = "waitfortalk";

                        Global.endsong = true;
                    }
                    break;
                case "waitfortalk":
                    wait++;
                    // Moves on when the HUD darkness is nearly full or after 101 ticks, whichever
                    // comes first; the repositioning and the bridge reveal happen under the dark.
                    if (hud.darkalpha >= .99f || wait > 100)
                    {
                        // wait is reset so that waitfortalk2 counts a fresh 31 ticks.
                        wait = 0;
                        turok.SetPosAndDir(twalkpos.transform.position.x, twalkpos.transform.position.y, 0);
                        monkeymen[9].SetStand(twalkpos.transform.position.x + 2, twalkpos.transform.position.y - 1.5f);
                        gamestate = "waitfortalk2";
                        bridge.GetComponent<SpriteRenderer>().color = Color.white;
                        if (!rocks.gameObject.activeSelf)
                        {
                            rocks.gameObject.SetActive(true);
                        }
                        bridge.GetComponent<PolygonCollider2D>().isTrigger = true;
                    }
                    break;
                case "waitfortalk2":
                    wait++;
                    if (wait > 30)
                    {
                        gamestate = "cavemantalk1";
                        bubble.gameObject.SetActive(true);
                        bubble.SetPerson(turok.gameObject);
                        bubble.NewActualText("Give Andar back!");
                    }
                    break;
                // Dialogue chain: each state waits for the bubble to finish its text, then points
                // it at the next speaker and line.
                case "cavemantalk1":
                    if (bubble.done)
                    {
                        gamestate = "cavemantalk2";
                        bubble.SetPerson(monkeymen[9].gameObject);
                        bubble.NewActualText("If you want friend back.");
                    }
                    break;
                case "cavemantalk2":
                    if (bubble.done)
                    {
                        gamestate = "cavemantalk3";
                        bubble.SetPerson(monkeymen[9].gameObject);
                        bubble.NewActualText("Defeat Killer Honker");
                    }
                    break;
                case "cavemantalk3":
                    if (bubble.done)
                    {
                        gamestate = "cavemantalk4";
                        bubble.SetPerson(monkeymen[9].gameObject);
                        bubble.NewActualText("Use vine bridge.");
                    }
                    break;
                case "cavemantalk4":
                    if (bubble.done)
                    {
                        gamestate = "cavemantalk5";
                        bubble.SetPerson(monkeymen[9].gameObject);
                        bubble.NewActualText("It back near your camp.");
                    }
                    break;
                case "cavemantalk5":
                    // Ends the encounter: setting Global.beatlevel3monkeymen makes Start go
                    // straight to "done" on a later load; SavePoint follows, then Turok is
                    // released and the wall is switched off.
                    if (bubble.done)
                    {
                        bubble.Remove();
                        gamestate = "done";

                        Global.beatlevel3monkeymen = true;
                        Global.SavePoint();

                        turok.CanMove();
                        invisiblewall.active = false;
                    }
                    break;
            }
        }
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Ignored once done; otherwise the first collider tagged Turok starts the scene and
        // freezes Turok for the scripted walk.
        if (gamestate != "done")
        {
            if (collision.gameObject.tag == "Turok")
            {
                if (!start)
                {
                    start = true;
                    gamestate = "start";
                    turok.CantMove();
                }
            }
        }
    }
}
