using UnityEngine;

/// <summary>
/// The turtle that surfaces in front of the raft during the first turtle people talk. The scene
/// keeps it inactive until then. It bobs until dive is set, then plays the dive frames and switches
/// itself off.
/// </summary>
public class BlockTurtle : MonoBehaviour
{
    public bool dive;

    public AudioClip[] sounds;
    AudioSource source;
    Animator anim;
    SpriteRenderer sr;

    int idlecount;
    int idleframe = 1;
    bool diving;
    int divecount;
    int diveframe = 3;

    void Awake()
    {
        source = GetComponent<AudioSource>();
        sr = GetComponent<SpriteRenderer>();
        sr.sortingOrder = (int)(transform.position.y * -60);
        anim = GetComponent<Animator>();
        anim.speed = 0;
    }

    /// <summary>
    /// Dive frames 3 to 8 last 4 steps each, the same as a turtle person's turtle, so it is gone
    /// about 24 steps after dive is set.
    /// </summary>
    void FixedUpdate()
    {
        if (!Global.gamepaused)
        {
            if (dive)
            {
                if (!diving)
                {
                    diving = true;
                    if (source != null && sounds != null && sounds.Length > 0)
                    {
                        Global.PlaySound(source, sounds[0], 0.4f);
                    }
                }
                else
                {
                    divecount++;
                    if (divecount > 3)
                    {
                        divecount = 0;
                        diveframe++;
                    }
                }
                if (diveframe > 8)
                {
                    gameObject.SetActive(false);
                }
                else
                {
                    anim.Play("blockturtle", 0, diveframe / 11f);
                }
            }
            else
            {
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
