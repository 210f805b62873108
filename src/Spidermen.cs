/*
 * Runs a burrowing enemy as a per-tick state machine in FixedUpdate. It waits underground, digs
 * up, then hops around the Turok object it tracks, and from there either closes in for a melee
 * swipe or stands in mud throwing mudballs. It also reacts to hits and plays its death. Awake
 * hides the object's own sprite, and separate root objects carry what is seen or used: the
 * animated drawing, the shadow, the jump dust, the melee hitbox and a pool of mudballs. OnDestroy
 * removes those objects. Each tick the state code picks a frame number, then the drawing's
 * Animator, whose speed is zero, is scrubbed to that frame and lifted by the jump height while the
 * shadow stays on the ground. Trigger and collision callbacks apply damage and flag wall contact,
 * and the state machine reads those flags on later ticks.
 */
using UnityEngine;
public class Spidermen : MonoBehaviour{
    /// <summary>
    /// Cached transform; MoveX, MoveY and SetStand move it, and each tick the shadow and drawing
    /// are placed from it.
    /// </summary>
    protected Transform form;
    protected Animator anim;
    protected SpriteRenderer sr;
    /// <summary>
    /// Prefab copied in Awake into shade, the ground shadow that follows the transform without the
    /// jump offset.
    /// </summary>
    public GameObject shadow;
    /// <summary>
    /// Prefab copied in Awake into draw, the visible animated sprite; this object's own sprite
    /// stays invisible.
    /// </summary>
    public GameObject drawer;
    protected Turok turok;
    public GameObject shade;
    public GameObject draw;
    private SpriteRenderer drawsr;
    /// <summary>
    /// When true, the ground behaviour is the mud-throw loop instead of hopping and melee; landing
    /// in mud sets it, and it is cleared at random after a throw ends.
    /// </summary>
    public bool throwtype;
    private PolygonCollider2D pcol;
    /// <summary>
    /// Frame index chosen by the state code each tick; FixedUpdate divides it by the clip's frame
    /// count to get the normalized time for Animator.Play.
    /// </summary>
    protected float framenum = 0;
    public Mudball mudprefab;
    /// <summary>
    /// Cached position compared against turok.X and turok.Y; only MoveX, MoveY and SetStand (Y
    /// only) refresh these.
    /// </summary>
    protected float X;
    protected float Y;
    /// <summary>
    /// Ground point the next hop aims at, either Turok's position during an approach or a point
    /// circling it.
    /// </summary>
    protected Vector2 nextpos;
    private bool flip = true;
    private bool jumping;
    /// <summary>
    /// Visual height of the drawing above the shadow, added to the drawing's y each tick.
    /// </summary>
    private float jumpheight;
    /// <summary>
    /// Per-tick change of jumpheight, reduced by 0.025 on every airborne tick.
    /// </summary>
    private float jumpvel;
    private bool attacking = false;
    private int attackcount;
    private int jumpwait;
    private float jx;
    private float jy;
    /// <summary>
    /// Facing code: 0 and 2 use the front clips and 4 and 6 the back clips (the dir&lt;4 tests),
    /// while 2 and 6 are drawn flipped. Toward Turok: 6 when lower and left of it, 4 lower and
    /// right, 0 higher and left, 2 higher and right.
    /// </summary>
    public int dir = 0;
    private int hopcount;
    /// <summary>
    /// Tint countdown; each accepted hit sets it to 5.
    /// </summary>
    private int hittime = 0;
    /// <summary>
    /// All per-tick logic in FixedUpdate runs only while this is true.
    /// </summary>
    public bool fight = false;
    public bool dead = false;
    private int deadcount;
    private bool goforattack = false;
    private int attackframe = 1;
    /// <summary>
    /// Ticks until the next approach; a landing with this at or below zero starts one.
    /// </summary>
    private int waitforattacktime;
    /// <summary>
    /// Scale on the vertical offset of the melee hitbox, so 0.4 becomes 0.25 on y.
    /// </summary>
    private float yratio = 0.625f;
    public DinoAttack attackprefab;
    public AudioClip[] sounds;
    private AudioSource source;
    private int digcount;
    private float hitframe = 1;
    /// <summary>
    /// Starts true; cleared when digging finishes or by any accepted hit.
    /// </summary>
    private bool underground = true;
    private int digframe = 1;
    /// <summary>
    /// The dig-up sequence runs only when this is set; otherwise the enemy stays hidden
    /// underground.
    /// </summary>
    public bool digup;
    /// <summary>
    /// When set, fight is switched off as soon as digging finishes.
    /// </summary>
    public bool dignofight;
    private int standframe;
    private int standcount;
    private bool beforejump;
    private int jumpframe;
    private int jumpcount;
    private FXPOOL fxpool;
    private int hitcount;
    private bool hit;
    /// <summary>
    /// Defaults used only when Difficulty matches none of its levels.
    /// </summary>
    private int attackwaittime = 100;
    private int throwwaittime = 60;
    public fx jumpfxprefab;
    private fx jumpfx;
    private DinoAttack dinoattack;
    private Color drawcolor;
    /// <summary>
    /// Five reusable mudballs, created only when mudprefab is assigned.
    /// </summary>
    private Mudball[] mudballpool;
    private int undertime;
    private SpriteRenderer shadesr;
    /// <summary>
    /// In throw mode it counts down to the next throw; outside it, while above zero the enemy
    /// stands facing Turok before picking a new spot.
    /// </summary>
    private int opentime = 5;
    private Animator drawa;
    private Vector3 tpos;
    private Vector2 tempv;
    /// <summary>
    /// Starts true, then follows SpiderMud trigger enter and exit.
    /// </summary>
    private bool inmud = true;
    /// <summary>
    /// Throw direction picked at attack frame 5 and used at frame 6.
    /// </summary>
    private float throwdx;
    private float throwdy;
    private float jumpspeed = 0.12f;
    private int deadframe = 1;
    private int hp = 100;
    /// <summary>
    /// Throw wind-up: frame 2 is held for gathertime+1 ticks.
    /// </summary>
    private int gathertime = 30;
    private bool poisoned;
    /// <summary>
    /// Set by touching Wall, NoWalk or Door so the next reposition goes to the opposite side; also
    /// cleared near the top of any jump.
    /// </summary>
    private bool newangle;
    /// <summary>
    /// Writes the shared tpos field and returns it, so every position assignment reuses one field.
    /// </summary>
    Vector3 TPos(float x, float y, float z){
        tpos.x=x;
        tpos.y=y;
        tpos.z=z;
        return tpos;
    }
    /// <summary>
    /// Same reuse for the shared tempv, which FixedUpdate also writes directly as scratch space.
    /// </summary>
    Vector2 TempV(float x, float y){
        tempv.x=x;
        tempv.y=y;        
        return tempv;
    }
    /// <summary>
    /// Applies per-level tuning; needs dinoattack and pcol to be set already. For example, level 3
    /// gives faster hops (0.16), two damage per swipe, 150-249 ticks between approaches and an
    /// 11-tick throw wind-up. Other level values leave the field defaults, such as hp 100.
    /// </summary>
    void Difficulty(){
        if(Global.difficultylevel==1){
            jumpspeed = 0.12f;
            hp = 10;
            dinoattack.damage=0;
            attackwaittime=350;
            throwwaittime=150;
            gathertime=30;
        }else if(Global.difficultylevel==2){
            jumpspeed = 0.14f;
            hp = 10;
            dinoattack.damage = 1;
            attackwaittime=250;
            throwwaittime=100;
            gathertime=20;
        }else if(Global.difficultylevel==3){
            jumpspeed = 0.16f;
            hp = 10;
            dinoattack.damage = 2;
            attackwaittime=150;
            throwwaittime=50;
            gathertime=10;
        }
        // Starts as a trigger so the buried enemy blocks nothing; digging makes it solid at frame
        // 4.
        pcol.isTrigger = true;        
    }
	private void Awake(){ 
        // Random.Range with ints excludes the maximum, so 0-29 ticks of delay staggers the dig-up
        // of several of these enemies.
        undertime = Random.Range(0,30);
        pcol = GetComponent<PolygonCollider2D>();
        fxpool = FindObjectOfType<FXPOOL>();
        // 180-299 ticks above ground before the first approach.
        waitforattacktime = Random.Range(180,300);
        source = GetComponent<AudioSource>();
        form = transform;
        sr = GetComponent<SpriteRenderer>();
        // Keeps the authored colour so it can be restored on the drawing, then hides this sprite;
        // only draw is seen.
        drawcolor = sr.color;
        X = form.position.x;
        Y = form.position.y;
        sr.color = Global.invisible;
        
        // Instantiated without a parent, so these objects are not destroyed with this one;
        // OnDestroy removes them.
        shade = Instantiate(shadow);
        shadesr = shade.GetComponent<SpriteRenderer>();
        draw = Instantiate(drawer);
        drawsr = draw.GetComponent<SpriteRenderer>();

        // Depth from height: y=2 gives -120 and y=-1 gives 60, so objects lower on screen draw in
        // front.
        sr.sortingOrder = (int)(form.position.y*-60);

        shade.transform.position= form.position;
        draw.transform.position = form.position;  
        drawa = draw.GetComponent<Animator>();
        // Speed zero freezes the Animator; FixedUpdate picks the frame with Play and a normalized
        // time.
        drawa.speed = 0;

        turok = FindObjectOfType<Turok>();
        nextpos = TempV(X,Y);  
        // 1-9 ticks before the first hop.
        jumpwait = Random.Range(1,10);
        // Drawing and shadow stay hidden until the dig-up reveals them.
        drawsr.color = Global.invisible;
        shadesr.color = Global.invisible;
        transform.localScale = TPos(0.95f,0.95f,1);

        pcol.isTrigger = true;
        jumpfx = Instantiate(jumpfxprefab);
        jumpfx.transform.localScale = TPos(0.7f,0.7f,1);
        jumpfx.gameObject.SetActive(false);

        // Created before Difficulty because Difficulty writes its damage.
        dinoattack = Instantiate(attackprefab);
        dinoattack.gameObject.SetActive(false);
        Difficulty();

        // Without a mud prefab no pool is built.
        if(mudprefab != null){
            mudballpool = new Mudball[5];
            for (int i = 0; i < mudballpool.Length; i++){
                mudballpool[i] = Instantiate(mudprefab);
                mudballpool[i].gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Removes the root objects Awake created; the null checks cover ones already gone.
    /// </summary>
    private void OnDestroy() {
        Destroy(shade);
        Destroy(draw);
        if(jumpfx!=null)
            Destroy(jumpfx.gameObject);
        if(dinoattack!=null)
            Destroy(dinoattack.gameObject);
        if(mudballpool!=null){
            for (int i = 0; i < mudballpool.Length; i++){
                if(mudballpool[i]!=null)
                    Destroy(mudballpool[i].gameObject);
            }
        }
    }
    /// <summary>
    /// Nothing changes while paused or outside a fight, so the drawing keeps its last frame.
    /// </summary>
    private void FixedUpdate() {

        if(!Global.gamepaused){
            if(fight){   
                if(underground){                                    
                    if(digup){
                        // Digging waits for the random undertime countdown.
                        if(undertime<=0){
                            // Restoring the colour makes the drawing visible as digging starts.
                            drawsr.color = drawcolor; 
                            if(dir==6){
                                flip = true;                
                            }else if(dir==4){
                                flip = false;                    
                            }
                            digcount++;
                            // The dig frame advances every 7 ticks, so frames 1 to 15 take about
                            // 98 ticks once undertime runs out.
                            if(digcount>6){
                                digcount = 0;
                                digframe++;
                                // From frame 4 the body becomes solid and the shadow shows.
                                if(digframe==4){
                                    pcol.isTrigger = false;
                                    shadesr.color = Color.white;
                                }
                                // Past frame 14 the enemy is above ground and the normal logic
                                // takes over next tick.
                                if(digframe>14){
                                    underground = false;
                                    pcol.isTrigger = false;
                                    digframe = 0;    
                                    if(dignofight){
                                        fight = false;
                                    }
                                }                                                                                                          
                            }                                                        
                            framenum = digframe;    
                        }else{
                            undertime--;
                        }
                    }                                                                                                                                                                                                 
                }else{
                    //Jump
                    if(waitforattacktime>0){
                        // Counts down on every above-ground tick, including in the air and while
                        // staggered.
                        waitforattacktime--;
                    }
                    if(jumping){   
                        //Before Jump                    
                        if(beforejump){     
                            // The first hop of an approach has a long wind-up: frame 1 waits until
                            // jumpcount passes 60 (61 ticks), while other frames take 5.
                            if(goforattack&&hopcount==1){                   
                                jumpcount++;                                                                                        
                                if(jumpframe!=1&&jumpcount>4 || jumpcount>60){
                                    jumpcount = 0;
                                    jumpframe++;   
                                    if(jumpframe>1){
                                        beforejump = false;  
                                        jumpfx.gameObject.SetActive(true);    
                                        jumpfx.Reset();   
                                        jumpfx.SetPos(X,Y,sr.sortingOrder-1);
                                        Global.PlaySound(source,sounds[0],0.3f);
                                        // Re-aims at launch using a 1-unit margin above and 0.1
                                        // elsewhere; inside the margins the previous dir is kept.
                                        if(Y<turok.Y-1){
                                            if(X<turok.X-0.1){
                                                dir = 6;
                                            }else if(X>turok.X+0.1){
                                                dir = 4;
                                            }
                                        }else if(Y>turok.Y+0.1){
                                            if(X<turok.X-0.1){
                                                dir = 0;
                                            }else if(X>turok.X+0.1){
                                                dir = 2;
                                            }
                                        }else if(X<turok.X-0.1){
                                            dir = 0;
                                        }else if(X>turok.X+0.1){
                                            dir = 2;
                                        }
                                    }                                    
                                }
                            }else{
                                // Other hops get a 5-tick wind-up frame.
                                jumpcount++;                                
                                if(jumpcount>4){
                                    jumpcount = 0;
                                    jumpframe++;     
                                    if(jumpframe>1){
                                        beforejump = false;  
                                        jumpfx.gameObject.SetActive(true);    
                                        jumpfx.Reset();   
                                        jumpfx.SetPos(X,Y,sr.sortingOrder-1);
                                        Global.PlaySound(source,sounds[0],0.3f);
                                    }
                                }
                            }                            
                            framenum = jumpframe;             
                        }else{                        
                            //In air
                            if(jumpframe<8){
                                // Frames 1-4 advance every 5 ticks while rising, frames 5-7 wait
                                // until jumpvel turns negative, and frame 8 holds until landing.
                                if(jumpframe<5 || jumpvel<0)
                                    jumpcount++;                            
                            }
                            if(jumpcount>4){
                                jumpcount = 0;
                                jumpframe++;                            
                            }
                            // Near the apex a wall contact from the rise stops counting for the
                            // next reposition.
                            if(Mathf.Abs(jumpvel)<0.03f){
                                newangle = false;
                            }

                            // With jumpvel 0.2, heights run 0.2, 0.375, 0.525 up to about 0.9 and
                            // reach zero again on about the 17th tick; 0.23 takes about 20 ticks.
                            jumpheight+=jumpvel;
                            jumpvel -= 0.025f;

                            //Landing
                            if(jumpheight<=0){  
                                jumpheight = 0;                            
                                // Frame 9 is set on the first grounded tick, so the landing sound
                                // plays once.
                                if(jumpframe!=9)
                                    Global.PlaySound(source,sounds[2],0.3f);
                                jumpframe = 9;
                                jumpcount++;                             
                                // After 5 more grounded ticks the jump ends on frame 10.
                                if(jumpcount>4){
                                    jumpcount=0;
                                    jumpframe++;                       
                                    jumping = false;
                                    // Timer expired: start an approach aimed at Turok's current
                                    // position, with the hop count reset.
                                    if(waitforattacktime<=0){
                                        waitforattacktime = Random.Range(attackwaittime,attackwaittime+100);
                                        goforattack = true;
                                        hopcount = 0;                                        
                                        nextpos.x = turok.X;
                                        nextpos.y = turok.Y;

                                    }     
                                    if(goforattack){                                        
                                        nextpos.x = turok.X;
                                        nextpos.y = turok.Y;
                                        // Melee starts when the Manhattan distance is under 2 (dx
                                        // 1.2 with dy 0.5 sums to 1.7) or on landing from the
                                        // third hop.
                                        if(Mathf.Abs(X-turok.X)+ Mathf.Abs(Y-turok.Y)<2 || hopcount==3){                                                                                
                                            attacking = true;
                                            // The swipe begins at frame 0, so it runs one step
                                            // longer than after a stagger, which resets
                                            // attackframe to 1.
                                            framenum = 0;       
                                            if(Y<turok.Y){                                                
                                                if(X<turok.X){          
                                                    dir = 6;
                                                }else if(X>turok.X){
                                                    dir = 4;
                                                }
                                            }else if(Y>=turok.Y){
                                                if(X<=turok.X){
                                                    dir = 0;
                                                }else if(X>turok.X){
                                                    dir = 2;
                                                }
                                            }                                                                                             
                                        } 
                                    }   
                                    // Landing in mud without a melee switches to throwing.
                                    if(!attacking && inmud)  {                                                                       
                                        throwtype = true;
                                    }
                                }else{
                                    // Each grounded tick before the jump ends has a 29 in 100
                                    // chance (values 71-99) to switch to throwing while in mud.
                                    if(Random.Range(0,100)>70 && inmud)  {                                     
                                        throwtype = true;
                                    }
                                }                                                                                                                                                                                                                                                                                                                                                                                                         
                            }else{
                                // Horizontal motion happens only while airborne.
                                MoveX(jx);
                                MoveY(jy);
                            }
                            if(hp>0)
                                framenum = jumpframe; 
                        }         
                        
                    }      

                    // Death runs even mid-jump. Frames advance every 6 ticks up to 7, with a sound
                    // at 5; at 7 the collider becomes a trigger so the body stops blocking.
                    if(dead){
                        if(deadframe<7){
                            deadcount++;
                            if(deadcount>5){
                                deadcount = 0;
                                deadframe++;   
                                if(deadframe==7){
                                    pcol.isTrigger = true;
                                }else if(deadframe==5){
                                    Global.PlaySound(source,sounds[3],0.5f);
                                }
                            }  
                            framenum = deadframe;                         
                        }                   
                    }else if(hit){
                        // A stagger cancels any swing in progress. hitframe goes 1 to 5 at 5 ticks
                        // each, about 25 ticks in all.
                        attacking = false;
                        attackframe = 1;
                        attackcount = 0;
                        hitcount++;
                        if(hitcount>4){
                            hitcount = 0;
                            hitframe++;
                            if(hitframe>5){
                                hit = false;
                                hitframe = 1;
                            }
                        }
                        framenum = hitframe;
                    }else if(!jumping){
                        //New Throw Type on the ground
                        if(throwtype){     
                            //Default Check                       
                            if(!attacking || attackframe<6){
                                if(Y<turok.Y-1){
                                    if(X<turok.X-0.1){
                                        dir = 6;
                                    }else if(X>turok.X+0.1){
                                        dir = 4;
                                    }
                                }else if(Y>turok.Y+0.1){
                                    if(X<turok.X-0.1){
                                        dir = 0;
                                    }else if(X>turok.X+0.1){
                                        dir = 2;
                                    }
                                }else if(X<turok.X-0.1){
                                    dir = 0;
                                }else if(X>turok.X+0.1){
                                    dir = 2;
                                }
                            }


                            if(dir==2||dir==6)
                                flip = true;
                            else
                                flip = false; 
                            if(attacking){                            
                                attackcount++;
                                // Frames advance every 6 ticks, except frame 2, which waits
                                // gathertime+1 ticks (31 on level 1, 11 on level 3).
                                if(attackframe!=2&&attackcount>5 || attackcount>gathertime){
                                    attackcount = 0;
                                    attackframe++;      
                                    // Release frame: takes the first inactive pool entry; if all
                                    // five are active, nothing is thrown.
                                    if(attackframe==6){   
                                        Global.PlaySound(source,sounds[5],0.3f);
                                        Mudball newmud = null;
                                        for (int i = 0; i < mudballpool.Length; i++){
                                            if(!mudballpool[i].gameObject.activeSelf){
                                                mudballpool[i].New();
                                                newmud = mudballpool[i];
                                                // Setting i to the length ends the search after the
                                                // first free ball.
                                                i = mudballpool.Length;
                                            }
                                        }     
                                        if(newmud!=null){                              
                                            newmud.Direction2(X,Y,throwdx,throwdy);
                                        }                                 
                                    }else if(attackframe==5){
                                        Vector2 nowtemp = new Vector2();
                                        nowtemp.x = turok.X - X;
                                        nowtemp.y = turok.Y - Y;
                                        nowtemp.Normalize();
                                        nowtemp.x += Random.Range(-3,4)*0.04f;
                                        nowtemp.y += Random.Range(-3,4)*0.04f;
                                        nowtemp.Normalize();
                                        throwdx = nowtemp.x;
                                        throwdy = nowtemp.y;
                                    }                                                                                                          
                                    // After frame 8 the throw ends; 50 of 100 values leave throw
                                    // mode with opentime 0, so hopping resumes at once.
                                    if(attackframe>8){
                                        attacking = false;
                                        attackframe = 1;
                                        attackcount = 0;
                                        if(Random.Range(0,100)>49){
                                            throwtype = false;
                                            opentime = 0;
                                        }
                                    }
                                }

                                if(attacking)
                                    framenum = attackframe;
                                else
                                    framenum = standframe;
                            }else{
                                //Stand waiting for player
                                standcount++;
                                if(standcount>4){
                                    standcount = 0;
                                    standframe++;
                                    if(standframe>6){
                                        standframe = 1;
                                    }
                                }
                                framenum = standframe;
                                // Here opentime is the gap between throws; level 1 resets it to
                                // 150-199 ticks.
                                opentime--;
                                if(opentime<=0){
                                    attacking = true;
                                    opentime = Random.Range(throwwaittime,throwwaittime+50);
                                    framenum = 1;
                                }
                            }
                        }else if(attacking){
                            // In the first two frames the counter skips 3, so those frames last 4
                            // ticks instead of 5; frame 5 is held until the count passes 20 (21
                            // ticks).
                            if(attackframe < 3 && attackcount==3){
                                attackcount = 4;
                                
                            }
                            attackcount++;
                            if(attackframe!=5&&attackcount>4 || attackcount>20){
                                attackcount = 0;
                                attackframe++;                            
                                // Frame 3 turns on the hitbox 0.4 along x and 0.25 along y toward
                                // the facing; dir 0 puts it at (X+0.4, Y-0.25).
                                if(attackframe==3){
                                        Global.PlaySound(source,sounds[1],0.3f);
                                        dinoattack.gameObject.SetActive(true);      
                                        dinoattack.Reset();                                                         
                                        var d = dinoattack;
                                    if(dir==0){
                                        d.SetPos(X+0.4f,Y-0.4f*yratio,0);
                                    }else if(dir==2){
                                        d.SetPos(X-0.4f,Y-0.4f*yratio,0);
                                    }else if(dir==4){
                                        d.SetPos(X-0.4f,Y+0.4f*yratio,0);
                                    }else if(dir==6){
                                        d.SetPos(X+0.4f,Y+0.4f*yratio,0);
                                    }                                                                          
                                }                            

                                // After frame 6 the approach is over, and opentime 0 sends the
                                // enemy straight to repositioning.
                                if(attackframe>6){
                                    attacking = false;
                                    attackcount = 0;
                                    attackframe = 0;
                                    goforattack = false;
                                    opentime = 0;
                                }                                                            

                                // Mirrors the facing so 2 and 6 are drawn flipped.
                                if(dir==0){
                                    flip = false;
                                }else if(dir==2){
                                    flip = true;
                                }else if(dir==4){
                                    flip = false;
                                }else if(dir==6){
                                    flip = true;
                                }
                            }          
                            framenum = attackframe;            
                        }else if(goforattack){
                            //Find player
                            //Jump Check
                            if(jumpwait>0){
                                // Counts down to the next hop of the approach; in between, the
                                // stand cycle plays.
                                jumpwait--;
                                if(jumpwait<=0){    
                                    hopcount ++;
                                    // More than three hops gives up the approach and rests 20-29
                                    // ticks; otherwise the next hop follows on the very next tick.
                                    if(hopcount>3){
                                        hopcount = 0;
                                        jumpwait = Random.Range(20,30);
                                        goforattack = false;
                                    }else{
                                        jumpwait = 1;
                                    }
                                    jumping = true;
                                    jumpframe = 1;
                                    beforejump = true;
                                    // A lower arc but 1.4 times the speed; on level 1 that is
                                    // 0.168 units per airborne tick.
                                    jumpvel = 0.2f;
                                    jumpheight = 0;
                                    //find closest direction                   
                                    tempv.x = nextpos.x-X;
                                    tempv.y = nextpos.y-Y; 
                                    tempv.Normalize();
                                    jx = tempv.x*jumpspeed*1.4f;
                                    jy = tempv.y*jumpspeed*1.4f;
                                }else{
                                    standcount++;
                                    if(standcount>4){
                                        standcount = 0;
                                        standframe++;
                                        if(standframe>6){
                                            standframe = 1;
                                        }
                                    }
                                    framenum = standframe;
                                }                                                                                                                                                                          
                                // Facing changes only beyond a 1-unit margin; inside that square
                                // the previous dir stays.
                                if(Y<turok.Y-1){
                                    if(X<turok.X-1){
                                        dir = 6;
                                    }else if(X>turok.X+1){
                                        dir = 4;
                                    }
                                }else if(Y>turok.Y+1){
                                    if(X<turok.X-1){
                                        dir = 0;
                                    }else if(X>turok.X+1){
                                        dir = 2;
                                    }
                                }                                                                

                                if(dir==2||dir==6){
                                    flip = true;
                                }else{
                                    flip = false;
                                }
                            }
                            

                            // Tells apart the tick on which a hop was just started.
                            if(!jumping){
                                framenum = standframe;
                            }else{
                                framenum = 1;
                            }
                        }else if(opentime>0){
                            if(Y<turok.Y-1){
                                if(X<turok.X-1){
                                    dir = 6;
                                }else if(X>turok.X+1){
                                    dir = 4;
                                }
                            }else if(Y>turok.Y+1){
                                if(X<turok.X-1){
                                    dir = 0;
                                }else if(X>turok.X+1){
                                    dir = 2;
                                }
                            }else if(X<turok.X-1){
                                dir = 0;
                            }else if(X>turok.X+1){
                                dir = 2;
                            }
                            //Stand waiting for player
                            standcount++;
                            if(standcount>4){
                                standcount = 0;
                                standframe++;
                                if(standframe>6){
                                    standframe = 1;
                                }
                            }
                            framenum = standframe;
                            opentime--;                           
                        }else{
                            //Reached next position
                            if(Mathf.Abs(X-nextpos.x)+ Mathf.Abs(Y-nextpos.y)<4 || newangle){            
                                tempv.x = X - turok.X;
                                tempv.y = Y - turok.Y;
                                tempv.Normalize();
                                // The angle from Turok to this enemy, jittered by -0.3 to 0.27
                                // radians (ints -10 to 9 times 0.03).
                                float angle = Mathf.Atan2(tempv.y,tempv.x);
                                angle+=Random.Range(-10,10)*0.03f;
                                // A wall contact turns the angle by about half a turn, so the new
                                // spot lies on Turok's other side.
                                if(newangle){
                                    if(angle>0)
                                        angle-=3.14f;
                                    else
                                        angle+=3.14f;
                                    newangle = false;
                                }
                                tempv.x = Mathf.Cos(angle);
                                tempv.y = Mathf.Sin(angle);
                                // The spot is 5, 6 or 7 units from Turok. For example, standing 3
                                // units to its right gives a spot about 5-7 units to its right,
                                // which keeps the enemy circling at range.
                                int playerproximity = Random.Range(5,8);
                                nextpos.x = turok.X+tempv.x*playerproximity;
                                nextpos.y = turok.Y+tempv.y*playerproximity;
                            }

                            //Jump Check
                            if(jumpwait>0){
                                jumpwait--;
                                if(jumpwait<=0){                                    
                                    // After the fourth hop it rests 20-29 ticks; other hops wait
                                    // 10-19.
                                    hopcount ++;
                                    if(hopcount>3){
                                        hopcount = 0;
                                        jumpwait = Random.Range(20,30);                                    
                                    }else{
                                        jumpwait = 1;
                                        jumpwait = Random.Range(10,20);
                                    }
                                    jumping = true;
                                    jumpframe = 1;
                                    // A higher arc at base speed; beforejump is not set here, so
                                    // these hops skip the wind-up.
                                    jumpvel = 0.23f;
                                    jumpheight = 0;
                                    //find closest direction                    
                                    tempv.x = nextpos.x - X;
                                    tempv.y = nextpos.y - Y;
                                    tempv.Normalize();
                                    jx = tempv.x*jumpspeed;
                                    jy = tempv.y*jumpspeed;
                                }else{
                                    standcount++;
                                    if(standcount>4){
                                        standcount = 0;
                                        standframe++;
                                        if(standframe>6){
                                            standframe = 1;
                                        }
                                    }
                                    framenum = standframe;
                                }                                
                                if(Y<turok.Y-1){
                                    if(X<turok.X-1){
                                        dir = 6;
                                    }else if(X>turok.X+1){
                                        dir = 4;
                                    }
                                }else if(Y>turok.Y+1){
                                    if(X<turok.X-1){
                                        dir = 0;
                                    }else if(X>turok.X+1){
                                        dir = 2;
                                    }
                                }                                
                                if(dir==2||dir==6){
                                    flip = true;
                                }else{
                                    flip = false;
                                }                                
                            }                            
                            // Uses fixed frames of the jump clip for standing and for the tick a
                            // hop starts.
                            if(!jumping){
                                if(dir>2){
                                    framenum = 1;
                                }else{
                                    framenum = 0;
                                }                            
                            }else{
                                if(dir>2){
                                    framenum = 2;
                                }else{
                                    framenum = 1;
                                }
                            }
                        }                
                    }                                                    
                }   
                // A hit sets 5, which gives four tinted ticks (cyan if poisoned, red otherwise),
                // then the colour is restored and poison cleared.
                if(hittime>0){
                    if(hittime>1){
                        if(poisoned){
                            drawsr.color = Color.cyan;
                        }else{
                            drawsr.color = Color.red;
                        }
                    }else{
                        poisoned = false;
                        drawsr.color = drawcolor;
                    }
                    hittime--;
                }         
                if(flip){
                    drawsr.flipX=true;
                }else{
                    drawsr.flipX=false;
                }
                // Scrubs the frozen Animator to framenum over the clip length; dig frame 7 gives
                // 7/15, about 0.47.
                if(underground){
                    if(dir<4){
                        drawa.Play("spidermandigup",0,(framenum/15));
                    }else{
                        drawa.Play("spidermandigupback",0,(framenum/15));
                    }    
                }else if(dead){
                    if(dir<4){
                        drawa.Play("spidermandeath",0,(deadframe/8f));
                    }else{
                        drawa.Play("spidermandeathback",0,(deadframe/8f));
                    }                     
                }else if(hit){
                    if(dir<4){
                        drawa.Play("spidermanhit",0,(framenum/6));
                    }else{
                        drawa.Play("spidermanhitback",0,(framenum/6));
                    }    
                }else if(jumping){
                    if(dir<4){
                        drawa.Play("spidermanjump",0,(framenum/10));
                    }else{
                        drawa.Play("spidermanjumpback",0,(framenum/10));
                    }    
                }else if(attacking){
                    if(throwtype){
                        if(dir<4){
                            drawa.Play("spidermanmudthrow",0,(framenum/9));
                        }else{
                            drawa.Play("spidermanmudthrowback",0,(framenum/9));
                        }
                    }else{
                        if(dir<4){
                            drawa.Play("spidermanattack",0,(framenum/7));
                        }else{
                            drawa.Play("spidermanattackback",0,(framenum/7));
                        }    
                    }
                    
                }else{
                    if(dir<4){
                        drawa.Play("spidermanstand",0,(framenum/7));
                    }else{
                        drawa.Play("spidermanstandback",0,(framenum/7));
                    }    
                }  
                // The shadow sorts 10 below the body and stays on the ground while the drawing
                // rises by jumpheight.
                shadesr.sortingOrder = sr.sortingOrder - 10;
                shade.transform.position = form.position; 
                draw.transform.position = TPos(form.position.x,form.position.y+jumpheight,form.position.z);
                drawsr.sortingOrder = sr.sortingOrder;   
            }                                                 
        }                 
    }
    /// <summary>
    /// Moves along x and refreshes the cached X.
    /// </summary>
    private void MoveX(float x){
        form.position = TPos(form.position.x+x,form.position.y,form.position.z);
        X = form.position.x;
    }
    /// <summary>
    /// Moves along y and refreshes Y and the sorting order, which depends on height.
    /// </summary>
    private void MoveY(float y){
        form.position = TPos(form.position.x,form.position.y+y,form.position.z);
        sr.sortingOrder = (int)(form.position.y*-60);
        Y = form.position.y;        

    }

    /// <summary>
    /// Moves the transform directly without refreshing the cached X and Y; nextpos is reset to
    /// those cached values.
    /// </summary>
    public void SetFallPos(float x,float y) {
        transform.position = TPos(x,y,0);        
        nextpos = TempV(X,Y);
    }

    /// <summary>
    /// Takes the enemy out of the fight and places it solid, facing dir 2 unflipped, with the
    /// drawing and shadow at the ground position.
    /// </summary>
    public void SetStand(float x,float y){        
        fight = false;
        dead = false;
        pcol.isTrigger = false;
        dir = 2;
        framenum = 1;
        flip = false;
        if(flip){
            drawsr.flipX=true;
        }else{
            drawsr.flipX=false;
        }        
        form.position = TPos(x,y,form.position.z);
        sr.sortingOrder = (int)(form.position.y*-60);      
        Y = form.position.y;           
        shade.transform.position = form.position; 
        draw.transform.position = TPos(form.position.x,form.position.y,form.position.z);
        // framenum is a float, so this plays the stand clip at normalized time 0.5 plus 0.001.
        drawa.Play("spiderstand",0,(framenum/2)+0.001f);                       
        drawsr.sortingOrder = sr.sortingOrder;
        shadesr.sortingOrder = sr.sortingOrder - 10;
    }

    /// <summary>
    /// Hits count while alive and either above ground or at dig frame 10 or later.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision) {   
        if(!dead){    
            if(!underground || digframe>=10){                             
                if(collision.gameObject.tag =="TurokAttack"){
                    var at = collision.gameObject.GetComponent<TurokAttack>();
                    // at.hit is only read here; the solid-collision handler is what sets it.
                    if(!at.hit&&hittime<=40){
                        fxpool.Slashfx(at.charge,X,Y+1,sr.sortingOrder+1);
                        hittime = 5;                        
                        // Levels 1-3 give 10 hp, so a charge of 4 leaves 6 and a third such hit
                        // kills.
                        hp-=at.charge;
                        // Any accepted hit ends the underground state at once.
                        underground = false;
                        turok.HitEnemy(at.charge);
                        turok.shakecamera = 5;
                        if(hp<=0){
                            dead = true;
                            Global.PlaySound(source,sounds[5],0.2f);
                        }else{
                            hit = true;
                            Global.PlaySound(source,sounds[4],0.3f);
                        }                                   
                    }                                
                }else if(collision.gameObject.tag =="Arrow"){
                    var ar = collision.gameObject.GetComponent<Arrow>();
                    // The arrow is marked spent, Turok is credited half its strength, and full
                    // strength is taken from hp.
                    if(!ar.destroy&&!ar.hit&&hittime<=40){
                        ar.hit = true;
                        ar.hitenemy = true;
                        hittime = 5;                                            
                        underground = false;
                        turok.HitEnemy(ar.strength/2);    
                        ar.destroy = true;
                        hp-=ar.strength;  
                        if(ar.poison){
                            poisoned = true;
                        }
                        if(hp<=0){
                            dead = true; 
                            Global.PlaySound(source,sounds[5],0.2f);
                        }else{
                            hit = true;
                            Global.PlaySound(source,sounds[4],0.3f);
                        }                         
                    }
                }else if(collision.gameObject.tag =="SpiderMud"){                    
                    inmud = true;
                }
            }            
        }                                
    }
    /// <summary>
    /// Leaving mud stops new throw mode from starting on landing.
    /// </summary>
    private void OnTriggerExit2D(Collider2D collision) {
        if(collision.gameObject.tag =="SpiderMud"){
            inmud = false;
        }
    }
    /// <summary>
    /// Solid contacts happen only after digging out; arrows and attacks here cause a flash and are
    /// marked used, with no hp loss.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D coll) {             
        if(!underground){   
            if(coll.gameObject.tag == "Arrow"){
                var ar = coll.gameObject.GetComponent<Arrow>();
                if(!ar.destroy&&!ar.hit){
                    ar.hit = true;
                    hittime = 5;
                    ar.destroy = true;
                }
            }else if(coll.gameObject.tag == "TurokAttack"){
                var at = coll.gameObject.GetComponent<TurokAttack>();
                if(!at.hit){
                    at.hit = true;
                    hittime = 5;
                }
            }else if(coll.gameObject.tag == "Wall" || coll.gameObject.tag == "NoWalk" || coll.gameObject.tag == "Door"){
                newangle = true;
            }
        }                        
    }
    /// <summary>
    /// Keeps the flag set for as long as the contact lasts, so a clear made mid-jump is undone.
    /// </summary>
    private void OnCollisionStay2D(Collision2D collision) {
        if(collision.gameObject.tag == "Wall" || collision.gameObject.tag == "NoWalk" || collision.gameObject.tag == "Door"){
                newangle = true;
            }
    }
}
