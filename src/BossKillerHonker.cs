/*
 * Scripts the level's chase and the Killer Honker battle as a string-keyed state machine stepped
 * in FixedUpdate. Start traps Andar at andarpos, parks the honker standing at block position 2 and
 * waits in "waitforturok", where touching turoktrigger starts the battle directly. Entering this
 * object's trigger first runs the chase instead: Andar jumps down, the honker cries and chases,
 * and a rock falls. Three caveman lines follow before the same battle, and after the honker dies
 * the chapter ends and the game returns to the main menu.
 */
using UnityEngine;

public class BossKillerHonker : MonoBehaviour
{
    public KillerHonker killerhonker;
    public GameObject chasestartpos;
    public bool start;
    private Turok turok;
    private int rocktime;
    public BackgroundObject rock;
    public GameObject cameratarget;
    private CameraControl camerac;
    public MonkeyMen[] monkeymen;
    public GameObject andarpos;
    public SpeechBubble bubbleprefab;
    public Trigger turoktrigger;
    private SpeechBubble bubble;
    private Andar andar;
    private bool turokwalkin;
    public JumpDown jmpdn;
    private int chasetimer;
    private int endcount;
    private HUD hud;
    private Vector2 tempv;
    private string gamestate = "wait";
    /// <summary>
    /// Scales the vertical part of the rock's diagonal slide: -0.05 * 0.625 = -0.03125 per tick.
    /// </summary>
    private float yratio = 0.625f;

    private void Start()
    {
        hud = FindObjectOfType<HUD>();
        andar = FindObjectOfType<Andar>();
        camerac = FindObjectOfType<CameraControl>();
        turok = FindObjectOfType<Turok>();
        TrapAndar();
        gamestate = "waitforturok";
        killerhonker.Setpos(killerhonker.blockpositions[2].x, killerhonker.blockpositions[2].y);
        killerhonker.groundpos = 2;
        killerhonker.stand = true;
        killerhonker.chasing = false;
        killerhonker.waiting = false;
    }

    private void TrapAndar()
    {
        andar.vinetrap = true;
        andar.SetPosAndDir(andarpos.transform.position.x, andarpos.transform.position.y, 0);
        andar.dontattack = true;
        andar.followturok = false;
        andar.battlemode = false;
    }

    private void RockPush()
    {
        // For ticks 1 to 54 the rock slides 0.067 right and 0.03125 down each tick, about 3.62
        // right and 1.69 down in total. For ticks 55 to 59 it drops 0.3 per tick, 1.5 in total,
        // and then it stays put. Callers wait until rocktime passes 65.
        rocktime++;
        if (rocktime < 55)
        {
            rock.MovePos(0.067f, -0.05f * yratio);
        }
        else if (rocktime < 60)
        {
            rock.MovePos(0f, -0.3f);
        }
    }

    private void ShowCavemanText(int line)
    {
        // A fresh bubble is created for each line and stored in bubble. The talk states destroy
        // the previous one first, so only one exists at a time. SetText receives 3 and the line
        // index given.
        bubble = Instantiate(bubbleprefab);
        bubble.SetPerson(monkeymen[2].gameObject);
        bubble.SetText(3, line);
    }

    private void FixedUpdate()
    {
        switch (gamestate)
        {
            case "andarjumpdown":
                // Turok is frozen every tick until Andar has stopped running, then walks to 1 unit
                // left of and 5 units below jmpdn before the chase begins.
                turok.CantMove();
                if (!andar.runningto)
                {
                    tempv.x = jmpdn.transform.position.x - 1f;
                    tempv.y = jmpdn.transform.position.y - 5f;
                    if (turok.Walk(tempv))
                    {
                        killerhonker.chasing = true;
                        killerhonker.waiting = false;
                        turok.CantMove();
                        gamestate = "waitforbattlecry";
                    }
                }
                break;
            case "waitforbattlecry":
                chasetimer++;
                // The battle cry comes 71 ticks after Turok arrives, and Andar sprints 31 ticks
                // after that. chasetimer is zeroed each time so "chasing" can count from 0.
                if (chasetimer > 70)
                {
                    killerhonker.entercry = true;
                    chasetimer = 0;
                    gamestate = "andarrun";
                }
                break;
            case "andarrun":
                chasetimer++;
                if (chasetimer > 30)
                {
                    chasetimer = 0;
                    tempv.x = cameratarget.transform.position.x;
                    tempv.y = cameratarget.transform.position.y;
                    andar.Runto(tempv);
                    SpeechBubble andarBubble = Instantiate(bubbleprefab);
                    andarBubble.SetPerson(andar.gameObject);
                    andarBubble.SetText(3, 7);
                    // Andar's bubble is handed to andar.spbubble, and this class never destroys
                    // it.
                    andar.spbubble = andarBubble;
                    andar.sprint = true;
                    gamestate = "waitforchase";
                }
                break;
            case "waitforchase":
                // Control returns only once the honker has cleared entercry itself.
                if (!killerhonker.entercry)
                {
                    turok.CanMove();
                    gamestate = "chasing";
                }
                break;
            case "resetrockpush":
                RockPush();
                if (rocktime > 65)
                {
                    gamestate = "waitforturok";
                }
                break;
            case "waitforturok":
                if (turoktrigger.touchingturok)
                {
                    gamestate = "battle";
                    hud.StartBoss();
                    killerhonker.stand = false;
                    killerhonker.dir = 2;
                    camerac.targetturok = false;
                    camerac.target.x = cameratarget.transform.position.x;
                    camerac.target.y = cameratarget.transform.position.y;
                }
                break;
            case "chasing":
                // At tick 200 of the chase Andar is trapped again at andarpos. The timer then
                // stops counting, so this happens once.
                if (chasetimer < 200)
                {
                    chasetimer++;
                    if (chasetimer == 200)
                    {
                        TrapAndar();
                    }
                }
                // When the honker stops chasing, it stands, the camera moves 6 units left of and 6
                // units above cameratarget, and the rock sequence starts. Until then, touching
                // turoktrigger takes control away and starts an automatic walk.
                if (!killerhonker.chasing)
                {
                    killerhonker.stand = true;
                    gamestate = "rockpush";
                    camerac.targetturok = false;
                    camerac.target.x = cameratarget.transform.position.x - 6f;
                    camerac.target.y = cameratarget.transform.position.y + 6f;
                    TrapAndar();
                }
                else if (turoktrigger.touchingturok)
                {
                    turok.CantMove();
                    turokwalkin = true;
                }
                if (turokwalkin)
                {
                    turok.Walk(new Vector2(cameratarget.transform.position.x + 2f, cameratarget.transform.position.y - 1f));
                }
                break;
            case "rockpush":
                RockPush();
                if (rocktime > 65)
                {
                    gamestate = "cavemantalk2";
                    ShowCavemanText(8);
                }
                // The walk begun in "chasing" continues here, and arriving at the point 2 right of
                // and 1 below cameratarget records the chase as beaten.
                if (turokwalkin)
                {
                    if (turok.Walk(new Vector2(cameratarget.transform.position.x + 2f, cameratarget.transform.position.y - 1f)))
                    {
                        turokwalkin = false;
                        Global.beatlevel3chase = true;
                    }
                }
                break;
            case "cavemantalk2":
                if (bubble.done)
                {
                    Destroy(bubble.gameObject);
                    gamestate = "cavemantalk3";
                    ShowCavemanText(9);
                }
                break;
            case "cavemantalk3":
                if (bubble.done)
                {
                    Destroy(bubble.gameObject);
                    gamestate = "cavemantalk4";
                    ShowCavemanText(10);
                }
                break;
            case "cavemantalk4":
                if (bubble.done)
                {
                    Destroy(bubble.gameObject);
                    gamestate = "battle";
                    killerhonker.stand = false;
                    hud.StartBoss();
                    turok.CanMove();
                    camerac.targetturok = false;
                    camerac.target.x = cameratarget.transform.position.x;
                    camerac.target.y = cameratarget.transform.position.y;
                }
                break;
            case "battle":
                if (killerhonker.dead)
                {
                    // Level completion comes from the timer in "end". This state only waits for
                    // killerhonker.dead.
                    gamestate = "end";
                }
                break;
            case "end":
                endcount++;
                // EndChapter fires on exactly tick 250, and the main menu is requested on every
                // tick after 700.
                if (endcount == 250)
                {
                    hud.EndChapter();
                }
                if (endcount > 700)
                {
                    Global.gotomainmenu = true;
                }
                break;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Turok" && !start)
        {
            start = true;
            gamestate = "andarjumpdown";
            // Andar runs to Turok's position at the moment of entry, and "andarjumpdown" waits for
            // that run to finish.
            andar.Runto(new Vector2(turok.X, turok.Y));
            andar.followturok = false;
            turok.CantMove();
        }
    }
}
