/*
 * Controls a thrown boomerang that flies out from a BoomerangMen thrower, drifts toward Turok,
 * slows to a stop, then speeds back to the thrower, who catches it. The collider object itself is
 * invisible: a separate shadow and a drawn sprite follow it each step, with the drawing lifted by
 * height to fake altitude. Setup launches it and records the thrower that the return leg steers
 * toward. Remove parks it off to the side and deactivates all three objects so that it can be
 * launched again. Difficulty, read in Awake, sets both damage and a speed multiplier.
 */
using System;
using UnityEngine;

public class Boomerang : MonoBehaviour
{
    protected float xvel;
    protected float yvel;
    protected float speed=0.3f;
    protected Transform t;

    /// <summary>
    /// Per-axis scales on the speed and on the slowdown, so x moves at 0.625 and y at 0.375 of the
    /// base, which flattens each diagonal.
    /// </summary>
    protected float xratio = .625f;
    protected float yratio = .375f;

    protected int livetime;

    /// <summary>
    /// Setup stores the throw code here, but each FixedUpdate overwrites it with 0 to 3 from the
    /// velocity signs; that value is passed as knockback direction when hitting.
    /// </summary>
    public int direction;

    public bool destroy;

    public GameObject shadow;
    public GameObject drawer;

    protected GameObject shade;
    protected GameObject draw;
    SpriteRenderer drawsr;

    protected SpriteRenderer sr;

    BoomerangMen boomerangman;

    public bool goback;

    /// <summary>
    /// Speed on the return leg; it starts at 0 in Setup and grows by slowspeed each step.
    /// </summary>
    float vel;

    /// <summary>
    /// Vertical offset of the drawn sprite and hit effects above the collider and shadow.
    /// </summary>
    protected float height=1;

    /// <summary>
    /// Base slowdown per step on the outward leg, before the axis ratio and speedmult are applied.
    /// </summary>
    float slowspeed = .006f;

    int count;

    int framenum = 1;

    /// <summary>
    /// Set when the thrower catches it; Remove is deferred to the end of the step so the sprites
    /// are updated first.
    /// </summary>
    bool remove;

    public fx hitfxprefab;

    AudioSource source;

    public AudioClip sound;

    fx hitfx;
    fx hitfx2;

    /// <summary>
    /// Damage is this times 10; for example, difficulty 2 takes 20 hp.
    /// </summary>
    int attackstrength;

    Turok turok;
    bool hitturok;

    Vector3 tpos;

    SpriteRenderer shadesr;
    Animator drawa;

    FXPOOL fxpool;

    float speedmult = 1;

    /// <summary>
    /// Steps since Setup; walls are ignored for the first 5 so a throw can leave a thrower standing
    /// near a wall.
    /// </summary>
    int flytime;

    /// <summary>
    /// Difficulty levels other than 1 to 3 leave attackstrength at 0 and speedmult at 1.
    /// </summary>
    private void Difficulty()
    {
        if (Global.difficultylevel == 1)
        {
            attackstrength = 1;
            speedmult = .8f;
        }
        else if (Global.difficultylevel == 2)
        {
            attackstrength = 2;
            speedmult = 1;
        }
        else if (Global.difficultylevel == 3)
        {
            attackstrength = 3;
            speedmult = 1.2f;
        }
    }

    private void Awake()
    {
        source = GetComponent<AudioSource>();
        t = transform;
        sr = GetComponent<SpriteRenderer>();
        // The collider's own sprite is hidden; what the player sees is the instantiated drawer and
        // the shadow.
        sr.color = Global.invisible;
        shade = Instantiate(shadow);
        draw = Instantiate(drawer);
        drawsr = draw.GetComponent<SpriteRenderer>();
        shadesr = shade.GetComponent<SpriteRenderer>();
        drawsr = draw.GetComponent<SpriteRenderer>();
        shade.transform.localScale = new Vector3(.5f, .5f, 1);
        drawa = draw.GetComponent<Animator>();
        hitfx = Instantiate(hitfxprefab);
        hitfx.gameObject.SetActive(false);
        hitfx2 = Instantiate(hitfxprefab);
        hitfx2.gameObject.SetActive(false);
        Difficulty();
    }

    void Start()
    {
        turok = FindObjectOfType<Turok>();
        fxpool = FindObjectOfType<FXPOOL>();
    }

    /// <summary>
    /// Adds a fixed 0.05-unit nudge toward Turok each step on top of the velocity. It stops once
    /// the boomerang has touched Turok, even if that touch did no damage.
    /// </summary>
    void GoToTurok()
    {
        if (!hitturok)
        {
            Vector2 vec;
            vec.x = turok.transform.position.x - transform.position.x;
            vec.y = turok.transform.position.y - transform.position.y;
            vec.Normalize();
            float x, y;
            x = vec.x * .05f;
            y = vec.y * .05f;
            tpos.x = t.position.x + x;
            tpos.y = t.position.y+ y;
            tpos.z = t.position.z;
            t.position = tpos;
        }
    }

    void FixedUpdate()
    {
        if (!Global.gamepaused)
        {
            tpos.x = t.position.x + xvel;
            tpos.y = t.position.y + yvel;
            tpos.z = t.position.z;
            t.position = tpos;
            flytime++;
            if (!source.isPlaying)
            {
                Global.PlaySound(source, sound, .06f);
            }
            if (!goback)
            {
                GoToTurok();
                // Slows each axis toward zero by its scaled step and snaps it to zero inside one
                // step, so it never overshoots. At difficulty 2, x starts at 0.1875 and drops
                // 0.00375 per step, while y starts at 0.1125 and drops 0.00225. Both axes reach
                // zero after about 50 steps, which flips goback.
                if (xvel > slowspeed * speedmult * xratio)
                {
                    xvel -= slowspeed * speedmult * xratio;
                }
                else if (xvel < -slowspeed * speedmult * xratio)
                {
                    xvel += slowspeed * speedmult * xratio;
                }
                else
                {
                    xvel = 0;
                }
                if (yvel > slowspeed * speedmult * yratio)
                {
                    yvel -= slowspeed * speedmult * yratio;
                }
                else if (yvel < -slowspeed * speedmult * yratio)
                {
                    yvel += slowspeed * speedmult * yratio;
                }
                else
                {
                    yvel = 0;
                }
                if (xvel == 0 && yvel == 0)
                {
                    goback = true;
                }
            }
            else
            {
                // The return velocity is re-aimed at the thrower every step with magnitude vel.
                // That growth is not scaled by speedmult.
                Vector2 vec;
                vec.x = boomerangman.transform.position.x - transform.position.x;
                vec.y = boomerangman.transform.position.y - transform.position.y;
                vec.Normalize();
                xvel = vec.x * vel;
                yvel = vec.y * vel;
                vel += slowspeed;
                // Caught when the summed x and y distance to the thrower is under 0.5.
                if (Mathf.Abs(transform.position.x - boomerangman.transform.position.x) + Mathf.Abs(transform.position.y - boomerangman.transform.position.y) < .5f)
                {
                    remove = true;
                    boomerangman.rangcatch = true;
                }
            }
            // Chooses a quadrant from the velocity signs: 3 is right and up, 0 is right and not
            // up, 2 is not right and up, and 1 is the rest.
            if (xvel > 0)
            {
                if (yvel > 0)
                {
                    direction = 3;
                }
                else
                {
                    direction = 0;
                }
            }
            else
            {
                if (yvel > 0)
                {
                    direction = 2;
                }
                else
                {
                    direction = 1;
                }
            }
            // Advances the frame every 5 steps, cycling 1 to 4, which plays at normalized times
            // 0.2 to 0.8 of the clip.
            count++;
            if (count > 4)
            {
                count = 0;
                framenum++;
                if (framenum > 4)
                {
                    framenum = 1;
                }
            }
            drawa.Play("boomerang", 0, framenum / 5f);
            // A lower y gives a higher sorting order, so objects nearer the bottom draw in front;
            // the shadow sits 10 orders beneath.
            sr.sortingOrder = (int)(t.position.y * -60);
            tpos.x = t.position.x;
            tpos.y = t.position.y;
            tpos.z = t.position.z;
            shade.transform.position = tpos;
            tpos.y = t.position.y + height;
            draw.transform.position = tpos;
            drawsr.sortingOrder = sr.sortingOrder;
            shadesr.sortingOrder = sr.sortingOrder - 10;
            if (remove)
            {
                remove = false;
                Remove();
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Turok")
        {
            hitturok = true;
            Turok thetur = collision.gameObject.GetComponent<Turok>();
            // Damage lands only when Turok is out of hit cooldown and below 0.3 jump height; a
            // landed hit also sends the boomerang back.
            if (thetur.hittime <= 0 && thetur.Jumpheight() < .3f)
            {
                goback = true;
                thetur.hp -= attackstrength * 10;
                thetur.getHit(direction, .05f);
                hitfx.gameObject.SetActive(true);
                hitfx.Reset();
                hitfx.SetPos(transform.position.x, transform.position.y + height, sr.sortingOrder + 1);
                tpos.x = 0;
                // Spins the hit effect to a random angle around its y axis so repeated hits look
                // different.
                tpos.y = UnityEngine.Random.Range(0, 360);
                tpos.z = 0;
                hitfx.transform.Rotate(tpos);
            }
        }
        else if (collision.gameObject.tag == "Andar")
        {
            Andar anda = collision.gameObject.GetComponent<Andar>();
            // Andar is knocked back unless he is in water, and the boomerang keeps flying either
            // way.
            if (!anda.inwater)
            {
                anda.GetHit(direction);
                hitfx2.gameObject.SetActive(true);
                hitfx2.Reset();
                hitfx2.SetPos(transform.position.x, transform.position.y + height, sr.sortingOrder + 1);
                tpos.x = 0;
                tpos.y = UnityEngine.Random.Range(0, 360);
                tpos.z = 0;
                hitfx2.transform.Rotate(tpos);
            }
        }
        else if (collision.gameObject.tag == "Wall")
        {
            if (flytime > 5)
            {
                goback = true;
            }
        }
    }

    public void Setup(float sx, float sy, int d, BoomerangMen bm)
    {
        flytime = 0;
        draw.gameObject.SetActive(true);
        shade.gameObject.SetActive(true);
        boomerangman = bm;
        direction = d;
        goback = false;
        vel = 0;
        hitturok = false;
        tpos.x = sx;
        tpos.y = sy;
        tpos.z = 0;
        transform.position = tpos;
        // Throw codes 0, 2, 4 and 6 map to the four diagonals; for example, code 0 at difficulty 3
        // gives xvel 0.3 × 1.2 × 0.625 = 0.225 and yvel −0.135.
        if (d == 0)
        {
            xvel = speed * speedmult * xratio;
            yvel = -speed * speedmult * yratio;
        }
        else if (d == 2)
        {
            xvel = -speed * speedmult * xratio;
            yvel = -speed * speedmult * yratio;
        }
        else if (d == 4)
        {
            xvel = -speed * speedmult * xratio;
            yvel = speed * speedmult * yratio;
        }
        else if (d == 6)
        {
            xvel = speed * speedmult * xratio;
            yvel = speed * speedmult * yratio;
        }
    }

    public void Remove()
    {
        // Moves the collider 100 units left and takes the shadow and drawing with it before
        // deactivating all three objects.
        tpos.x = t.position.x - 100;
        tpos.y = t.position.y + yvel;
        tpos.z = t.position.z;
        t.position = tpos;
        tpos.x = t.position.x;
        tpos.y = t.position.y;
        tpos.z = t.position.z;
        shade.transform.position = tpos;
        tpos.y = t.position.y + height;
        draw.transform.position = tpos;
        shade.gameObject.SetActive(false);
        draw.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        // The shadow, drawing and hit effects are separate instantiated objects, so they are
        // destroyed along with this one.
        Destroy(shade);
        Destroy(draw);
        if (hitfx != null)
        {
            Destroy(hitfx.gameObject);
        }
        if (hitfx2 != null)
        {
            Destroy(hitfx2.gameObject);
        }
    }
}
