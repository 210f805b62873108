/*
 * Moves a sprite with one player's left stick and picks an animation frame by hand. Each
 * FixedUpdate reads input, moves by up to 0.1 units per axis and works out one of eight facing
 * directions. It then advances a six-frame run cycle. The Animator is paused, and Play is given a
 * normalised time to show the chosen frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SwordGuy : MonoBehaviour
{
    protected Transform form;
    protected Animator anim;
    protected SpriteRenderer sr;
    public int controldevice;
    protected bool pnormal;
    protected bool pleft, pright, pup, pdown;
    protected float lsh, lsv;
    protected float numframes = 72;
    protected string animationstring = "knight";

    protected float framenum;
    protected int[] fstand, frun;
    protected float runcount;
    protected int nfrun = 6, runframe, dir;

    /// <summary>
    /// Builds per-player input names; for example, controldevice 0 with "lsh" gives "p1lsh".
    /// </summary>
    protected string Jstring(string type)
    {
        return "p" + (controldevice + 1) + type;
    }

    void GetInput()
    {
        lsh = Input.GetAxis(Jstring("lsh"));
        lsv = Input.GetAxis(Jstring("lsv"));

        pnormal = Input.GetButton(Jstring("normal"));

        // A 0.4 threshold turns the analog axes into digital direction flags; a positive lsv
        // counts as down.
        if (Input.GetAxis(Jstring("lsh")) > 0.4)
        {
            pright = true;
        }
        else
        {
            pright = false;
        }
        if (Input.GetAxis(Jstring("lsh")) < -0.4)
        {
            pleft = true;
        }
        else
        {
            pleft = false;
        }
        if (Input.GetAxis(Jstring("lsv")) > 0.4)
        {
            pdown = true;
        }
        else
        {
            pdown = false;
        }
        if (Input.GetAxis(Jstring("lsv")) < -0.4)
        {
            pup = true;
        }
        else
        {
            pup = false;
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        form = transform;
        anim = GetComponent<Animator>();
        sr = GetComponent<SpriteRenderer>();
        sr.sortingOrder = 45;
        // Speed 0 freezes the Animator, so frames change only through the Play calls in
        // FixedUpdate.
        anim.speed = 0;

        SetupFramenums();
    }
    void SetupFramenums()
    {
        fstand = new int[8];
        frun = new int[8];

        for (int i = 0; i < 8; i++)
        {

            // The sheet holds 9 frames per direction, 72 in all, which matches numframes. Standing
            // frames start at i*9 and running frames at i*9+3.
            fstand[i] = i * 9;
            frun[i] = i * 9 + 3;
        }
    }

    void FixedUpdate()
    {
        GetInput();

        float x = lsh * 0.1f;
        // The vertical axis is negated because a positive lsv means down on screen, while world y
        // grows upward.
        float y = -lsv * 0.1f;

        MoveX(x);
        MoveY(y);

        // The eight checks map each sign combination of x and y to a direction index. When the
        // stick is centred, framenum keeps its last value.
        if (x != 0 || y != 0)
        {
            if (x > 0 && y < 0)
            {
                dir = 0;
            }
            else if (x == 0 && y < 0)
            {
                dir = 1;
            }
            else if (x < 0 && y < 0)
            {
                dir = 2;
            }
            else if (x < 0 && y == 0)
            {
                dir = 4;
            }
            else if (x < 0 && y > 0)
            {
                dir = 5;
            }
            else if (x == 0 && y > 0)
            {
                dir = 7;
            }
            else if (x > 0 && y > 0)
            {
                dir = 6;
            }
            else if (x > 0 && y == 0)
            {
                dir = 3;
            }
            runcount++;
            // The run frame advances on every third tick and wraps after six frames.
            if (runcount > 2)
            {
                runcount = 0;

                runframe++;
                if (runframe >= nfrun)
                {
                    runframe = 0;
                }
            }
            // For example, facing right (dir 3) on run frame 2 gives 3*9+3+2 = 32, and Play
            // receives 32/72.
            framenum = frun[dir] + runframe;

        }



        anim.Play(animationstring, 0, framenum / numframes);
    }
    void Move(float x, float y, float z)
    {
        form.position = new Vector3(form.position.x + x, form.position.y + y, form.position.z + z);
    }
    void MoveX(float x)
    {
        form.position = new Vector3(form.position.x + x, form.position.y, form.position.z);
    }
    public void SetX(float x)
    {
        form.position = new Vector3(x, form.position.y, form.position.z);
    }
    public void SetY(float y)
    {
        form.position = new Vector3(form.position.x, y, form.position.z);
    }
    void MoveY(float y)
    {
        form.position = new Vector3(form.position.x, form.position.y + y, form.position.z);
        // Only vertical moves update the draw order, because the order depends on y alone.
        sr.sortingOrder = (int)(form.position.y * -60);
    }
    void MoveZ(float z)
    {
        form.position = new Vector3(form.position.x, form.position.y, form.position.z + z);
    }
}
