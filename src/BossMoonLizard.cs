/*
 * Runs the moon lizard boss room as string state machines stepped in FixedUpdate. Turok's first
 * contact with the trigger freezes him and starts the intro: Andar calls out, Turok walks in, the
 * doors turn solid, the camera is fixed and the boss is told to start after the versus screen.
 * During the fight, health thresholds on the boss advance a stage counter that drops extra lizard
 * men in on timers, with more of them at higher difficulty. At zero health a second machine fades
 * to dark, frees Andar, plays the closing lines, walks both characters toward camp and saves. A
 * save with the boss already beaten skips all of this.
 */
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;

public class BossMoonLizard : MonoBehaviour
{
    public MoonLizard moonlizard;
    public GameObject door;
    public GameObject door2;
    /// <summary>
    /// Set by the trigger or by a beaten-boss save. Until it is set, FixedUpdate does nothing; once
    /// it is set, the trigger ignores further contact.
    /// </summary>
    bool start;
    HUD hud;
    Andar andar;
    Turok turok;
    CameraControl cam;
    public SpeechBubble bubbleprefab;
    SpeechBubble bubble;
    Vector2 walkinpos;
    Vector2 campos;
    PolygonCollider2D doorcollider, door2collider;
    /// <summary>
    /// The spawn schedule indexes this array up to 7, so it needs at least eight entries. Start
    /// removes every entry, and Add brings each one back when its turn comes.
    /// </summary>
    public LizardMen[] lizardmen;
    /// <summary>
    /// Counts FixedUpdate ticks down to the next lizard man's jump-in. It is reloaded with 800, 500
    /// or 200 ticks depending on the stage.
    /// </summary>
    int jumpintime;
    bool intro = true;
    /// <summary>
    /// Steps through andarcall, callt1, walkin, andartalk and done. The initial "wait" matches no
    /// case, so the intro stays idle until the trigger sets andarcall.
    /// </summary>
    string introstate = "wait";
    /// <summary>
    /// The post-fight machine only runs once the boss has reached zero health in stage 3. Outside
    /// that, the "fight" value gates the boss HUD.
    /// </summary>
    public string gamestate = "fight";
    /// <summary>
    /// Goes 0 before any damage, 1 above 70 percent health, 2 above 40 percent, then 3. Each stage
    /// is checked in its own else branch, so at most one stage is passed per tick. A single hit to
    /// zero therefore walks through every stage on successive ticks.
    /// </summary>
    int bossstage = 0;
    /// <summary>
    /// Index of the last lizard man scheduled; each stage's spawn loop stops when it reaches that
    /// stage's limit.
    /// </summary>
    int lizardnum;
    /// <summary>
    /// Tick counter shared by the post-fight states and reset to 0 at each hand-off.
    /// </summary>
    int count;
    public GameObject afterfightspot, runtocamp, camp2;
    LizardMenGroup[] groupsoflizardmen;
    public InvisibleWall[] invisiblewalls;
    public GameObject andartrapped, andarpole;
    public VersusScreen vsscreen;
    public GameObject talkpos;

    // Use this for initialization
    void Awake ()
    {
        // The bubble is a separate object owned by this component, which is why OnDestroy destroys
        // it.
        bubble = Instantiate(bubbleprefab);
        bubble.gameObject.SetActive(false);
    }

    void Start ()
    {
        andar = FindObjectOfType<Andar>();
        hud = FindObjectOfType<HUD>();
        cam = FindObjectOfType<CameraControl>();
        turok = FindObjectOfType<Turok>();

        // Walk-in target is 1.2 right of and 0.1 below this object. The camera target is 9 right
        // and 6 up. Both are fixed once, at Start.
        walkinpos.x = transform.position.x + 1.2f;
        walkinpos.y = transform.position.y - 0.1f;

        campos.x = transform.position.x + 9;
        campos.y = transform.position.y + 6;

        doorcollider = door.GetComponent<PolygonCollider2D>();
        door2collider = door2.GetComponent<PolygonCollider2D>();

        groupsoflizardmen = FindObjectsOfType<LizardMenGroup>();

        // For an already-beaten save, start is set so the trigger never fires, and the intro is
        // skipped. Both doors are left as triggers so they can be walked through, and the trapped
        // Andar sprite is hidden.
        if(Global.level5beatmoonlizard)
        {
            moonlizard.Remove();
            intro = false;
            gamestate = "done";
            start = true;

            door2collider.isTrigger = true;
            doorcollider.isTrigger = true;
            andartrapped.gameObject.SetActive(false);
        }
        else
        {
            andarpole.gameObject.SetActive(false);
        }

        // Every lizard man begins removed; the stage logic adds them one at a time.
        for (int x = 0; x < lizardmen.Length; x++)
            lizardmen[x].Remove();
    }

    private void OnDestroy()
    {
        if(bubble != null)
            Destroy(bubble.gameObject);
    }

    void FixedUpdate ()
    {
        if (start)
        {
            if(intro)
            {
                switch(introstate)
                {
                    case "andarcall":
                        // The arrow is hidden for Andar's call and shown again before the bubble
                        // is removed, so later lines display it.
                        bubble.Add();
                        bubble.SetPerson(talkpos);
                        bubble.NewActualText("HELP!");
                        bubble.HideArrow();
                        introstate = "callt1";
                        break;
                    case "callt1":
                        if(bubble.done)
                        {
                            bubble.ShowArrow();
                            bubble.Remove();
                            introstate = "walkin";
                        }
                        break;
                    case "walkin":
                        // Walk is called every tick and returns true on arrival. Until then the
                        // intro stays in this state.
                        if(turok.Walk(walkinpos))
                        {
                            introstate = "andartalk";
                            cam.targetturok = false;
                            cam.target = campos;
                            bubble.Add();
                            bubble.SetPerson(andartrapped.gameObject);
                            bubble.NewActualText("Hurry Turok. /I am about to be eaten!");
                            // Making both door colliders solid locks Turok into the arena for the
                            // fight.
                            doorcollider.isTrigger = false;
                            door2collider.isTrigger = false;
                            hud.moonlizard = moonlizard;
                            // Groups not flagged stay are removed, so only the boss's own lizard
                            // men take part.
                            for (int x = 0; x < groupsoflizardmen.Length; x++)
                            {
                                if (!groupsoflizardmen[x].stay)
                                    groupsoflizardmen[x].Remove();
                            }
                        }
                        break;
                    case "andartalk":
                        if(bubble.done)
                        {
                            // The fight proper starts only after Andar's line is dismissed. That
                            // moment also hands the camera back to Turok, enables the walls and
                            // requests the boss song through Global.
                            vsscreen.gameObject.SetActive(true);
                            bubble.Remove();
                            cam.targetturok = true;
                            moonlizard.gamestate = "start";
                            introstate = "done";
                            intro = false;
                            turok.CanMove();
                            for(int x = 0; x < invisiblewalls.Length; x++)
                            {
                                invisiblewalls[x].active = true;
                            }
                            Global.songnum = -2;
                            Global.playsong = true;
                        }
                        break;
                }
            }   
            else
            {
                // The boss HUD starts once the versus screen is no longer active. The inboss2
                // check stops it from being started again on later ticks.
                if(!hud.inboss2 && !vsscreen.gameObject.activeSelf && gamestate == "fight")
                    hud.StartBoss2();

                // Any damage at all opens stage 1. Above difficulty 2, index 0 jumps in at once;
                // the next lizard man follows 800 ticks later.
                if(bossstage == 0)
                {
                    if(moonlizard.hp < moonlizard.maxhp)
                    {
                        bossstage = 1;

                        if(Global.difficultylevel > 2)
                        {
                            lizardmen[0].Add();
                            lizardmen[0].JumpIn(moonlizard.spots);
                        }
                        jumpintime = 800;
                    }
                }
                else if(bossstage == 1)
                {
                    // Index 1 spawns after the countdown at every difficulty, and lizardnum
                    // reaching 1 ends this loop. If health falls below 70 percent first, lizardnum
                    // jumps to 2 and index 1 never spawns.
                    if(lizardnum < 1)
                    {
                        if(jumpintime > 0)
                        {
                            jumpintime--;
                        }
                        else
                        {
                            lizardnum++;
                            lizardmen[lizardnum].Add();
                            lizardmen[lizardnum].JumpIn(moonlizard.spots);
                        }

                    }

                    // Example with maxhp 100: health 69 enters stage 2. Index 2 spawns at once
                    // above difficulty 1. Index 3 follows 500 ticks later, then index 4 after
                    // another 500, but only above difficulty 2.
                    if(moonlizard.hp < moonlizard.maxhp * 0.7f)
                    {
                        bossstage = 2;
                        lizardnum = 2;

                        if(Global.difficultylevel > 1)
                        {
                            lizardmen[lizardnum].Add();
                            lizardmen[lizardnum].JumpIn(moonlizard.spots);
                        }

                        jumpintime = 500;
                    }
                }
                else if(bossstage == 2)
                {
                    if(lizardnum < 4)
                    {
                        if(jumpintime > 0)
                        {
                            jumpintime--;
                        }
                        else
                        {
                            lizardnum++;

                            // At difficulty 2 or below, index 4 is skipped, but lizardnum still
                            // advances so the loop ends.
                            if ((lizardnum == 4 && Global.difficultylevel > 2) || lizardnum != 4)
                            {
                                lizardmen[lizardnum].Add();
                                lizardmen[lizardnum].JumpIn(moonlizard.spots);
                            }

                            jumpintime = 500;
                        }

                    }

                    // Below 40 percent (under 40 of 100), stage 3 starts. Index 5 spawns at once
                    // above difficulty 1, and the timer drops to 200 ticks.
                    if(moonlizard.hp < moonlizard.maxhp * 0.4f)
                    {
                        bossstage = 3;
                        jumpintime = 200;

                        lizardnum = 5;

                        if (Global.difficultylevel > 1)
                        {
                            lizardmen[lizardnum].Add();
                            lizardmen[lizardnum].JumpIn(moonlizard.spots);
                        }
                    }
                }
                else if(moonlizard.hp > 0)
                {
                    if(lizardnum < 7)
                    {
                        if(jumpintime > 0)
                        {
                            jumpintime--;
                        }
                        else
                        {
                            lizardnum++;

                            if (lizardnum == 6)
                            {
                                lizardmen[lizardnum].Add();
                                lizardmen[lizardnum].JumpIn(moonlizard.spots);
                            }
                            else if(lizardnum == 7 && Global.difficultylevel > 2)
                            {
                                lizardmen[lizardnum].Add();
                                lizardmen[lizardnum].JumpIn(moonlizard.spots);
                            }

                            jumpintime = 200;
                        }

                    }
                }
                else
                {
                    // Reached only in stage 3 with health at or below zero, so "fight" moves on
                    // the first time it is checked.
                    switch (gamestate)
                    {
                        case "fight":
                            if (moonlizard.hp <= 0)
                            {
                                Global.endsong = true;
                                gamestate = "waitfordark";
                                turok.godark = true;
                            }
                            break;
                        case "waitfordark":
                            count++;
                            // Waits for the HUD fade to reach near-full dark, with 100 ticks as
                            // the fallback.
                            if (hud.darkalpha >= 0.99 || count > 100)
                            {
                                Global.stopsong = true;
                                // While the screen is dark the scene is rearranged: Andar replaces
                                // the trapped sprite, the doors open, and the boss and any
                                // surviving lizard men are removed. Turok and Andar are then
                                // placed at afterfightspot, with Andar 1.7 to the left and 0.1
                                // higher.
                                andar.Add();
                                andartrapped.gameObject.SetActive(false);
                                andarpole.gameObject.SetActive(true);
                                count = 0;
                                gamestate = "waitfortalk";
                                count = 0;
                                doorcollider.isTrigger = true;
                                door2collider.isTrigger = true;
                                andar.trappedbylizardmen = false;
                                moonlizard.Remove();
                                turok.SetPosAndDir(afterfightspot.transform.position.x, afterfightspot.transform.position.y, 2);
                                andar.SetPosAndDir(afterfightspot.transform.position.x - 1.7f, afterfightspot.transform.position.y + 0.1f, 0);
                                turok.CantMove();
                                hud.boss2Finish();

                                for(int x = 0; x < lizardmen.Length; x++)
                                {
                                    if (!lizardmen[x].dead)
                                        lizardmen[x].Remove();
                                }

                                cam.targetturok = false;
                                cam.target = andar.transform.position;
                            }
                            break;
                        case "waitfortalk":
                            // A 100-tick pause before Andar speaks from the reused bubble.
                            count++;
                            if (count > 100)
                            {
                                count = 0;
                                bubble.gameObject.SetActive(true);
                                bubble.SetPerson(andar.gameObject);
                                bubble.NewActualText("Thanks.");
                                gamestate = "t1";
                            }
                            break;
                        case "t1":
                            // Each line waits for bubble.done. NewActualText swaps in the next
                            // line without re-adding the bubble.
                            if (bubble.done)
                            {
                                bubble.NewActualText("I can not leave this /place fast enough!");
                                gamestate = "t2";

                            }
                            break;
                        case "t2":
                            if (bubble.done)
                            {
                                bubble.Remove();
                                gamestate = "runtocamp";
                                // The walls come down and slow walking is switched on before Turok
                                // is walked out, and the camera follows him again.
                                for (int x = 0; x < invisiblewalls.Length; x++)
                                    invisiblewalls[x].active = false;
                                turok.slowwalk = true;
                                cam.targetturok = true;
                            }
                            break;
                        case "runtocamp":
                            // Andar only sets off once Turok has reached runtocamp.
                            if (turok.Walk(runtocamp.transform.position))
                            {
                                andar.Runto(runtocamp.transform.position);
                                gamestate = "waitforandar";
                            }
                            break;
                        case "waitforandar":
                            count++;
                            if (count > 0)
                            {
                                // Turok walks to 2 right of and 2 below camp2. On arrival the
                                // beaten flag is set and the save is made, so a reload takes the
                                // skip path in Start.
                                tempv.x = camp2.transform.position.x + 2;
                                tempv.y = camp2.transform.position.y - 2;
                                if (turok.Walk(tempv))
                                {
                                    gamestate = "done";
                                    Global.andargone = false;
                                    Global.level5beatmoonlizard = true;

                                    turok.slowwalk = false;
                                    Global.SavePoint();
                                }
                            }

                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scratch vector reused for walk targets in FixedUpdate.
    /// </summary>
    Vector2 tempv;

    /// <summary>
    /// Only Turok's first contact starts the fight. It freezes him and hands the intro to the
    /// andarcall state.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(!start && collision.gameObject.tag == "Turok")
        {
            start = true;
            turok.CantMove();

            introstate = "andarcall";
        }
    }
}
