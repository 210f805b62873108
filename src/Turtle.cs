using UnityEngine;

/// <summary>
/// The turtle a turtle person rides. It bobs on its first two frames until dive is set; from then
/// on the turtle person plays the dive frames itself.
/// </summary>
public class Turtle : MonoBehaviour
{
    public bool dive;

    Animator anim;
    int idlecount;
    int idleframe = 1;

    void Awake()
    {
        // With speed 0 the animator never runs on its own. The frame is chosen by hand.
        anim = GetComponent<Animator>();
        anim.speed = 0;
    }

    void FixedUpdate()
    {
        if (!Global.gamepaused)
        {
            if (!dive)
            {
                // Idle swaps frames 1 and 2 every 10 steps. The clip has 11 frames, so frame f
                // is at f / 11.
                idlecount++;
                if (idlecount > 9)
                {
                    idlecount = 0;
                    idleframe++;
                    if (idleframe > 2)
                    {
                        idleframe = 1;
                    }
                }
                anim.Play("blockturtle", 0, idleframe / 11f);
            }
        }
    }
}
