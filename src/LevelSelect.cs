/*
 * Runs a title screen, then a chapter picker, on each physics step. After 250 fixed steps the
 * title sprite is hidden and the chapter-select image is shown. Left and right input then moves a
 * selection index, which is shown as that image's frame, and a fresh press of the jump button sets
 * done. Jstring builds each input name for the control device, so every action reads a
 * player-numbered axis or button.
 */
using UnityEngine;

public class LevelSelect : MonoBehaviour
{
    public int selected;
    private bool pright, pleft;
    public bool done;
    /// <summary>
    /// pselect starts true, so a jump button already held when the chapter screen appears does not
    /// count; it must be released and pressed again.
    /// </summary>
    private bool pselect=true, titlescreen=true;
    private int controldevice;
    private int count;
    public GameObject title;
    public HUDIMAGE chapterselect;

    // Start is called before the first frame update
    void Start()
    {
    }
    private void FixedUpdate()
    {

        if(titlescreen)
        {
            count++;
            if(count>250)
            {
                titlescreen = false;
                title.GetComponent<SpriteRenderer>().color = Global.invisible;
                chapterselect.GetComponent<SpriteRenderer>().color = Color.white;
            }
        }
        else
        {

            // pright latches so holding the stick or button moves only one step; selected is
            // clamped to 0..2.
            if (Input.GetAxis(Jstring("lsh")) > 0.2f||Input.GetButton(Jstring("pr")))
            {
                if (pright == false)
                {
                    if (selected < 2)
                        selected++;
                }
                pright = true;
            }
            else
                pright = false;

            if (Input.GetAxis(Jstring("lsh")) < -0.2f || Input.GetButton(Jstring("pl")))
            {
                if (pleft == false)
                {
                    if (selected > 0)
                        selected--;
                }
                pleft = true;
            }
            else
                pleft = false;


            chapterselect.SetFrame(selected);

            // done is set only on the step where the button goes from released to pressed.
            if (Input.GetButton(Jstring("jump")))
            {
                if (pselect == false)
                {
                    done = true;
                }
                pselect = true;
            }
            else
                pselect = false;
            if (done)
            {
            }
        }
    }

    protected string Jstring(string type)
    {
        // With controldevice at 0, "lsh" becomes "p1lsh" and "jump" becomes "p1jump"; these must
        // match the names of axes and buttons in the Input Manager.
        return "p" + (controldevice + 1) + type;
    }

}
