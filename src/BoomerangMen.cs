/*
 * Drives a hopping enemy that, while fighting, leaps to a point a few units from the player and
 * throws a boomerang after landing in one of four diagonal directions. The root object's sprite is
 * made invisible and only carries position, collider and sort order; a spawned shadow and a
 * spawned drawer show the visuals, with the drawer raised by jumpheight to fake a vertical arc.
 * Each FixedUpdate picks one state by priority (dead, hit, jumping, attacking, rangcatch, then
 * DecideJump), while Jumping advances the arc whenever jumping is set. Draw then scrubs a paused
 * Animator to a frame chosen from the counters, and trigger hits lower hp to start the hit or
 * death sequence.
 */
using UnityEngine;


public class BoomerangMen : MonoBehaviour
{
    protected Transform form;
    protected Animator anim;
    protected SpriteRenderer sr;
    /// <summary>
    /// Set by Hide and cleared on landing; while true the object is untagged, its collider is a
    /// trigger, and DecideJump keeps the target point Hide gave instead of re-aiming at the player.
    /// </summary>
    public bool hiding;
    public GameObject shadow;
    public GameObject drawer;
    protected Turok turok;
    public GameObject shade;
    public GameObject draw;
    SpriteRenderer drawsr;
    protected float framenum;
    public Boomerang rangprefab;
    /// <summary>
    /// Cached copy of the transform position, refreshed by MoveX and MoveY.
    /// </summary>
    protected float X;
    protected float Y;
    bool flip = true;
    /// <summary>
    /// While true, FixedUpdate runs RangCatch, which clears it once opentime runs out.
    /// </summary>
    public bool rangcatch;
    protected Vector2 nextpos;
    bool jumping = false;
    float jumpspeed = 0.12f;
    /// <summary>
    /// Visual height offset applied only to the drawer; the collider and shadow stay at ground
    /// level.
    /// </summary>
    float jumpheight;
    float jumpvel;
    bool attacking;
    int attackcount;
    int attackframe = 0;
    /// <summary>
    /// Ticks left before DecideJump starts the next hop.
    /// </summary>
    int jumpwait;
    float jx;
    float jy;
    /// <summary>
    /// Facing code, one of 0, 2, 4 or 6; values up to 2 select the front clips and higher values
    /// the back clips.
    /// </summary>
    int dir;
    int hopcount;
    /// <summary>
    /// Hit-flash and invulnerability ticks, set to 5 on a hit and counted down in Draw.
    /// </summary>
    int hittime = 0;
    public bool fight;
    public bool dead;
    int hp = 100;
    float deadframe = 1;
    int deadcount;
    float standframe = 1;
    float jumpframe = 1;
    float hitframe = 1;
    int openwaittime = 90;
    int opentime;
    public AudioClip[] sounds;
    AudioSource source;
    Boomerang boom;
    /// <summary>
    /// Set to 60 on wall contact; FixedUpdate only counts it down between 1 and 59, so it holds at
    /// 60 until DecideJump lowers it to 50, then runs down to 0.
    /// </summary>
    int hitwall;
    FXPOOL fxpool;
    int standcount = 0;
    bool beforejump;
    int jumpcount;
    public fx jumpfxprefab;
    fx jumpfx;
    bool hit;
    int hitcount;
    int throwwait = 5;
    Color drawcolor;
    Vector2 tempv;
    SpriteRenderer shadesr;
    Vector3 tpos;
    PolygonCollider2D collide;
    Animator drawa;
    PolygonCollider2D pcol;
    /// <summary>
    /// Set by any hit and consumed by the next jump, which then launches faster and higher.
    /// </summary>
    bool bigjump;
    bool poisoned;
    /// <summary>
    /// The shade and drawer are separate root instances, so they are hidden explicitly along with
    /// this object.
    /// </summary>
    public void Remove()
    {
        shade.gameObject.SetActive(false);
        draw.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Any level other than 1 to 3 keeps the field initializers (hp 100, throwwait 5, openwaittime
    /// 90) and leaves opentime at 0.
    /// </summary>
    void Difficulty()
    {

        if (Global.difficultylevel == 1)
        {
            jumpspeed = 0.1f;
            hp = 10;
            openwaittime = 80;
            opentime = openwaittime;
            throwwait = 20;
        }
        else if (Global.difficultylevel == 2)
        {
            jumpspeed = 0.12f;
            hp = 10;
            openwaittime = 50;
            opentime = openwaittime;
            throwwait = 20;
        }
        else if (Global.difficultylevel == 3)
        {
            jumpspeed = 0.14f;
            hp = 10;
            openwaittime = 30;
            opentime = openwaittime;
            throwwait = 20;
        }
    }
    /// <summary>
    /// Order matters here: the designed sprite color is saved before the root sprite is made
    /// invisible, so the drawer can take that color instead.
    /// </summary>
    void Awake()
    {
        fxpool = FindObjectOfType<FXPOOL>();
        source = GetComponent<AudioSource>();
        form = transform;
        sr = GetComponent<SpriteRenderer>();
        X = form.position.x;
        Y = form.position.y;
        drawcolor = sr.color;
        collide = GetComponent<PolygonCollider2D>();
        sr.color = Global.invisible;
        shade = Instantiate(shadow);
        draw = Instantiate(drawer);
        pcol = GetComponent<PolygonCollider2D>();
        // Lower y draws in front: y = 2 gives order -120 and y = 1 gives -60.
        sr.sortingOrder = (int)(form.position.y * -60);

        shade.transform.position = form.position;
        draw.transform.position = form.position;
        drawa = draw.GetComponent<Animator>();
        // Speed 0 freezes the animator, so each Play call with a normalized time just selects a
        // frame.
        drawa.speed = 0;
        shadesr = shade.GetComponent<SpriteRenderer>();
        drawsr = draw.GetComponent<SpriteRenderer>();
        drawsr.color = drawcolor;
        turok = FindObjectOfType<Turok>();
        nextpos = new Vector2(X, Y);
        jumpwait = Random.Range(10, 20);
        boom = Instantiate(rangprefab);
        boom.gameObject.SetActive(false);
        jumpfx = Instantiate(jumpfxprefab);
        jumpfx.SetPos(X, Y, 0);
        jumpfx.gameObject.SetActive(false);
        // Called last so its per-level values override the field initializers.
        Difficulty();
    }

    /// <summary>
    /// Stops fighting and stores the point for the hide leap; the visuals are synced now because
    /// Draw only runs while fight is true.
    /// </summary>
    public void Hide(float mx, float my)
    {
        tag = "Untagged";
        hiding = true;
        pcol.isTrigger = true;
        fight = false;
        nextpos.x = mx;
        nextpos.y = my;
        shadesr.sortingOrder = sr.sortingOrder - 10;
        shade.transform.position = form.position;
        tpos.x = form.position.x;
        tpos.y = form.position.y + jumpheight;
        tpos.z = form.position.z;
        draw.transform.position = tpos;
        drawsr.sortingOrder = sr.sortingOrder;
    }

    /// <summary>
    /// Runs every fighting tick while jumping. A crouch phase comes first (jumpframe 1 for six
    /// ticks, then the dust effect), then the airborne arc, and finally about six grounded ticks
    /// before the jump ends.
    /// </summary>
    void Jumping()
    {
        if (beforejump)
        {
            jumpcount++;
            if (jumpcount > 5)
            {
                jumpcount = 0;
                jumpframe++;
                if (jumpframe > 1)
                {
                    beforejump = false;
                    jumpfx.gameObject.SetActive(true);
                    jumpfx.Reset();
                    jumpfx.SetPos(X, Y, sr.sortingOrder - 1);
                }
            }
            // No horizontal movement happens during the crouch.
            return;
        }
        if (jumpframe < 8)
        {
            // Frames advance every five ticks until frame 5, then are held until the arc starts
            // falling.
            if (jumpframe < 5 || jumpvel < 0)
            {
                jumpcount++;
                if (jumpcount > 4)
                {
                    jumpcount = 0;
                    jumpframe++;
                }
            }
        }
        jumpheight += jumpvel;
        // Constant gravity: starting at 0.2, height peaks near 0.77 after seven ticks and returns
        // to zero on about the fifteenth, carrying the body jx per tick over that time.
        jumpvel -= 0.03f;

        if (jumpheight <= 0)
        {
            jx = 0;
            jy = 0;
            jumpheight = 0;
            // The landing sound plays only on the first grounded tick, because jumpframe is pinned
            // to 9 from then on.
            if (jumpframe != 9)
            {
                Global.PlaySound(source, sounds[4], 0.3f);
            }
            jumpframe = 9;
            jumpcount++;
            if (jumpcount > 5)
            {
                jumpcount = 0;
                jumpframe++;
                jumping = false;
                if (hiding)
                {
                    hiding = false;
                    tag = "Enemy";
                    pcol.isTrigger = false;
                }

                if (!boom.gameObject.activeSelf && !rangcatch)
                {

                    // Vector from the player to this enemy; its angle says on which diagonal side
                    // of the player the enemy stands.
                    tempv.x = X - turok.X;
                    tempv.y = Y - turok.Y;
                    tempv.Normalize();
                    var angle = Mathf.Atan2(tempv.y, tempv.x);
                    // Manhattan distance; a throw needs it under 17 and the angle within 0.25 rad
                    // of one diagonal, for example angle 2.6 (up-left of the player) gives dir 0.
                    if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 17)
                    {
                        if (Mathf.Abs(angle - -2.57f) < 0.25)
                        {
                            attacking = true;
                            dir = 6;


                        }

                        else if (Mathf.Abs(angle - 2.6f) < 0.25)
                        {
                            attacking = true;
                            dir = 0;

                        }
                        else if (Mathf.Abs(angle - -0.54f) < 0.25)
                        {
                            attacking = true;
                            dir = 4;


                        }
                        else if (Mathf.Abs(angle - 0.47f) < 0.25)
                        {
                            attacking = true;
                            dir = 2;

                        }
                        // Reset even when no window matched, in which case attacking stays false
                        // and the enemy simply hops again.
                        attackframe = 1;
                        attackcount = 0;
                    }
                }
                else if (boom != null)
                {
                    // With the boomerang out and within 6 units, the hop cycle restarts with a 30
                    // to 59 tick pause.
                    if (Mathf.Abs(transform.position.x - boom.transform.position.x) + Mathf.Abs(transform.position.y - boom.transform.position.y) < 6)
                    {
                        hopcount = 0;
                        jumpwait = Random.Range(30, 60);
                    }
                }

            }
        }
        MoveX(jx);
        MoveY(jy);
    }
    /// <summary>
    /// Advances deadframe every six ticks from 1 to 7, then stops; at frame 7 the corpse becomes a
    /// trigger and loses its tag, so it no longer blocks.
    /// </summary>
    void Dead()
    {
        if (deadframe < 7)
        {
            deadcount++;
            if (deadcount > 5)
            {
                deadcount = 0;
                deadframe++;
                if (deadframe == 7)
                {
                    pcol.isTrigger = true;
                    gameObject.tag = "Untagged";
                }
                else if (deadframe == 2)
                {
                    Global.PlaySound(source, sounds[2], 0.3f);
                }
            }
            if (dir <= 2)
            {
                framenum = deadframe;

            }
            else
            {
                framenum = deadframe + 8;
            }
        }
    }

    /// <summary>
    /// The first frame is held for throwwait + 1 ticks as a wind-up, then each later frame lasts
    /// five ticks.
    /// </summary>
    void Attacking()
    {

        attackcount++;
        if ((attackframe != 1 && attackcount > 4) || (attackcount > throwwait))
        {
            attackcount = 0;
            attackframe++;
            if (attackframe == 4)
            {
                if (!boom.gameObject.activeSelf)
                {
                    boom.gameObject.SetActive(true);
                }
                // Frame 4 releases the boomerang from the current position, passing this enemy as
                // its owner.
                boom.Setup(X, Y, dir, this);
                Global.PlaySound(source, sounds[5], 0.3f);
            }
            else if (attackframe > 6)
            {
                attacking = false;
                attackcount = 0;
                attackframe = 1;
                // Capping jumpwait makes the enemy hop on the next decision right after the throw.
                if (jumpwait > 1)
                {
                    jumpwait = 1;
                }
            }
            if (dir == 0)
            {
                flip = true;
            }
            else if (dir == 2)
            {
                flip = false;
            }
            else if (dir == 4)
            {
                flip = true;
            }
            else if (dir == 6)
            {
                flip = false;
            }
        }
    }

    /// <summary>
    /// Holds the catch pose for openwaittime ticks while the stand cycle keeps running, then
    /// returns to normal behaviour.
    /// </summary>
    void RangCatch()
    {
        opentime--;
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
        if (opentime <= 0)
        {
            opentime = openwaittime;
            rangcatch = false;
        }
    }

    /// <summary>
    /// Runs each idle fighting tick. Unless hiding, it re-aims at a point 3 to 5 units from the
    /// player on this enemy's side, with the angle jittered by -0.30 to +0.27 rad (integer
    /// Random.Range(-10, 10) times 0.03).
    /// </summary>
    void DecideJump()
    {
        if (!hiding)
        {
            // Any pending wall countdown is knocked down from 60 to 50 here, which lets
            // FixedUpdate start counting it down.
            if (hitwall > 0)
            {
                hitwall = 50;
            }
            tempv.x = X - turok.X;
            tempv.y = Y - turok.Y;
            tempv.Normalize();
            var angle = Mathf.Atan2(tempv.y, tempv.x);
            angle += Random.Range(-10, 10) * 0.03f;
            tempv.x = Mathf.Cos(angle);
            tempv.y = Mathf.Sin(angle);
            int dist = Random.Range(3, 6);
            nextpos.x = turok.X + tempv.x * dist;
            nextpos.y = turok.Y + tempv.y * dist;
        }
        if (boom.gameObject.activeSelf && jumpwait > 1)
        {
            jumpwait = 1;
        }

        // After a jump, jumpwait is set back to 1, so the next call after landing counts it to 0
        // and hops again.
        if (jumpwait > 0)
        {

            jumpwait--;

            if (jumpwait <= 0)
            {
                hopcount++;
                if (hopcount > 3)
                {
                    hopcount = 0;
                    jumpwait = 1;
                }
                else
                {
                    jumpwait = 1;
                }
                Global.PlaySound(source, sounds[0], 0.3f);
                jumping = true;
                beforejump = true;
                jumpframe = 1;
                jumpvel = 0.2f;
                jumpheight = 0;

                tempv.x = nextpos.x - X;
                tempv.y = nextpos.y - Y;
                tempv.Normalize();
                // Jump variants: after a hit it is 1.6 times faster with launch velocity 0.3; with
                // the boomerang out it is 1.6 times faster; a hide leap is 1.9 times faster with
                // velocity 0.5.
                if (bigjump)
                {
                    jumpvel = 0.3f;
                    jx = tempv.x * jumpspeed * 1.6f;
                    jy = tempv.y * jumpspeed * 1.6f;
                    bigjump = false;
                }
                else if (boom.gameObject.activeSelf)
                {
                    jx = tempv.x * jumpspeed * 1.6f;
                    jy = tempv.y * jumpspeed * 1.6f;
                }
                else if (hiding)
                {
                    jumpvel = 0.5f;
                    jx = tempv.x * jumpspeed * 1.9f;
                    jy = tempv.y * jumpspeed * 1.9f;
                }

                else
                {
                    jx = tempv.x * jumpspeed;
                    jy = tempv.y * jumpspeed;
                }
            }



            // Facing follows the quadrant relative to the player, with a one-unit dead zone on
            // each axis; inside it, dir keeps its old value.
            if (Y < turok.Y - 1)
            {
                if (X < turok.X - 1)
                {
                    dir = 6;
                }
                else if (X > turok.X + 1)
                {
                    dir = 4;
                }
            }
            else if (Y > turok.Y + 1)
            {
                if (X < turok.X - 1)
                {
                    dir = 0;
                }
                else if (X > turok.X + 1)
                {
                    dir = 2;
                }
            }
            // Codes 0 and 4 face unflipped and codes 2 and 6 face mirrored, matching the flips set
            // in Attacking.
            if (dir == 0 || dir == 4)
            {
                flip = true;
            }
            else
            {
                flip = false;
            }
        }
        if (!jumping)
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
    }
    void FixedUpdate()
    {
       
        // Nothing advances while the game is paused, including the animation counters.
        if (!Global.gamepaused)
        {
             if (hitwall > 0 && hitwall < 60)
        {
            hitwall--;
        }
        if (fight)
        {
            if (jumping)
            {
                // Runs before the state chain, so an airborne enemy keeps its arc while a hit
                // plays.
                Jumping();
            }
     
            if (dead)
            {
                Dead();
            }
            else if (hit)
            {
                // A hit cancels any catch or attack in progress and then plays hitframe 1 to 5 at
                // four ticks each.
                rangcatch = false;
                opentime = openwaittime;
                attacking = false;
                attackframe = 1;
                attackcount = 0;
                hitcount++;
                if (hitcount > 3)
                {
                    hitcount = 0;
                    hitframe++;
                    if (hitframe > 5)
                    {
                        hit = false;
                        hitframe = 1;
                        if (jumpwait > 1)
                        {
                            jumpwait = 1;
                        }
                    }
                }
            }
            else if (jumping)
            {


            }
            else if (attacking)
            {
                Attacking();
            }
            else if (rangcatch)
            {
                RangCatch();
            }

            else
            {

                // With the boomerang active within 2 units, the enemy stands still and does not
                // plan a hop.
                if (boom.gameObject.activeSelf && Mathf.Abs(transform.position.x - boom.transform.position.x) + Mathf.Abs(transform.position.y - boom.transform.position.y) < 2)
                {
                }
                else
                {

                    DecideJump();
                }
            }
            Draw();
        }
        else
        {
            // When not fighting it only cycles the idle frames 0 to 6, scrubbed as standframe / 7.
            standcount++;
            if (standcount > 5)
            {
                standcount = 0;
                standframe++;
                if (standframe > 6)
                {
                    standframe = 0;
                }
            }
            if (boom.gameObject.activeSelf)
            {
                if (dir <= 2)
                {
                    drawa.Play("boomerangmenstandnb", 0, standframe / 7);
                }
                else
                {
                    drawa.Play("boomerangmenstandbacknb", 0, standframe / 7);
                }
            }

            else
            {
                if (dir <= 2)
                {
                    drawa.Play("boomerangmenstand", 0, standframe / 7);
                }
                else
                {
                    drawa.Play("boomerangmenstandback", 0, standframe / 7);
                }
            }
        }
        }
       
    }

    /// <summary>
    /// Each tick, tints the drawer, picks a clip and scrubs it to frame / frameCount (for example
    /// landing frame 9 of the jump clip gives 0.9), then places the shadow at ground level and the
    /// drawer lifted by jumpheight.
    /// </summary>
    void Draw()
    {
        if (hittime > 0)
        {
            // The drawer is tinted red, or cyan if an arrow was poisoned, for four ticks; on the
            // last tick it returns to the saved color and the poison flag is cleared.
            if (hittime > 1)
            {
                if (poisoned)
                {
                    drawsr.color = Color.cyan;
                }
                else
                {
                    drawsr.color = Color.red;
                }

            }
            else
            {
                poisoned = false;
                drawsr.color = drawcolor;
            }
            hittime--;
        }





        if (flip)
        {
            drawsr.flipX = false;
        }
        else
        {
            drawsr.flipX = true;
        }
        if (dead)
        {
            if (boom.gameObject.activeSelf)
            {
                if (dir <= 2)
                {
                    drawa.Play("boomerangmendeathnb", 0, deadframe / 8);
                }
                else
                {
                    drawa.Play("boomerangmendeathbacknb", 0, deadframe / 8);
                }
            }

            else
            {
                if (dir <= 2)
                {
                    drawa.Play("boomerangmendeath", 0, deadframe / 8);
                }
                else
                {
                    drawa.Play("boomerangmendeathback", 0, deadframe / 8);
                }
            }
        }
        else if (hit)
        {
            if (!boom.gameObject.activeSelf)
            {
                if (dir < 4)
                {
                    drawa.Play("boomerangmenhit", 0, framenum / 6);
                }
                else
                {
                    drawa.Play("boomerangmenhitback", 0, framenum / 6);
                }
            }
            else
            {
                if (dir < 4)
                {
                    drawa.Play("boomerangmenhitnb", 0, framenum / 6);
                }
                else
                {
                    drawa.Play("boomerangmenhitbacknb", 0, framenum / 6);
                }
            }
        }
        else if (jumping)
        {
            // The nb clip variants are used while the boomerang is active.
            if (boom.gameObject.activeSelf)
            {
                if (dir <= 2)
                {
                    drawa.Play("boomerangmenjumpnb", 0, jumpframe / 10);

                }
                else
                {
                    drawa.Play("boomerangmenjumpbacknb", 0, jumpframe / 10);
                }
            }
            else
            {
                if (dir <= 2)
                {
                    drawa.Play("boomerangmenjump", 0, jumpframe / 10);

                }
                else
                {
                    drawa.Play("boomerangmenjumpback", 0, jumpframe / 10);
                }
            }
        }
        else if (attacking)
        {
            if (dir <= 2)
            {
                drawa.Play("boomerangmenattack", 0, attackframe / 8f);

            }
            else
            {
                drawa.Play("boomerangmenattackback", 0, attackframe / 8f);

            }
        }
        else if (rangcatch)
        {
            if (dir <= 2)
            {
                // The catch pose is held on the seventh of eight attack frames.
                drawa.Play("boomerangmenattack", 0, 7.0f / 8);

            }
            else
            {
                drawa.Play("boomerangmenattackback", 0, 7.0f / 8);

            }
        }

        else
        {
            standcount++;
            if (standcount > 5)
            {
                standcount = 0;
                standframe++;
                if (standframe > 6)
                {
                    standframe = 0;
                }
            }
            if (boom.gameObject.activeSelf)
            {
                if (dir <= 2)
                {
                    drawa.Play("boomerangmenstandnb", 0, standframe / 7);

                }
                else
                {
                    drawa.Play("boomerangmenstandbacknb", 0, standframe / 7);
                }
            }
            else
            {
                if (dir <= 2)
                {
                    drawa.Play("boomerangmenstand", 0, standframe / 7);

                }
                else
                {
                    drawa.Play("boomerangmenstandback", 0, standframe / 7);
                }
            }
        }
        shadesr.sortingOrder = sr.sortingOrder - 10;
        shade.transform.position = form.position;
        tpos.x = form.position.x;
        tpos.y = form.position.y + jumpheight;
        tpos.z = form.position.z;
        draw.transform.position = tpos;
        drawsr.sortingOrder = sr.sortingOrder;
    }
    /// <summary>
    /// Moves along one axis and refreshes the cached coordinate; MoveY also updates the sort order,
    /// since depth depends on y.
    /// </summary>
    void MoveX(float x)
    {
        tpos.x = form.position.x + x;
        tpos.y = form.position.y;
        tpos.z = form.position.z;
        form.position = tpos;
        X = form.position.x;
    }
    void MoveY(float y)
    {
        tpos.x = form.position.x;
        tpos.y = form.position.y + y;
        tpos.z = form.position.z;
        form.position = tpos;
        sr.sortingOrder = (int)(form.position.y * -60);
        Y = form.position.y;
    }
    /// <summary>
    /// X and Y are not refreshed here, so nextpos takes the cached position from before the move.
    /// </summary>
    public void SetFallPos(float x, float y)
    {
        tpos.x = x;
        tpos.y = y;
        tpos.z = 0;
        transform.position = tpos;
        tempv.x = X;
        tempv.y = Y;
        nextpos = tempv;
    }

    /// <summary>
    /// Resets to a non-fighting idle pose facing code 2 at the given point and syncs the shadow and
    /// drawer at once, with no jump lift.
    /// </summary>
    public void SetStand(float x, float y)
    {
        fight = false;
        dead = false;
        collide.isTrigger = false;
        dir = 2;
        framenum = 1;
        flip = false;
        X = x;
        Y = y;
        if (flip)
        {
            drawsr.flipX = false;
        }
        else
        {
            drawsr.flipX = true;
        }
        tpos.x = x;
        tpos.y = y;
        tpos.z = form.position.z;
        transform.position = tpos;
        sr.sortingOrder = (int)(form.position.y * -60);
        Y = form.position.y;
        shade.transform.position = form.position;
        tpos.x = form.position.x;
        tpos.y = form.position.y;
        tpos.z = form.position.z;
        draw.transform.position = tpos;

        drawa.Play("boomerangmenstand", 0, standframe / 7);
        drawsr.sortingOrder = sr.sortingOrder;
        shadesr.sortingOrder = sr.sortingOrder - 10;
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Hits are ignored while dead and during the five hittime ticks after a hit.
        if (!dead && hittime <= 0)
        {
            if (collision.gameObject.tag == "TurokAttack")
            {
                TurokAttack at = collision.gameObject.GetComponent<TurokAttack>();
                // A player attack is only counted while its own hit flag is clear; this code reads
                // the flag but does not set it.
                if (!at.hit)
                {
                    fxpool.Slashfx(at.charge, X, Y + 1, sr.sortingOrder + 1);
                    hittime = 5;

                    hp -= at.charge;
                    turok.HitEnemy(at.charge);
                    turok.shakecamera = 5
                    ;
                    bigjump = true;
                    if (hp <= 0)
                    {
                        hp = 0;
                        dead = true;
                        tpos.x = 0.95f;
                        tpos.y = 0.95f;
                        tpos.z = 1;
                        // A slightly smaller scale marks the body as dead.
                        transform.localScale = tpos;
                    }
                    else
                    {
                        Global.PlaySound(source, sounds[3], 0.3f);
                        hit = true;
                    }
                }
            }

            else if (collision.gameObject.tag == "Arrow")
            {
                Arrow ar = collision.gameObject.GetComponent<Arrow>();
                if (!ar.destroy && !ar.hit)
                {
                    // The arrow is marked as hit and destroyed, so it cannot damage the enemy
                    // twice; the player is credited with half its strength.
                    ar.hit = true;
                    ar.hitenemy = true;
                    hittime = 5;


                    turok.HitEnemy(ar.strength / 2);
                    ar.destroy = true; hp -= ar.strength;
                    bigjump = true;
                    if (ar.poison)
                    {
                        poisoned = true;
                    }
                    if (hp <= 0)
                    {
                        hp = 0;
                        dead = true;
                        tpos.x = 0.95f;
                        tpos.y = 0.95f;
                        tpos.z = 1;
                        transform.localScale = tpos;
                    }
                    else
                    {
                        Global.PlaySound(source, sounds[3], 0.3f);
                        hit = true;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Starts the wall countdown on contact with a Wall or NoWalk object, unless a countdown is
    /// already running.
    /// </summary>
    private void OnCollisionStay2D(Collision2D collision)
    {
        if (hitwall <= 0)
        {
            if (collision.gameObject.tag == "Wall" || collision.gameObject.tag == "NoWalk")
            {
                hitwall = 60;
            }
        }
    }
    /// <summary>
    /// The helper objects were instantiated separately, so they are destroyed along with this
    /// enemy.
    /// </summary>
    void OnDestroy()
    {

        Destroy(shade);
        Destroy(draw);
        if (boom != null)
        {
            Destroy(boom.gameObject);
        }
        if (jumpfx != null)
        {
            Destroy(jumpfx.gameObject);
        }
    }
}
