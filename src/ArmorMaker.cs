/*
 * A level-specific armor-maker character that talks to the player when Turok is near and, on
 * levels 5 and 6, runs a scripted exchange that equips new armor. Awake builds a private bubble
 * used only for that exchange, and Start caches the position, depth-sorts the sprite and primes
 * the inspector-assigned bubble sb with the level's request line. FixedUpdate branches on levelnum
 * and on Global progress flags. Before the materials are collected it shows request or reminder
 * text. During the exchange it steps a string state machine that freezes Turok, darkens the
 * screen, swaps armor and health bar, and saves. Afterwards it shows a one-line description.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArmorMaker : MonoBehaviour
{
    /// <summary>
    /// Spawn position, cached once in Start. Every proximity check measures Manhattan distance
    /// (|dx| + |dy|) from here to Turok, and transform is never re-read, so moving the object would
    /// not move its talk range.
    /// </summary>
    private float X;
    private float Y;

    /// <summary>
    /// Bubble for proximity chatter, assigned in the inspector and kept separate from the exchange
    /// bubble.
    /// </summary>
    public SpeechBubble sb;

    private Turok turok;

    /// <summary>
    /// True while sb is showing. The show and hide thresholds differ (on level 1, show under 2.5
    /// and hide over 20), so the bubble does not flicker when Turok stands near one edge.
    /// </summary>
    private bool seetext;

    /// <summary>
    /// Stays true until Turok first walks out of range. While it is true, approaching requests song
    /// 15 and shows the full request instead of the reminder.
    /// </summary>
    private  bool firstsee = true;

    /// <summary>
    /// Selects which material, texts and armor this instance handles; FixedUpdate acts only for 1,
    /// 5 and 6.
    /// </summary>
    public int levelnum = 1;

    /// <summary>
    /// Tick counter for the exchange. It counts the fade and then the pause before the closing
    /// line, and is reset to 0 between the two.
    /// </summary>
    private int count;

    private HUD hud;

    public SpeechBubble bubbleprefab;
    /// <summary>
    /// Private bubble for the scripted exchange, separate from sb; it is its own object, so
    /// OnDestroy destroys it.
    /// </summary>
    private SpeechBubble bubble;

    /// <summary>
    /// Exchange state, one of wait, start, godark, waittotalk, endt1 or endt2. endt2 has no branch:
    /// the step that enters it also sets the Global armor flag, so the next tick takes the
    /// after-exchange branch instead.
    /// </summary>
    private string gamestate = "wait";

    /// <summary>
    /// Standard and bear health bars. After the lizard exchange the standard bar is left active;
    /// after the bone exchange the bear bar is.
    /// </summary>
    public HUDIMAGE healthbar;
    public HUDIMAGE healthbarbear;

    void Awake()
    {
        if (bubbleprefab!=null)
        {
            // Created and hidden at once, so the exchange only has to call Add to show it.
            bubble = Instantiate(bubbleprefab);
            bubble.Remove();
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        X = transform.position.x;
        Y = transform.position.y;
        turok = FindObjectOfType<Turok>();
        // Depth sort: objects lower on screen draw in front. For example, Y = 2 gives order -120
        // and Y = -1 gives 60.
        GetComponent<SpriteRenderer>().sortingOrder = (int)(Y * -60);
        // Shows sb, binds it to this character and loads the level's request, then hides it, so a
        // later Add already has speaker and text set.
        sb.Add();
        sb.SetPerson(gameObject);
        if (levelnum == 1)
        {
            sb.NewActualText("If you bring me fur of /bear I will make you /something.");
        }
        else if (levelnum == 5)
        {
            sb.NewActualText("If you bring me lizard /skin I will make you /something.");
        }
        else if (levelnum == 6)
        {
            sb.NewActualText("If you bring me honker /bones I will make you /something.");
        }
        sb.Remove();
        hud = FindObjectOfType<HUD>();
    }

    /// <summary>
    /// Shows the completion line and sets seetext, so the proximity branches treat the bubble as
    /// open and hide it once Turok moves far enough away.
    /// </summary>
    public void SetDoneText()
    {
        sb.Add();
        sb.NewActualText("This will give you /a little more protection /but will slow you down.");
        seetext = true;
    }

    private void FixedUpdate()
    {
        if (levelnum == 1)
        {
            if (!Global.beatlevel1bear)
            {
                if (!seetext)
                {
                    // Example: Turok 1.5 to the right and 0.8 above gives 2.3, which opens the
                    // bubble.
                    if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y-turok.Y)<2.5)
                    {
                        seetext = true;
                        sb.Add();
                        if (firstsee)
                        {
                            sb.NewActualText("If you bring me fur of /bear I will make you /something.");
                            // Music request through Global flags, made only on the very first
                            // approach.
                            Global.songnum = 15;
                            Global.playsong = true;
                        }
                        else
                        {
                            sb.NewActualText("Still waiting on that fur.");
                        }
                    }
                }
                else if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) > 20)
                {
                    seetext = false;
                    // Flips firstsee so later approaches take the reminder branch; the text is
                    // swapped now as well, while the bubble is hidden.
                    if (firstsee)
                    {
                        firstsee = false;
                        sb.NewActualText("Still waiting on that fur.");
                    }

                    sb.Remove();
                }
            }
            else
            {
                // After the bear fur is turned in, only a description is shown, with its own
                // range: show under 2.5, hide over 18.
                if (seetext)
                {
                    if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) > 18)
                    {
                        seetext = false;

                        sb.Remove();
                    }
                }
                else if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 2.5)
                {
                    seetext = true;
                    sb.Add();
                    sb.NewActualText("Bear fur gives protection/but will slow you down.");
                }
            }
        }
        else if (levelnum==5)
        {
            // Level 5 uses a wider range than level 1 while the skin is missing: show under 5,
            // hide over 8.
            if (!Global.level5gotskin)
            {
                if (!seetext)
                {
                    if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 5)
                    {
                        seetext = true;
                        sb.Add();
                        if (firstsee)
                        {
                            sb.NewActualText("If you bring me lizard /skin I will make you /something.");
                            Global.songnum = 15;
                            Global.playsong = true;
                        }
                        else
                        {
                            sb.NewActualText("Still waiting on that /lizard skin.");
                        }
                    }
                }
                else if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) > 8)
                {
                    seetext = false;
                    if (firstsee)
                    {
                        firstsee = false;
                        sb.NewActualText("Still waiting on that lizard /skin.");
                    }

                    sb.Remove();
                }
            }
            else if (!Global.gotlizardarmor)
            {
                // One-time exchange, advancing at most one state per tick. Turok is frozen from
                // wait until endt1 finishes.
                if (gamestate == "wait")
                {
                    if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 5)
                    {
                        gamestate = "start";
                        turok.CantMove();
                        bubble.Add();
                        bubble.SetPerson(gameObject);
                        bubble.NewActualText("You got the lizard /skin!");
                        Global.songnum = 15;
                        Global.playsong = true;
                    }
                }
                else if (gamestate == "start")
                {
                    // Waits until the player has finished the bubble text, then starts the fade
                    // through turok.godark.
                    if (bubble.done)
                    {
                        bubble.Remove();
                        turok.godark = true;
                        gamestate = "godark";
                    }
                }
                else if (gamestate == "godark")
                {
                    count++;
                    // Proceeds when the HUD darkness is nearly full or after 101 ticks, whichever
                    // comes first, so the sequence continues even if darkalpha never reaches .99.
                    if (hud.darkalpha>=.99||count>100)
                    {
                        gamestate = "waittotalk";
                        // Equips lizard armor alone: clears the other two armors, disables the bow
                        // on Turok and on the HUD, records armor 2, and caps hp at 100 for the
                        // standard health bar.
                        turok.lizardarmor = true;
                        turok.canbow = false;
                        hud.NoBow();
                        turok.beararmor = false;
                        turok.bonearmor = false;
                        Global.armornum = 2;
                        Global.Achievement(8);
                        healthbar.gameObject.SetActive(true);
                        healthbarbear.gameObject.SetActive(false);
                        if (turok.hp>100)
                        {
                            turok.hp = 100;
                        }
                        // The counter is reused for the 61-tick pause before the closing line.
                        count = 0;
                    }
                }
                else if (gamestate == "waittotalk")
                {
                    count++;
                    if (count > 60)
                    {
                        gamestate = "endt1";
                        count = 0;
                        bubble.Add();
                        bubble.NewActualText("This will make you /move faster. /But you can not hold /bow.");
                    }
                }
                else if (gamestate == "endt1")
                {
                    if (bubble.done)
                    {
                        bubble.Remove();
                        gamestate = "endt2";
                        turok.CanMove();
                        // Setting the flag ends the exchange for good, and SavePoint stores it.
                        // From the next tick this level takes the description branch.
                        Global.gotlizardarmor = true;
                        Global.SavePoint();
                    }
                    
                }
            }
            else
            {
                if (seetext)
                {
                    if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) > 18)
                    {
                        seetext = false;

                        sb.Remove();
                    }
                }
                else if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 2.5)
                {
                    seetext = true;
                    sb.Add();
                    sb.NewActualText("Lizard skin improve /movement but you can /not hold bow");
                }
            }
        }
        else if (levelnum == 6)
        {
            // All six bone flags are needed; if any is missing, the request or reminder dialogue
            // stays active (show under 6, hide over 12).
            if (!Global.bone1||!Global.bone2||!Global.bone3||!Global.bone4||!Global.bone5||!Global.bone6)
            {
                if (!seetext)
                {
                    if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 6)
                    {
                        seetext = true;
                        sb.Add();
                        if (firstsee)
                        {
                            sb.NewActualText("If you bring me honker /bones I will make you /something.");
                            Global.songnum = 15;
                            Global.playsong = true;
                        }
                        else
                        {
                            sb.NewActualText("Still need more /bones.");
                        }
                    }
                }
                else if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) > 12)
                {
                    seetext = false;
                    if (firstsee)
                    {
                        firstsee = false;
                        sb.NewActualText("Still need more /bones.");
                    }

                    sb.Remove();
                }
            }
            else if (!Global.gotbonearmor)
            {
                if (gamestate == "wait")
                {
                    // Also requires Turok to be less than 2 units below this character, for
                    // example Y = 3 needs turok.Y above 1.
                    if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 6&&Y<turok.Y+2)
                    {
                        gamestate = "start";
                        turok.CantMove();
                        bubble.Add();
                        bubble.SetPerson(gameObject);
                        bubble.NewActualText("You got all the bones!");
                        Global.songnum = 15;
                        Global.playsong = true;
                    }
                }
                else if (gamestate == "start")
                {
                    if (bubble.done)
                    {
                        bubble.Remove();
                        turok.godark = true;
                        gamestate = "godark";
                    }
                }
                else if (gamestate == "godark")
                {
                    count++;
                    if (hud.darkalpha >= .99 || count > 100)
                    {
                        gamestate = "waittotalk";
                        // Bone armor keeps the bow, records armor 3 and sets hp to 140. The two
                        // bar lines that follow leave the bear bar visible and the standard bar
                        // hidden.
                        turok.bonearmor = true;
                        turok.beararmor = false;
                        turok.lizardarmor = false;
                        turok.canbow = true;
                        Global.armornum = 3;
                        hud.ShowBow();
                        Global.Achievement(9);
                        healthbar.gameObject.SetActive(true);
                        healthbarbear.gameObject.SetActive(false);
                        turok.hp = 140;
                        healthbar.gameObject.SetActive(false);
                        healthbarbear.gameObject.SetActive(true);

                        // The counter is reused for the pause before the closing line.
                        count = 0;
                    }
                }
                else if (gamestate == "waittotalk")
                {
                    count++;
                    if (count > 60)
                    {
                        gamestate = "endt1";
                        count = 0;
                        bubble.Add();
                        bubble.NewActualText("This will make you /stronger and faster.");
                    }
                }
                else if (gamestate == "endt1")
                {
                    if (bubble.done)
                    {
                        bubble.Remove();
                        gamestate = "endt2";
                        turok.CanMove();
                        Global.gotbonearmor = true;
                        Global.SavePoint();
                    }

                }
            }
            else
            {
                // After the bone armor is given: show under 6, hide over 18.
                if (seetext)
                {
                    if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) > 18)
                    {
                        seetext = false;

                        sb.Remove();
                    }
                }
                else if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 6)
                {
                    seetext = true;
                    sb.Add();
                    sb.NewActualText("Bone armor make you/stronger and faster.");
                }
            }
        }
    }

    /// <summary>
    /// Only the private bubble is destroyed here, because this class instantiated it.
    /// </summary>
    private void OnDestroy()
    {
        if (bubble != null)
        {
            Destroy(bubble.gameObject);
        }
    }
}
