using UnityEngine;

/// <summary>
/// A pile of honker bones, one per level. Turok stops, says a line if there is a bubble, picks the
/// bones up for about 60 steps, and the level's bone flag is set and saved. The armor maker wants
/// all six.
/// </summary>
public class BonePile : MonoBehaviour
{
    private Turok turok;
    public SpeechBubble bubbleprefab;
    private SpeechBubble bubble;
    private int count;

    private string gamestate = "wait";
    void Awake()
    {
        // The bubble is optional; without one the pickup starts at once.
        if (bubbleprefab != null)
        {
            bubble = Instantiate(bubbleprefab);
            bubble.Remove();
        }
    }

    void Start()
    {
        GetComponent<SpriteRenderer>().sortingOrder = (int)(transform.position.y * -60);
    }

    private void OnDestroy()
    {
        if (bubble != null)
        {
            Destroy(bubble.gameObject);
        }
    }

    /// <summary>
    /// Levels 1 to 5 have their own flag; any other levelnum is the volcano, as in Global.
    /// </summary>
    void GotBone()
    {
        if (Global.levelnum == 1)
        {
            Global.bone1 = true;
        }
        else if (Global.levelnum == 2)
        {
            Global.bone2 = true;
        }
        else if (Global.levelnum == 3)
        {
            Global.bone3 = true;
        }
        else if (Global.levelnum == 4)
        {
            Global.bone4 = true;
        }
        else if (Global.levelnum == 5)
        {
            Global.bone5 = true;
        }
        else
        {
            Global.bone6 = true;
        }
    }

    void FixedUpdate()
    {
        if (!Global.gamepaused)
        {
            switch (gamestate)
            {
                case "start":
                    bubble.Add();
                    bubble.SetPerson(turok.gameObject);
                    bubble.NewActualText("Honker bones! The armor /maker can use these.");
                    gamestate = "t1";
                    break;
                case "t1":
                    if (bubble.done)
                    {
                        bubble.Remove();
                        gamestate = "pickup";
                    }
                    break;
                case "pickup":
                    // berrypickup is not set here: on level 3 it starts the poison berry scene.
                    turok.pickingup = true;
                    gamestate = "picking";
                    break;
                case "picking":
                    count++;
                    // The flag is set before saving so the save includes the bones.
                    if (count > 60)
                    {
                        GotBone();
                        turok.pickingup = false;
                        turok.berrypickup = false;
                        turok.CanMove();
                        gamestate = "done";
                        gameObject.SetActive(false);
                        Global.SavePoint();
                    }
                    break;
            }
        }
    }

    void Touch(GameObject other)
    {
        if (other.tag == "Turok" && gamestate == "wait")
        {
            turok = other.GetComponent<Turok>();
            turok.CantMove();
            if (bubble != null)
            {
                gamestate = "start";
            }
            else
            {
                gamestate = "pickup";
            }
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        Touch(collision.gameObject);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        Touch(collision.gameObject);
    }
}
