/*
 * Runs a one-time scripted encounter. When Turok enters this trigger, Turok is walked to a set
 * point, two lizards fade in, Andar speaks and runs aside, and a versus screen and song play. The
 * fight then starts behind closed doors and invisible walls and ends when both lizards reach zero
 * hp. FixedUpdate moves through string states one step per tick, `count` times the two waits and
 * is reset between them, and Start skips the whole encounter once the global beaten flag is set.
 */
using UnityEngine;

public class VanishingArea : MonoBehaviour
{
    public GameObject door;
    public GameObject door2;
    public VanishingHonker lizard1;
    public VanishingHonker lizard2;

    /// <summary>
    /// "wait" matches no case in FixedUpdate, so nothing happens until OnTriggerEnter2D sets
    /// "walkin".
    /// </summary>
    private string gamestate = "wait";
    /// <summary>
    /// Keeps the trigger from starting the encounter twice; Start also sets it when the encounter
    /// is already beaten.
    /// </summary>
    private bool start;
    private HUD hud;

    private Andar andar;
    private Turok turok;
    private CameraControl cam;

    public SpeechBubble bubbleprefab;
    private SpeechBubble bubble;


    private Vector2 walkinpos;
    private Vector2 andarrunpos;
    private Vector2 campos;
    private PolygonCollider2D doorcollider;
    private PolygonCollider2D door2collider;
    private int count;
    public InvisibleWall[] invisiblewalls;
    public VersusScreen vsscreen;

    private Vector3 tpos;
    private Vector2 tempv;
    /// <summary>
    /// Ticks until Andar's first arrow; later arrows come every 300 ticks.
    /// </summary>
    private int andararrowtime = 200;

    /// <summary>
    /// TPos and TempV overwrite a reused field and return it; Vector3 and Vector2 are structs, so
    /// the caller gets a copy.
    /// </summary>
    private Vector3 TPos(float x, float y, float z)
    {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }

    private Vector2 TempV(float x, float y)
    {
        tempv.x = x;
        tempv.y = y;
        return tempv;
    }

    private void Awake()
    {
        // The bubble is a separate root object, so OnDestroy destroys it along with this area.
        bubble = Instantiate(bubbleprefab);
        bubble.gameObject.SetActive(false);
    }

    // Start is called before the first frame update
    void Start()
    {
        andar = GameObject.FindObjectOfType<Andar>();
        hud = GameObject.FindObjectOfType<HUD>();
        cam = GameObject.FindObjectOfType<CameraControl>();
        turok = GameObject.FindObjectOfType<Turok>();

        doorcollider = door.GetComponent<PolygonCollider2D>();
        door2collider = door2.GetComponent<PolygonCollider2D>();

        walkinpos = transform.position;
        // Ends one unit right and one unit up from the area's origin, e.g. an origin at (10, 5)
        // gives (11, 6).
        walkinpos = TempV(walkinpos.x + 1, walkinpos.y + 1);

        campos.x = transform.position.x + 5;
        campos.y = transform.position.y + 4;

        andarrunpos.x = transform.position.x - 5;
        andarrunpos.y = transform.position.y - 3;

        // Unbeaten, both doors are solid; beaten, they become triggers, the lizards are removed
        // and `start` blocks the trigger.
        if (Global.level6beatvanishing == false)
        {
            doorcollider.isTrigger = false;
            door2collider.isTrigger = false;
        }
        else
        {
            doorcollider.isTrigger = true;
            door2collider.isTrigger = true;
            lizard1.Remove();
            lizard2.Remove();
            start = true;
        }
    }

    private void OnDestroy()
    {
        if (bubble != null)
        {
            Destroy(bubble.gameObject);
        }
    }

    void FixedUpdate()
    {
        switch (gamestate)
        {
            case "walkin":
                // Walk is called each tick, and the dialogue starts only on the tick it returns
                // true.
                if (turok.Walk(walkinpos))
                {
                    lizard2.ready = true;
                    lizard1.ready = true;

                    lizard1.newalpha = 0;
                    lizard2.newalpha = 0;

                    cam.targetturok = false;
                    cam.target = campos;


                    bubble.gameObject.SetActive(true);
                    bubble.SetPerson(andar.gameObject);
                    bubble.NewActualText("Turok it is vanishing!");
                    gamestate = "t1";
                    turok.slowwalk = false;
                }
                break;
            case "t1":
                if (bubble.done)
                {
                    bubble.Remove();
                    andar.Runto(andarrunpos);
                    andar.followturok = false;
                    gamestate = "waitforfight";
                }
                break;
            case "waitforfight":

                // At tick 60 the versus screen and song start; on tick 121 the fight begins and
                // `count` returns to 0.
                count++;
                if (count == 60)
                {
                    vsscreen.gameObject.SetActive(true);
                    Global.songnum = -2;
                    Global.playsong = true;
                }

                if (count > 120)
                {
                    count = 0;
                    gamestate = "fight";
                    lizard1.gamestate = "start";
                    lizard2.gamestate = "start";
                    turok.CanMove();
                    doorcollider.isTrigger = false;
                    door2collider.isTrigger = false;
                    cam.targetturok = true;
                    for (int i = 0; i < invisiblewalls.Length; i++)
                    {
                        invisiblewalls[i].active = true;
                    }
                }
                else
                    if (Mathf.Abs(andar.X - andarrunpos.x) + Mathf.Abs(andar.Y - andarrunpos.y) < 2f)
                {
                    andar.SetPosAndDir(andar.X, andar.Y, 3);
                    andar.followturok = false;
                }
                break;
            case "fight":
                // The boss HUD waits until the versus screen has been hidden, and `inboss2` stops
                // it from being started again each tick.
                if (!hud.inboss2 && !vsscreen.gameObject.activeSelf)
                {
                    hud.StartBoss2();
                }
                // Counts down once per tick, so Andar fires after 200 ticks and then every 300.
                andararrowtime--;
                if (andararrowtime <= 0)
                {
                    andararrowtime = 300;
                    andar.shootbow = true;
                }

                // Both lizards must be at or below zero, so the fight goes on if only one has
                // died.
                if (lizard1.hp <= 0 && lizard2.hp <= 0)
                {
                    Global.endsong = true;
                    hud.boss2Finish();
                    gamestate = "fightdone";
                    doorcollider.isTrigger = true;
                    door2collider.isTrigger = true;
                    for (int i = 0; i < invisiblewalls.Length; i++)
                    {
                        invisiblewalls[i].active = false;
                    }
                    andar.followturok = true;
                    count = 0;
                }
                break;
            case "fightdone":
                count++;
                // About 180 ticks pass before Andar's closing line.
                if (count > 180)
                {
                    bubble.gameObject.SetActive(true);
                    bubble.SetPerson(andar.gameObject);
                    bubble.NewActualText("Those must have been /what I saw in the mist.");
                    gamestate = "dt1";
                }
                break;

            case "dt1":
                if (bubble.done)
                {
                    bubble.Remove();
                    gamestate = "done";
                    // Start reads this flag, so later loads skip the encounter; it is set before
                    // SavePoint is called.
                    Global.level6beatvanishing = true;
                    Global.SavePoint();
                }
                break;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (start == false && collision.gameObject.tag == "Turok")
        {
            start = true;
            turok.CantMove();
            gamestate = "walkin";
            turok.slowwalk = true;
            // Only the first door becomes passable on entry, and the fight setup makes both doors
            // solid again.
            doorcollider.isTrigger = true;
            lizard1.gameObject.SetActive(true);
            lizard2.gameObject.SetActive(true);
        }
    }
}
