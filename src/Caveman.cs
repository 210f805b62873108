/*
 * Runs one caveman enemy as a state machine that advances once per physics tick. FixedUpdate picks
 * a behaviour routine from the mode string, which Awake sets to newbattle and SetMode changes.
 * Each routine updates counters and flags such as attacking, stunned, jumpaway and dead, picks a
 * frame number and a movement step, then moves the body through MoveX and MoveY. The body's own
 * sprite is hidden; an instantiated draw object shows the visible sprite, raised by jumpheight,
 * above a shadow object at ground level. Collision and trigger callbacks feed damage, stun,
 * knockback, wall contact and camouflage into the same fields, and OnDestroy removes the companion
 * objects Awake created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Caveman : MonoBehaviour
{
    /// <summary>
    /// Cached transform of the body. MoveX, MoveY, SetStand and the drawaftermove methods read and
    /// write it directly.
    /// </summary>
    protected Transform form;
    protected Animator anim;
    /// <summary>
    /// Renderer of the body itself. Awake makes it invisible, so it mainly serves for its
    /// sortingOrder, which MoveY recomputes from y and the draw and shadow renderers copy.
    /// </summary>
    protected SpriteRenderer sr;

    /// <summary>
    /// Prefabs that Awake instantiates once into shade and draw. shade follows the ground position,
    /// while draw is offset upward by jumpheight.
    /// </summary>
    public GameObject shadow;
    public GameObject drawer;

    public Turok turok;

    protected GameObject shade;
    protected GameObject draw;
    private SpriteRenderer drawsr;

    /// <summary>
    /// Frame index chosen by the mode routines. It is a float, so divisions such as framenum / 16
    /// give fractional normalized animation times rather than integer division.
    /// </summary>
    protected float framenum; 

    public DinoAttack attackprefab;

   
    /// <summary>
    /// Cached copy of the transform position, refreshed by MoveX, MoveY and the drawaftermove
    /// methods. Distance and facing checks read these rather than the transform.
    /// </summary>
    public float X;
    public float Y;

    protected int randomtime;

    /// <summary>
    /// The group, battle, command and new-battle routines only use 0 and 1 here, with 1 turning
    /// flipX on. RunMode uses the full eight-way range.
    /// </summary>
    public int dir; //0-7

    protected bool pleft;
    protected bool pright;
    protected bool pup;
    protected bool pdown;

    /// <summary>
    /// Point the caveman walks toward. Each routine treats the caveman as arrived once the
    /// Manhattan distance to it drops below 1 (or 0.5 in NewBattleMode and a GroupMode jump).
    /// </summary>
    protected Vector2 nextpos;

    public bool attacking;
    protected bool jumpaway;
    /// <summary>
    /// Attack phase index: 0-5 are wind-up, 6 is the lunge, and 7 onward is recovery. The exact
    /// timing differs between the mode routines.
    /// </summary>
    protected int attackframe;
    /// <summary>
    /// Tick counter shared by the attack phases and the walk cycles. Each new attack sets it to 0
    /// so the first phase gets its full length.
    /// </summary>
    protected int count;
    /// <summary>
    /// Tick budget for the lunge at attackframe 6 and for the jump-away glide. It is set to 20 or
    /// 25 and counted down.
    /// </summary>
    protected int movecount;

    /// <summary>
    /// Set by Pause and cleared by UnPause. While it is true, FixedUpdate runs no routine at all.
    /// </summary>
    protected bool paused;

    /// <summary>
    /// falling, falltime and onground are read only by CommandMode and Fall.
    /// </summary>
    protected bool falling;
    protected int falltime;
    protected bool onground;

    /// <summary>
    /// Direction for the lunge or jump-away. It is normalized before the lunge and glide branches
    /// use it, so the factor multiplied onto it is the step length per tick.
    /// </summary>
    protected Vector2 attackd;

    /// <summary>
    /// Selects the back-facing animation set when true and the front-facing one otherwise. For
    /// cavemanbattle frames the back-facing set adds 25 to the frame number.
    /// </summary>
    protected bool up; //if going up true, down false;

    /// <summary>
    /// Ticks left of the post-hit state. A hit sets it to 5, and the TurokAttack and Arrow trigger
    /// branches ignore further hits until it has counted back down to 0.
    /// </summary>
    protected int hittime;
    public bool dead;

    /// <summary>
    /// Awake instantiates exactly the first four entries, so the array needs at least four.
    /// GroupMode moves every instance onto the caveman each tick.
    /// </summary>
    public Trigger[] triggerprefabs;
    protected List<Trigger> triggers;

    /// <summary>
    /// Aim offset used when GroupMode starts an attack. 0 aims at Turok, 1 at Turok plus (1, 1),
    /// and 2 at Turok minus (1, 1); any other value leaves attackd as it was.
    /// </summary>
    public int mannum;

    /// <summary>
    /// Set by JumpTo and cleared by SetAttackDir. While it is true, GroupMode flies toward nextpos
    /// in an arc and skips every other branch.
    /// </summary>
    public bool jumping;
    /// <summary>
    /// Height added to the draw object's y during a GroupMode jump, ranging 0 to 2. The collision
    /// and trigger hit checks are skipped while it is above 0.
    /// </summary>
    private float jumpheight;
    /// <summary>
    /// Half the Manhattan distance to the JumpTo target. The jump arc peaks at this remaining
    /// distance.
    /// </summary>
    private float halfway;

    protected float numframes = 72;

    /// <summary>
    /// Stun state. stuntime counts down ticks, and stunframe steps through the hit animation in
    /// NewBattleMode.
    /// </summary>
    private bool stunned;
    private int stuntime;
    private int stunframe = 1;

    protected string animationstring = "turok2";

    private int jumpawayframe = 1;

    private int walkframe = 1;

    private int standframe = 1;

    private int turntime;

    private int deadcount;
    private int deadframe;

    /// <summary>
    /// Scale factors for diagonal offsets. AttackEffect and the NewBattleMode lunge scale y by
    /// xratio, while the dinoattack placement and SetAttackDir use yratio.
    /// </summary>
    protected float xratio = 0.625f;
    protected float yratio = 0.375f;

    protected float ymoveangle = 0.62f;

    /// <summary>
    /// Walk step per tick. Difficulty sets it per level, GroupMode, BattleMode and CommandMode
    /// force 0.05 on every tick, and Run raises it to 0.08.
    /// </summary>
    protected float movespeed = 0.14f;

    /// <summary>
    /// Starts true, which keeps NewBattleMode in the idle stand cycle and makes OnTriggerEnter2D
    /// ignore all hits. SetStand sets it back to true.
    /// </summary>
    public bool pause = true;

    /// <summary>
    /// True while in physical contact with an Andar-tagged object. It ends a NewBattleMode lunge
    /// early and is cleared there or in OnCollisionExit2D.
    /// </summary>
    private bool touchingperson;

    public AudioClip[] sounds;
    private AudioSource source;

    /// <summary>
    /// Variant flag. The idle loop uses the attack pose, the death animation and untagging are
    /// skipped when hp reaches 0, and a pending jump-away wind-up is cancelled once hp is 0.
    /// </summary>
    public bool runawaycaveman;
    
    protected bool run = true;

    /// <summary>
    /// Routine name read by FixedUpdate: groupmode, battlemode, command, newbattle or null. Any
    /// other string also runs nothing.
    /// </summary>
    protected string mode = "null";

    /// <summary>
    /// Health. All three difficulty levels set it to 10; each hit subtracts the attack's charge or
    /// strength, and it is clamped to 0 when it drops below.
    /// </summary>
    protected int hp = 100;
    private int stuncount;
    /// <summary>
    /// Starting knockback speed per tick copied into hitvel on a non-lethal hit.
    /// </summary>
    float hitspeed = 0.1f;

    /// <summary>
    /// A NewBattleMode jump-away runs in three stages: the beforejumpaway wind-up, the jumpaway
    /// glide, and the jumpawayland landing frames.
    /// </summary>
    private bool beforejumpaway;

    private int jumpawaycount;

    private bool jumpawayland;

    /// <summary>
    /// Lunge step per tick along x in NewBattleMode. The y step is this value times xratio.
    /// </summary>
    float attackmovespeed = 0.12f;

    /// <summary>
    /// Gate for starting a GroupMode attack on arrival. The attack starts only when it is 0 or
    /// less, and starting one sets it back to 100.
    /// </summary>
    protected int attackwait = 100;

    /// <summary>
    /// Idle cycle timing. The stand frame advances once every standspeed + 1 ticks, and Awake
    /// randomizes standspeed so separate instances cycle at different rates.
    /// </summary>
    int standcount;

    int standspeed = 9;

    /// <summary>
    /// Knockback direction, one of eight set from the attack's direction index, and its current
    /// speed, which decays during the stun.
    /// </summary>
    private Vector2 hitv;
    private float hitvel;

    /// <summary>
    /// Recovery hold: the final attack frame is kept for opentime + 1 ticks before the jump-away.
    /// Difficulty sets it to 25, 20 or 15.
    /// </summary>
    int opentime = 25;

    FXPOOL fxpool;

    public Trigger attacktriggerprefab;
    /// <summary>
    /// Single instance reused for every lunge. Its turokhit flag is cleared when attackframe
    /// reaches 6, and once it turns true the lunge ends early.
    /// </summary>
    Trigger attacktrigger; 

    /// <summary>
    /// Pooled strike object used by NewBattleMode, which resets and reactivates it for each strike.
    /// Difficulty writes its damage, so it must exist before Difficulty runs.
    /// </summary>
    DinoAttack dinoattack;

    public fx attackfxprefab;
    public fx jumpfx1prefab;
    public fx jumpfx2prefab;

    /// <summary>
    /// Effect instances created once in Awake and reused. AttackEffect shows the three attack
    /// pieces, and the jump effects mark the lunge start and the jump-away.
    /// </summary>
    fx attackfx;
    fx attackfx2;
    fx attackfx3;
    fx jumpfx1;
    fx jumpfx2;

    /// <summary>
    /// Base tint, taken from the body's sprite in Awake or set by SetDrawColor. NewBattleMode
    /// restores the visible sprite to it after a hit flash or camouflage.
    /// </summary>
    Color drawcolor;

    /// <summary>
    /// Wall contact counter. Contact sets it to 10 only once it has run out, and NewBattleMode
    /// counts it down, forcing a new target whenever it is at 10.
    /// </summary>
    private int walkingintowall;

    /// <summary>
    /// Camouflage ticks left. OnTriggerStay2D refreshes it to 10 inside a Camo area, so the
    /// translucent tint lasts about 10 ticks after leaving.
    /// </summary>
    int camo;

    Color acolor;

    SpriteRenderer shadesr;

    Animator drawa;

    /// <summary>
    /// Scratch vectors reused by many methods. Any call that writes them (TPos, TempV, MoveX, MoveY
    /// and the mode routines) overwrites whatever an earlier step left there.
    /// </summary>
    private Vector3 tpos;
    private Vector2 tempv;

    /// <summary>
    /// Fills the shared tpos field and returns it. Vector3 is a struct, so the caller gets a copy
    /// that later writes to tpos do not change.
    /// </summary>
    Vector3 TPos(float x, float y, float z)
    {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;

        return tpos;
    }

    /// <summary>
    /// Same pattern for tempv. Awake uses it to seed nextpos and attackd, which each keep their own
    /// copy.
    /// </summary>
    Vector2 TempV(float x, float y)
    {
        tempv.x = x;
        tempv.y = y;
        return tempv;
    }

    /// <summary>
    /// Applies per-level hp, lunge speed, recovery hold, walk speed and dinoattack damage for
    /// Global.difficultylevel 1 to 3. Any other level keeps the field initializers and the
    /// movespeed Awake set. Example at level 2: the lunge moves 0.13 in x and 0.08125 in y per
    /// tick, the hold lasts 21 ticks, and damage is 1.
    /// </summary>
    void Difficulty()
    {
        if (Global.difficultylevel == 1){
            hp = 10;
            attackmovespeed = 0.12f;
            opentime = 25;
            movespeed = 0.05f;
            dinoattack.damage = 0;
        }
        else if (Global.difficultylevel == 2){
            hp = 10;
            attackmovespeed = 0.13f;
            opentime = 20;
            movespeed = 0.06f;
            dinoattack.damage = 1;
        }
        else if (Global.difficultylevel == 3){
            hp = 10;
            attackmovespeed = 0.15f;
            opentime = 15;
            movespeed = 0.07f;
            dinoattack.damage = 2;
        }
    }
    /// <summary>
    /// Builds the companion objects and picks starting values. Order matters because later steps
    /// read what earlier ones create, such as drawsr from draw and Difficulty from dinoattack.
    /// </summary>
    void Awake()
    {
        acolor = Color.white;
        fxpool = FindObjectOfType<FXPOOL>();

        // Random.Range with int arguments excludes its maximum, so standspeed is 7-10 and the
        // starting standframe is 1-3.
        standspeed = UnityEngine.Random.Range(7, 11);
        standframe = UnityEngine.Random.Range(1, 4);

        source = GetComponent<AudioSource>();

        form = this.transform;
        
        sr = GetComponent<SpriteRenderer>();
        X = form.position.x;
        Y = form.position.y;
        // Keeps the body's tint as drawcolor, then hides the body sprite so only the draw object's
        // sprite is seen.
        drawcolor = sr.color;
        sr.color = Global.invisible;

        shade = Instantiate(shadow);
        draw = Instantiate(drawer);

        drawsr = draw.GetComponent<SpriteRenderer>();

        drawsr = draw.GetComponent<SpriteRenderer>();
       
        // The sorting order drops as y rises: y = 2 gives -120 and y = -1 gives 60, so lower
        // characters draw in front. MoveY, drawaftermove, drawaftermovedir and SetStand use the
        // same formula.
        sr.sortingOrder = (int)(form.position.y * -60);
        
        shade.transform.position = form.position;
        draw.transform.position = form.position;

        // Starting with the target at the current spot means the walking logic treats the caveman
        // as already arrived.
        nextpos = TempV(X, Y);

        attackd = TempV(0, 0);

        drawa = draw.GetComponent<Animator>();

        // Animator speed 0 stops automatic playback. Every routine instead chooses the shown frame
        // by calling Play with a normalized time each tick.
        drawa.speed = 0;

        shadesr = shade.GetComponent<SpriteRenderer>();

        turok = FindObjectOfType<Turok>();

        // The movespeed written here is replaced by Difficulty for levels 1 to 3.
        mode = "newbattle";
        movespeed = 0.05f;

        triggers = new List<Trigger>();

        // Four helper triggers, one per prefab entry. GroupMode repositions them each tick, and
        // OnDestroy destroys them.
        triggers.Add(Instantiate(triggerprefabs[0]));
        triggers.Add(Instantiate(triggerprefabs[1]));
        triggers.Add(Instantiate(triggerprefabs[2]));
        triggers.Add(Instantiate(triggerprefabs[3]));

        attacktrigger = Instantiate(attacktriggerprefab);

        //fx

        attackfx = Instantiate(attackfxprefab);
        attackfx2 = Instantiate(attackfxprefab);
        attackfx3 = Instantiate(attackfxprefab);

        jumpfx1 = Instantiate(jumpfx1prefab);
        jumpfx2 = Instantiate(jumpfx2prefab);

        // The effect objects start inactive and are switched on only when an attack or jump shows
        // them.
        attackfx.gameObject.SetActive(false);
        attackfx2.gameObject.SetActive(false);
        attackfx3.gameObject.SetActive(false);
        jumpfx1.gameObject.SetActive(false);
        jumpfx2.gameObject.SetActive(false);

        //battle mode attack trigger
        dinoattack = Instantiate(attackprefab);
        dinoattack.gameObject.SetActive(false);

        // Must run last, because it writes dinoattack.damage and overrides the movespeed set
        // above.
        Difficulty();
    }

    /// <summary>
    /// Handles physical contacts. Arrows and Andar-tagged objects only count while the caveman is
    /// on the ground (jumpheight 0 or less), whereas wall and door contact always re-arms the wall
    /// counter.
    /// </summary>
    void OnCollisionEnter2D(Collision2D coll)
    {
        if (jumpheight <= 0)
        {
            if (coll.gameObject.tag == "Arrow")
            {
                stunned = true;
                stuntime = 60;

                Arrow a = coll.gameObject.GetComponent<Arrow>();
                a.destroy = true;
                // This path accepts a hit while hittime is at most 40, takes a flat 25 hp and sets
                // hittime to 5. With the hp of 10 from Difficulty, one such arrow kills, leaving
                // hp at 0 and the scale at 0.95.
                if (hittime <= 40)
                {
                    hp -= 25;

                    hittime = 5;

                    if (hp <= 0)
                    {
                        hp = 0;
                        dead = true;
                        transform.localScale = new Vector3(0.95f, 0.95f, 1);
                    }
                }
            }

            if (coll.gameObject.tag == "Andar")
            {
                touchingperson = true;
            }
        }

        if (coll.gameObject.tag == "Wall" || coll.gameObject.tag == "Door")
        {
            // The counter is only restarted once it has run out, so ongoing contact re-arms it
            // every 10 ticks instead of pinning it at 10.
            if (walkingintowall <= 0)
            {
                walkingintowall = 10;
            }
        }
    }

    void OnCollisionStay2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Wall" || collision.gameObject.tag == "Door")
        {
            if (walkingintowall <= 0)
            {
                walkingintowall = 10;
            }
        }
    }

    /// <summary>
    /// Only the Andar contact flag is cleared on exit; the wall counter keeps running down on its
    /// own.
    /// </summary>
    void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Andar")
        {
            touchingperson = false;
        }

    }
    /// <summary>
    /// Shows the three attack effects in a cluster ahead of the caveman along its facing diagonal.
    /// b = 0.9 offsets the cluster, a = 0.6 spreads the pieces, and y offsets are scaled by xratio.
    /// Example facing up and right: the first effect goes to (X + 1.5, Y + 0.9375) at sortingOrder
    /// - 1, behind the caveman. The flip flags mirror the pieces for each diagonal, and Reset
    /// restarts each one before it is placed.
    /// </summary>
    void AttackEffect()
    {
        float a = 0.6f;
        float b = 0.9f;

        attackfx.gameObject.SetActive(true);
        attackfx2.gameObject.SetActive(true);
        attackfx3.gameObject.SetActive(true);
        if (up)
        {
            if (dir == 0)
            {
                float addx = -0.1f;
                float addy = -0.1f;

                attackfx.flip = true;
                attackfx2.flip = false;
                attackfx3.flip = false;
                attackfx.Reset();
                attackfx2.Reset();
                attackfx3.Reset();
                // The up-left cluster is nudged a further 0.1 left and down, so the first piece
                // lands at (X - 1.6, Y + 0.8375).
                attackfx.SetPos(X - b - a + addx, Y + b* xratio + a* xratio+ addy, sr.sortingOrder - 1); 
                attackfx2.SetPos(X - b - a + addx, Y + b* xratio -a* xratio + addy, sr.sortingOrder + 1); 
                attackfx3.SetPos(X - b+a + addx, Y + b* xratio +a* xratio + addy, sr.sortingOrder - 1); 
            }
            else
            {
                attackfx.flip = false;
                attackfx2.flip = true;
                attackfx3.flip = true;
                attackfx.Reset();
                attackfx2.Reset();
                attackfx3.Reset();
                attackfx.SetPos(X + b +a , Y + b * xratio + a* xratio, sr.sortingOrder - 1); 
                attackfx2.SetPos(X + b - a, Y + b * xratio + a * xratio, sr.sortingOrder - 1); 
                attackfx3.SetPos(X + b + a, Y + b * xratio - a * xratio, sr.sortingOrder + 1);
            }
        }
        else
        {
            if (dir == 0)
            {
                attackfx.flip = false;
                attackfx2.flip = true;
                attackfx3.flip = true;
                attackfx.Reset();
                attackfx2.Reset();
                attackfx3.Reset();
                // Down-left is the up-left layout mirrored in y, with the sorting offsets swapped
                // so the pieces that were behind the caveman now draw in front.
                attackfx.SetPos(X - b - a, Y - b * xratio - a* xratio, sr.sortingOrder + 1); 
                attackfx2.SetPos(X - b - a, Y - b * xratio + a* xratio, sr.sortingOrder - 1); 
                attackfx3.SetPos(X - b + a, Y - b * xratio - a* xratio, sr.sortingOrder + 1);
            }
            else
            {
                attackfx.flip = true;
                attackfx2.flip = false;
                attackfx3.flip = false;
                attackfx.Reset();
                attackfx2.Reset();
                attackfx3.Reset();
                // The down-right cluster uses only the spread a for its y offsets. The first piece
                // sits at (X + 1.5, Y - 0.375) in front, and the third at (X + 1.5, Y + 0.375)
                // behind.
                attackfx.SetPos(X + b + a, Y - a * xratio, sr.sortingOrder + 1); 
                attackfx2.SetPos(X + b - a , Y - a * xratio, sr.sortingOrder + 1); 
                attackfx3.SetPos(X + b + a, Y + a * xratio, sr.sortingOrder - 1);
            }
        }
    }

    /// <summary>
    /// Hides the body and both companions without destroying anything. The triggers and effects
    /// from Awake stay allocated until OnDestroy.
    /// </summary>
    public void Remove()
    {
        draw.gameObject.SetActive(false);
        shade.gameObject.SetActive(false);
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Group behaviour. The caveman can jump to a point, be stunned, attack, jump away, or walk to
    /// nextpos while facing Turok; then it moves, drags its four triggers along and shows a frame
    /// of cavemanbattle. The if-chain gives jumping priority over everything, then stun, attack,
    /// jump-away, arrival and walking.
    /// </summary>
    void GroupMode()
    {
        float addx = 0;
        float addy = 0;
        movespeed = 0.05f;

        if (jumping)
        {
            // On landing, the arc is zeroed and an attack is armed with attackframe 0 and a
            // 25-tick lunge budget. The attack branch only runs once jumping is cleared, which
            // SetAttackDir does.
            if (Mathf.Abs(nextpos.x - X) + Mathf.Abs(nextpos.y - Y) < 0.5f)
            {
                jumpheight = 0;
                attacking = true;
                attackframe = 0;
                movecount = 25;
            }
            else
            {
                float distleft = Mathf.Abs(X - nextpos.x) + Mathf.Abs(Y - nextpos.y);
                if (distleft > halfway)
                {
                    // Arc example: with a total distance of 4, halfway is 2. At 3 units left the
                    // height is 2 - (1 / 2) * 2 = 1, at 2 left it peaks at 2, and at 1 left it is
                    // back down to 1.
                    jumpheight = 2 - (distleft - halfway) / halfway * 2;
                }
                else
                {
                    jumpheight = (distleft / halfway) * 2;
                }

                float movex = nextpos.x - X;
                float movey = nextpos.y - Y;

                tempv.x = movex;
                tempv.y = movey;

                tempv.Normalize();

                // Each tick covers a twentieth of the full jump distance, so the flight takes
                // about 20 ticks whatever its length.
                addx = tempv.x * ((halfway * 2) / 20);
                addy = tempv.y * ((halfway * 2) / 20);

                // Facing only flips once Turok is more than one unit away on that axis, so up and
                // dir hold steady while he is nearly level with the caveman.
                if ((Y - turok.Y) < -1)
                {
                    up = true;
                }
                else if ((Y - turok.Y) > 1)
                {
                    up = false;
                }

                if ((X - turok.X) < -1)
                {
                    dir = 1;
                }
                else if ((X - turok.X) > 1)
                {
                    dir = 0;
                }

                if (up)
                {
                    framenum = 42;
                }
                else
                {
                    framenum = 15;
                }
            }

        }
        else if (stunned)
        {
            // Stun counts down and blocks any attack. It holds a single hit frame, 47 when facing
            // up or 22 otherwise.
            stuntime -= 1;
            if (stuntime <= 0)
            {
                stunned = false;
            }

            attacking = false;

            if (up)
            {
                framenum = 47;
            }
            else
            {
                framenum = 22;
            }
        }
        else if (attacking)
        {

            // Wind-up timing: frames 0-3 last 6 ticks each because count must pass 5, and frames
            // 4-5 last 5 ticks each. attackframe therefore reaches 6 after 34 ticks.
            if (attackframe < 4)
            {
                count += 1;
                if (count > 5)
                {
                    count = 0;
                    attackframe += 1;
                }
            }
            else if (attackframe < 6)
            {
                count += 1;
                if (count > 4)
                {
                    count = 0;
                    attackframe += 1;

                    // On entering the lunge, the shared attacktrigger is cleared and placed, so a
                    // hit flag left from an earlier lunge cannot end this one at once.
                    if (attackframe == 6)
                    {
                        attacktrigger.turokhit = false;

                        attacktrigger.Setpos(X, Y);
                    }

                    // Normalizing here means a direction from SetAttackDir or mannum only sets the
                    // heading, while the 0.25 factor below sets the speed.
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
                        dir = 1; //right = 1;
                    }
                    else
                    {
                        dir = 0; //left =0;
                    }
                }
            }
                    else if (attackframe == 6)
                {
                // The lunge lasts until movecount runs out or the trigger reports a hit, moving
                // 0.25 units per tick along attackd. From a 25-tick budget, that covers up to 6.25
                // units.
                attacktrigger.Setpos(X, Y);

                movecount -= 1;

                if (attacktrigger.turokhit)
                {
                    movecount = 0;
                }

                if (movecount <= 0)
                    {
                        attackframe += 1;
                    }
                    else
                    {

                        addx = attackd.x * 0.25f;
                        addy = attackd.y * 0.25f;
                    }
                

            }
            else if (attackframe < 15)
            {
                // Recovery: frames 7-14 last 5 ticks each. Reaching 15 ends the attack and sets
                // nextpos to the current spot, so the arrival branch runs on the next tick.
                count += 1;
                if (count > 4)
                {
                    count = 0;
                    attackframe += 1;
                    if (attackframe >= 15)
                    {
                        attacking = false;
                        attackframe = 0;
                        nextpos.x = X;
                        nextpos.y = Y;
                    }
                }
            }
            else
            {
                attackframe = 0;
                attacking = false;
                nextpos.x = X;
                nextpos.y = Y;
            }

            if (attacking)
            {

                // cavemanbattle frame numbers: front attack frames start at 10 and back ones are
                // 25 higher. Play samples framenum / 50 + 0.001, so attackframe 6 facing up gives
                // frame 41 at time 0.821.
                if (up)
                {
                    framenum = 10 + attackframe + 25;
                }
                else
                {
                    framenum = 10 + attackframe;
                }
            }
            else
            {
                if (up)
                {
                    framenum = 27;
                }
                else
                {
                    framenum = 2;
                }
            }
        }
        else if (jumpaway)
        {
            // Glides along attackd at 0.23 units per tick in a fixed pose until movecount runs
            // out, then takes the standing pose with nextpos set to the current spot.
            if (up)
            {
                framenum = 26;
            }
            else
            {
                framenum = 1;
            }

            movecount -= 1;

            if (movecount <= 0)
            {
                jumpaway = false;
                if (up)
                {
                    framenum = 25;
                }
                else
                {
                    framenum = 0;
                }
                nextpos.x = X;
                nextpos.y = Y;
            }
            else
            {
                addx = attackd.x * 0.23f;
                addy = attackd.y * 0.23f;
            }
        }
        else if (Mathf.Abs(nextpos.x - X) + Mathf.Abs(nextpos.y - Y) < 1)
        {
            // Arriving near nextpos starts an attack only once attackwait allows it; otherwise the
            // caveman just stands.
            if (attackwait <= 0)
            {

                attackwait = 100;

                attacking = true;

                movecount = 25;

                // attackd gets the mannum offset first and is normalized after, so only the
                // direction toward the offset point matters.
                if (mannum == 0)
                {
                    attackd.x = turok.X - X;
                    attackd.y = turok.Y - Y;
                }
                else if (mannum == 1)
                {
                    attackd.x = turok.X + 1 - X;
                    attackd.y = turok.Y + 1 - Y;
                }
                else if (mannum == 2)
                {
                    attackd.x = turok.X - 1 - X;
                    attackd.y = turok.Y - 1 - Y;
                }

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
                    dir = 1; //right = 1;
                }
                else
                {
                    dir = 0; //left =0;
                }

                if (up)
                {
                    framenum = 35;
                }
                else
                {
                    framenum = 10;
                }

                count = 0;
            }
        }
        else
        {
            // Walk toward nextpos at movespeed per tick, facing Turok rather than the direction of
            // travel.
            float movex = nextpos.x - X;
            float movey = nextpos.y - Y;

            tempv.x = movex;
            tempv.y = movey;

            tempv.Normalize();

            addx = tempv.x * movespeed;
            addy = tempv.y * movespeed;

            if ((Y - turok.Y) < -1)
            {
                up = true;
            }
            else if ((Y - turok.Y) > 1)
            {
                up = false;
            }

            if ((X - turok.X) < -1)
            {
                dir = 1;
            }
            else if ((X - turok.X) > 1)
            {
                dir = 0;
            }

            // Walk cycle: frames 27-34 when facing up, 2-9 otherwise, one frame per 5 ticks,
            // wrapping around. A framenum left below the range jumps straight to its start.
            if (up)
            {
                if (framenum < 27)
                {
                    framenum = 27;
                }
                count += 1;
                if (count > 4)
                {
                    count = 0;
                    framenum += 1;
                    if (framenum > 34)
                    {
                        framenum = 27;
                    }
                }
            }
            else
            {
                if (framenum < 2)
                {
                    framenum = 2;
                }
                count += 1;
                if (count > 4)
                {
                    count = 0;
                    framenum += 1;
                    if (framenum > 9)
                    {
                        framenum = 2;
                    }
                }
            }
            }


        // Movement is applied after the state logic so whichever branch set addx and addy takes
        // effect this tick. MoveY has to follow MoveX because it moves the shadow and draw objects
        // from the final transform position.
        MoveX(addx);
        MoveY(addy);
        for (int num = 0; num < triggers.Count; num++)
        {
            triggers[num].CavemanSetpos(X, Y);
        }

        // hittime counts down by one each tick. The tint shown depends on 20 modulo hittime.
        if (hittime > 0)
        {
            if (20 % hittime > 10)
            {
                drawsr.color = Color.red;
            }
            else
            {
                drawsr.color = Color.white;
            }
            hittime -= 1;
        }

        // The 0.001 offset moves the sample slightly past the exact boundary framenum / 50.
        drawa.Play("cavemanbattle", 0, framenum / 50 + 0.001f);
        drawsr.sortingOrder = sr.sortingOrder;

        if (dir == 1)
        {
            drawsr.flipX = true;
        }
        else
        {
            drawsr.flipX = false;
        }

        // The shadow sorts 10 below the body so it always draws beneath the sprite.
        shadesr.sortingOrder = sr.sortingOrder - 10;
    }

    /// <summary>
    /// Chase-and-strike loop: chase Turok, attack when close, jump away after each attack. The aim
    /// is led by Turok's movement, and each strike instantiates a new DinoAttack rather than
    /// reusing the pooled one.
    /// </summary>
    void BattleMode()
    {
        float addx = 0;
        float addy = 0;
        movespeed = 0.05f;
     
        if (attacking)
        {

            if (attackframe < 4)
            {
                count += 1;
                if (count > 5)
                {
                    count = 0;
                    attackframe += 1;
                }
            }
            else if (attackframe < 6)
            {
                count += 1;
                if (count > 4)
                {
                    count = 0;
                    attackframe += 1;

                    if (attackframe == 6)
                    {
                        attacktrigger.turokhit = false;

                        attacktrigger.Setpos(X, Y);
                    }

                    // The aim is re-taken at each wind-up step, half a unit ahead of Turok along
                    // his normalized movement. Unity's Normalize leaves a zero vector at zero, so
                    // a standing Turok is aimed at directly.
                    tempv.x = turok.movex;
                    tempv.y = turok.movey;

                    tempv.Normalize();

                    attackd.x = (turok.X + tempv.x*0.5f) - X;
                    attackd.y = (turok.Y + tempv.y*0.5f) - Y;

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
                        dir = 1; //right = 1;
                    }
                    else
                    {
                        dir = 0; //left =0;
                    }
                }
            }
            else if (attackframe == 6)
            {
                attacktrigger.Setpos(X, Y);

                movecount -= 1;

                if (attacktrigger.turokhit)
                {
                    movecount = 0;
                }

                // Each strike creates a fresh DinoAttack at the caveman's position; nothing here
                // keeps a reference to it.
                if (movecount <= 0)
                {
                    attackframe += 1;     
                    DinoAttack a = Instantiate(attackprefab);
                    a.SetPos(X, Y, 0);
                }
                else
                {
                    

                    addx = attackd.x * 0.25f;
                    addy = attackd.y * 0.25f;
                }
               
            }
            else if (attackframe < 15)
            {
                count += 1;
                if (count > 4)
                {
                    count = 0;
                    attackframe += 1;
               
                }
            }
            else
            {
                // After recovery, attackd points away from Turok for the jump-away. up and dir are
                // set from the reversed signs, so the caveman keeps facing Turok while moving off.
                attackframe = 0;
                attacking = false;

                jumpaway = true;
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
                    dir = 1; //right = 1;
                }
                else
                {
                    dir = 0; //left =0;
                }
            }

            if (up)
            {
                framenum = 10 + attackframe + 25;
            }
            else
            {
                framenum = 10 + attackframe;
            }
        }
        else if (jumpaway)
        {
            if (up)
            {
                framenum = 26;
            }
            else
            {
                framenum = 1;
            }

            movecount -= 1;

            if (movecount <= 0)
            {
                jumpaway = false;
                if (up)
                {
                    framenum = 25;
                }
                else
                {
                    framenum = 0;
                }
                nextpos.x = X;
                nextpos.y = Y;
            }
            else
            {
                // Jump-away glide at 0.13 per tick: a 20-tick budget covers about 2.6 units.
                addx = attackd.x * 0.13f;
                addy = attackd.y * 0.13f;
            }
        }
        else if (Mathf.Abs(nextpos.x - X) + Mathf.Abs(nextpos.y - Y) < 1)
        {
            // On arrival, attack if Turok is within 7 Manhattan units; otherwise retarget onto
            // Turok's current position.
            if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 7)
            {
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
                    dir = 1; //right = 1;
                }
                else
                {
                    dir = 0; //left =0;
                }

                if (up)
                {
                    framenum = 35;
                }
                else
                {
                    framenum = 10;
                }

                count = 0;

            }
            else
            {
                nextpos.x = turok.X;
                nextpos.y = turok.Y;
            }
        }
        else
        {


            float movex = nextpos.x - X;
            float movey = nextpos.y - Y;

            tempv.x = movex;
            tempv.y = movey;

            tempv.Normalize();

            addx = tempv.x * movespeed;
            addy = tempv.y * movespeed;

            if ((Y - turok.Y) < -1)
            {
                up = true;
            }
            else if ((Y - turok.Y) > 1)
            {
                up = false;
            }

            if ((X - turok.X) < -1)
            {
                dir = 1;
            }
            else if ((X - turok.X) > 1)
            {
                dir = 0;
            }

            if (up)
            {
                if (framenum < 27)
                {
                    framenum = 27;
                }
                count += 1;
                if (count > 4)
                {
                    count = 0;
                    framenum += 1;
                    if (framenum > 34)
                    {
                        framenum = 27;
                    }
                }
            }
            else
            {
                if (framenum < 2)
                {
                    framenum = 2;
                }
                count += 1;
                if (count > 4)
                {
                    count = 0;
                    framenum += 1;
                    if (framenum > 9)
                    {
                        framenum = 2;
                    }
                }
            }




            // Checked every walking tick: within 4 Manhattan units the caveman stops walking and
            // attacks. up is left unchanged while Turok is within one unit vertically.
            if (Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 4)
            {
                attacking = true;
                movecount = 20;

                attackd.x = turok.X - X;
                attackd.y = turok.Y - Y;

                count = 0;

                attackd.Normalize();

                if ((Y - turok.Y) < -1)
                {
                    up = true;
                }
                else if ((Y - turok.Y) > 1)
                {
                    up = false;
                }

                if (attackd.x > 0)
                {
                    dir = 1; //right = 1;
                }
                else
                {
                    dir = 0; //left =0;
                }

                if (up)
                {
                    framenum = 35;
                }
                else
                {
                    framenum = 10;
                }
            }
            
        }
        MoveX(addx);
        MoveY(addy);

        if (hittime > 0)
        {
            if (20 % hittime > 10)
            {
                drawsr.color = Color.red;
            }
            else
            {
                drawsr.color = Color.white;
            }
            hittime -= 1;
        }

        drawa.Play("cavemanbattle", 0, framenum / 50 + 0.001f);
        drawsr.sortingOrder = sr.sortingOrder;

        if (dir == 1)
        {
            drawsr.flipX = true;
        }
        else
        {
            drawsr.flipX = false;
        }

        shadesr.sortingOrder = sr.sortingOrder - 10;

    }
    /// <summary>
    /// Main combat loop, a priority chain: idle pause, death, stun with knockback, attack,
    /// jump-away wind-up, glide, landing, and otherwise circling and approaching Turok. After the
    /// chain it applies movement, updates the hit and camouflage tint, and picks one of the caveman
    /// animation states from the flags, each with its own frame-count divisor.
    /// </summary>
    void NewBattleMode()
    {
        float addx = 0;
        float addy = 0;

        if (pause)
        {
            // Idle cycle: the runaway variant loops frames 1-4 of its attack pose and the normal
            // caveman loops frames 1-5 of its stand pose.
            if (runawaycaveman)
            {
                standcount += 1;
                if (standcount > standspeed)
                {
                    standcount = 0;
                    standframe += 1;
                    if (standframe > 4)
                    {
                        standframe = 1;
                    }
                }


                framenum = standframe;
            }
            else
            {
                standcount += 1;
                if (standcount > standspeed)
                {
                    standcount = 0;
                    standframe += 1;
                    if (standframe > 5)
                    {
                        standframe = 1;
                    }
                }

                framenum = standframe;
            }
        }
        else if (dead && !runawaycaveman)
        {
            // Death frames advance every 5 ticks until deadframe is 6. framenum ends at 7, played
            // as 7 / 8 = 0.875 of the death clip.
            if (deadframe < 6)
            {
                deadcount += 1;
                if (deadcount > 4)
                {
                    deadcount = 0;
                    deadframe += 1;

                    // framenum still holds the previous tick's value here, so the sound plays on
                    // the step where deadframe goes from 4 to 5.
                    if (framenum == 5)
                    {
                        Global.PlaySound(GetComponent<AudioSource>(), sounds[2], 0.3f);
                    }
                }

                framenum = deadframe + 1;
            }
        }
        else if (stunned)
        {
            stuntime -= 1;
            if (stuntime <= 0)
            {
                stunned = false;
            }

            attacking = false;
         
            // Hit frames advance every 3 ticks up to frame 5, then hold. A hit sets stunframe to 0
            // so the animation restarts.
            if (stunframe < 5)
            {
                stuncount += 1;
                if (stuncount > 2)
                {
                    stuncount = 0;
                    stunframe += 1;
                }
            }

            framenum = stunframe;

            // Knockback slows by 0.003 per tick. Starting from 0.1 over a 20-tick stun, the speed
            // falls to 0.04 and the caveman is pushed about 1.43 units along hitv, or 0.7 per axis
            // on diagonals.
            addx = hitv.x * hitvel;
            addy = hitv.y * hitvel;

            if (hitvel > 0.01f)
            {
                hitvel -= 0.003f;
            }
            else
            {
                hitvel = 0;
            }

            // A stun always ends in a jump-away from Turok. beforejumpaway starts the wind-up at
            // frame 1.
            if (!stunned)
            {
                    attackframe = 0;
                    attacking = false;

                    jumpaway = true;
                    jumpawaycount = 0;
                    jumpawayframe = 1;

                    beforejumpaway = true;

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
                        dir = 1; //right = 1;
                    }
                    else
                    {
                        dir = 0; //left =0;
                    }
            }

        }
        else if (attacking && !dead)
        {

            if (attackframe < 4)
            {
                count += 1;
                if (count > 5)
                {
                    count = 0;
                    attackframe += 1;
                }
            }
            else if (attackframe < 6)
            {
                count += 1;
                if (count > 4)
                {
                    count = 0;
                    attackframe += 1;

                    // On entering the lunge: sound, clear and place the trigger, and show the
                    // lunge-start effect. It uses jumpfx2 facing down and jumpfx1 facing up,
                    // flipped when facing right.
                    if (attackframe == 6)
                    {
                        Global.PlaySound(GetComponent<AudioSource>(), sounds[1], 0.5f);

                        attacktrigger.turokhit = false;

                        attacktrigger.Setpos(X, Y);

                        if (!up)
                        {
                            (jumpfx2).gameObject.SetActive(true);
                            if (dir == 0)
                            {
                                (jumpfx2).flip = false;
                            }
                            else
                            {
                                (jumpfx2).flip = true;
                            }
                            (jumpfx2).Reset();
                            (jumpfx2).SetPos(X, Y, sr.sortingOrder);
                        }
                        else
                        {
                            (jumpfx1).gameObject.SetActive(true);

                            if (dir == 0)
                            {
                                (jumpfx1).flip = false;
                            }
                            else
                            {
                                (jumpfx1).flip = true;
                            }
                            (jumpfx1).Reset();
                            (jumpfx1).SetPos(X, Y, sr.sortingOrder);
                        }
                    }
                }
            }
            else if (attackframe == 6)
            {
                attacktrigger.Setpos(X, Y);

                movecount -= 1;

                // Contact with an Andar-tagged object ends the lunge the same way a trigger hit
                // does, and the flag is consumed here.
                if (attacktrigger.turokhit || touchingperson)
                {
                    touchingperson = false;
                    movecount = 0;
                }

                // Strike: show the slash effects and activate the pooled dinoattack offset 0.8 in
                // x and 0.3 in y along the facing diagonal. Its dir is set to 0-3 for down-right,
                // down-left, up-left and up-right.
                if (movecount <= 0)
                {
                    AttackEffect();
                    Global.PlaySound(GetComponent<AudioSource>(), sounds[0], 0.1f);
                    attackframe += 1;

                    dinoattack.gameObject.SetActive(true);
                    dinoattack.Reset();

                    if (up)
                    {
                        if (dir == 0)
                        {
                            dinoattack.SetPos(X - 0.8f, Y + 0.8f * yratio, 0);
                            dinoattack.dir = 2;
                        }
                        else
                        {
                            dinoattack.SetPos(X + 0.8f, Y + 0.8f * yratio, 0);
                            dinoattack.dir = 3;
                        }
                    }
                    else
                    {
                        if (dir == 1)
                        {
                            dinoattack.SetPos(X + 0.8f, Y - 0.8f * yratio, 0);
                            dinoattack.dir = 0;
                        }
                        else
                        {
                            dinoattack.SetPos(X - 0.8f, Y - 0.8f * yratio, 0);
                            dinoattack.dir = 1;
                        }
                    }
                }
                else
                {
                    // The lunge follows the facing diagonal rather than attackd. Example at level
                    // 3: 0.15 in x and 0.09375 in y per tick, for at most 20 ticks.
                    if (up)
                    {
                        if (dir == 0)
                        {
                            addx = -attackmovespeed;
                            addy = attackmovespeed * xratio;
                        }
                        else
                        {
                            addx = attackmovespeed;
                            addy = attackmovespeed * xratio;
                        }
                    }
                    else
                    {
                        if (dir == 0)
                        {
                            addx = -attackmovespeed;
                            addy = -attackmovespeed * xratio;
                        }
                        else
                        {
                            addx = attackmovespeed;
                            addy = -attackmovespeed * xratio;
                        }
                    }
                }


            }
            else if (attackframe < 14)
            {
                // Recovery frames 7-13 last 5 ticks each.
                count += 1;
                if (count > 4)
                {
                    count = 0;
                    attackframe += 1;
             
                }
            }
            else if (attackframe < 15)
            {
                // Frame 14 is held for opentime + 1 ticks, 26 on level 1, before the attack ends.
                count += 1;
                if (count > opentime)
                {
                    count = 0;
                    attackframe += 1;
                }
            }
            else
            {
                attackframe = 0;
                attacking = false;
           
                jumpaway = true;
                beforejumpaway = true;
                jumpawayframe = 1;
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
                    dir = 1; //right = 1;
                }
                else
                {
                    dir = 0; //left =0;
                }
            }
            // Attack frames 0-15 map to framenum 1-16, played on cavemanattack at framenum / 16.
            framenum = attackframe + 1;
        }
        else if (beforejumpaway)
        {
            // A dead runaway caveman drops out of the jump-away chain. This tick still shows the
            // wind-up frame, and the chain falls through to the default branch afterwards.
            if (runawaycaveman && hp <= 0)
            {
                beforejumpaway = false;
                jumpaway = false;
            }

            // Wind-up frames 1-2 last 5 ticks each. When the frame would pass 2, the glide starts
            // with a sound and a jump effect. The effect choice and flip are the reverse of the
            // lunge start, matching the away-facing jump.
            jumpawaycount += 1;
            if (jumpawaycount > 4)
            {
                jumpawaycount = 0;
                jumpawayframe += 1;
                if (jumpawayframe > 2)
                {
                    beforejumpaway = false;

                    Global.PlaySound(source, sounds[5], 0.2f);

                    if (up)
                    {
                        (jumpfx2).gameObject.SetActive(true);

                        if (dir != 0)
                        {
                            (jumpfx2).flip = false;
                        }
                        else
                        {
                            (jumpfx2).flip = true;
                        }
                        (jumpfx2).Reset();
                        (jumpfx2).SetPos(X, Y, sr.sortingOrder);
                    }
                    else
                    {
                        (jumpfx1).gameObject.SetActive(true);

                        if (dir != 0)
                        {
                            (jumpfx1).flip = false;
                        }
                        else
                        {
                            (jumpfx1).flip = true;
                        }
                        (jumpfx1).Reset();
                        (jumpfx1).SetPos(X, Y, sr.sortingOrder);
                    }
                }
            }

            framenum = jumpawayframe;
        }
        else if (jumpaway)
        {
            // Glide at 0.11 per tick, about 2.2 units over 20 ticks, holding the last wind-up
            // frame. Then the landing starts and nextpos is set to the current spot.
            framenum = jumpawayframe;

            movecount -= 1;

            if (movecount <= 0)
            {
                jumpaway = false;
                jumpawayland = true;

                nextpos.x = X;
                nextpos.y = Y;
            }
            else
            {
                addx = attackd.x * 0.11f;
                addy = attackd.y * 0.11f;
            }
        }
        else if (jumpawayland)
        {
            // Landing continues the same frame counter through frames 3-5, 5 ticks each. framenum
            // is only updated while the landing lasts, so the last landing frame stays set when
            // the walk branch takes over.
            jumpawaycount += 1;
            if (jumpawaycount > 4)
            {
                jumpawaycount = 0;
                jumpawayframe += 1;
                if (jumpawayframe > 5)
                {
                    jumpawayland = false;
                }
            }
            if (jumpawayland)
            {
                framenum = jumpawayframe;
            }
        }
        else
        {
            // Fresh wall contact (counter at 10) zeroes turntime, which forces a new decision on
            // this same tick.
            if (walkingintowall > 0)
            {
                if (walkingintowall >= 10)
                {
                    turntime = 0;
                }
                walkingintowall -= 1;
            }

            if (turntime > 0)
            {
                turntime -= 1;
            }

            // A new decision is taken on arriving within 0.5 of nextpos, or when the 200-tick
            // turntime has run out and the caveman is alive.
            if (Mathf.Abs(nextpos.x - X) + Mathf.Abs(nextpos.y - Y) < 0.5f || (turntime <= 0 && !dead))
            {

                tempv.x = X - turok.X;
                tempv.y = Y - turok.Y;
                tempv.Normalize();

                float targetangle = Mathf.Atan2(tempv.y, tempv.x);

                bool attacked = false;

                // tempv points from Turok to the caveman, so targetangle is the caveman's bearing
                // from Turok in radians. Attacks are allowed only within 0.15 of -2.57, 2.6, -0.54
                // or 0.47.
                if (Mathf.Abs(targetangle - 4 * -0.6425f) < 0.15)
                {
                    attacked = true;
                }
                else if (Mathf.Abs(targetangle - 4 * 0.65f) < 0.15)
                {
                    attacked = true;
                }
                else if (Mathf.Abs(targetangle - 4 * -0.135f) < 0.15)
                {
                    attacked = true;
                }
                else if (Mathf.Abs(targetangle - 4 * 0.1175f) < 0.15)
                {
                    attacked = true;
                }

                // At a decision point the caveman attacks only on one of those bearings and within
                // 3 Manhattan units. It then faces Turok, restarts the frames and waits 200 ticks
                // before its next turn.
                if (attacked && Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 3)
                {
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
                        dir = 1; //right = 1;
                    }
                    else
                    {
                        dir = 0; //left =0;
                    }
                     
                    framenum = 0;
                    count = 0;
                    turntime = 200;
                   
                }
                else
                {
                    // Otherwise it picks a new spot 3 units from Turok, rotated from its current
                    // bearing. Random.Range(-10, 10) gives -10 to 9, times 0.12, so the rotation
                    // is -1.2 to 1.08 radians.
                    turntime = 200;

                    tempv.x = X - turok.X;
                    tempv.y = Y - turok.Y;
                    tempv.Normalize();

                    targetangle = Mathf.Atan2(tempv.y, tempv.x);
                    targetangle += UnityEngine.Random.Range(-10, 10) * 4 * 0.03f;

                    tempv.x = Mathf.Cos(targetangle);
                    tempv.y = Mathf.Sin(targetangle);

                    nextpos.x = turok.X + tempv.x* 3;
                    nextpos.y = turok.Y + tempv.y * 3;
                }

            }
            else
            {


                // Walk toward the chosen spot, facing Turok with the one-unit hysteresis, cycling
                // walk frames 1-4 every 5 ticks.
                float movex = nextpos.x - X;
                float movey = nextpos.y - Y;

                tempv.x = movex;
                tempv.y = movey;

                tempv.Normalize();
                        
                addx = tempv.x * movespeed;
                addy = tempv.y * movespeed;

                if ((Y - turok.Y) < -1)
                {
                    up = true;
                }
                else if ((Y - turok.Y) > 1)
                {
                    up = false;
                }

                if ((X - turok.X) < -1)
                {
                    dir = 1;
                }
                else if ((X - turok.X) > 1)
                {
                    dir = 0;
                }

                count += 1;
                if (count > 4)
                {
                    count = 0;
                    walkframe += 1;
                    if (walkframe > 4)
                    {
                        walkframe = 1;
                    }
                }

                framenum = walkframe;

                tempv.x = X - turok.X;
                tempv.y = Y - turok.Y;
                tempv.Normalize();

                float targetangle = Mathf.Atan2(tempv.y, tempv.x);

                bool attacked = false;

                if (Mathf.Abs(targetangle - 4 * -0.6425f) < 0.15)
                {
                    attacked = true;
                }
                else if (Mathf.Abs(targetangle - 4 * 0.65f) < 0.15)
                {
                    attacked = true;
                }
                else if (Mathf.Abs(targetangle - 4 * -0.135f) < 0.15)
                {
                    attacked = true;
                }
                else if (Mathf.Abs(targetangle - 4 * 0.1175f) < 0.15)
                {
                    attacked = true;
                }


                // While walking, the same bearing test allows an attack from up to 5 Manhattan
                // units away. framenum is set to 0, so the first attack tick shows frame 0 before
                // the attack branch sets attackframe + 1.
                if (attacked && Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 5)
                {
                    attacking = true;
                    movecount = 20;

                    attackd.x = turok.X - X;
                    attackd.y = turok.Y - Y;

                    count = 0;

                    attackd.Normalize();

                    if ((Y - turok.Y) < -1)
                    {
                        up = true;
                    }
                    else if ((Y - turok.Y) > 1)
                    {
                        up = false;
                    }

                    if (attackd.x > 0)
                    {
                        dir = 1; //right = 1;
                    }
                    else
                    {
                        dir = 0; //left =0;
                    }

                    framenum = 0;
                }
            }
        }

        MoveX(addx);
        MoveY(addy);

        // The hit tint shows for the ticks after a hit: hittime 5 gives four red ticks, then the
        // sprite returns to drawcolor. Camouflage is only applied while no hit tint is running.
        if (hittime > 0)
        {
            hittime -= 1;
            if (hittime > 0)
            {
                drawsr.color = Color.red;
            }
            else
            {
                drawsr.color = drawcolor;
            }
        }
        else if (camo > 0)
        {
            camo -= 1;
            if (camo > 0)
            {
                // Camouflage keeps the base colour but sets alpha to 0.1.
                acolor.a = 0.1f;
                acolor.r = drawcolor.r;
                acolor.g = drawcolor.g;
                acolor.b = drawcolor.b;
                drawsr.color = acolor;
            }
            else
            {
                drawsr.color = drawcolor;
            }
        }

        if (dir == 1)
        {
            drawsr.flipX = true;
        }
        else
        {
            drawsr.flipX = false;
        }

        // The corpse plays the back or front death clip. The front clip mirrors opposite to the
        // other clips, so dir 0 sets flipX on.
        if (dead && !runawaycaveman)
        {
            if (up)
            {   
                  drawa.Play("cavemandeathback", 0, framenum / 8f);
            }
            else
            {
                if (dir == 0)
                {
                        drawsr.flipX = true;
                }
                else
                {
                        drawsr.flipX = false;
                }

                drawa.Play("cavemandeath", 0, framenum / 8f);
            }

            // A dead caveman sorts 9 below its own body order, below other characters at the same
            // y but still above its shadow.
            drawsr.sortingOrder = sr.sortingOrder - 9;
        }
        else
        {
            drawsr.sortingOrder = sr.sortingOrder;

            // Clip selection follows the same priority as the chain above. Divisors match each
            // clip's frame count: 16 for attack, 6 for stand, hit and dodge, 5 for walk.
            if (pause)
            {
                if (runawaycaveman)
                {
                    if (up)
                    {
                        drawa.Play("cavemanattackback", 0, framenum / 16);
                    }
                    else
                    {
                        drawa.Play("cavemanattack", 0, framenum / 16);
                    }
                }
                else
                {
                    if (up)
                    {
                        drawa.Play("cavemanstandback", 0, framenum / 6);
                    }
                    else
                    {
                        drawa.Play("cavemanstand", 0, framenum / 6);
                    }
                }
            }
            else if (stunned)
            {
                if (up)
                {
                    drawa.Play("cavemanhitback", 0, framenum / 6);
                }
                else
                {
                    if (dir == 0)
                    {
                        drawsr.flipX = true;
                    }
                    else
                    {
                        drawsr.flipX = false;
                    }

                    drawa.Play("cavemanhit", 0, framenum / 6);
                }
            }
            else if (attacking)
            {
                if (up)
                {
                    drawa.Play("cavemanattackback", 0, framenum / 16);
                }
                else
                {
                    drawa.Play("cavemanattack", 0, framenum / 16);
                }
        
            }
            else if (jumpaway || jumpawayland)
            {
                if (up)
                {
                    drawa.Play("cavemandodgeback", 0, framenum / 6);
                }
                else
                {
                    drawa.Play("cavemandodge", 0, framenum / 6);
                }
            }
            else
            {
                if (up)
                {
                    drawa.Play("cavemanwalkback", 0, framenum / 5);
                }
                else
                {
                    drawa.Play("cavemanwalk", 0, framenum / 5);
                }
            }
        }

        shadesr.sortingOrder = sr.sortingOrder - 10;
    }

    /// <summary>
    /// Eight-direction loop that keeps the caveman 4 to 6 Manhattan units from Turok and attacks in
    /// short bursts. It plays the caveman clip, whose frames hold eight facing poses followed by
    /// three attack frames per direction.
    /// </summary>
    void RunMode()
    {
        float addx = 0;
        float addy = 0;

        pup = false;
        pdown = false;
        pleft = false;
        pright = false;

        if (attacking)
        { 
            count += 1;
            // Because && binds tighter than ||, attackframe 0 lasts 41 ticks and frames 1 and 2
            // last 8 each; the attack ends when the frame reaches 3.
            if (attackframe != 0 && count > 7 || count > 40)
            {
                count = 0;
                attackframe += 1;
                if (attackframe >= 3)
                {
                    attackframe = 0;
                    attacking = false;
                }
            }
        }
        else if (Mathf.Abs(nextpos.x - X) + Mathf.Abs(nextpos.y - Y) < 1)
        {
            float distance = Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y);

            // Outside the 4-6 band, a new spot is picked 5 units from Turok. It reuses the
            // direction last left in tempv, jittered by up to 0.12 per axis.
            if (distance < 4 || distance > 6)
            {
                tempv.Normalize();

                tempv.x += UnityEngine.Random.Range(-6, 6) * 0.02f;
                tempv.y += UnityEngine.Random.Range(-6, 6) * 0.02f;

                tempv.Normalize();

                nextpos.x = turok.X + (tempv.x * 5);
                nextpos.y = turok.Y + (tempv.y * 5);

            }
            else
            {
                // Inside the band, a new spot is chosen every 100 ticks with a larger jitter of up
                // to 0.3 per axis.
                movecount -= 1;
                if (movecount <= 0)
                {
                    movecount = 100;
                    tempv.Normalize();

                    tempv.x += UnityEngine.Random.Range(-6, 6) * 0.05f;
                    tempv.y += UnityEngine.Random.Range(-6, 6) * 0.05f;

                    tempv.Normalize();

                    nextpos.x = turok.X + (tempv.x * 5);
                    nextpos.y = turok.Y + (tempv.y * 5);

                }
            }
        }
        else
        {


            float movex = nextpos.x - X;
            float movey = nextpos.y - Y;

            tempv.x = movex;
            tempv.y = movey;

            tempv.Normalize();

            addx = tempv.x * movespeed;
            addy = tempv.y * movespeed;


            // xper and yper are the shares of the step on each axis, so xper = |addx| / (|addx| +
            // |addy|). If addx is 0, the float division gives infinity and xper becomes 0.
            float xper = 1 / (((Mathf.Abs(addx) + Mathf.Abs(addy)) / Mathf.Abs(addx)));
            float yper = 1 / (((Mathf.Abs(addx) + Mathf.Abs(addy)) / Mathf.Abs(addy)));

            // Hysteresis: a horizontal facing (3 or 7) is kept while xper exceeds 0.75, but only
            // entered above 0.85. Vertical facings (1 or 5) work the same way, and anything else
            // becomes a diagonal: 0 for +x -y, 6 for +x +y, 2 for -x -y, 4 for -x +y.
            if ((dir == 7 || dir == 3) && xper > 0.75 || (dir != 7 && dir != 3 && xper > 0.85))
            {
                if (addx > 0)
                {
                    dir = 7;
                }
                else
                {
                    dir = 3;
                }
            }
            else if ((dir == 5 || dir == 1) && yper > 0.75 || (dir != 5 && dir != 1 && yper > 0.85))
            {
                if (addy > 0)
                {
                    dir = 5;
                }
                else
                {
                    dir = 1;
                }
            }
            else if (addx > 0 && addy < 0)
            {
                dir = 0;
            }
            else if (addx > 0 && addy > 0)
            {
                dir = 6;
            }
            else if (addx < 0 && addy < 0)
            {
                dir = 2;
            }
            else if (addx < 0 && addy > 0)
            {
                dir = 4;
            }

        }

        if (attacking)
        {

            // Frame layout: 0-7 are walk poses, and attack frames start at 8 with three per
            // direction. For example, dir 6 with attackframe 2 gives 28, played at 28 / 40 +
            // 0.001.
            framenum = 8 + dir * 3 + attackframe;
        }
        else
        {
            framenum = dir;
        }

        MoveX(addx);
        MoveY(addy);

        drawa.Play("caveman", 0, framenum / 40 + 0.001f);
        drawsr.sortingOrder = sr.sortingOrder;

        shadesr.sortingOrder = sr.sortingOrder - 10;
    }

    /// <summary>
    /// Scripted loop driven by the public methods. Attack, AttackOpposite and TutorialAttack start
    /// strikes, JumpBack starts a glide, Fall drops the caveman, and SetNextPos sets a walk target;
    /// on arrival it simply stands.
    /// </summary>
    void CommandMode()
    {
        float addx = 0;
        float addy = 0;
        movespeed = 0.05f;
      
        if (attacking)
        {

            if (attackframe < 4)
            {
                count += 1;
                if (count > 5)
                {
                    count = 0;
                    attackframe += 1;
                }
            }
            else if (attackframe < 6)
            {
                count += 1;
                if (count > 4)
                {
                    count = 0;
                    attackframe += 1;

                    if (attackframe == 6)
                    {
                        attacktrigger.turokhit = false;

                        attacktrigger.Setpos(X, Y);
                    }

                    // attackd is used as stored, normalized by whichever public method started the
                    // attack.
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
                        dir = 1; //right = 1;
                    }
                    else
                    {
                        dir = 0; //left =0;
                    }
                }
            }
            else if (attackframe == 6)
            {
                attacktrigger.Setpos(X, Y);

                movecount -= 1;

                if (attacktrigger.turokhit)
                {
                    movecount = 0;
                }

                if (movecount <= 0)
                {
                    attackframe += 1;
                    // The strike spawns a new DinoAttack offset 0.8 in x and 0.3 in y along the
                    // facing diagonal.
                    DinoAttack a = Instantiate(attackprefab);
                    if (up)
                    {
                        if (dir == 0)
                        {
                            a.SetPos(X - 0.8f, Y + 0.8f * yratio, 0);
                        }
                        else
                        {
                            a.SetPos(X + 0.8f, Y + 0.8f * yratio, 0);
                        }
                    }
                    else
                    {
                        if (dir == 1)
                        {
                            a.SetPos(X + 0.8f, Y - 0.8f * yratio, 0);
                        }
                        else
                        {
                            a.SetPos(X - 0.8f, Y - 0.8f * yratio, 0);
                        }
                    }
                }
                else
                {


                    addx = attackd.x * 0.25f;
                    addy = attackd.y * 0.25f;
                }

            }
            else if (attackframe < 15)
            {
                count += 1;
                if (count > 4)
                {
                    count = 0;
                    attackframe += 1;
                    if (attackframe >= 15)
                    {
                        attacking = false;
                        attackframe = 0;
                        nextpos.x = X;
                        nextpos.y = Y;
                    }
                }
            }
            else
            {
                attackframe = 0;
                attacking = false;
                nextpos.x = X;
                nextpos.y = Y;
            }

            if (attacking)
            {

                if (up)
                {
                    framenum = 10 + attackframe + 25;
                }
                else
                {
                    framenum = 10 + attackframe;
                }
            }
            else
            {
                if (up)
                {
                    framenum = 27;
                }
                else
                {
                    framenum = 2;
                }
            }
        }
        else if (jumpaway)
        {
            if (up)
            {
                framenum = 26;
            }
            else
            {
                framenum = 1;
            }

            movecount -= 1;

            if (movecount <= 0)
            {
                jumpaway = false;
                if (up)
                {
                    framenum = 25;
                }
                else
                {
                    framenum = 0;
                }
                nextpos.x = X;
                nextpos.y = Y;
            }
            else
            {
                addx = attackd.x * 0.13f;
                addy = attackd.y * 0.13f;
            }
        }
        else if (falling)
        {
            // The fall lasts 5 ticks at 0.3 units down per tick, 1.5 units in all, on frame 11.
            // Then onground holds frame 12.
            falltime += 1;

            if (falltime < 6)
            {
                addx = 0;
                addy = -0.3f;
                framenum = 11;
            }
            else
            {
                falling = false;
                onground = true;
            }
        }
        else if (onground)
        {
            framenum = 12;
        }
        else if (Mathf.Abs(nextpos.x - X) + Mathf.Abs(nextpos.y - Y) < 1)
        {

        }
        else
        {


            float movex = nextpos.x - X;
            float movey = nextpos.y - Y;

            tempv.x = movex;
            tempv.y = movey;

            tempv.Normalize();

            addx = tempv.x * movespeed;
            addy = tempv.y * movespeed;

            if ((Y - turok.Y) < -1)
            {
                up = true;
            }
            else if ((Y - turok.Y) > 1)
            {
                up = false;
            }

            if ((X - turok.X) < -1)
            {
                dir = 1;
            }
            else if ((X - turok.X) > 1)
            {
                dir = 0;
            }

            if (up)
            {
                if (framenum < 27)
                {
                    framenum = 27;
                }
                count += 1;
                if (count > 4)
                {
                    count = 0;
                    framenum += 1;
                    if (framenum > 34)
                    {
                        framenum = 27;
                    }
                }
            }
            else
            {
                if (framenum < 2)
                {
                    framenum = 2;
                }
                count += 1;
                if (count > 4)
                {
                    count = 0;
                    framenum += 1;
                    if (framenum > 9)
                    {
                        framenum = 2;
                    }
                }
            }
        }

        MoveX(addx);
        MoveY(addy);

        

        if (hittime > 0)
        {
            if (20 % hittime > 10)
            {
                drawsr.color = Color.red;
            }
            else
            {
                drawsr.color = Color.white;
            }
            hittime -= 1;
        }


        // A dead caveman plays cavemandeath with divisor 14; everything else uses cavemanbattle.
        if (dead)
        {
            drawa.Play("cavemandeath", 0, framenum / 14 + 0.001f);
        }
        else
        {
            drawa.Play("cavemanbattle", 0, framenum / 50 + 0.001f);
        }
        drawsr.sortingOrder = sr.sortingOrder;

        if (dir == 1)
        {
            drawsr.flipX = true;
        }
        else
        {
            drawsr.flipX = false;
        }

        shadesr.sortingOrder = sr.sortingOrder - 10;
    }

    /// <summary>
    /// Runs the current mode's routine once per physics tick unless this caveman or the whole game
    /// is paused. Unknown mode strings fall through the switch and do nothing.
    /// </summary>
    void FixedUpdate()
    {
        if (!paused && !Global.gamepaused)
        {
            switch (mode)
            {
                case "groupmode":
                    {
                        GroupMode();
                        break;
                    }
                case "battlemode":
                    {
                        BattleMode();
                        break;
                    }
                case "command":
                    {
                        CommandMode();
                        break;
                    }
                
                case "newbattle":
                    {
                        NewBattleMode();
                        break;
                    }
                case "null":
                    {
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Sets the base tint and applies it at once. Later hit and camouflage effects in NewBattleMode
    /// return to this colour.
    /// </summary>
    public void SetDrawColor(Color dc)
    {
        drawcolor = dc;
        drawsr.color = drawcolor;
    }

    /// <summary>
    /// Handles Turok's attacks and arrows. Hits count only when not in the idle pause, not airborne
    /// and not dead, and only while hittime is 0, so each hit is followed by a short window where
    /// further hits are ignored.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (!pause)
        {
            if (jumpheight <= 0)
            {
                if (!dead)
                {
                    if (collision.gameObject.tag == "TurokAttack")
                    {
                        TurokAttack a = collision.gameObject.GetComponent<TurokAttack>();
                        if (!a.hit)
                        {

                            if (hittime <= 0)
                            {
                                // The slash effect appears one unit above the caveman and sorts in
                                // front of it. Turok is told of the hit with the same charge that
                                // is taken from hp.
                                fxpool.Slashfx(a.charge, X, Y + 1, sr.sortingOrder + 1);

                                turok.HitEnemy(a.charge);
                                hittime = 5;

                                stunned = true;
                                stuntime = 20;
                                stunframe = 0;
                                stuncount = 0;
                                turok.shakecamera = 5;

                                hp -= a.charge;

                                turok.shakecamera = 5;

                                if (hp <= 0)
                                {
                                    hp = 0;
                                    dead = true;

                                    Global.PlaySound(source, sounds[3], 0.4f);

                                    // On death the collider becomes a trigger so it stops blocking
                                    // movement. Unless this is the runaway variant, the tag is
                                    // removed and the body faces according to the attack
                                    // direction.
                                    GetComponent<BoxCollider2D>().isTrigger = true;

                                    if (!runawaycaveman)
                                    {
                                        this.gameObject.tag = "Untagged";

                                        // Attack direction index to facing: 4-6 set up false, 0-2
                                        // set up true, and 3 and 7 keep it. 0, 6 and 7 set dir 0,
                                        // 2-4 set dir 1, and 1 and 5 keep it.
                                        int attackdir = a.dir;

                                        if (attackdir >= 4 && attackdir <= 6)
                                        {
                                            up = false;
                                        }
                                        else if (attackdir >= 0 && attackdir <= 2)
                                        {
                                            up = true;
                                        }

                                        if (attackdir == 0 || attackdir > 5)
                                        {
                                            dir = 0;
                                        }
                                        else if (attackdir >= 2 && attackdir <= 4)
                                        {
                                            dir = 1;
                                        }
                                    }

                                }
                                else
                                {
                                    Global.PlaySound(source, sounds[4], 0.4f);

                                    int attackdir = a.dir;

                                    if (attackdir >= 4 && attackdir <= 6)
                                    {
                                        up = false;
                                    }
                                    else if (attackdir >= 0 && attackdir <= 2)
                                    {
                                        up = true;
                                    }

                                    if (attackdir == 0 || attackdir > 5)
                                    {
                                        dir = 0;
                                    }
                                    else if (attackdir >= 2 && attackdir <= 4)
                                    {
                                        dir = 1;
                                    }

                                    // Knockback direction per index: 0 is (0.5, -0.5), 1 straight
                                    // down, 2 (-0.5, -0.5), 3 left, 4 (-0.5, 0.5), 5 up, 6 (0.5,
                                    // 0.5), 7 right. Diagonals therefore move slower than straight
                                    // pushes.
                                    if (attackdir == 0)
                                    {
                                        hitv.x = 0.5f;
                                        hitv.y = -0.5f;
                                    }
                                    else if (attackdir == 1)
                                    {
                                        hitv.x = 0;
                                        hitv.y = -1;
                                    }
                                    else if (attackdir == 2)
                                    {
                                        hitv.x = -0.5f;
                                        hitv.y = -0.5f;
                                    }
                                    else if (attackdir == 3)
                                    {
                                        hitv.x = -1;
                                        hitv.y = 0;
                                    }
                                    else if (attackdir == 4)
                                    {
                                        hitv.x = -0.5f;
                                        hitv.y = 0.5f;
                                    }
                                    else if (attackdir == 5)
                                    {
                                        hitv.x = 0;
                                        hitv.y = 1;
                                    }
                                    else if (attackdir == 6)
                                    {
                                        hitv.x = 0.5f;
                                        hitv.y = 0.5f;
                                    }
                                    else if (attackdir == 7)
                                    {
                                        hitv.x = 1;
                                        hitv.y = 0;
                                    }

                                    hitvel = hitspeed;
                                }
                            }

                        }
                    }
                    else if (collision.gameObject.tag == "Arrow")
                    {
                        // Marks the arrow as spent before checking hittime, so an arrow that
                        // arrives during the post-hit window is still consumed without doing
                        // damage. Its stun lasts 15 ticks.
                        Arrow a = collision.gameObject.GetComponent<Arrow>();
                        if (!a.hit)
                        {
                            a.hit = true;
                            a.hitenemy = true;
                            a.destroy = true;
                            if (hittime <= 0)
                            {
                                stunned = true;
                                stuntime = 15;
                                stunframe = 0;
                                stuncount = 0;

                                hp -= a.strength;
                                hittime = 5;

                                if (hp <= 0)
                                {
                                    hp = 0;
                                    dead = true;

                                    if (!runawaycaveman)
                                    {
                                        this.gameObject.tag = "Untagged";

                                        int attackdirection = a.direction;

                                        if (attackdirection >= 4 && attackdirection <= 6)
                                        {
                                            up = false;
                                        }
                                        else if (attackdirection >= 0 && attackdirection <= 2)
                                        {
                                            up = true;
                                        }

                                        if (attackdirection == 0 || attackdirection > 5)
                                        {
                                            dir = 0;
                                        }
                                        else if (attackdirection >= 2 && attackdirection <= 4)
                                        {
                                            dir = 1;
                                        }
                                    }
                                    // Unlike the TurokAttack branch, death by arrow plays no
                                    // sound.
                                    GetComponent<BoxCollider2D>().isTrigger = true;
                                }
                                else
                                {
                                    int attackdirection = a.direction;

                                    if (attackdirection >= 4 && attackdirection <= 6)
                                    {
                                        up = false;
                                    }
                                    else if (attackdirection >= 0 && attackdirection <= 2)
                                    {
                                        up = true;
                                    }

                                    if (attackdirection == 0 || attackdirection > 5)
                                    {
                                        dir = 0;
                                    }
                                    else if (attackdirection >= 2 && attackdirection <= 4)
                                    {
                                        dir = 1;
                                    }

                                    if (attackdirection == 0)
                                    {
                                        hitv.x = 0.5f;
                                        hitv.y = -0.5f;
                                    }
                                    else if (attackdirection == 1)
                                    {
                                        hitv.x = 0;
                                        hitv.y = -1;
                                    }
                                    else if (attackdirection == 2)
                                    {
                                        hitv.x = -0.5f;
                                        hitv.y = -0.5f;
                                    }
                                    else if (attackdirection == 3)
                                    {
                                        hitv.x = -1;
                                        hitv.y = 0;
                                    }
                                    else if (attackdirection == 4)
                                    {
                                        hitv.x = -0.5f;
                                        hitv.y = 0.5f;
                                    }
                                    else if (attackdirection == 5)
                                    {
                                        hitv.x = 0;
                                        hitv.y = 1;
                                    }
                                    else if (attackdirection == 6)
                                    {
                                        hitv.x = 0.5f;
                                        hitv.y = 0.5f;
                                    }
                                    else if (attackdirection == 7)
                                    {
                                        hitv.x = 1;
                                        hitv.y = 0;
                                    }

                                    hitvel = hitspeed;
                                }
                            }
                        }

                    }
                    else if (collision.tag == "Wall" || collision.tag == "Door")
                    {
                        if (walkingintowall <= 0)
                        {
                            walkingintowall = 10;
                        }
                    }
                }

            }

        }
    }

    /// <summary>
    /// Runs regardless of pause or death: Camo areas keep the camouflage counter topped up, and
    /// walls re-arm the wall counter.
    /// </summary>
    void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Camo")
        {
            camo = 10;
        }
        else if (collision.gameObject.tag == "Wall" || collision.gameObject.tag == "Door")
        {
            if (walkingintowall <= 0)
            {
                walkingintowall = 10;
            }
        }
    }

        /// <summary>
        /// Moves only along x and refreshes X. The sorting order and companion objects are updated
        /// by the MoveY call that follows it.
        /// </summary>
        void MoveX(float x)
    {
        tpos.x = form.position.x + x;
        tpos.y = form.position.y;
        tpos.z = form.position.z;

        form.position = tpos;

        X = form.position.x;
    }

    /// <summary>
    /// Moves along y, then recomputes the sorting order and places the shadow at the body and the
    /// draw object jumpheight above it. This makes it the step that syncs all visible parts.
    /// </summary>
    void MoveY(float y)
    {
        tpos.x = form.position.x;
        tpos.y = form.position.y + y;
        tpos.z = form.position.z;

        form.position = tpos;

        sr.sortingOrder = (int)(form.position.y * -60);

        Y = form.position.y;

        shade.transform.position = form.position;

        tpos.x = form.position.x;
        tpos.y = form.position.y + jumpheight;
        tpos.z = form.position.z;

        draw.transform.position = tpos;
    }

    /// <summary>
    /// Copies the target without changing any state flag. The routines act on it only when they
    /// reach their walking or arrival branch.
    /// </summary>
    public void SetNextPos(Vector2 pos)
    {
        nextpos.x = pos.x;
        nextpos.y = pos.y;
    }

    /// <summary>
    /// Takes effect on the next FixedUpdate. Flags from the previous routine, such as attacking or
    /// jumpaway, carry over into the new one.
    /// </summary>
    public void SetMode(string mo)
    {
        mode = mo;
    }

    /// <summary>
    /// Re-syncs the cached position, sorting order, shadow and draw object after something else has
    /// moved the transform. It also sets the back-facing pose, frame 28, facing left, but plays no
    /// clip.
    /// </summary>
    public void drawaftermove()
    {
        dir = 0;
        up = true;
        framenum = 28;

        sr.sortingOrder = (int)(form.position.y * -60);

        Y = form.position.y; X = form.position.x;

        shade.transform.position = form.position;

        tpos.x = form.position.x;
        tpos.y = form.position.y + jumpheight;
        tpos.z = form.position.z;

        draw.transform.position = tpos;

        drawsr.sortingOrder = sr.sortingOrder;

        if (dir == 1)
        {
            drawsr.flipX = true;
        }
        else
        {
            drawsr.flipX = false;
        }

        shadesr.sortingOrder = sr.sortingOrder - 10;
    }

    /// <summary>
    /// Same re-sync as drawaftermove, but with a given facing. It sets framenum to 35 or 10 and
    /// plays cavemanstand at framenum / 6.
    /// </summary>
    public void drawaftermovedir(int d, bool isup)
    {
        dir = d;
        up = isup;
        if (up)
        {
            framenum = 35;
        }
        else
        {
            framenum = 10;
        }

        sr.sortingOrder = (int)(form.position.y * -60);

        Y = form.position.y; X = form.position.x;

        shade.transform.position = form.position;

        tpos.x = form.position.x;
        tpos.y = form.position.y + jumpheight;
        tpos.z = form.position.z;

        draw.transform.position = tpos;

        drawa.Play("cavemanstand", 0, framenum / 6f);
        drawsr.sortingOrder = sr.sortingOrder;

        if (dir == 1)
        {
            drawsr.flipX = true;
        }
        else
        {
            drawsr.flipX = false;
        }

        shadesr.sortingOrder = sr.sortingOrder - 10;
    }

    /// <summary>
    /// Starts an attack with attackd pointing from pos toward the caveman, so it faces away from
    /// pos; it returns false on that call. Later calls return true only while the lunge
    /// (attackframe 6) is running, otherwise false.
    /// </summary>
    public bool Attack(Vector2 pos)
    {
        if (!attacking)
        {
            attacking = true;
            movecount = 20;
            attackd.x = X - pos.x;
            attackd.y = Y - pos.y;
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
                dir = 1; //right = 1;
            }
            else
            {
                dir = 0; //left =0;
            }

            if (up)
            {
                framenum = 35;
            }
            else
            {
                framenum = 10;
            }

            count = 0;
        }
        else if (attackframe == 6)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same contract as Attack, but attackd points from the caveman toward pos.
    /// </summary>
    public bool AttackOpposite(Vector2 pos)
    {
        if (!attacking)
        {
            attacking = true;
            movecount = 20;
            attackd.x = pos.x - X;
            attackd.y = pos.y - Y;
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
                dir = 1; //right = 1;
            }
            else
            {
                dir = 0; //left =0;
            }

            if (up)
            {
                framenum = 35;
            }
            else
            {
                framenum = 10;
            }

            count = 0;
        }
        else if (attackframe == 6)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Identical in effect to AttackOpposite: it starts an attack toward pos and reports true only
    /// during the lunge.
    /// </summary>
    public bool TutorialAttack(Vector2 pos)
    {
        if (!attacking)
        {
            attacking = true;
            movecount = 20;
            attackd.x = pos.x - X;
            attackd.y = pos.y - Y;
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
                dir = 1; //right = 1;
            }
            else
            {
                dir = 0; //left =0;
            }

            if (up)
            {
                framenum = 35;
            }
            else
            {
                framenum = 10;
            }

            count = 0;
        }
        else if (attackframe == 6)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The first call starts a 5-tick fall in CommandMode and returns false. Calls during the fall
    /// return false, and once onground is set every call returns true.
    /// </summary>
    public bool Fall(int d)
    {
        if (!falling && !onground)
        {
            falling = true;
            falltime = 0;
            dir = d;
            return false;
        }
        else if (onground)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Starts a jump-away along the normalized (1, -1), about (0.707, -0.707). The negative y gives
    /// up = true and the positive x gives dir 0, so the caveman faces back up and left while
    /// gliding down and right.
    /// </summary>
    public void JumpBack()
    {
        jumpaway = true;
        movecount = 20;
        attackd.x = 1;
        attackd.y = -1;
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
            dir = 1; //right = 1;
        }
        else
        {
            dir = 0; //left =0;
        }
    }

    /// <summary>
    /// Stops all per-tick behaviour through FixedUpdate without touching any state, so UnPause
    /// resumes exactly where it stopped.
    /// </summary>
    public void Pause()
    {
        paused = true;
    }

    public void UnPause()
    {
        paused = false;
    }

    /// <summary>
    /// Sends the caveman to pos at 0.08 per tick and makes its collider a trigger so it passes
    /// through other bodies. GroupMode, BattleMode and CommandMode reset movespeed to 0.05 on their
    /// next tick.
    /// </summary>
    public void Run(Vector2 pos)
    {
        movespeed = 0.08f;
        GetComponent<BoxCollider2D>().isTrigger = true;
        nextpos.x = pos.x;
        nextpos.y = pos.y;
    }

    /// <summary>
    /// Destroys the objects Awake instantiated, since they are separate scene objects and are not
    /// removed with this one. The null checks skip any that were already destroyed.
    /// </summary>
    void OnDestroy()
    {
        Destroy(shade);
        Destroy(draw);
        for (int num = 0; num < triggers.Count; num++)
        {
            if (triggers[num] != null)
            {
                Destroy(triggers[num].gameObject);
            }
        }

        if (attacktrigger != null)
        {
            Destroy(attacktrigger.gameObject);
        }
        if (attackfx != null)
        {
            Destroy(attackfx.gameObject);
        }
        if (attackfx2 != null)
        {
            Destroy(attackfx2.gameObject);
        }
        if (attackfx3 != null)
        {
            Destroy(attackfx3.gameObject);
        }

        if (jumpfx1 != null)
        {
            Destroy(jumpfx1.gameObject);
        }
        if (jumpfx2 != null)
        {
            Destroy(jumpfx2.gameObject);
        }

        if (dinoattack != null)
        {
            Destroy(dinoattack.gameObject);
        }
    }

    /// <summary>
    /// Ends a GroupMode jump and sets the attack heading for directions 0-3: 0 gives (0.625,
    /// -0.375), 1 (-0.625, -0.375), 2 (-0.625, 0.375), 3 (0.625, 0.375). Other values leave attackd
    /// unchanged. GroupMode normalizes it during the wind-up.
    /// </summary>
    public void SetAttackDir(int attackdirection)
    {
        jumping = false;

        if (attackdirection == 0)
        {
            attackd.x = 1 * xratio;
            attackd.y = -1 * yratio;
        }
        else if (attackdirection == 1)
        {
            attackd.x = -1 * xratio;
            attackd.y = -1 * yratio;
        }
        else if (attackdirection == 2)
        {
            attackd.x = -1 * xratio;
            attackd.y = 1 * yratio;
        }
        else if (attackdirection == 3)
        {
            attackd.x = 1 * xratio;
            attackd.y = 1 * yratio;
        }
    }

    /// <summary>
    /// Clears any stun and starts a GroupMode jump to pos. halfway is half the Manhattan distance,
    /// e.g. a target 3 right and 1 up gives 2.
    /// </summary>
    public void JumpTo(Vector2 pos)
    {
        stunned = false;
        stuntime = 0;

        halfway = Mathf.Abs(X - pos.x) + Mathf.Abs(Y - pos.y);
        halfway = halfway / 2;

        nextpos.x = pos.x;
        nextpos.y = pos.y;

        jumping = true;
    }

    /// <summary>
    /// Resets to the idle standing state at (x, y): pause on, alive, solid collider, facing right
    /// and front. It places the shadow and draw object at once, but leaves the cached X unchanged
    /// until the next MoveX.
    /// </summary>
    public void SetStand(float x, float y)
    {
        pause = true;
       
        dead = false;

        framenum = 0;
        GetComponent<BoxCollider2D>().isTrigger = false;

        dir = 1;
        up = false;

        tpos.x = x;
        tpos.y = y;
        tpos.z = form.position.z;

        form.position = tpos;

        sr.sortingOrder = (int)(form.position.y * -60);

        Y = form.position.y;

        shade.transform.position = form.position;

        tpos.x = form.position.x;
        tpos.y = form.position.y + jumpheight;
        tpos.z = form.position.z;

        draw.transform.position = tpos;
        
   

        drawsr.sortingOrder = sr.sortingOrder;

        if (dir == 1)
        {
            drawsr.flipX = true;
        }
        else
        {
            drawsr.flipX = false;
        }

        shadesr.sortingOrder = sr.sortingOrder - 10;
    }
}
