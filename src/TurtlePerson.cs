/*
 * Drives a water enemy that rises beside the raft, drifts between spots on one of three sides of
 * it, and throws sling rocks at Turok until its hp runs out. Awake creates and hides the companion
 * objects it owns: the turtle it rides, two splashes, a water effect and one rock. OnDestroy
 * destroys them. Each unpaused FixedUpdate runs the surfacing frames first; afterwards it runs
 * movement, the throw timer and exactly one of Dead, Hit, Attacking or Idle, then Draw shows the
 * matching frame. Hits arrive through OnTriggerEnter2D, which lowers hp and, at zero, starts the
 * knockback and dive sequence.
 */
using System.Collections.Generic;
using UnityEngine;

public class TurtlePerson : MonoBehaviour
{
    protected Transform form;
    protected Animator anim;
    protected SpriteRenderer sr;

    public Turtle turtleprefab;
    private Turtle turtle;
    private SpriteRenderer turtlesr;
    private Animator turtleanim;

    protected int attackframe = 1;
    protected int attackcount;
    protected int attackwait;
    /// <summary>
    /// Lower bound of the random delay between throws, overridden by Difficulty.
    /// </summary>
    protected int attackwaittime = 160;
    protected int hp = 5;

    private bool firstspot = true;
    protected bool nextorbit;

    /// <summary>
    /// Ticks left to reach nextpos before Movement treats the spot as reached. It is reset to 250
    /// whenever a new spot is picked and zeroed by a bump with another enemy.
    /// </summary>
    private int newpostime = 250;
    private Vector2 nextpos;

    private int surfacecount;
    private int surfaceframe = 1;
    /// <summary>
    /// True while the rising animation plays; hits are ignored and nothing else updates until it
    /// clears.
    /// </summary>
    private bool surface = true;

    protected Turok turok;
    private Raft raft;
    /// <summary>
    /// Side of the raft this enemy works from: 0, 1 or 2, chosen in Awake or passed to SetPos. It
    /// selects both the target spots and the throw clip.
    /// </summary>
    private int raftside;

    protected float X;
    protected float Y;
    /// <summary>
    /// Vertical scale applied to y offsets and speeds, so diagonal paths keep a 1 to 0.625 slope.
    /// </summary>
    protected float yratio = 0.625f;
    protected float movex;
    protected float movey;
    protected float circlespeed = 0.05f;
    private float turtleframe = 1;

    protected float framenum;
    protected float numframes = 34;

    protected string animationstring = "turtlepeoplenew";

    private bool attacking;

    private int divecount;
    private int diveframe = 1;

    /// <summary>
    /// Ticks spent at a reached spot; after 51 a new spot is chosen.
    /// </summary>
    private int waittime;

    /// <summary>
    /// Set when hp drops to zero. It runs the knockback death frames, after which dead takes over
    /// for the dive.
    /// </summary>
    private bool hit;
    private int hitcount;
    private int hitframe;
    private bool dead;
    private int idlecount;
    private int idleframe = 1;

    private bool stopmove;

    public bool stop;

    /// <summary>
    /// Direction index of the last blow, taken from the attack's dir or the arrow's direction; only
    /// Hit's knockback reads it.
    /// </summary>
    private int hitdir;

    /// <summary>
    /// Ticks of damage tint left after a non-lethal hit.
    /// </summary>
    private int hittime;

    private float hitspeed = 0.06f;

    public fx splashback;
    public fx splashfront;
    private fx splashf;
    private fx splashb;

    public AudioClip[] sounds;
    private AudioSource source;

    private FXPOOL fxpool;

    private Color visible;
    private Color invisible;

    public RuntimeAnimatorController[] animations;

    public GameObject turtlewatereffectprefab;
    private GameObject turtlewatereffect;


    public Slingrock rockprefab;
    private Slingrock slingrock;

    public bool talking;

    private int turtlecount;
    private bool poisoned;

    Animator turtlea;


    Vector3 tpos;
    Vector2 tempv;

    protected Vector3 TPos(float x, float y, float z)
    {

        tpos.x = x;
        tpos.y = y;
        tpos.z = z;

        return tpos;

    }

    protected Vector2 TempV(float x, float y)
    {

        tempv.x = x;
        tempv.y = y;
        return tempv;

    }


    /// <summary>
    /// Levels 1 to 3 set throw delay, swim speed and hp; any other level keeps the field defaults
    /// of 160, 0.05 and 5. Difficulty is called last in Awake, so attackwait = 30 replaces the
    /// random 50 to 119 chosen there. The first throw therefore comes 30 counted ticks after the
    /// first spot is reached.
    /// </summary>
    void Difficulty()
    {

        if (Global.difficultylevel == 1)
        {

            attackwaittime = 200;
            circlespeed = 0.04f;
            hp = 3;

        }
        else if (Global.difficultylevel == 2)
        {

            attackwaittime = 160;
            circlespeed = 0.06f;
            hp = 3;

        }
        else if (Global.difficultylevel == 3)
        {

            attackwaittime = 60;
            circlespeed = 0.08f;
            hp = 3;

        }

        attackwait = 30;


    }




    // Use this for initialization
    void Awake()
    {

        visible = Color.white;
        invisible = Global.invisible;

        fxpool = FindObjectOfType<FXPOOL>();

        source = GetComponent<AudioSource>();

        form = transform;

        sr = GetComponent<SpriteRenderer>();

        X = form.position.x;
        Y = form.position.y;

        

        turtle = Instantiate(turtleprefab);
        turtlesr = turtle.GetComponent<SpriteRenderer>();
        turtlesr.color = invisible;

        turtlea = turtle.GetComponent<Animator>();

        // Smaller y gives a larger order, so figures lower on screen draw in front: y = 2 gives
        // -120, y = -1 gives 60.
        sr.sortingOrder = (int)(form.position.y * -60);

        anim = GetComponent<Animator>();
        // Animation time is set by hand through Play with a normalized time, so the Animator must
        // not advance on its own.
        anim.speed = 0;

        turok = FindObjectOfType<Turok>();
        raft = FindObjectOfType<Raft>();


        nextpos.x = X;
        nextpos.y = Y;

        // Random.Range with ints excludes the upper bound, giving side 0, 1 or 2.
        raftside = Random.Range(0, 3);

        if(raftside == 0)
        {
            // Opening target for the chosen side, swum to once surfacing ends.
            nextpos.x = raft.X + 1;
            nextpos.y = raft.Y + 10 * yratio;
        }
        else if(raftside == 1)
        {

            nextpos.x = raft.X - 9;
            nextpos.y = raft.Y + 4 * yratio;

        }
        else if(raftside == 2)
        {

            nextpos.x = raft.X + 1;
            nextpos.y = raft.Y - 9 * yratio;

        }

        attackwait = Random.Range(50, 120);


        splashf = Instantiate(splashfront);
        splashf.gameObject.SetActive(false);

        splashb = Instantiate(splashback);
        splashb.gameObject.SetActive(false);

        turtlewatereffect = Instantiate(turtlewatereffectprefab);
        turtlewatereffect.gameObject.SetActive(false);
        turtleanim = turtlewatereffect.GetComponent<Animator>();
        turtleanim.speed = 0;

        slingrock = Instantiate(rockprefab);
        // The rock is created once and reused; Remove keeps it out of play until Attacking calls
        // Add.
        slingrock.Remove();

        Difficulty();

    }


    void OnDestroy()
    {
        // The turtle, splashes, water effect and rock are separate scene objects, so they are
        // destroyed here along with this enemy.
        if (turtle != null)
        {
            Destroy(turtle.gameObject);
        }

        if (splashf != null)
        {
            Destroy(splashf.gameObject);
        }

        if (splashb != null)
        {
            Destroy(splashb.gameObject);
        }

        if (turtlewatereffect != null) {

            Destroy(turtlewatereffect.gameObject);

        }

        if (slingrock != null)
        {
            Destroy(slingrock.gameObject);
        }



    }

    void Nextpos()
    {

        if (!stop)
        {

            if (raftside == 0)
            {
                // Values 91 to 99 pass, so about 9 picks in 100 use the nearer line with r from 0
                // to 4. The rest use the outer line with r from 0 to 7.
                if (Random.Range(0, 100) > 90)
                {

                    int r = Random.Range(0, 5);
                    nextpos.x = raft.X + 1;
                    nextpos.y = raft.Y + 4.5f * yratio;

                    
                    nextpos.x += r;
                    nextpos.y -= r * yratio;

                }
                else
                {
                    int r = Random.Range(0, 8);
                    nextpos.x = raft.X + 1;
                    nextpos.y = raft.Y + 6 * yratio;

                    // Each step of r moves right by 1 and down by 0.625, so spots lie on a
                    // diagonal. With the raft at (0, 0) and r = 3 this gives (4, 1.875).
                    nextpos.x += r;
                    nextpos.y -= r * yratio;

                }

            }
            else if (raftside == 1)
            {

                if (Random.Range(0, 100) > 90)
                {

                    int r = Random.Range(0, 5);
                    nextpos.x = raft.X - 6;
                    nextpos.y = raft.Y + 0.6f * yratio;

                    nextpos.x += r;
                    // On this side the line rises as it goes right, so each step of r adds 1 to x
                    // and 0.625 to y.
                    nextpos.y += r * yratio;

                }
                else
                {
                    int r = Random.Range(0, 8);
                    nextpos.x = raft.X - 9;
                    nextpos.y = raft.Y + 2 * yratio;

                    nextpos.x += r;
                    nextpos.y += r * yratio;

                }


            }
            else if (raftside == 2)
            {

                if (Random.Range(0, 100) > 90)
                {

                    int r = Random.Range(0, 5);
                    nextpos.x = raft.X + 0.2f;
                    nextpos.y = raft.Y - 5.2f * yratio;

                    nextpos.x += r;
                    nextpos.y += r * yratio;

                }
                else
                {
                    int r = Random.Range(0, 8);
                    nextpos.x = raft.X + 1;
                    nextpos.y = raft.Y - 9 * yratio;

                    nextpos.x += r;
                    nextpos.y += r * yratio;

                }

            }

        }
        else
        {

            // When stopped, one last target 10 to the right and 6.25 up is set. stopmove latches
            // so later calls leave it unchanged.
            if (!stopmove)
            {

                nextpos.x = X + 10;
                nextpos.y = Y + 10 * yratio;

                stopmove = true;

            }

        }

    }

    /// <summary>
    /// Advances the rising frame every fourth tick, from 1 to 13, and plays the surfacing sound on
    /// frame 3. When the frame would pass 13 it sticks at 13, ends surfacing and shows the turtle
    /// and its water effect at the turtle's position. The whole rise takes 52 ticks.
    /// </summary>
    protected void Surface()
    {

        surfacecount++;
        if (surfacecount > 3)
        {


            surfacecount = 0;
            surfaceframe++;

            if (surfaceframe == 3)
            {

                Global.PlaySound(source, sounds[0], 0.2f);

            }
            

            if (surfaceframe > 13)
            {

                surfaceframe = 13;
                surface = false;
                turtlesr.color = visible;
                turtlewatereffect.gameObject.SetActive(true);
                turtlewatereffect.transform.position = turtle.transform.position;

            }
        }

    }

    /// <summary>
    /// Steps toward nextpos by at most circlespeed on x and circlespeed times yratio on y, taking
    /// the exact remainder when closer, so it lands without overshoot. For example, with speed 0.06
    /// and 0.03 left on x, movex is 0.03.
    /// </summary>
    protected void Movement()
    {

        //continue on path
        if (Mathf.Abs(X - nextpos.x) + Mathf.Abs(Y - nextpos.y) > 0.5 && newpostime > 0)
        {
            //x
            
            
            if(X < nextpos.x - circlespeed)
            {

                movex = circlespeed;                

            }
            else if (X > nextpos.x + circlespeed)
            {

                movex = -circlespeed;

            }
            else
            {

                movex = nextpos.x - X;

            }

            //y

            if (Y < nextpos.y - circlespeed * yratio)
            {

                movey = circlespeed * yratio;

            }
            else if (Y > nextpos.y + circlespeed * yratio)
            {

                movey = -circlespeed * yratio;

            }
            else
            {

                movey = nextpos.y - Y;

            }


            //if takes too long get new spot
            if (newpostime > 0)
            {
                newpostime--;
            }
            
            
        }
        else
        {
            // Reaching the spot, or running out of newpostime, counts as arrival, and firstspot
            // clears so the throw timer starts. After 51 ticks of waiting a new spot is picked
            // with a fresh 250-tick budget. Meanwhile movex and movey keep the zero that
            // FixedUpdate set.
            firstspot = false;
            
            waittime++;
            if(waittime > 50)
            {
                waittime = 0;
                newpostime = 250;
                Nextpos();
            }
            

        }

        MoveX(movex);
        MoveY(movey);


    }
  

    /// <summary>
    /// Runs once the death frames end, advancing diveframe every fourth tick. Frame 2 plays the
    /// dive sound, frames 3 to 8 show the turtle diving, and passing 8 hides both the turtle and
    /// this enemy.
    /// </summary>
    protected void Dead()
    {

        if (diveframe <= 8)
        {

            divecount++;
            if (divecount > 3)
            {

                divecount = 0;
                diveframe++;

                if (diveframe > 8)
                {

                    
                    turtle.gameObject.SetActive(false);
                    gameObject.SetActive(false);


                }
                else if (diveframe == 2)
                {

                    Global.PlaySound(source, sounds[4], 0.4f);

                }
                else
                {

                    turtle.dive = true;
                    turtlea.Play("blockturtle", 0, diveframe / 11f);

                }

            }

        }

    }

    /// <summary>
    /// Death sequence frames advance every fourth tick up to frame 8 and every fifth tick after, so
    /// going from 0 to 13 takes 57 ticks.
    /// </summary>
    protected void Hit()
    {

        
        hitcount++;
        if ((hitframe < 8 && hitcount > 3) || hitcount > 4 )
        {
            hitcount = 0;
            hitframe++;

            if (hitframe == 8)
            {

                Global.PlaySound(source, sounds[3], 0.4f);
               
            }

            // At frame 13 the body is hidden and dead switches FixedUpdate over to Dead for the
            // dive.
            if (hitframe >= 13)
            {

                sr.color = invisible;
                turtlewatereffect.gameObject.SetActive(false);
                dead = true;

            }


        }

        // Only frames below 8 push the body back, by 0.06 per tick in the blow's direction, with y
        // scaled by yratio on diagonals. Because hit is set, MoveY leaves the turtle where it was.
        if (hitframe < 8)
        {

            if (hitdir == 0)
            {

                movex = hitspeed;
                movey = -hitspeed * yratio;

            }
            else if (hitdir == 1)
            {

                movex = 0;
                movey = -hitspeed;

            }
            else if (hitdir == 2)
            {

                movex = -hitspeed;
                movey = -hitspeed * yratio;

            }
            else if (hitdir == 3)
            {

                movex = -hitspeed;
                movey = 0;

            }
            else if (hitdir == 4)
            {

                movex = -hitspeed;
                movey = hitspeed * yratio;

            }
            else if (hitdir == 5)
            {

                movex = 0;
                movey = hitspeed;

            }
            else if (hitdir == 6)
            {

                movex = hitspeed;
                movey = hitspeed * yratio;

            }
            else
            {

                movex = hitspeed;
                movey = 0;

            }

            MoveX(movex);
            MoveY(movey);

        }



    }

    /// <summary>
    /// Throw frames advance every sixth tick from 1 to 11. Frame 2 plays the throw sound and frame
    /// 8 releases the rock 42 ticks in; attacking ends at frame 11, 60 ticks in.
    /// </summary>
    protected void Attacking()
    {

        attackcount++;
        if (attackcount > 5)
        {

            attackcount = 0;
            attackframe++;

            if (attackframe == 8)
            {

                slingrock.Add();

                Vector2 d;
                d.x = turok.X - X;
                d.y = turok.Y - Y;
                d.Normalize();
                // Random.Range(-3, 4) gives -3 to 3, so each axis of the unit aim shifts by up to
                // 0.12 before it is normalized again. Aim (1, 0) with shifts (0.08, -0.12) becomes
                // about (0.994, -0.110).
                d.x += Random.Range(-3, 4) * 0.04f;
                d.y += Random.Range(-3, 4) * 0.04f;
                d.Normalize();

                slingrock.Direction2(X, Y, d.x, d.y);

            }
            else if (attackframe == 2)
            {

                Global.PlaySound(source, sounds[1], 0.3f);

            }


            if (attackframe >= 11)
            {

                attacking = false;
            }

        }

    }

    /// <summary>
    /// Loops frames 1 to 6, advancing every fourth tick; Draw plays them at idleframe / 7.
    /// </summary>
    protected void Idle()
    {

        idlecount++;
        if (idlecount > 3)
        {

            idlecount = 0;
            idleframe++;

            if (idleframe > 6)
            {

                idleframe = 1;

            }

        }

    }

    private void FixedUpdate()
    {
        if (!Global.gamepaused)
        {

            if (surface)
            {

                Surface();

            }
            else
            {
                // Cleared each tick so that a state which does not set them leaves the enemy
                // still.
                movex = 0;
                movey = 0;

                if (!dead && !hit)
                {

                    Movement();
                }

                if (!firstspot)
                {


                    // The throw delay counts down only after the first spot has been reached and
                    // while neither stop nor talking is set.
                    if (!stop && !talking)
                    {
                        attackwait--;
                    }


                    if (attackwait <= 0)
                    {

                        attacking = true;
                        attackframe = 1;
                        attackcount = 0;
                        // The next delay is attackwaittime to attackwaittime + 99 ticks; on level
                        // 3 that is 60 to 159.
                        attackwait = Random.Range(attackwaittime, attackwaittime + 100);
                    }
                }

                if (!dead)
                {

                    // Water ripple frames cycle 1 to 3, one step every fifth tick, played at
                    // turtleframe / 4.
                    turtlecount++;
                    if(turtlecount > 4)
                    {
                        turtlecount = 0;
                        turtleframe += 1;
                        if(turtleframe > 3)
                        {

                            turtleframe = 1;

                        }
                        
                        turtleanim.Play("turtlewatereffect", 0, turtleframe/4f);

                    }

                }


                if (dead)
                {

                    Dead();

                }
                else
                {

                    if (hit)
                    {

                        Hit();


                    }
                    else
                    {

                        if (attacking)
                        {

                            Attacking();

                        }
                        else
                        {

                            Idle();

                        }


                    }


                }



            }

             // Dead can deactivate the object during this tick, and Draw is skipped then.
             if ((gameObject.activeSelf))
             {

                 Draw();

             }

        }
    }

    /// <summary>
    /// Applies the damage tint, then picks the clip for the current state and seeks it to that
    /// state's frame divided by its frame count.
    /// </summary>
    protected void Draw()
    {
        // A hittime of 5 gives four tinted ticks, cyan after poison and red otherwise. The sprite
        // then turns white again and poisoned clears.
        if(hittime > 0)
        {

            hittime--;
            if(hittime > 0)
            {
                if (poisoned)
                {
                    sr.color = Color.cyan;
                }
                else
                {
                    sr.color = Color.red;
                }
                
            }
            else
            {

                poisoned = false;
                sr.color = Color.white;

            }

        }

        if (surface)
        {

            anim.Play("turtlepeoplesurface", 0, surfaceframe / 14f);


        }
        else
        {

            if (hit)
            {

                anim.Play("turtlepeopledeath", 0, hitframe / 13f);

            }
            else
            {

                if (attacking)
                {

                    // Each raft side has its own throw clip, all sharing the same 11-frame timing.
                    if (raftside == 0)
                    {
                        anim.Play("turtlepeoplethrow", 0, attackframe / 11f);
                    }
                    else if (raftside == 1)
                    {
                        anim.Play("turtlepeoplethrowdown", 0, attackframe / 11f);
                    }
                    else if(raftside == 2)
                    {
                        anim.Play("turtlepeoplethrowup", 0, attackframe / 11f);
                    }

                }
                else
                {

                    anim.Play("turtlepeopleidle", 0, idleframe / 7f);

                }

            }

        }

    }

    /// <summary>
    /// Moves the transform and refreshes the cached X that Movement and the throw aim read.
    /// </summary>
    protected void MoveX(float x)
    {

        form.position = TPos(form.position.x + x, form.position.y, form.position.z);
        X = form.position.x;

    }

    /// <summary>
    /// Besides moving, recomputes draw order from the new y. Unless in the death knockback, it also
    /// carries the turtle and its water effect along, one order behind the rider.
    /// </summary>
    protected void MoveY(float y)
    {

        form.position = TPos(form.position.x, form.position.y + y, form.position.z);
        sr.sortingOrder = (int)(form.position.y * -60);
        Y = form.position.y;

        if (!hit)
        {
            turtle.transform.position = form.position;
            turtle.GetComponent<SpriteRenderer>().sortingOrder = sr.sortingOrder - 1;
            turtlewatereffect.transform.position = turtle.transform.position;
        }


    }

    /// <summary>
    /// Places the enemy directly, replacing the Awake target: it sets the side and picks a spot on
    /// it. It also clears firstspot, so the throw countdown starts without first reaching a spot.
    /// </summary>
    public void SetPos(float x, float y, int rs)
    {

        form.position = TPos(x, y, form.position.z);
        sr.sortingOrder = (int)(form.position.y * -60);
        X = form.position.x;
        Y = form.position.y;

        turtle.transform.position = form.position;
        turtle.GetComponent<SpriteRenderer>().sortingOrder = sr.sortingOrder - 1;

        raftside = rs;

        Nextpos();
        firstspot = false;

        
      
    }

    /// <summary>
    /// A bump with another enemy zeroes newpostime, so Movement treats the current spot as reached
    /// and picks another after the wait.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {

        if(collision.gameObject.tag == "Enemy")
        {

            newpostime = 0;

        }

    }


    private void OnTriggerEnter2D(Collider2D collision)
    {

        // Hits count only after surfacing and while hp is above zero, so blows during the death
        // sequence are ignored.
        if (!surface && hp > 0)
        {

            if (collision.gameObject.tag == "TurokAttack")
            {

                TurokAttack t = collision.gameObject.GetComponent<TurokAttack>();

                // Marking the attack hit stops the same hitbox from counting again on later
                // contacts.
                if (!t.hit)
                {
                    fxpool.Slashfx(t.charge, X, Y + 1, sr.sortingOrder + 1);
                    // Damage equals the attack's charge. With 3 hp, one charge-3 attack drops hp
                    // to 0 and starts the death sequence, while a charge-1 attack only starts the
                    // 5-tick tint.
                    hp -= t.charge;
                    if (hp <= 0)
                    {

                        hit = true;

                    }
                    else
                    {

                        hittime = 5;

                    }

                    Global.PlaySound(source, sounds[2], 0.2f);

                    t.hit = true;
                    turok.HitEnemy(t.charge);

                    // Recorded on every hit, but used only by Hit's knockback once hp is gone.
                    hitdir = t.dir;

                }





            }

            if (collision.gameObject.tag == "Arrow")
            {

                Arrow a = collision.gameObject.GetComponent<Arrow>();

                if (!a.hit)
                {

                    // Arrows deal their strength, may set the cyan tint, and are flagged as spent
                    // and for removal.
                    hp -= a.strength;

                    if (a.poison)
                    {

                        poisoned = true;

                    }

                    if (hp <= 0)
                    {

                        hit = true;

                    }
                    else
                    {

                        hittime = 5;

                    }

                    Global.PlaySound(source, sounds[2], 0.2f);

                    a.hit = true;
                    a.hitenemy = true;
                    // Integer division: strength 3 reports 1 to Turok, strength 1 reports 0.
                    turok.HitEnemy(a.strength / 2);
                    a.destroy = true;

                    hitdir = a.direction;

                }



            }

        }
        



    }


}
