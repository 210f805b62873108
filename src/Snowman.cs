/*
 * Runs a snowman enemy that hides in a snow pile, wakes when the Turok object comes near, then
 * circles it, lunges at it and slides away from it, all stepped tick by tick from FixedUpdate. On
 * each unpaused tick NewBattleMode picks one state from a fixed priority of boolean flags (dead,
 * waiting, insnow, jumping, hit, stand, attacking, jumpaway, then roaming). That state's method
 * sets movex and movey, which MoveX and MoveY apply before Draw runs. Draw copies the position to
 * separately instantiated shadow and drawer objects and steps the drawer's Animator by normalized
 * time. Collision and trigger callbacks only set flags, hit points and knockback, which the next
 * tick acts on.
 */
using UnityEngine;

public class Snowman : MonoBehaviour
{

    public GameObject shadow;
    public GameObject drawer;
    private Turok turok;
    private GameObject shade;
    private GameObject draw;
    /// <summary>
    /// Same component as dsr; Awake takes both from the drawer instance.
    /// </summary>
    private SpriteRenderer drawsr;
    public DinoAttack attackprefab;
    private float framenum;
    /// <summary>
    /// Facing: Run sets 0 when moving left and 1 when moving right. SetStand writes 2, which Draw
    /// treats like 0 because it only tests for 1.
    /// </summary>
    private int dir;
    private PolygonCollider2D pcol;
    /// <summary>
    /// Counts chained lunges in the current attack. One extra lunge is allowed before recovery.
    /// </summary>
    private int attacknum;
    /// <summary>
    /// Roaming target. Coming within 0.5 of it, measured as the sum of the axis distances, makes
    /// NewBattleMode call Decide.
    /// </summary>
    protected Vector2 nextpos;
    public bool attacking;
    private bool jumpaway;
    private int attackframe;
    /// <summary>
    /// Shared tick counter that paces frames in Attacking and JumpAway. The hit state and attack
    /// starts reset it to zero.
    /// </summary>
    private int count;
    private bool stand;
    /// <summary>
    /// Ticks of damage tint left. A hit sets it to 5 and Draw counts it down.
    /// </summary>
    private int hittime;
    public bool dead;
    private int deadcount;
    /// <summary>
    /// Ticks left in a lunge or a dodge slide. It is set to 20 when one begins and decremented
    /// before it is tested, so 20 gives 19 moving ticks.
    /// </summary>
    private int movecount;
    private bool touchingperson;
    /// <summary>
    /// True selects the "back" animations. Run sets it when the target point lies above.
    /// </summary>
    private bool up;
    private float X;
    private float Y;
    private Vector2 attackd;
    /// <summary>
    /// Roaming ticks left before Decide is forced. Decide sets it to 200.
    /// </summary>
    private int turntime;
    private SpriteRenderer sr;
    private float jumpheight;
    public bool fight;
    private bool flip;
    private int hitwalltime;
    /// <summary>
    /// Used as the vertical factor of the lunge diagonal. At attackmovespeed 0.2 the vertical step
    /// is 0.125.
    /// </summary>
    private float xratio = 0.625f;
    /// <summary>
    /// Scales the vertical offsets of the four attack effects around the snowman.
    /// </summary>
    private float yratio = 0.375f;
    private bool gobacktostart;
    private int gobacktime;
    private float startx;
    private float starty;
    private float movespeed = 0.15f;
    private FXPOOL fxpool;
    private float movex;
    private float movey;
    private int runcount;
    private int hp = 100;
    private int standcount;
    private float deadframe = 1;
    private int standtime;
    private SpriteRenderer dsr;
    public fx snowpileprefab;
    private fx snowpile;
    /// <summary>
    /// Starts true. The snowman stays idle until FixedUpdate sees the target close or an arrow hits
    /// it.
    /// </summary>
    public bool waiting = true;
    private Color invisible;
    private Color visible;
    private bool jumping;
    private float height;
    private int jumpcount;
    public fx attackfxprefab;
    private fx[] attackfx;
    private DinoAttack dinoattack;
    private bool hit;
    private int hitcount;
    public FootPrint printprefab;
    private FootPrint[] printpool;
    private Color drawcolor;
    private Vector2 hitv;
    private float hitvel;
    private bool attackhit;
    public AudioClip[] sounds;
    private AudioSource source;
    private float dodgeframe = 1;
    private float runframe = 1;
    private float standframe = 1;
    /// <summary>
    /// Stays true until the snow pile animation passes its first frame. While it is true,
    /// OnTriggerEnter2D ignores everything.
    /// </summary>
    private bool insnow = true;
    private float jumpframe = 1;
    /// <summary>
    /// Jump velocity. It starts at 0.3 and Jumping lowers it by 0.03 per tick.
    /// </summary>
    private float vel = 0.3f;
    private float hitframe = 1;
    private SpriteRenderer shadesr;
    private float attackmovespeed = 0.2f;
    private float hitspeed = 0.1f;
    private Animator drawa;
    private Vector3 tpos;
    private Vector2 tempv;
    private bool poisoned;
    private bool jumpawaytime;

    /// <summary>
    /// TPos and TempV fill reusable fields and return them. Vector3 and Vector2 are structs, so
    /// each caller gets a copy, and later reuse of the field leaves stored results such as nextpos
    /// or hitv unchanged.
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

    /// <summary>
    /// Overrides the speeds, the hit points and the damage of the pooled DinoAttack. Levels other
    /// than 1 to 3 keep the field defaults (hp 100, movespeed 0.15, attackmovespeed 0.2). It writes
    /// to dinoattack, so it must run after that object is created.
    /// </summary>
    private void Difficulty()
    {
        if (Global.difficultylevel == 1)
        {
            movespeed = 0.08f;
            hp = 10;
            attackmovespeed = 0.11f;
            dinoattack.damage = 0;
        }
        else if (Global.difficultylevel == 2)
        {
            hp = 10;
            movespeed = 0.1f;
            attackmovespeed = 0.13f;
            dinoattack.damage = 1;
        }
        else if (Global.difficultylevel == 3)
        {
            hp = 10;
            movespeed = 0.12f;
            attackmovespeed = 0.15f;
            dinoattack.damage = 1;
        }
    }

    void Awake()
    {
        source = GetComponent<AudioSource>();
        invisible = Global.invisible;
        visible = Color.white;
        fxpool = FindObjectOfType<FXPOOL>();
        sr = GetComponent<SpriteRenderer>();
        drawcolor = sr.color;
        X = transform.position.x;
        Y = transform.position.y;
        // The object's own sprite is hidden and kept only for its sortingOrder. The visible art is
        // drawn by the drawer copy.
        sr.color = invisible;
        shade = Instantiate(shadow);
        draw = Instantiate(drawer);
        drawsr = draw.GetComponent<SpriteRenderer>();
        shadesr = shade.GetComponent<SpriteRenderer>();
        // Lower y gives a higher order, so objects lower on screen draw on top. For example, y = 2
        // gives -120 and y = -1 gives 60.
        sr.sortingOrder = (int)(transform.position.y * -60f);
        shade.transform.position = transform.position;
        draw.transform.position = transform.position;
        drawa = draw.GetComponent<Animator>();
        // Both animators run at speed 0 so that Draw can choose each frame by normalized time.
        drawa.speed = 0f;
        nextpos = TempV(X, Y);
        attackd = TempV(0, 0);
        pcol = GetComponent<PolygonCollider2D>();
        turok = FindObjectOfType<Turok>();
        GetComponent<Animator>().speed = 0;
        drawsr.sortingOrder = sr.sortingOrder;
        shadesr.sortingOrder = sr.sortingOrder - 10;
        fight = true;
        startx = X;
        starty = Y;
        dsr = draw.GetComponent<SpriteRenderer>();
        // The drawn snowman stays invisible inside the snow pile until NewBattleMode sees the pile
        // animate.
        dsr.color = invisible;
        snowpile = Instantiate(snowpileprefab);
        // The pile sorts 10 above the snowman so that it covers it.
        snowpile.SetPos(X, Y, dsr.sortingOrder + 10);
        attackfx = new fx[4];
        for(int i = 0; i < 4; i++)
        {
            attackfx[i] = Instantiate(attackfxprefab);
            attackfx[i].gameObject.SetActive(false);
        }
        dinoattack = Instantiate(attackprefab);
        dinoattack.gameObject.SetActive(false);
        printpool = new FootPrint[35];
        for (int i = 0; i < printpool.Length; i++)
        {
            printpool[i] = Instantiate(printprefab);
            printpool[i].gameObject.SetActive(false);
        }
        // Called last because it writes to the dinoattack instance created just above.
        Difficulty();
    }

    /// <summary>
    /// The shadow, drawer, pile, effects, attack and footprints are separate root instances, not
    /// children, so they are destroyed here along with the snowman.
    /// </summary>
    private void OnDestroy()
    {
        Destroy(shade);
        Destroy(draw);
        if(snowpile != null)
        {
            Destroy(snowpile.gameObject);
        }
        for (int i = 0; i < attackfx.Length; i++)
        {
            if(attackfx[i] != null)
            {
                Destroy(attackfx[i].gameObject);
            }
        }
        if(dinoattack != null)
        {
            Destroy(dinoattack.gameObject);
        }
        for (int i = 0; i < printpool.Length; i++)
        {
            if (printpool[i] != null)
            {
                Destroy(printpool[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Activates the first idle footprint of the 35. Setting i to the length ends the loop, and if
    /// every footprint is active no print appears.
    /// </summary>
    void SnowPrint(float x, float y)
    {
        for (int i = 0; i < printpool.Length; i++)
        {
            if (!printpool[i].gameObject.activeSelf)
            {
                printpool[i].New(x, y);
                i = printpool.Length;
            }
        }
    }

    /// <summary>
    /// NewBattleMode runs before the wake check, so waking or falling asleep takes effect on the
    /// next tick. Nothing moves while Global.gamepaused is set.
    /// </summary>
    void FixedUpdate()
    {
        if (!Global.gamepaused)
        {
            NewBattleMode();
            if (waiting && fight)
            {
                // Wakes when the target is within 8.4 horizontally and 3.8 vertically, but only
                // while fight is true. SetStand clears fight, so a placed snowman never wakes this
                // way.
                if (Mathf.Abs(X - turok.X) < 8.4f && Mathf.Abs(Y - turok.Y) < 3.8f)
                {
                    waiting = false;
                    snowpile.pause = false;
                    Global.PlaySound(source, sounds[6], 0.4f);
                }
            }
            else if (!waiting && (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) > 28f))
            {
                waiting = true;
            }
        }
    }

    /// <summary>
    /// Holds the snowman still and steps the death animation every 6 ticks, stopping at frame 7.
    /// </summary>
    void Dead()
    {
        movex = 0;
        movey = 0;
        if (deadframe < 7)
        {
            deadcount++;
            if (deadcount > 5)
            {
                deadcount = 0;
                deadframe++;
                if (deadframe == 8)
                {
                    pcol.isTrigger = true;
                }
            }
        }
    }

    /// <summary>
    /// Three phases keyed on attackframe. The wind-up, below frame 6, has no movement and advances
    /// a frame every 2 ticks, so from frame 1 it takes 10 ticks. The lunge, frames 6 to 8, lasts
    /// movecount ticks or until contact. Recovery runs from frame 9 to 16 at 5 ticks per frame.
    /// </summary>
    void Attacking()
    {
        if (attackframe < 6)
        {
            movex = 0;
            movey = 0;
            count++;
            if (count > 1)
            {
                count = 0;
                attackframe++;
                if (attackframe == 6)
                {
                    Global.PlaySound(source, sounds[5], 0.1f);
                }
            }
        }
        else if (attackframe < 9)
        {
            // Contact with the target ends the lunge on this same tick by zeroing movecount.
            movecount--;
            if (touchingperson)
            {
                touchingperson = false;
                attackhit = true;
                movecount = 0;
                jumpawaytime = true;
            }
            if (movecount <= 0)
            {
                movex = 0;
                movey = 0;
                attackframe = 9;
                Global.PlaySound(source, sounds[0], 0.1f);
                //make dino attack
                dinoattack.gameObject.SetActive(true);
                dinoattack.Reset();
                for (int i = 0; i < 4; i++)
                {
                    attackfx[i].gameObject.SetActive(true);
                    if (i == 2 || i == 0)
                    {
                        attackfx[i].flip = true;
                    }
                    attackfx[i].Reset();
                }
                // Two effects sit on each side. The pair above, at Y + 0.89 * yratio, sorts 20
                // behind the snowman and the pair below sorts 20 in front.
                attackfx[0].SetPos(X + 0.68f, Y - 0.9f * yratio, dsr.sortingOrder + 20);
                attackfx[1].SetPos(X - 0.68f, Y - 0.9f * yratio, dsr.sortingOrder + 20);
                attackfx[2].SetPos(X - 0.58f, Y + 0.89f * yratio, dsr.sortingOrder - 20);
                attackfx[3].SetPos(X + 0.58f, Y + 0.89f * yratio, dsr.sortingOrder - 20);
                // dinoattack.dir comes from the facing: 2 or 3 when up, 0 or 1 when down.
                if (up)
                {
                    if (dir == 0)
                    {
                        dinoattack.dir = 2;
                    }
                    else
                    {
                        dinoattack.dir = 3;
                    }
                }
                else
                {
                    if (dir == 1)
                    {
                        dinoattack.dir = 0;
                    }
                    else
                    {
                        dinoattack.dir = 1;
                    }
                }
                dinoattack.SetPos(X, Y, 0);

                // On contact the attack ends at once. attackd points away from the target, so the
                // snowman faces the target while it later slides away. stand and jumpaway together
                // queue a pause and then the dodge.
                if (attackhit)
                {
                    jumpawaytime = false;
                    attacknum = 0;
                    attackframe = 1;
                    attacking = false;
                    jumpaway = true;
                    stand = true;
                    movecount = 20;
                    attackd.x = X - turok.X;
                    attackd.y = Y - turok.Y;
                    attackd.Normalize();
                    if (attackd.y < 0)
                    {
                        up = true;
                    }
                    else
                    {
                        up = false;
                    }
                    if (attackd.x < 0)
                    {
                        dir = 1;
                    }
                    else
                    {
                        dir = 0;
                    }
                    attackhit = false;
                }
                else if ((attacknum < 1) && !attackhit)
                {
                    attacknum++;
                    attacking = true;
                    attackframe = 1;
                    movecount = 20;
                    attackd.x = turok.X - X;
                    attackd.y = turok.Y - Y;
                    count = 0;
                    attackd.Normalize();
                    if (((Y - turok.Y) < -1))
                    {
                        up = true;
                    }
                    else if (((Y - turok.Y) > 1))
                    {
                        up = false;
                    }
                    if (attackd.x > 0)
                    {
                        dir = 1;
                    }
                    else
                    {
                        dir = 0;
                    }
                }
                else if (attackhit)
                {
                    attackhit = false;
                }
            }
            else
            {
                // The lunge ignores attackd and moves on a fixed diagonal chosen from up and dir.
                // At 0.2 with up and right, it moves 0.2 across and 0.125 up per tick, which comes
                // to 3.8 by 2.375 over 19 ticks.
                if (attackframe < 8)
                {
                    count++;
                    if (count > 1)
                    {
                        count = 0;
                        attackframe++;
                    }
                }
                if (up)
                {
                    if (dir == 0)
                    {
                        movex = -attackmovespeed;
                        movey = attackmovespeed * xratio;
                    }
                    else
                    {
                        movex = attackmovespeed;
                        movey = attackmovespeed * xratio;
                    }
                }
                else
                {
                    if (dir == 0)
                    {
                        movex = -attackmovespeed;
                        movey = -attackmovespeed * xratio;
                    }
                    else
                    {
                        movex = attackmovespeed;
                        movey = -attackmovespeed * xratio;
                    }
                }
            }
        }
        else
        {
            // Recovery takes 7 frames of 5 ticks each, 35 ticks in all, then sets up the same
            // retreat as a hit. NewBattleMode checks stand before jumpaway, so the snowman pauses
            // 25 ticks before sliding.
            count++;
            if (count > 4)
            {
                count = 0;
                attackframe++;
                if (attackframe >= 16)
                {
                    attacknum = 0;
                    attackframe = 1;
                    attacking = false;
                    jumpaway = true;
                    stand = true;
                    movecount = 20;
                    attackd.x = X - turok.X;
                    attackd.y = Y - turok.Y;
                    attackd.Normalize();
                    if (attackd.y < 0)
                    {
                        up = true;
                    }
                    else
                    {
                        up = false;
                    }
                    if (attackd.x < 0)
                    {
                        dir = 1;
                    }
                    else
                    {
                        dir = 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Dodges in three steps. First it crouches from frame 1 to 3 at 5 ticks per frame. Then it
    /// slides along attackd at 0.21 per tick while the frames rise to 5, about 4 units over 19
    /// ticks when movecount is 20. Finally it lands, with frames running to 8.
    /// </summary>
    void JumpAway()
    {
        if (dodgeframe < 3)
        {
            count++;
            if (count > 4)
            {
                count = 0;
                dodgeframe++;
                if (dodgeframe == 3)
                {
                    Global.PlaySound(source, sounds[7], 0.3f);
                }
            }
        }
        else
        {
            movecount--;
            if (movecount <= 0)
            {
                movex = 0;
                movey = 0;
                count++;
                if (count > 4)
                {
                    count = 0;
                    dodgeframe++;
                    if (dodgeframe >= 8)
                    {
                        jumpaway = false;
                        // Setting nextpos to the current spot puts the target within 0.5, so the
                        // roaming branch calls Decide on its next tick.
                        nextpos.x = X;
                        nextpos.y = Y;
                        dodgeframe = 1;
                    }
                }
            }
            else
            {
                if (dodgeframe < 5)
                {
                    count++;
                    if (count > 4)
                    {
                        count = 0;
                        dodgeframe++;
                    }
                }
                movex = attackd.x * 0.21f;
                movey = attackd.y * 0.21f;
            }
        }
    }

    /// <summary>
    /// Chooses the next roaming action. It attacks if the bearing from the target to the snowman
    /// lies within 0.15 radian of one of four fixed angles and the sum of the axis distances is
    /// under 3. Otherwise it picks a new point 3 units from the target.
    /// </summary>
    void Decide()
    {
        if (gobacktostart)
        {
            // After 150 roaming ticks of returning, the return ends and the snowman goes back to
            // waiting.
            if (gobacktime >= 150)
            {
                gobacktostart = false;
                gobacktime = 0;
                waiting = true;
            }
        }
        // Cleared so that only wall contact after this decision can force the next one.
        hitwalltime = 0;
        tempv.x = X - turok.X;
        tempv.y = Y - turok.Y;
        tempv.Normalize();
        float angle = Mathf.Atan2(tempv.y, tempv.x);
        bool start = false;
        if (Mathf.Abs(angle - -2.57f) < 0.15)
        {
            start = true;
        }
        else if (Mathf.Abs(angle - 2.6f) < 0.15)
        {
            start = true;
        }
        else if (Mathf.Abs(angle - -0.54f) < 0.15)
        {
            start = true;
        }
        else if (Mathf.Abs(angle - 0.47f) < 0.15)
        {
            start = true;
        }
        if ((start) && (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 3))
        {
            //attack startion
            attacking = true;
            movecount = 20;
            attackd.x = turok.X - X;
            attackd.y = turok.Y - Y;
            attackd.Normalize();
            if (attackd.y > 0)
            {
                up = true;
            }
            else
            {
                up = false;
            }
            if (attackd.x > 0)
            {
                dir = 1;
            }
            else
            {
                dir = 0;
            }
            if (up)
            {
                framenum = 20;
            }
            else
            {
                framenum = 2;
            }
            count = 0;
            turntime = 200;
        }
        else
        {
            //get next spot to move to
            turntime = 200;
            tempv.x = X - turok.X;
            tempv.y = Y - turok.Y;
            tempv.Normalize();
            angle = Mathf.Atan2(tempv.y, tempv.x);
            // Integer Random.Range excludes its upper bound, so the offset is -10 to 9 steps of
            // 0.12, that is -1.2 to 1.08 radians. Example: with the snowman due right of the
            // target (angle 0) and a roll of 5, the angle becomes 0.6 and nextpos = target +
            // (2.48, 1.69).
            angle += Random.Range(-10, 10) * 0.12f;
            tempv.x = Mathf.Cos(angle);
            tempv.y = Mathf.Sin(angle);
            nextpos.x = turok.X + tempv.x * 3;
            nextpos.y = turok.Y + tempv.y * 3;
        }
        // A return to start replaces the chosen point with the start position. The attack branch
        // may still have set attacking.
        if (gobacktostart)
        {
            nextpos.x = startx;
            nextpos.y = starty;
        }
    }

    /// <summary>
    /// Moves at movespeed toward nextpos. Facing changes only on a strict difference, so equal
    /// coordinates keep the last facing. It also tests the attack angles, but with a looser
    /// distance limit of 5 instead of Decide's 3.
    /// </summary>
    void Run()
    {
        float x = nextpos.x - X;
        float y = nextpos.y - Y;
        Vector2 v = TempV(x, y);
        // Unity's Normalize turns a near-zero vector into zero, so a reached target gives no
        // movement instead of NaN.
        v.Normalize();
        movex = v.x * movespeed;
        movey = v.y * movespeed;
        if (nextpos.x < X)
        {
            dir = 0;
        }
        else if (nextpos.x > X)
        {
            dir = 1;
        }
        if (nextpos.y < Y)
        {
            up = false;
        }
        else if (nextpos.y > Y)
        {
            up = true;
        }
        // Run frames advance every 4 ticks and cycle from 1 to 6. Frames 2 and 5 leave a footprint
        // offset by 0.1 to either side and play a step sound.
        runcount++;
        if (runcount > 3)
        {
            runcount = 0;
            runframe++;
            if (runframe == 2)//footstep sound
            {
                SnowPrint(X + 0.1f, Y);
                Global.PlaySound(source, sounds[3], 0.05f);
            }
            else if (runframe == 5)//footstep sound
            {
                SnowPrint(X - 0.1f, Y);
                Global.PlaySound(source, sounds[2], 0.05f);
            }
            if (runframe > 6)
            {
                runframe = 1;
            }
        }
        tempv.x = X - turok.X;
        tempv.y = Y - turok.Y;
        tempv.Normalize();
        float angle = Mathf.Atan2(tempv.y, tempv.x);
        bool start = false;
        if (Mathf.Abs(angle - -2.57f) < 0.15)
        {
            start = true;
        }
        else if (Mathf.Abs(angle - 2.6f) < 0.15)
        {
            start = true;
        }
        else if (Mathf.Abs(angle - -0.54f) < 0.15)
        {
            start = true;
        }
        else if (Mathf.Abs(angle - 0.47f) < 0.15)
        {
            start = true;
        }
        if ((start) && (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 5))
        {
            //attack startion
            attacking = true;
            movecount = 20;
            attackd.x = turok.X - X;
            attackd.y = turok.Y - Y;
            count = 0;
            attackd.Normalize();
            // Unlike Decide, the vertical facing changes only when the gap exceeds 1, so a nearly
            // level target keeps the previous up.
            if (((Y - turok.Y) < -1))
            {
                up = true;
            }
            else if (((Y - turok.Y) > 1))
            {
                up = false;
            }
            if (attackd.x > 0)
            {
                dir = 1;
            }
            else
            {
                dir = 0;
            }
            if (up)
            {
                framenum = 20;
            }
            else
            {
                framenum = 2;
            }
        }
    }

    /// <summary>
    /// Cycles standframe from 1 to 6, one step every 5 ticks. The stand, waiting and idle draws all
    /// use it.
    /// </summary>
    void Stand()
    {
        standcount++;
        if (standcount > 4)
        {
            standcount = 0;
            standframe++;
            if (standframe > 6)
            {
                standframe = 1;
            }
        }
    }

    /// <summary>
    /// Handles the hop out of the snow pile. height gains vel each tick while vel drops by 0.03, so
    /// starting at 0.3 it peaks at 1.65 after 10 ticks and lands after about 21. Frames climb to 5
    /// on the way up and to 8 on the way down. On the ground, frame 9 holds until jumpcount passes
    /// 20.
    /// </summary>
    void Jumping()
    {
        height += vel;
        vel -= 0.03f;
        if (height <= 0)
        {
            jumpframe = 9;
            height = 0;
            jumpcount++;
            if (jumpcount > 20)
            {
                jumping = false;
            }
        }
        else
        {
            if (vel > 0)
            {
                if (jumpframe < 5)
                {
                    jumpcount++;
                    if (jumpcount > 4)
                    {
                        jumpcount = 0;
                        jumpframe++;
                    }
                }
            }
            else
            {
                if (jumpframe < 8)
                {
                    jumpcount++;
                    if (jumpcount > 4)
                    {
                        jumpcount = 0;
                        jumpframe++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Exactly one state branch runs per tick, in this priority order. A flag later in the chain
    /// waits until the earlier ones clear; for example, stand and jumpaway set together give the
    /// pause first and the dodge after.
    /// </summary>
    void NewBattleMode()
    {
        // Decays by 1 per tick, while OnCollisionStay2D adds 2 per call, so continued wall contact
        // keeps it positive and forces a new Decide.
        if (hitwalltime > 0)
        {
            hitwalltime--;
        }
        if (dead)
        {
            Dead();
        }
        else if (waiting)
        {
            movex = 0;
            movey = 0;
            Stand();
        }
        else if (insnow)
        {
            // The snowman emerges once the pile's animation passes frame 1. The pile only starts
            // after FixedUpdate unpauses it on waking.
            if (snowpile.framenum > 1)
            {
                insnow = false;
                jumping = true;
                dsr.color = drawcolor;
                jumpframe = 2;
            }
        }
        else if (jumping)
        {
            Jumping();
        }
        else if (hit)
        {
            // A hit cancels any attack or dodge. Knockback starts at hitspeed 0.1 and loses 0.003
            // per tick. The animation ends after 5 frames of 5 ticks, when hitvel is still 0.025.
            attacking = false;
            attackframe = 1;
            jumpaway = false;
            movex = hitv.x * hitvel;
            movey = hitv.y * hitvel;
            if (hitvel > 0.01f)
            {
                hitvel -= 0.003f;
            }
            else
            {
                hitvel = 0;
            }
            count = 0;
            hitcount++;
            if (hitcount > 4)
            {
                hitcount = 0;
                hitframe++;
                if (hitframe > 5)
                {
                    hit = false;
                    hitframe = 1;
                }
            }
        }
        else if (stand)
        {
            standtime++;
            // The stand pause lasts 25 ticks.
            if (standtime > 24)
            {
                standtime = 0;
                stand = false;
            }
            Stand();
        }
        else if (attacking)
        {
            Attacking();
        }
        else if (jumpaway)
        {
            JumpAway();
        }
        else
        {
            if (turntime > 0)
            {
                turntime--;
            }
            if (gobacktostart)
            {
                if (gobacktime < 150)
                {
                    gobacktime++;
                }
            }
            // Roaming asks Decide for a new plan on reaching the target point, when turntime runs
            // out, or during wall contact. Otherwise it keeps running.
            if ((Mathf.Abs(nextpos.x - X) + Mathf.Abs(nextpos.y - Y) < 0.5f) || (turntime <= 0) || (hitwalltime >= 1))
            {
                movex = 0;
                movey = 0;
                Decide();
            }
            else
            {
                Run();
            }
        }
        MoveX(movex);
        MoveY(movey);
        Draw();
    }

    /// <summary>
    /// Applies the damage tint, mirrors the sprite, picks one animation and keeps the shadow and
    /// drawer in step. A hittime of 5 gives 4 tinted ticks, red or cyan when poisoned, and the
    /// normal color returns on the fifth tick.
    /// </summary>
    void Draw()
    {
        if(hittime > 0)
        {
            if(hittime > 1)
            {
                if (poisoned)
                {
                    dsr.color = Color.cyan;
                }
                else
                {
                    dsr.color = Color.red;
                }
            }
            else
            {
                poisoned = false;
                dsr.color = drawcolor;
            }
            hittime--;
        }

        // The up frames mirror the other way: dir 1 flips the sprite when up but not when down.
        if (up)
        {
            if (dir == 1)
            {
                dsr.flipX = true;
            }
            else
            {
                dsr.flipX = false;
            }

        }
        else
        {
            if (dir == 1)
            {
                dsr.flipX = false;
            }
            else
            {
                dsr.flipX = true;
            }
        }

        // Each frame counter is divided by its clip's slot count to give a normalized time; for
        // example, deadframe 7 gives 7 / 8 = 0.875.
        if (dead)
        {
            if (up)
            {
                drawa.Play("snowmandeathback", 0, (deadframe) / 8);
            }
            else
            {
                drawa.Play("snowmandeath", 0, (deadframe) / 8);
            }
        }
        else if (jumping)
        {
            drawa.Play("snowmanjump", 0, (jumpframe) / 10);
        }
        else if (hit)
        {
            if (up)
            {
                drawa.Play("snowmanhitback", 0, (hitframe) / 6);
            }
            else
            {
                drawa.Play("snowmanhit", 0, (hitframe) / 6);
            }
        }
        else if (stand)
        {
            if (up)
            {
                drawa.Play("snowmanstandback", 0, (standframe) / 7);
            }
            else
            {
                drawa.Play("snowmanstand", 0, (standframe) / 7);
            }
        }
        else if (jumpaway)
        {
            if (up)
            {
                drawa.Play("snowmandodgeback", 0, (dodgeframe) / 8);
            }
            else
            {
                drawa.Play("snowmandodge", 0, (dodgeframe) / 8);
            }
        }
        else if (attacking)
        {
            if (up)
            {
                drawa.Play("snowmanattackback", 0, (attackframe) / 16f);
            }
            else
            {
                drawa.Play("snowmanattack", 0, (attackframe) / 16f);
            }
        }
        else if (movex != 0 || movey != 0)
        {
            if (up)
            {
                drawa.Play("snowmanrunback", 0, (runframe) / 7);
            }
            else
            {
                drawa.Play("snowmanrun", 0, (runframe) / 7);
            }
        }
        else
        {
            if (up)
            {
                drawa.Play("snowmanstandback", 0, (standframe) / 7);
            }
            else
            {
                drawa.Play("snowmanstand", 0, (standframe) / 7);
            }
        }

        shade.transform.position = transform.position;
        // The drawer rises by height during the hop while the shadow stays on the ground.
        draw.transform.position = new Vector3(transform.position.x, transform.position.y + jumpheight + height, 0);
        drawsr.sortingOrder = sr.sortingOrder;
        shadesr.sortingOrder = sr.sortingOrder - 10;
    }

    /// <summary>
    /// MoveX and MoveY move the transform directly, not through physics, and refresh the cached X
    /// and Y that the rest of the class reads.
    /// </summary>
    void MoveX(float x)
    {
        transform.position = new Vector3(transform.position.x + x, transform.position.y, transform.position.z);
        X = transform.position.x;
    }

    void MoveY(float y)
    {
        transform.position = new Vector3(transform.position.x, transform.position.y + y, transform.position.z);
        // Recomputed on every vertical move so that draw order follows y; Draw then copies it to
        // the drawer and shadow.
        sr.sortingOrder = (int)(transform.position.y * -60f);
        Y = transform.position.y;
    }

    /// <summary>
    /// Attacking reads this flag only during the lunge. A contact made earlier stays set until
    /// OnCollisionExit2D clears it.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D coll)
	{
		if(jumpheight <= 0)
		{
			if (coll.gameObject.tag == "Andar" || coll.gameObject.tag == "Turok")
			{
				touchingperson = true;
			}
		}
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        // Called on every physics step of contact, adding 2 each time so that it outpaces the
        // 1-per-tick decay in NewBattleMode.
        if (collision.gameObject.tag == "Wall" || collision.gameObject.tag == "NoWall")
        {
            hitwalltime += 2;
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Andar" || collision.gameObject.tag == "Turok")
        {
            touchingperson = false;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
	{
		// A dead or still-buried snowman ignores all triggers.
		if (!dead)
		{
            if (!insnow)
            {
                // Starts a return to the start position. Decide sends the snowman there until 150
                // roaming ticks pass.
                if (collision.gameObject.tag == "GoBack")
                {
                    gobacktostart = true;
                    gobacktime = 0;
                }
                if (collision.gameObject.tag == "TurokAttack")
                {
                    TurokAttack ta = collision.gameObject.GetComponent<TurokAttack>();
                    // Only an attack whose hit flag is false deals damage here.
                    if (!ta.hit)
                    {
                        fxpool.Slashfx(ta.charge, X, Y + 1, sr.sortingOrder + 1);
                        hittime = 5;
                        hp -= ta.charge;
                        turok.HitEnemy(ta.charge);
                        turok.shakecamera = 5;
                        // On death the tag is cleared and the collider becomes a trigger.
                        if (hp <= 0)
                        {
                            hp = 0;
                            Global.PlaySound(source, sounds[1], 0.4f);
                            dead = true;
                            gameObject.tag = "Untagged";
                            pcol.isTrigger = true;
                        }
                        else if (!attacking || ta.charge >= 3)
                        {
                            Global.PlaySound(source, sounds[4], 0.4f);
                            hit = true;
                            //move back
                            int hitdir = ta.dir;
                            if (hitdir >= 4 && hitdir <= 6)
                            {
                                up = false;
                            }
                            else if (hitdir >= 0 && hitdir <= 2)
                            {
                                up = true;
                            }
                            if (hitdir == 0 || hitdir > 5)
                            {
                                dir = 0;
                            }
                            else if (hitdir >= 2 && hitdir <= 4)
                            {
                                dir = 1;
                            }
                            if (hitdir == 0)
                            {
                                hitv = TempV(0.5f, -0.5f);
                            }
                            else if (hitdir == 1)
                            {
                                hitv = TempV(0, -1f);
                            }
                            else if (hitdir == 2)
                            {
                                hitv = TempV(-0.5f, -0.5f);
                            }
                            else if (hitdir == 3)
                            {
                                hitv = TempV(-1f, 0f);
                            }
                            else if (hitdir == 4)
                            {
                                hitv = TempV(-0.5f, 0.5f);
                            }
                            else if (hitdir == 5)
                            {
                                hitv = TempV(0f, 1f);
                            }
                            else if (hitdir == 6)
                            {
                                hitv = TempV(0.5f, 0.5f);
                            }
                            else if (hitdir == 7)
                            {
                                hitv = TempV(1f, 0f);
                            }
                            hitvel = hitspeed;
                        }
                    }
                }
                else if (collision.gameObject.tag == "Arrow")
                {
                    Arrow arrow = collision.gameObject.GetComponent<Arrow>();
                    if (!arrow.destroy)
                    {
                        if (!arrow.hit)
                        {
                            // Marking the arrow as hit and destroyed here keeps it from hitting
                            // twice.
                            arrow.hit = true;
                            arrow.hitenemy = true;
                            hittime = 5;
                            turok.HitEnemy(arrow.strength / 2);
                            arrow.destroy = true;

                            // Integer division is used throughout. With strength 5, HitEnemy gets
                            // 2, a waiting snowman loses 1 and wakes, and an awake one loses 5.
                            if (waiting)
                            {
                                hp -= arrow.strength / 3;
                                waiting = false;
                            }
                            else
                            {
                                hp -= arrow.strength;
                            }
                            if (arrow.poison)
                            {
                                // Makes Draw tint the next damage flash cyan instead of red.
                                poisoned = true;
                            }
                            if (hp <= 0)
                            {
                                Global.PlaySound(source, sounds[1], 0.4f);
                                hp = 0;
                                dead = true;
                                gameObject.tag = "Untagged";
                                pcol.isTrigger = true;
                            }
                            else if (!attacking || arrow.strength >= 3)
                            {
                                Global.PlaySound(source, sounds[4], 0.4f);
                                hit = true;
                                //move back
                                int hitdir = arrow.direction;
                                if (hitdir >= 4 && hitdir <= 6)
                                {
                                    up = false;
                                }
                                else if (hitdir >= 0 && hitdir <= 2)
                                {
                                    up = true;
                                }
                                if (hitdir == 0 || hitdir > 5)
                                {
                                    dir = 0;
                                }
                                else if (hitdir >= 2 && hitdir <= 4)
                                {
                                    dir = 1;
                                }
                                if (hitdir == 0)
                                {
                                    hitv = TempV(0.5f, -0.5f);
                                }
                                else if (hitdir == 1)
                                {
                                    hitv = TempV(0, -1f);
                                }
                                else if (hitdir == 2)
                                {
                                    hitv = TempV(-0.5f, -0.5f);
                                }
                                else if (hitdir == 3)
                                {
                                    hitv = TempV(-1f, 0f);
                                }
                                else if (hitdir == 4)
                                {
                                    hitv = TempV(-0.5f, 0.5f);
                                }
                                else if (hitdir == 5)
                                {
                                    hitv = TempV(0f, 1f);
                                }
                                else if (hitdir == 6)
                                {
                                    hitv = TempV(0.5f, 0.5f);
                                }
                                else if (hitdir == 7)
                                {
                                    hitv = TempV(1f, 0f);
                                }
                                hitvel = hitspeed;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Places the snowman at (x, y) already out of the pile and visible, alive with a solid
    /// collider, and records the spot as its new start. fight is cleared, so proximity never wakes
    /// it, and dir 2 and unflipped are forced. The pose played here lasts only until the next
    /// unpaused FixedUpdate, when Draw chooses an animation again.
    /// </summary>
    public void SetStand(float x, float y)
    {
        insnow = false;
        snowpile.GetComponent<SpriteRenderer>().color = Global.invisible;
        dsr.color = visible;
        fight = false;
        dead = false;
        pcol.isTrigger = false;
        dir = 2;
        framenum = 1;
        flip = false;
        if (flip)
        {
            drawsr.flipX = true;
        }
        else
        {
            drawsr.flipX = false;
        }
        transform.position = new Vector3(x, y, 0);
        sr.sortingOrder = (int)(transform.position.y * -60f);
        Y = transform.position.y;
        X = transform.position.x;
        shade.transform.position = transform.position;
        draw.transform.position = new Vector3(transform.position.x, transform.position.y, 0);
        drawa.Play("snowmanattack", 0, (framenum) / 36.0f + 0.001f);
        drawsr.sortingOrder = sr.sortingOrder;
        shadesr.sortingOrder = sr.sortingOrder - 10;
        startx = X;
        starty = Y;
    }
}
