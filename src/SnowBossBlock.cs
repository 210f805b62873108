using UnityEngine;

/// <summary>
/// A snow pile in the giant flyer's arena. Each low pass of the boss over it adds a level of snow,
/// and every landing clears it. The level is shown by frames of its clip.
/// </summary>
public class SnowBossBlock : MonoBehaviour
{
    /// <summary>
    /// Frames in the clip: frame 0 is bare, so the most snow is numframes - 1.
    /// </summary>
    public int numframes = 4;
    public string animationstring = "snowbossblock";

    Animator anim;
    SpriteRenderer sr;
    int snow;
    int frame;
    int count;

    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        sr.sortingOrder = (int)(transform.position.y * -60);
        anim = GetComponent<Animator>();
        anim.speed = 0;
    }

    void Start()
    {
        anim.Play(animationstring, 0, 0);
    }

    /// <summary>
    /// Extra calls at the top level are ignored.
    /// </summary>
    public void AddSnow()
    {
        if (snow < numframes - 1)
        {
            snow++;
        }
    }

    public void RemoveSnow()
    {
        snow = 0;
    }

    /// <summary>
    /// The shown frame walks one frame every 4 steps towards the snow level, so snow piles up and
    /// melts away instead of jumping.
    /// </summary>
    void FixedUpdate()
    {
        if (!Global.gamepaused)
        {
            if (frame != snow)
            {
                count++;
                if (count > 3)
                {
                    count = 0;
                    if (frame < snow)
                    {
                        frame++;
                    }
                    else
                    {
                        frame--;
                    }
                    anim.Play(animationstring, 0, frame / (float)numframes);
                }
            }
            else
            {
                count = 0;
            }
        }
    }
}
