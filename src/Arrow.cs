/*
 * A pooled arrow projectile with a simulated height. The root object carries position, collider
 * and depth sorting, while separately instantiated shadow, drawn-sprite, light-mask, flame and
 * effect objects are moved to follow it. Reset clears the flight state, Add shows the parts, and
 * Direction or Direction2 place and aim the arrow. FixedUpdate then moves it, applies gravity to
 * the height, tilts and frames the drawn sprite, and plays one impact effect when it lands, hits a
 * wall, breaks or hits an enemy. Trigger callbacks set the water, lava, fall and break flags that
 * decide which impact plays, and Remove hides everything once the arrow is finished.
 */
using UnityEngine;

public class Arrow : MonoBehaviour
{

    /// <summary>
    /// Per-tick displacement, set by Direction or Direction2 and added to the position on each
    /// unpaused tick while the arrow flies.
    /// </summary>
    protected float xvel ;

    protected float yvel ;

    /// <summary>
    /// Launch speed; Direction replaces it based on charge before splitting it into xvel and yvel.
    /// </summary>
    protected float speed = .5f;

    /// <summary>
    /// Per-axis scale of speed: horizontal moves .625 of speed and vertical .375, so vertical
    /// screen motion is slower than horizontal.
    /// </summary>
    protected float xratio = .625f;
    protected float yratio = .375f;

    protected Transform t;

    public AudioClip[] sounds;

    /// <summary>
    /// Set once the arrow stops flying (ground, wall, or falling past ground outside a fall zone).
    /// It stops movement and triggers the impact block.
    /// </summary>
    public bool hit;

    /// <summary>
    /// Unpaused ticks since Reset. Past 600 a fire arrow's light shrinks, from 1201 to 1499 the
    /// sprite fades, and past 1500 the arrow is removed.
    /// </summary>
    protected int livetime;

    /// <summary>
    /// Simulated height above the shadow; the drawn sprite is drawn this far above the root
    /// position.
    /// </summary>
    public float height = .7f;

    /// <summary>
    /// Rate of change of height, lowered by .001 each tick. Starting at .01, a full shot peaks
    /// after about 10 ticks and returns to 0 after about 50.
    /// </summary>
    private float heightvel = .01f;

    /// <summary>
    /// Eight-way heading from the velocity cases in Direction: 5 up, 6 up-right, 7 right, 0
    /// down-right, 1 down, 2 down-left, 3 left, 4 up-left.
    /// </summary>
    public int direction;

    /// <summary>
    /// Set after a water splash. Unless the arrow broke or hit an enemy, FixedUpdate removes it on
    /// the same tick.
    /// </summary>
    public bool destroy;

    public GameObject shadow;

    public GameObject drawer;

    /// <summary>
    /// Instantiated copies of shadow and drawer rather than children, so FixedUpdate places them
    /// every tick and OnDestroy destroys them.
    /// </summary>
    protected GameObject shade;
    protected GameObject draw;
    private SpriteRenderer drawsr;
    /// <summary>
    /// Root renderer, made invisible in Awake. It supplies the sortingOrder and the sprite copied
    /// into drawsr.
    /// </summary>
    protected SpriteRenderer sr;

    public int strength;

    /// <summary>
    /// Guards the impact block so the sound and effects run once per flight; Reset clears it.
    /// </summary>
    private bool justhit;

    /// <summary>
    /// Start frame for each direction. The frame is played as normalized time framenum/24: flight
    /// uses the frame itself, stuck or enemy-hit arrows use +8, broken arrows +16.
    /// </summary>
    private int[] dirframes;
    private int framenum;

    /// <summary>
    /// Ticks since breaking or an enemy hit; removal waits until it passes 10.
    /// </summary>
    private int destroytime;

    public fx smokefx;
    public fx splashback;
    public fx splashfront;

    /// <summary>
    /// Set when the arrow meets a DinoAttack without arrowthrough; it freezes flight and shows the
    /// broken frame.
    /// </summary>
    public bool broken;

    private bool overwater;

    /// <summary>
    /// Never set in this class, only cleared by Reset. It chooses the louder impact sound, the
    /// pooled hit effect and the enemy-hit frame.
    /// </summary>
    public bool hitenemy;

    public bool poison;

    /// <summary>
    /// A flying arrow with this flag calls Turok.AndarArrowHit on contact, and UpdateStrength
    /// forces its strength to 2.
    /// </summary>
    public bool andararrow;

    public fx hitfx1;
    public fx hitfx2;
    public fx hitfx3;

    public bool fire;

    public SpriteMask firecircleprefab;
    private SpriteMask firecircle;

    /// <summary>
    /// Scale factor for the fire light, 1 at full size. It drops .01 per tick once livetime passes
    /// 600, so the light is gone about 100 ticks later.
    /// </summary>
    private float firesize = 1;

    private FXPOOL fxpool;

    /// <summary>
    /// Set only when the arrow settles at ground level during flight.
    /// </summary>
    public bool hitground;

    /// <summary>
    /// True while a resting arrow is within Manhattan distance 1.3 of Turok; the sprite is tinted
    /// red while it holds.
    /// </summary>
    public bool inrange;

    public GameObject fireprefab;
    private GameObject arrowfire;

    private Turok turok;

    private fx splash;
    private SpriteRenderer firesr;
    private float lightwidth = 18;
    private float lightheight = 25;

    /// <summary>
    /// Inside an ArrowFall trigger the landing check is skipped, so height keeps falling below zero
    /// and the arrow fades out instead of landing.
    /// </summary>
    private bool arrowfall;

    /// <summary>
    /// Opacity during a fall, lowered .05 per tick, which empties it in 20 ticks.
    /// </summary>
    private float fallalpha = 1;

    private fx smoke;

    public fx poisonfxprefab;
    private fx poisonfx;

    public fx firefxprefab;
    private fx firefx;

    private bool overlava;

    /// <summary>
    /// Scratch vector reused for positions and for the Direction2 rotation.
    /// </summary>
    private Vector3 tpos;

    private SpriteRenderer shadesr;
    /// <summary>
    /// Scratch color for alpha fades; r, g and b are set to 1 before each use.
    /// </summary>
    private Color acolor;

    private Vector3 firescale;

    private Animator drawa;

    /// <summary>
    /// Builds every helper object once per arrow, so reuse through Reset and Add needs no new
    /// instances. The drawn animator runs at speed 0, so frames change only through Play's
    /// normalized time.
    /// </summary>
    void Awake()
    {
        acolor = Color.white;
        fxpool = FindObjectOfType<FXPOOL>();
        t = transform;
        sr = GetComponent<SpriteRenderer>();
        sr.color = Global.invisible;
        shade = Instantiate(shadow);
        draw = Instantiate(drawer);
        drawsr = draw.GetComponent<SpriteRenderer>();
        drawa = draw.GetComponent<Animator>();
        drawa.speed = 0;
        drawsr = draw.GetComponent<SpriteRenderer>();
        shade.transform.localScale = new Vector3(.5f, .5f, 1);
        splash = Instantiate(splashback);
        splash.gameObject.SetActive(false);
        shadesr = shade.GetComponent<SpriteRenderer>();
        // Direction 0 starts at frame 7, and directions 1 to 7 start at frames 0 to 6.
        dirframes = new int[8];
        dirframes[0] = 7;
        dirframes[1] = 0;
        dirframes[2] = 1;
        dirframes[3] = 2;
        dirframes[4] = 3;
        dirframes[5] = 4;
        dirframes[6] = 5;
        dirframes[7] = 6;
        firecircle = Instantiate(firecircleprefab);
        firecircle.gameObject.SetActive(false);
        arrowfire = Instantiate(fireprefab);
        firesr = arrowfire.GetComponent<SpriteRenderer>();
        arrowfire.gameObject.SetActive(false);
        smoke = Instantiate(smokefx);
        poisonfx = Instantiate(poisonfxprefab);
        firefx = Instantiate(firefxprefab);
    }

    // Start is called before the first frame update
    void Start()
    {
        turok = FindObjectOfType<Turok>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Wall contact: steps back a third of one tick's velocity (xvel .18 moves back .06), then
        // realigns depth, shadow and drawn sprite to that spot and hides the shadow.
        if (collision.gameObject.tag=="Wall")
        {
            hit = true;
            tpos.x = t.position.x - xvel / 3;
            tpos.y = t.position.y - yvel / 3;
            tpos.z = t.position.z;
            t.position = tpos;
            sr.sortingOrder = (int)(t.position.y * -60);
            tpos.x = t.position.x;
            tpos.y = t.position.y;
            tpos.z = t.position.z;
            shade.transform.position = tpos;
            tpos.x = t.position.x;
            tpos.y = t.position.y + height;
            tpos.z = t.position.z;
            draw.transform.position = tpos;
            drawsr.sortingOrder = sr.sortingOrder;
            shadesr.sortingOrder = sr.sortingOrder - 10;
            shade.gameObject.SetActive(false);
        }
        else if (collision.gameObject.tag=="Water")
        {
            overwater = true;
        }
        else if (collision.gameObject.tag=="Lava")
        {
            overlava = true;
        }
        else if (collision.gameObject.tag=="Turok")
        {
            // Only an andar arrow that is still flying affects Turok; a resting one does nothing.
            if (andararrow && !hit)
            {
                Turok t = collision.gameObject.GetComponent<Turok>();
                t.AndarArrowHit(direction);
            }
        }
        else if (collision.gameObject.tag == "DinoAttack")
        {
            DinoAttack t = collision.gameObject.GetComponent<DinoAttack>();
            // Attacks flagged arrowthrough let the arrow pass; any other attack breaks it.
            if (!t.arrowthrough)
            {
                broken = true;        
            }
        }
        else if (collision.gameObject.tag=="ArrowFall")
        {
            arrowfall = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Water")
        {
            overwater = false;
        }
        else if (collision.gameObject.tag == "Lava")
        {
            overlava = false;
        }
        else if (collision.gameObject.tag=="ArrowFall")
        {
            arrowfall = false;
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        // Below zero height (falling in an ArrowFall zone), a Behind contact moves the drawn
        // sprite to the Ground layer. At height 0 or above, stay events keep the water and lava
        // flags set instead.
        if (height<0)
        {
            if (collision.gameObject.tag == "Behind")
            {
                drawsr.sortingLayerName = "Ground";
            }
        }
        else if (collision.gameObject.tag == "Water")
        {
            overwater = true;
        }
        else if (collision.gameObject.tag == "Lava")
        {
            overlava = true;
        }
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag=="Wall")
        {
            // Physical wall contact stops the arrow without the step-back done in the trigger
            // path.
            hit = true;
        }
        else if (coll.gameObject.tag == "Enemy")
        {

        }
    }
    // Update is called once per frame
    void FixedUpdate()
    {
        // Nothing runs while paused, not even livetime, so paused time never counts toward fading
        // or removal.
        if (!Global.gamepaused)
        {
            if (!hit && !broken)
            {
                // Height moves before heightvel drops. A weak shot starting at .7 with -.03
                // reaches 0 after about 18 ticks.
                height += heightvel;
                heightvel -= .001f;
                // Lands only in the band just below zero and outside ArrowFall. If height has
                // already passed -.1, the later height <= 0 check still sets hit but not
                // hitground.
                if (height <= 0&&!arrowfall&&height>-.1)
                {
                    height = 0;
                    hit = true;
                    hitground = true;
                }

                // Tilts the drawn sprite by an amount proportional to heightvel, so the tilt
                // reverses as the arc passes its peak; each heading uses its own mix of axes.
                if (direction==4)
                {
                    draw.transform.Rotate(heightvel * 20, 0, heightvel * -20);
                }
                else if (direction == 6)
                {
                    draw.transform.Rotate(heightvel * 20, 0, heightvel * 20);
                }
                else if (direction == 0)
                {
                    draw.transform.Rotate(heightvel * -20, 0, heightvel * 20);
                }
                else if (direction == 2)
                {
                    draw.transform.Rotate(heightvel * -20, 0, heightvel * -20);
                }
                else if (direction == 1)
                {
                    draw.transform.Rotate(heightvel * -40, 0, 0);
                }
                else if (direction == 5)
                {
                    draw.transform.Rotate(heightvel * 40, 0, 0);
                }
                else if (direction == 3)
                {
                    draw.transform.Rotate(0, 0, heightvel * -30);
                }
                else if (direction == 7)
                {
                    draw.transform.Rotate(0, 0, heightvel * 30);
                }
                // Plays the clip for the arrow type at the direction's frame.
                if (fire)
                {
                    drawa.Play("firearrow", 0, (((float)framenum) /24f)+.001f);
                }
                else if (poison)
                {
                    drawa.Play("poisonarrow", 0, (((float)framenum) / 24f) + .001f);
                }
                else
                {
                    drawa.Play("arrow", 0, (((float)framenum) / 24f) + .001f);
                }
                    // Moves the root, then puts the shadow at ground level and the drawn sprite
                    // height above it, both sorted from the root, with the shadow 10 orders
                    // behind.
                    t.position = new Vector3(t.position.x + xvel, t.position.y + yvel, t.position.z);
                if (fire && firecircle != null)
                {
                    firecircle.transform.position = transform.position;
                }
                sr.sortingOrder = (int)(t.position.y * -60);
                shade.transform.position = new Vector3(t.position.x, t.position.y, t.position.z);
                draw.transform.position = new Vector3(t.position.x, t.position.y + height, t.position.z);
                drawsr.sortingOrder = sr.sortingOrder;
                shadesr.sortingOrder = sr.sortingOrder - 10;
            }
            else if (broken)
            {
                destroytime++;
                if (poison)
                {
                    drawa.Play("poisonarrow", 0, (((float)framenum+16) / 24f) + .001f);
                }
                else
                {
                    drawa.Play("arrow", 0, (((float)framenum+16) / 24f) + .001f);
                }
            }
            else if (hitenemy)
            {
                destroytime++;
                if (poison)
                {
                    drawa.Play("poisonarrow", 0, (((float)framenum+8) / 24f) + .001f);
                }
                else
                {
                    drawa.Play("arrow", 0, (((float)framenum + 8) / 24f) + .001f);
                }
            }
            else 
            {
                if (shade.gameObject.activeSelf)
                {
                    shade.gameObject.SetActive(false);
                }
                drawa.Play("arrow", 0, (((float)framenum + 8) / 24f) + .001f);
            }

            // Resting arrows recheck Turok's distance every tick, and fire arrows keep the flame
            // on the drawn sprite, one order in front.
            if (hit)
            {
                if (Mathf.Abs(turok.X - transform.position.x) + Mathf.Abs(turok.Y - transform.position.y) < 1.3f)
                {
                    inrange = true;
                }
                else
                {
                    inrange = false;
                }
                if (fire && !arrowfall)
                {
                    if (!arrowfire.gameObject.activeSelf)
                    {
                        arrowfire.gameObject.SetActive(true);
                    }
                    arrowfire.transform.position = draw.transform.position;
                    firesr.sortingOrder = drawsr.sortingOrder + 1;
                }
            }
            livetime++;

            // Below ground in an ArrowFall zone, alpha falls .05 per tick. After 20 ticks livetime
            // is forced to 2000, which removes the arrow further down this same tick.
            if (arrowfall && height<=0)
            {
                fallalpha -= .05f;
                if (fallalpha<=0)
                {
                    fallalpha = 0;
                    livetime = 2000;
                    hit = true;
                }
                acolor.a = fallalpha;
                acolor.r = 1;
                acolor.g = 1;
                acolor.b = 1;
                drawsr.color = acolor;
            }
            else if (!hit&&height>0&&fallalpha<1)
            {
                fallalpha = 1;
                acolor.a = fallalpha;
                acolor.r = 1;
                acolor.g = 1;
                acolor.b = 1;
                drawsr.color = acolor;
            }
            if (arrowfall)
            {
                if (shade.gameObject.activeSelf)
                {
                    shade.gameObject.SetActive(false);
                }
            }
            else if (!hit&&!shade.gameObject.activeSelf)
            {
                shade.gameObject.SetActive(true);
            }
            // Catches heights below the landing band once the arrow is outside ArrowFall.
            if (height<=0&&!arrowfall)
            {
                hit = true;
            }
            if (hit || broken)
            {
                // Impact runs once per flight. Over water it splashes and sets destroy; over lava
                // it becomes a fire arrow with livetime 1501. Either way the removal check below
                // ends it this tick.
                if (!justhit)
                {
                    justhit = true;
                    if (overwater && !broken && !destroy)
                    {
                        splash.gameObject.SetActive(true);
                        splash.Reset();
                        splash.SetPos(transform.position.x, transform.position.y, sr.sortingOrder + 5);
                        destroy = true;
                    }
                    else if (overlava && !broken && !destroy)
                    {
                        fire = true;
                        livetime = 1501;
                    }
                    else
                    {

                        if (hitenemy)
                        {
                            // Enemy hits play the first sound at .4 volume, other impacts at .2.
                            Global.PlaySound(GetComponent<AudioSource>(), sounds[0], .4f);
                        }
                        else
                        {
                            Global.PlaySound(GetComponent<AudioSource>(), sounds[0], .2f);
                        }
                        shade.gameObject.SetActive(false);
                        // Broken arrows skip the poison or fire burst. Enemy hits use the pooled
                        // effect with the arrow's strength, and other impacts use this arrow's own
                        // smoke.
                        if (!broken)
                        {
                            if (poison)
                            {
                                poisonfx.gameObject.SetActive(true);
                                poisonfx.Reset();
                                poisonfx.SetPos(transform.position.x, transform.position.y + height, sr.sortingOrder);
                            }
                            else if (fire)
                            {
                                firefx.gameObject.SetActive(true);
                                firefx.Reset();
                                firefx.SetPos(transform.position.x, transform.position.y + height, sr.sortingOrder);
                            }
                        }
                        if (hitenemy)
                        {
                            fxpool.Arrowfx(strength, transform.position.x, transform.position.y + height, sr.sortingOrder);
                        }
                        else
                        {
                            smoke.gameObject.SetActive(true);
                            smoke.Reset();
                            smoke.SetPos(transform.position.x, transform.position.y + height, sr.sortingOrder);
                        }
                    }
                }
            }
            // After 600 ticks the light mask, flame and drawn sprite of a fire arrow shrink and
            // fade together by .01 per tick. Once firesize is about 0, livetime jumps to 1501 so
            // the arrow is removed.
            if (fire && livetime>600)
            {
                if (firesize > .001f)
                {
                    firesize -= .01f;
                    firescale.x = lightwidth * firesize;
                    firescale.y = lightheight * firesize;
                    firescale.z = 1;
                    firecircle.transform.localScale = firescale;
                    if (arrowfire.gameObject.activeSelf)
                    {
                        acolor.r = 1;
                        acolor.b = 1;
                        acolor.g = 1;
                        acolor.a = firesize;
                        firesr.color = acolor;
                    }
                    if (!arrowfall)
                    {
                        acolor.r = 1;
                        acolor.b = 1;
                        acolor.g = 1;
                        acolor.a = firesize;
                        drawsr.color = acolor;
                    }
                }
                else
                {
                    livetime = 1501;
                }
            }
            shadesr.sortingOrder = sr.sortingOrder - 10;
            // Fade: alpha = ((1500 - livetime) / 3, integer division) * .01. For example, livetime
            // 1350 gives 50 * .01 = .5 and 1201 gives .99.
            if (livetime>1200)
            {
                if (livetime<1500)
                {
                    float ct = (1500 - livetime)/3*.01f;
                    acolor.r = 1;
                    acolor.b = 1;
                    acolor.g = 1;
                    acolor.a = ct;
                    drawsr.color = acolor;
                }
            }
            else if (!arrowfall && hit)
            {
                if (inrange)
                {
                    drawsr.color = Color.red;
                }
                else
                {
                    drawsr.color = Color.white;
                }
            }
            // Removal after livetime passes 1500, after a splash, or 11 ticks after breaking or an
            // enemy hit; a last smoke puff marks the spot.
            if (livetime > 1500||(destroy&&!broken&&!hitenemy)||((broken||hitenemy)&&destroytime>10))
            {
                smoke.gameObject.SetActive(true);
                smoke.Reset();
                smoke.SetPos(transform.position.x, transform.position.y+height, sr.sortingOrder);
                Remove();
            }
        }
    }

    /// <summary>
    /// Adds the element bonus, poison +5 or else fire +1; an andar arrow ends at 2 whatever else
    /// applies. Direction sets strength to damage, so this must run after it or the bonus is lost.
    /// </summary>
    public void UpdateStrength()
    {
        if (poison)
        {
            strength += 5;
        }
        else if (fire)
        {
            strength += 1;
        }
        if (andararrow)
        {
            strength = 2;
        }
    }

    /// <summary>
    /// Places and aims a reused arrow, with height back at .7 and strength ending as damage. Under
    /// 25 charge it is a slow lob (speed .03) already falling (heightvel -.03), with a one-off
    /// tilt. Otherwise speed = .15 + (charge - 24) * .022, and heightvel stays at its Reset value.
    /// For example, charge 30 gives .282: a right shot moves .176 per tick, and an up-right shot
    /// .176 and .106.
    /// </summary>
    public void Direction(float x, float y, int d, float charge, int damage)
    {
        if (charge<25)
        {
            speed = .03f;
            heightvel = -.03f;
            float q = -.6f;
            if (d == 4)
            {
                draw.transform.Rotate(q * 20, 0, q * -20);
            }
            else if (d == 6)
            {
                draw.transform.Rotate(q * 20, 0, q * 20);
            }
            else if (d == 0)
            {
                draw.transform.Rotate(q * -20, 0, q * 20);
            }
            else if (d == 2)
            {
                draw.transform.Rotate(q * -20, 0, q * -20);
            }
            else if (d == 1)
            {
                draw.transform.Rotate(q * -40, 0, 0);
            }
            else if (d == 5)
            {
                draw.transform.Rotate(q * 40, 0, 0);
            }
            else if (d == 3)
            {
                draw.transform.Rotate(0, 0, q * -30);
            }
            else if (d == 7)
            {
                draw.transform.Rotate(0, 0, q * 30);
            }
        }
        else
        {
            speed = .15f + ((charge-24) * .022f);
        }
        height = .7f;
        strength = (int)(charge)*2;
        strength = damage;
        t = transform;
        tpos.x = x;
        tpos.y = y;
        tpos.z = t.position.z;
        t.position = tpos;

        // Start frame for heading d, and the root's sprite is copied to the drawn sprite.
        framenum = dirframes[d];
        drawsr.sprite = sr.sprite;
        if (d == 5)
        {
            xvel = 0;
            yvel = speed * yratio;
        }
        else if (d == 6)
        {
            xvel = speed * xratio;
            yvel = speed * yratio;
        }
        else if (d == 7)
        {
            xvel = speed * xratio;
            yvel = 0;
        }
        else if (d == 0)
        {
            xvel = speed * xratio;
            yvel = -speed * yratio;
        }
        else if (d == 1)
        {
            xvel = 0;
            yvel = -speed * yratio;
        }
        else if (d == 2)
        {
            xvel = -speed * xratio;
            yvel = -speed * yratio;
        }
        else if (d == 3)
        {
            xvel = -speed * xratio;
            yvel = 0;
        }
        else if (d == 4)
        {
            xvel = -speed * xratio;
            yvel = speed * yratio;
        }
        direction = d;
    }

    /// <summary>
    /// Aims along vector md at speed .25 with the y component negated; md is not normalized here,
    /// so its length scales the velocity. The angle is atan(md.y / md.x) in degrees, plus 270 for
    /// negative md.x or 90 otherwise, and the root is rotated by its negative about z. For example,
    /// md = (1, 0) gives 90 and a -90 rotation. Height, heightvel and strength are left as they
    /// were.
    /// </summary>
    public void Direction2(float x, float y, int d, float charge, Vector2 md)
    {
        speed = .25f;

        t = transform;
        tpos.x = x;
        tpos.y = y;
        tpos.z = t.position.z;
        t.position = tpos;

        framenum = dirframes[d];
        drawsr.sprite = sr.sprite;

        xvel = md.x*speed;
        yvel = -md.y*speed;

        float an = Mathf.Atan(md.y / md.x)*180/3.1415927f;
        if (md.x<0)
        {
            an += 270;
        }
        else
        {
            an += 90;
        }

        tpos.x = 0;
        tpos.y = 0;
        tpos.z = -an;
        t.Rotate(tpos);

        direction = d;
    }

    /// <summary>
    /// Turns on the light mask at full 18 by 25 scale on the arrow. FixedUpdate moves it along only
    /// while the separate fire flag is set.
    /// </summary>
    public void AddFire()
    {
        firecircle.gameObject.SetActive(true);
        firescale.x = lightwidth;
        firescale.y = lightheight;
        firescale.z = 1;
        firecircle.transform.localScale = firescale;
        firecircle.transform.position = transform.position;
    }

    /// <summary>
    /// Hides the root and its followers and restores white colors, keeping every object allocated
    /// for reuse.
    /// </summary>
    public void Remove()
    {
        shade.gameObject.SetActive(false);
        draw.gameObject.SetActive(false);
        gameObject.SetActive(false);
        firecircle.gameObject.SetActive(false);
        firesr.color = Color.white;
        drawsr.color = Color.white;
        arrowfire.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the root, drawn sprite and shadow and clears the red range tint; flight state is
    /// cleared by Reset instead.
    /// </summary>
    public void Add()
    {
        gameObject.SetActive(true);
        draw.gameObject.SetActive(true);
        shade.gameObject.SetActive(true);
        inrange = false;
        drawsr.color = Color.white;
    }

    /// <summary>
    /// Clears every per-flight flag and counter, restores height .7 and heightvel .01, unrotates
    /// the drawn sprite, parks the shadow and drawn sprite at x = -1000, and resets layer and
    /// sorting layer. Direction, velocity and strength stay until Direction or Direction2 sets
    /// them.
    /// </summary>
    public void Reset()
    {
        hitground = false;
        firecircle.gameObject.SetActive(false);
        overwater = false;
        overlava = false;
        fire = false;
        poison = false;
        hit = false;
        broken = false;
        livetime = 0;
        firesize = 1;
        hitenemy = false;
        draw.transform.rotation = Quaternion.identity;
        heightvel = .01f;
        height = .7f;
        destroy = false;
        justhit = false;
        destroytime = 0;
        andararrow = false;
        tpos.x = -1000;
        tpos.y = 0;
        draw.transform.position = tpos;
        shade.transform.position = tpos;
        arrowfall = false;
        fallalpha = 1;

        gameObject.layer = 0;

        drawsr.sortingLayerName = "Default";

    }

    /// <summary>
    /// The helper objects were instantiated on their own, so they are destroyed along with the
    /// arrow.
    /// </summary>
    private void OnDestroy()
    {
        Destroy(shade);
        Destroy(draw);
      if (firecircle!=null)
        {
            Destroy(firecircle.gameObject);
        }
      if (firefx!=null)
        {
            Destroy(firefx.gameObject);
        }
        if (smoke!=null)
        {
            Destroy(smoke.gameObject);
        }
        if (poisonfx!=null)
        {
            Destroy(poisonfx.gameObject);
        }
        if (arrowfire!=null)
        {
            Destroy(arrowfire.gameObject);
        }
        if (splash!=null)
        {
            Destroy(splash.gameObject);
        }
    }
}
