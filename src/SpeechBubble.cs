/*
 * Shows a speech bubble above a speaking object and lays its text out with a pool of 100 letter
 * objects, revealing them one at a time. Callers choose the speaker with SetPerson, give text with
 * NewActualText, then poll done, which turns true when livetime reaches 300; Remove hides the
 * bubble and all letters. FixedUpdate drives the rest: it reads the interact button to skip,
 * advances the reveal, counts livetime and, while the bubble is live, re-lays the text each tick
 * at the speaker's position. SetText and NewSetText fill the bubble with a pre-drawn text sprite
 * or a single letter instead.
 */
using UnityEngine;

public class SpeechBubble : MonoBehaviour
{
    /// <summary>
    /// Ticks since the text was set; the reveal holds it at 0, 300 marks done and it then rests at
    /// 301.
    /// </summary>
    int livetime;
    public bool done;
    int controldevice;
    GameObject person;
    public GameObject text;
    public GameObject text2;
    public GameObject text3;

    public GameObject tutorialscript;
    public GameObject forestscript;
    public GameObject snowscript;
    public GameObject junglescript;
    public GameObject cavescript;
    public GameObject volcanoscript;

    public Font font;
    Font[] fontpool;
    string currenttext = string.Empty;
    GameObject bubbletext;
    public Sprite bubble2;
    /// <summary>
    /// Starts true, so a button already held when the bubble appears must be released before it can
    /// skip.
    /// </summary>
    bool pressed = true;
    AudioSource source;
    public AudioClip[] sounds;
    bool skip;
    public bool letterbyletter = true;
    /// <summary>
    /// Ticks between revealed letters; a reveal of N letters lasts N × 6 ticks.
    /// </summary>
    int timeperletter = 6;

    GameObject volcanotext;
    GameObject tutorialtext;
    GameObject foresttext;
    GameObject snowtext;
    GameObject jungletext;
    GameObject cavetext;
    SpriteRenderer sr;

    /// <summary>
    /// Glyphs laid out by the latest TextToFont; spaces and slashes are not counted.
    /// </summary>
    int numletters;
    /// <summary>
    /// Reveal clock: letter k becomes visible once it reaches k × timeperletter.
    /// </summary>
    int letterbytime;
    public bool armormaker;
    public GameObject pointer;
    public bool justtext;
    int scount;
    public bool stay;

    Vector3 tpos;
    Vector3 TPos(float x, float y, float z)
    {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }

    Vector2 tempv;
    Vector2 TempV(float x, float y)
    {
        tempv.x = x;
        tempv.y = y;
        return tempv;
    }

    void Awake()
    {
        source = GetComponent<AudioSource>();

        // The six level text objects are created hidden and destroyed with the bubble.
        tutorialtext = Instantiate(tutorialscript);
        foresttext = Instantiate(forestscript);
        snowtext = Instantiate(snowscript);
        jungletext = Instantiate(junglescript);
        cavetext = Instantiate(cavescript);
        volcanotext = Instantiate(volcanoscript);

        tutorialtext.gameObject.SetActive(false);
        foresttext.gameObject.SetActive(false);
        snowtext.gameObject.SetActive(false);
        jungletext.gameObject.SetActive(false);
        cavetext.gameObject.SetActive(false);
        volcanotext.gameObject.SetActive(false);

        sr = GetComponent<SpriteRenderer>();

        // One letter object per drawn character; TextToFont fills the pool in text order.
        fontpool = new Font[100];
        for (int i = 0; i < fontpool.Length; i++)
        {
            fontpool[i] = Instantiate(font);
        }
        for (int i = 0; i < fontpool.Length; i++)
        {
            fontpool[i].gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        Destroy(tutorialtext);
        Destroy(foresttext);
        Destroy(snowtext);
        Destroy(jungletext);
        Destroy(cavetext);
        Destroy(volcanotext);

        for (int i = 0; i < fontpool.Length; i++)
        {
            if (fontpool[i] != null)
            {
                Destroy(fontpool[i].gameObject);
            }
        }
        if (bubbletext != null)
        {
            Destroy(bubbletext);
        }
    }

    /// <summary>
    /// Invisible and Visible change only the pre-drawn text sprite, not the letters.
    /// </summary>
    public void Invisible()
    {
        if (bubbletext != null)
        {
            bubbletext.GetComponent<SpriteRenderer>().color = Global.invisible;
        }
    }
    public void Visible()
    {
        if (bubbletext != null)
        {
            bubbletext.GetComponent<SpriteRenderer>().color = Color.white;
        }
    }

    public void Add()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        if (bubbletext != null && !bubbletext.activeSelf)
        {
            bubbletext.gameObject.SetActive(true);
        }
    }

    public void Remove()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
        if (bubbletext != null && bubbletext.activeSelf)
        {
            bubbletext.gameObject.SetActive(false);
        }
        // Add does not show these letters again; the next TextToFont lays them out anew.
        for (int i = 0; i < fontpool.Length; i++)
        {
            fontpool[i].gameObject.SetActive(false);
        }
    }

    public void HideArrow()
    {
        pointer.gameObject.SetActive(false);
    }

    public void ShowArrow()
    {
        pointer.gameObject.SetActive(true);
    }

    void FixedUpdate()
    {
        if (!Global.gamepaused)
        {
            // With controldevice at 0, Jstring gives the input name p1interact.
            if (Input.GetButton(Jstring("interact")))
            {
                // Only a fresh press counts: pressed stays true while the button is held, and skip
                // blocks repeats. A skip sets livetime to 290 and jumps the reveal clock to its
                // last tick.
                if (!pressed && person != null && !skip)
                {
                    livetime = 290;
                    skip = true;
                    if (letterbyletter)
                    {
                        if (letterbytime < numletters * timeperletter)
                        {
                            letterbytime = numletters * timeperletter - 1;
                        }
                    }
                }
                pressed = true;
            }
            else
            {
                pressed = false;
            }

            // Each reveal tick holds livetime at 0; on every sixth tick the next pool letter is
            // shown, with a sound on every second letter.
            if (letterbyletter && letterbytime < numletters * timeperletter)
            {
                if (letterbytime % timeperletter == 0)
                {
                    fontpool[letterbytime / timeperletter].gameObject.SetActive(true);
                    scount++;
                    if (scount > 1)
                    {
                        Global.PlaySound(source, sounds[0], 0.1f);
                        scount = 0;
                    }
                }
                letterbytime++;
                livetime = 0;
                // An unskipped reveal ends with livetime 210, leaving 90 ticks before done. A skip
                // during the reveal arrives here in the same tick and sets livetime to 0, so the
                // full text then stays 300 ticks; a skip after the reveal leaves 10.
                if (letterbytime >= numletters * timeperletter)
                {
                    if (skip)
                    {
                        livetime = 0;
                        skip = false;
                    }
                    else
                    {
                        livetime = 210;
                    }
                }
            }

            // Fires once, because livetime moves on to 301; it hides only the pre-drawn text
            // sprite, leaving the bubble and letters for the caller to remove.
            if (livetime == 300)
            {
                if (!justtext)
                {
                    Global.PlaySound(source, sounds[1], 0.5f);
                }
                livetime++;
                done = true;

                if (bubbletext != null)
                {
                    bubbletext.gameObject.SetActive(false);
                }

            }
            else if (livetime < 300)
            {
                // With armormaker or stay set, livetime does not advance, and no value assigned to
                // it is 300, so done is never set by time.
                if (!armormaker && !stay)
                {
                    livetime += 1;
                }
                if (person != null)
                {
                    // Follows the speaker two left and three up, drawn five sorting orders above
                    // it, and re-lays the text so the letters move along.
                    transform.position = TPos(person.transform.position.x - 2f, person.transform.position.y + 3, person.transform.position.z);
                    sr.sortingOrder = person.GetComponent<SpriteRenderer>().sortingOrder + 5;


                    MoveText(currenttext);
                }

                if (bubbletext != null)
                {
                    bubbletext.transform.position = transform.position;
                    bubbletext.GetComponent<SpriteRenderer>().sortingOrder = sr.sortingOrder + 1;
                }

            }
        }
    }

    public void SetPerson(GameObject per)
    {
        done = false;
        livetime = 0;
        skip = false;
        person = per;
        // Places the bubble at once, so it is already at the speaker before the next FixedUpdate;
        // per needs a SpriteRenderer.
        transform.position = TPos(person.transform.position.x - 2f, person.transform.position.y + 3, person.transform.position.z);
        sr.sortingOrder = person.GetComponent<SpriteRenderer>().sortingOrder + 5;

    }

    protected string Jstring(string type)
    {
        return "p" + (controldevice + 1).ToString() + type;
    }

    public void SetText(int levelnum, int frame)
    {
        if (bubbletext != null)
        {
            Destroy(bubbletext.gameObject);
        }

        // The animator is frozen and the clip positioned by normalized time, frame divided by the
        // frame count plus 0.0001 to land inside that frame; level 1, frame 3 gives 3/28 + 0.0001.
        // Any other levelnum only destroys the previous sprite.
        if (levelnum == 1)
        {
            bubbletext = Instantiate(text);
            bubbletext.GetComponent<Animator>().speed = 0;
            bubbletext.GetComponent<Animator>().Play("level1text", 0, (float)frame / 28 + 0.0001f);
            bubbletext.transform.position = transform.position;
            bubbletext.GetComponent<SpriteRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + 1;
        }
        else if (levelnum == 2)
        {
            bubbletext = Instantiate(text2);
            bubbletext.GetComponent<Animator>().speed = 0;
            bubbletext.GetComponent<Animator>().Play("level2text", 0, (float)frame / 5 + 0.0001f);
            bubbletext.transform.position = transform.position;
            bubbletext.GetComponent<SpriteRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + 1;
        }
        else if (levelnum == 3)
        {
            bubbletext = Instantiate(text3);
            bubbletext.GetComponent<Animator>().speed = 0;
            bubbletext.GetComponent<Animator>().Play("level3text", 0, (float)frame / 11 + 0.0001f);
            bubbletext.transform.position = transform.position;
            bubbletext.GetComponent<SpriteRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + 1;
        }
    }

    public void NewSetText(string group, float frame)
    {
        skip = false;
        done = false;
        livetime = 0;
        // Adding 96 turns frame 1 into character code 97, 'a', frame 2 into 'b', and so on; the
        // letter follows the padded prefix.
        frame += 96;

        TextToFont("      tEsT " + (char)frame);
    }

    public void NewActualText(string text)
    {
        if (!justtext)
        {
            Global.PlaySound(source, sounds[2], 0.5f);
        }

        // The text is stored so FixedUpdate can re-lay it each tick; TextToFont runs first to
        // count numletters, then every letter is hidden so the reveal starts empty.
        letterbytime = 0;
        currenttext = text;
        skip = false;
        done = false;
        livetime = 0;
        TextToFont(text);

        if (letterbyletter)
        {
            for (int i = 0; i < fontpool.Length; i++)
            {
                fontpool[i].gameObject.SetActive(false);
            }
        }
    }

    public void MoveText(string text)
    {
        TextToFont(text);
    }

    void TextToFont(string text)
    {
        for (int i = 0; i < fontpool.Length; i++)
        {
            fontpool[i].gameObject.SetActive(false);
        }

        char[] letters = text.ToCharArray();

        float linesize = 0;
        float height = 0;
        int fontpoolposition = 0;
        for (int i = 0; i < letters.Length; i++)
        {
            if (letters[i] == '/')
            {
                linesize = 0;
                height += 0.3f;
            }
            else if (letters[i] == ' ')
            {
                linesize += 0.2f;
            }
            else
            {
                fontpool[fontpoolposition].gameObject.SetActive(true);
                // Letters start 2.9 left of and 0.4 above the bubble's position and sort 20 above
                // the bubble.
                fontpool[fontpoolposition].SetPos(transform.position.x - 2.9f + linesize, transform.position.y + 0.4f - height, GetComponent<SpriteRenderer>().sortingOrder + 20);
                fontpool[fontpoolposition].SetChar(letters[i]);
                linesize += 0.25f;

                if (letterbyletter)
                {
                    // During a reveal, slots past letterbytime / 6 are hidden again, so re-laying
                    // each tick shows no letter early; at letterbytime 13, slots 0 to 2 stay
                    // visible.
                    if (fontpoolposition > letterbytime / timeperletter)
                    {
                        fontpool[fontpoolposition].gameObject.SetActive(false);
                    }
                }
                fontpoolposition++;
                numletters = fontpoolposition;
            }
        }
    }
}
