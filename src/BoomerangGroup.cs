/*
 * Runs the boomerang men ambush as a state machine keyed by a string, stepped in FixedUpdate
 * without a pause check. Turok entering the trigger while in "wait" starts a short dialogue, after
 * which the entrance is sealed, invisible walls turn on, and the two standing men fight while
 * hidden jumpinmen are released in waves. When every standing man and every released jumper is
 * dead, the screen fades and the first man speaks two lines. "done" then opens both doors,
 * switches the walls off, sets the global flag and saves. On a load where the fight is already
 * beaten, Awake and Start set up the finished layout instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoomerangGroup : MonoBehaviour
{
    public BoomerangMen boomerangprefab;

    public BoomerangMen boomerangprefab2;

    public BoomerangMen boomerangprefab3;

    /// <summary>
    /// Starts at "wait" and ends at "end", which no case handles, so the switch then does nothing.
    /// </summary>
    string gamestate = "wait";

    public GameObject entrance;

    public GameObject exit;

    /// <summary>
    /// The two standing men spawned in Awake; they are owned here and destroyed in OnDestroy.
    /// </summary>
    List<BoomerangMen> boomerangmen;

    HUD hud;

    Turok turok;

    Andar andar;

    SpeechBubble bubble;
    public SpeechBubble bubbleprefab;

    /// <summary>
    /// Step counter shared by "godark" and "waittotalk"; it is reset on each transition.
    /// </summary>
    int count;

    public InvisibleWall[] invisiblewalls;

    public VersusScreen vsscreen;

    Vector2 tempv;

    PolygonCollider2D entrancecollide;

    /// <summary>
    /// Men placed in the scene that stay hidden until released. The fight releases indices 0
    /// through 5, so the array must hold at least six.
    /// </summary>
    public BoomerangMen[] jumpinmen;

    /// <summary>
    /// Steps since the last wave was released; passing 1800 forces the next wave even if the
    /// earlier men are still alive.
    /// </summary>
    int fighttime;

    /// <summary>
    /// How many jumpinmen have been released so far; it goes 0, 1, 2, 3, 4 and then 6.
    /// </summary>
    int fightstage;

    private void Awake()
    {
        bubble = SpeechBubble.Instantiate(bubbleprefab);
        bubble.gameObject.SetActive(false);
        boomerangmen = new List<BoomerangMen>();
        // A beaten load makes both colliders triggers so Turok can pass freely and goes to "done";
        // otherwise only the entrance is passable and two men are spawned 3 units apart here.
        if (Global.beatlevel4boomerangmen)
        {
            gamestate = "done";
            entrance.GetComponent<PolygonCollider2D>().isTrigger = true;
            exit.GetComponent<PolygonCollider2D>().isTrigger = true;
        }
        else
        {
            entrance.GetComponent<PolygonCollider2D>().isTrigger = true;
            boomerangmen.Add(Instantiate(boomerangprefab));
            boomerangmen.Add(Instantiate(boomerangprefab2));
            boomerangmen[0].SetStand(transform.position.x, transform.position.y);
            boomerangmen[1].SetStand(transform.position.x + 3, transform.position.y);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        hud = FindObjectOfType<HUD>();
        turok = FindObjectOfType<Turok>();
        andar = FindObjectOfType<Andar>();
        entrancecollide = entrance.GetComponent<PolygonCollider2D>();
        // Jumpers are removed on a beaten load; otherwise they are hidden at this group's position
        // until their wave.
        if (Global.beatlevel4boomerangmen)
        {
            for (int i = 0; i < jumpinmen.Length; i++)
            {
                jumpinmen[i].Remove();
            }
        }
        else
        {
            for (int i = 0;i < jumpinmen.Length; i++)
            {
                jumpinmen[i].Hide(transform.position.x, transform.position.y);
            }
        }
    }

    private void OnDestroy()
    {
        if (bubble != null)
        {
            Destroy(bubble.gameObject);
        }
        for (int i = 0; i < boomerangmen.Count; i++)
        {
            if (boomerangmen[i] != null)
            {
                Destroy(boomerangmen[i].gameObject);
            }
        }
    }

    void FixedUpdate()
    {
        switch (gamestate)
        {
            case "start":
                // The opening runs for one step: the first man speaks, Turok is frozen, and Andar
                // runs to (x − 3, y − 2) of the group.
                gamestate = "walkin";
                bubble.gameObject.SetActive(true);
                bubble.SetPerson(boomerangmen[0].gameObject);
                bubble.NewActualText("This our hunting area.");
                turok.CantMove();
                andar.followturok = false;
                andar.dontattack = true;
                tempv.x = transform.position.x - 3;
                tempv.y = transform.position.y - 2;
                andar.Runto(tempv);
                break;
            case "walkin":
                // Turok walks to (x − 2, y − 3) of the group and faces direction 6 on arrival.
                tempv.x = transform.position.x-2;
                tempv.y = transform.position.y-3;
                if (turok.Walk(tempv))
                {
                    turok.SetPosAndDir(turok.X, turok.Y, 6);
                    gamestate = "t1";
                }
                break;
            case "t1":
                if (bubble.done)
                {
                    gamestate = "t2";
                    bubble.SetPerson(turok.gameObject);
                    bubble.NewActualText("Looks like we will have to /fight to get through.");
                }
                break;
            case "t2":
                // The fight waits for Turok's line to finish and for Andar to finish his run.
                if (bubble.done && !andar.runningto)
                {
                    vsscreen.gameObject.SetActive(true);
                    Global.songnum = 12;
                    Global.playsong = true;
                    bubble.Remove();
                    gamestate = "fight";
                    // A solid entrance collider and the active invisible walls keep the fight
                    // inside the arena.
                    entrancecollide.isTrigger = false;
                    for (int i = 0; i < boomerangmen.Count; i++)
                    {
                        boomerangmen[i].fight = true;
                    }
                    andar.followturok = true;
                    andar.dontattack = false;
                    // Andar fights inside an area centred on the group with size 0.7.
                    andar.battlemode = true;
                    andar.battlemidx = transform.position.x;
                    andar.battlemidy = transform.position.y;
                    andar.battlesize = .7f;
                    turok.CanMove();
                    for (int i = 0; i < invisiblewalls.Length; i++)
                    {
                        invisiblewalls[i].active = true;
                    }
                }
                break;
            case "fight":
                // dead starts true and is cleared by any living standing man or any released
                // jumper, so it stays true only when every one of them is dead.
                bool dead = true;
                for (int i = 0; i < boomerangmen.Count; i++)
                {
                    if (!boomerangmen[i].dead)
                    {
                        dead = false;
                    }
                }
                // Stages 0 to 3 release one jumper each. At stage 0 no jumper has been checked
                // yet, so the first one comes once both standing men die or 1800 steps pass. At
                // stage 2, for example, jumpers 0 and 1 are checked before jumper 2 is freed.
                if (fightstage < 4)
                {
                    fighttime++;
                    for (int i = 0; i < fightstage; i++)
                    {
                        if (!jumpinmen[i].dead)
                        {
                            dead = false;
                        }
                    }
                    if (dead || fighttime > 1800)
                    {
                        jumpinmen[fightstage].fight = true;
                        fightstage++;
                        fighttime = 0;
                        dead = false;
                    }
                }
                else if (fightstage < 5)
                {
                    fighttime++;
                    for (int i = 0; i < fightstage; i++)
                    {
                        if (!jumpinmen[i].dead)
                        {
                            dead = false;
                        }
                    }
                    if (dead || fighttime > 1800)
                    {
                        jumpinmen[fightstage].fight = true;
                        jumpinmen[fightstage+1].fight = true;
                        fightstage += 2;
                        fighttime = 0;
                        dead = false;
                    }
                }
                else
                {
                    // The final stage has no timer, so it waits until all six jumpers and both
                    // standing men are dead.
                    for (int i = 0; i < fightstage; i++)
                    {
                        if (!jumpinmen[i].dead)
                        {
                            dead = false;
                        }
                    }
                    if (dead)
                    {
                        gamestate = "godark";
                        Global.endsong = true;
                        turok.godark = true;
                        turok.CantMove();
                        andar.battlemode = false;
                    }
                }
                break;
            case "godark":
                count++;
                // Nothing advances while Turok's hp is 0 or less; after that, the fade opacity or
                // a 100-step fallback moves on.
                if (turok.hp > 0)
                {
                    if (hud.darkalpha >= .99 || count > 100)
                    {
                        gamestate = "waittotalk";
                        count = 0;
                        // Only the first standing man is handled: he stops fighting and stands at
                        // (x + 2, y + 2) to speak, while Turok and Andar are teleported beside the
                        // group position.
                        for (int i = 0; i < 1; i++)
                        {
                            boomerangmen[i].fight = false;
                            if (i == 0)
                            {
                                boomerangmen[i].SetStand(transform.position.x+2, transform.position.y+2);
                            }
                            else if (i == 1)
                            {
                                boomerangmen[i].SetStand(transform.position.x+2, transform.position.y + 1+2);
                            }
                            else if (i == 2)
                            {
                                boomerangmen[i].SetStand(transform.position.x+4, transform.position.y + -1+2);
                            }
                            else
                            {
                                boomerangmen[i].Remove();
                            }
                        }
                        turok.SetPosAndDir(transform.position.x, transform.position.y, 6);
                        andar.SetPosAndDir(transform.position.x - 1, transform.position.y - 1, 3);
                        andar.followturok = false;
                    }
                }
                break;
            case "waittotalk":
                count++;
                // A 60-step pause after the teleport before the closing lines begin.
                if (count > 60)
                {
                    gamestate = "endt1";
                    count = 0;
                    bubble.Add();
                    bubble.SetPerson(boomerangmen[0].gameObject);
                    bubble.NewActualText("Go up mountain.");
                }
                break;
            case "endt1":
                if (bubble.done)
                {
                    gamestate = "endt2";
                    bubble.SetPerson(boomerangmen[0].gameObject);
                    bubble.NewActualText("The hairy ones will /get you.");
                }
                break;
            case "endt2":
                if (bubble.done)
                {
                    bubble.Remove();
                    gamestate = "done";
                    turok.CanMove();
                    andar.followturok = true;
                    andar.dontattack = false;
                }
                break;
            case "done":
                // Runs once and moves to "end". Awake also enters this state on a beaten load, so
                // the doors, walls and save are applied again then.
                Global.beatlevel4boomerangmen = true;
                entrance.GetComponent<PolygonCollider2D>().isTrigger = true;
                exit.GetComponent<PolygonCollider2D>().isTrigger = true;
                gamestate = "end";
                for (int i = 0; i < invisiblewalls.Length; i++)
                {
                    invisiblewalls[i].active = false;
                }
                Global.SavePoint();
                break;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only the first entry matters; once the state has left "wait", further touches are
        // ignored.
        if (gamestate == "wait")
        {
            if (collision.gameObject.tag == "Turok")
            {
                gamestate = "start";
            }
        }
    }
}
