/*
 * Drives a boss on a 4 by 4 isometric grid of standing spots as a string-keyed state machine,
 * stepped once per FixedUpdate; each state handler advances its own tick and frame counters and
 * then writes the next gamestate. Decide chooses between a roar that opens a chase (DecideTurn,
 * Turn, Run), a jump of at most one spot toward the turok (DirectJump, BeforeJump, Jump, Land) and
 * a turn, with side jumps and the stomp Attack chained after chases and landings. Position is
 * cached in X and Y, kept equal to the transform by MoveX, MoveY and SetXY, while row and col name
 * the spot being moved to. The covered flag switches between an immune mode that deflects hits and
 * a vulnerable one; once cleantime runs out while vulnerable, the boss heads for row 0 and jumps
 * off the grid, and landing there sets covered again. Draw runs last on every unpaused tick and
 * turns the flags and frame counters into frozen-Animator frames on the separately spawned body,
 * head and shadow objects.
 */
using UnityEngine;

public class OldDeathless : MonoBehaviour
{
	public GameObject shadow;
	public GameObject drawer;
	public DinoAttack attackprefab;
	public Shockwave waveprefab2;
	public Shockwave waveprefabflip;

	/// <summary>
	/// Slope of the grid: each one-spot step moves spotdist in x and spotdist * 0.6 in y. Run
	/// scales its y step by the same ratio so that both axes reach the target on the same tick.
	/// </summary>
	private float xratio = 0.6f;
	public int hp = 1000;
	public int maxhp = 1000;
	private Turok turok;
	/// <summary>
	/// Facing, 0 to 3. 0 moves toward row + 1 (right and down), 1 toward col - 1 (left and down), 2
	/// toward row - 1 (left and up) and 3 toward col + 1 (right and up). Values below 2 face the
	/// camera, so Draw uses the front clips and shows the head object for them.
	/// </summary>
	private int dir = 1;
	private GameObject shade;
	private GameObject draw;
	private SpriteRenderer drawsr;
	private SpriteRenderer sr;

	private float framenum;
	/// <summary>
	/// Public name of the current state, dispatched on by FixedUpdate. No branch handles "wait", so
	/// until another value such as "start" is written, only the cleanliness timer, the death check
	/// and Draw run.
	/// </summary>
	public string gamestate = "wait";
	private float X;
	private float Y;
	/// <summary>
	/// Grid coordinates of the spot the boss stands on or is heading to. Handlers update them
	/// before the move begins, so during a run or jump they already name the destination; the spot
	/// index is row * 4 + col.
	/// </summary>
	private int row = 1;
	private int col = 3;
	/// <summary>
	/// Distance in x between neighbouring spots; spots lists the full layout.
	/// </summary>
	private float spotdist = 3.72f;
	/// <summary>
	/// Frame counters such as runframe, jumpframe and roarframe are floats so Draw can divide them
	/// directly into normalized animation times.
	/// </summary>
	private float runframe = 1;
	private float runspeed = 0.15f;
	private float attackframe = 1;
	/// <summary>
	/// Set by OnCollisionEnter2D when a run rams the turok; on arrival, Run then ends the chase in
	/// a roar instead of asking DecideTurn for another step.
	/// </summary>
	private bool hitturokwhilerunning;
	
	private bool dead;
	private float jumpspeed = 0.17f;

	/// <summary>
	/// Flash counter. A hit sets it to 5; Draw tints red while it is above 1 and back to white at
	/// 1, which gives four red ticks followed by one white reset.
	/// </summary>
	private int hittime;

	private float deadframe = 1;
	
	private bool flip;
	private bool turning;
	private bool running;
	private bool attacking;
	/// <summary>
	/// The 16 spots, built in Start from the starting position. Spot row*4+col sits at x = X +
	/// spotdist*(row+col) and y = Y + spotdist*0.6*(col-row). Example: spot 7 (row 1, col 3) is at
	/// X + 4*3.72 = X + 14.88, Y + 2*3.72*0.6 = Y + 4.464.
	/// </summary>
	private Vector2[] spots;
	private int nextrow;
	private int nextcol;
	private float nextX;
	private float nextY;
	/// <summary>
	/// Tick counters that pace the frame counters. Each handler bumps its counter every tick and
	/// advances its frame only when the counter passes a threshold.
	/// </summary>
	private int runcount;
	private int attackcount;
	private int turncount;
	private float turnframe;
	/// <summary>
	/// Shared by BeforeJump, Jump and Land, which each pace jumpframe with it in turn.
	/// </summary>
	private int jumpcount;
	private float jumpframe;
	private float jumpheight;
	/// <summary>
	/// Vertical speed added to jumpheight on each Jump tick; every jump starts it at 0.7 and Jump
	/// lowers it by 0.1 per tick.
	/// </summary>
	private float jumpvel;
	private bool jumping;
	/// <summary>
	/// Per-tick horizontal and vertical steps of a jump: the absolute components of the unit vector
	/// toward the target, times jumpspeed. Jump supplies the signs by comparing X and Y with the
	/// target.
	/// </summary>
	private float jxvel;
	private float jyvel;
	/// <summary>
	/// Facing the current turn must reach. Turn, TurnBack and Dead rotate dir one quarter at a time
	/// until it matches.
	/// </summary>
	private int turndir;
	/// <summary>
	/// First frame of the two-frame turn clip chosen for the current quarter turn; framenum is this
	/// value plus turnframe.
	/// </summary>
	private int turnstartframe;
	/// <summary>
	/// Marks a jump planned by BeforeSideJump. Land follows such a jump with an attack or with
	/// another side jump.
	/// </summary>
	private bool sidejump;
	/// <summary>
	/// Ticks spent in Decide. A choice is made once it exceeds decidetime; a negative start
	/// lengthens the wait for the dizzy pause.
	/// </summary>
	private int decidewait;
	private int decidetime = 5;
	private int roarcount;
	private float roarframe;
	private bool roaring;
	/// <summary>
	/// Set to 10 when a roar opens a chase and lowered by each DecideTurn. When a turn finishes, a
	/// value above 0 starts a run; otherwise the turn leads into a side jump.
	/// </summary>
	private int chasecount;
	/// <summary>
	/// Turns chosen since the chase began. Once it is above 0, DecideTurn runs straight to the grid
	/// edge instead of retargeting the turok.
	/// </summary>
	private int chaseturn;
	private int deadcount;
	/// <summary>
	/// Side jumps chained from Land since the last decision. Land stops chaining at 3, and Decide
	/// resets the count.
	/// </summary>
	private int sidejumpcount;
	private FXPOOL fxpool;

	private bool hitwhileclean;
	public fx[] quakefx;
	
	/// <summary>
	/// Counters for the idle and dizzy animations; Draw advances them because no state handler
	/// does.
	/// </summary>
	private int standcount;
	private float standframe = 1;
	/// <summary>
	/// Ticks spent in the death animation. For the first 100 ticks the early death frames loop
	/// before the rest of the animation plays.
	/// </summary>
	private int deadstandtime;

	/// <summary>
	/// True while the boss is protected: a melee hit bounces the turok off, an arrow breaks, and
	/// the covered clip set is drawn. The field is public; in this class it is only ever set true,
	/// when the boss lands off the grid.
	/// </summary>
	public bool covered = true;
	/// <summary>
	/// Recomputed every tick. It turns true once cleantime has run out while uncovered and false
	/// whenever covered is set. While true it steers the boss to row 0 facing dir 2 and from there
	/// into the off-grid jump.
	/// </summary>
	private bool jumpintoblack;
	private int jumpblackcount;
	public fx deathfxprefab;
	private fx deathfx;

	public fx splasherprefab;
	private fx splasher;
	
	private Andar andar;

	public fx jumpfxprefab;
	private fx jumpfx;

	public fx landfxprefab;
	/// <summary>
	/// Four dust effects placed around each on-grid landing point; Start flips the first two.
	/// </summary>
	private fx[] landfxs;
	/// <summary>
	/// Reused shockwave instances for Attack: shockwaveflip serves dir 0 and 2, shockwave serves
	/// dir 1 and 3.
	/// </summary>
	private Shockwave shockwave;
	private Shockwave shockwaveflip;
	private PolygonCollider2D pcol;
	
	public GameObject drawheadprefab;
	private GameObject drawhead;
	/// <summary>
	/// Set in Draw each tick; the head object is shown only when the chosen body clip has a
	/// matching head clip.
	/// </summary>
	private bool fronthead;
	private DinoAttack dinoattack;

	private bool dizzy;
	/// <summary>
	/// Counts attacks finished while uncovered. Once it passes 2, Decide starts a dizzy pause and
	/// resets it.
	/// </summary>
	private int headhitnum;

	/// <summary>
	/// Ticks the boss may stay uncovered before jumpintoblack is set: 300 the first time and 1800
	/// after each return from off the grid.
	/// </summary>
	private int cleantime = 300;
	/// <summary>
	/// Set at the end of each attack. The next decision then takes the direct-jump branch, unless
	/// jumpintoblack is set.
	/// </summary>
	private bool shouldjump;

	public AudioClip[] sounds;
    private AudioSource source;
    
    /// <summary>
    /// Base value for SetRunSpeed, which adds the hp-based bonus on top of it.
    /// </summary>
    private float startrunspeed = 0.15f;
    
    
    private SpriteRenderer shadesr;
	/// <summary>
	/// Animator of the body sprite. Start sets its speed to 0, and Draw picks each frame by
	/// normalized time.
	/// </summary>
	private Animator drawa;
	
	/// <summary>
	/// Raises run speed as hp falls, adding up to 0.07 at zero hp. hp and maxhp are copied to
	/// floats because the int division hp / maxhp would be 0 for any hp below maxhp. Example: 500
	/// of 1000 gives 0.15 + 0.5 * 0.07 = 0.185.
	/// </summary>
	private void SetRunSpeed()
    {
        float hpperc = hp;
        float maxhpperc = maxhp;
        runspeed = startrunspeed + (1-(hpperc / maxhpperc)) * 0.07f;
    }

	/// <summary>
	/// Sets health, attack damage and decision delay from Global.difficultylevel; any other level
	/// keeps the field defaults. It writes into dinoattack and into both shockwaves, so it must run
	/// after Start has instantiated them.
	/// </summary>
	private void Difficulty()
    {
        if(Global.difficultylevel == 1)
        {
            hp = 1000;
            maxhp = 1000;
            runspeed = 0.13f;
            dinoattack.damage = 1;
            // Decide waits decidetime + 1 ticks before it chooses, so level 1 pauses 61 ticks
            // between actions and level 2 pauses 6.
            decidetime = 60;
        }
        else if(Global.difficultylevel == 2)
        {
            hp = 1400;
            maxhp = 1400;
            runspeed = 0.17f;
            dinoattack.damage = 2;
            decidetime = 5;
            startrunspeed = 0.17f;
        }
        else if(Global.difficultylevel == 3)
        {
            hp = 2000;
            maxhp = 2000;
            runspeed = 0.17f;
            dinoattack.damage = 3;
            decidetime = 30;
            shockwave.damage = 10;
            shockwaveflip.damage = 10;
        }
        // Runs last, so runspeed is derived from startrunspeed and the hp and maxhp just chosen.
        SetRunSpeed();
    }
    /// <summary>
    /// Caches components and scene objects, spawns the body, head and shadow display objects and
    /// all reused effects, builds the spot grid, places the boss on spot 7 and applies the
    /// difficulty settings.
    /// </summary>
    private void Start()
    {	source = GetComponent<AudioSource>();
	    fxpool = FindObjectOfType<FXPOOL>();
        gamestate = "wait";
		pcol = GetComponent<PolygonCollider2D>();
		sr = GetComponent<SpriteRenderer>();
		andar = FindObjectOfType<Andar>();
        X = transform.position.x;
        Y = transform.position.y;
        // The object's own renderer is given Global.invisible; the visible body is the spawned
        // draw object, whose sorting order Draw copies from sr every tick.
        sr.color = Global.invisible;
        shade = Instantiate(shadow);
        shadesr = shade.GetComponent<SpriteRenderer>();
		draw = Instantiate(drawer);
		drawsr = draw.GetComponent<SpriteRenderer>();
		drawhead = Instantiate(drawheadprefab);
		// Sorting order falls as y rises, so spots lower on the screen draw in front. MoveY later
		// applies the same formula plus 40.
		sr.sortingOrder = (int) (transform.position.y * -60);
		shade.transform.position = transform.position;
		draw.transform.position = transform.position;
		drawa = draw.GetComponent<Animator>();
		// With Animator speed at 0 nothing plays on its own, so Draw sets every frame through Play
		// with a normalized time.
		drawa.speed = 0;
		drawhead.GetComponent<Animator>().speed = 0;
		turok = FindObjectOfType<Turok>();
		spots = new Vector2[16];
		spots[0].x = X;
		spots[0].y = Y;
		spots[1].x = X + spotdist;
		spots[1].y = Y +  spotdist * xratio;
		spots[2].x = X + (spotdist * 2);
		spots[2].y = Y + (spotdist * 2 * xratio);
        spots[3].x = X + (spotdist * 3);
        spots[3].y = Y + (spotdist * 3 * xratio);
        spots[4].x = X + (spotdist);
        spots[4].y = Y - (spotdist * 1 * xratio);
        spots[5].x = X + (spotdist * 2);
        spots[5].y = Y;
        spots[6].x = X + (spotdist * 3);
        spots[6].y = Y + (spotdist * 1 * xratio);
        spots[7].x = X + (spotdist * 4);
        spots[7].y = Y + (spotdist * 2 * xratio);
        spots[8].x = X + (spotdist * 2);
        spots[8].y = Y - (spotdist * 2 * xratio);
        spots[9].x = X + (spotdist * 3);
        spots[9].y = Y - (spotdist * 1 * xratio);
        spots[10].x = X + (spotdist * 4);
        spots[10].y = Y;
        spots[11].x = X + (spotdist * 5);
        spots[11].y = Y  + (spotdist * 1 * xratio);
        spots[12].x = X + (spotdist * 3);
        spots[12].y = Y - (spotdist * 3 * xratio);
        spots[13].x = X + (spotdist * 4);
        spots[13].y = Y - (spotdist * 2 * xratio);
        spots[14].x = X + (spotdist * 5);
        spots[14].y = Y - (spotdist * 1 * xratio);
        spots[15].x = X + (spotdist * 6);
        spots[15].y = Y;
        // The boss starts on spot 7, which matches the initial row 1 and col 3.
        SetXY(spots[7].x, spots[7].y);

        // The scene's quake effects are given depth and 0.4 alpha here, then hidden until a
        // landing shows them.
        for(int i = 0; i < quakefx.Length; i++)
        {
	        quakefx[i].Depth();
	        quakefx[i].SetAlpha(0.4f);
	        quakefx[i].gameObject.SetActive(false);
        }

        deathfx = Instantiate(deathfxprefab);
        deathfx.gameObject.SetActive(false);

        splasher = Instantiate(splasherprefab);
        splasher.gameObject.SetActive(false);
        
        jumpfx = Instantiate(jumpfxprefab);
        jumpfx.gameObject.SetActive(false);

        // Four landing effects; indices 0 and 1 are flipped, and Jump places each one by its
        // index.
        landfxs = new fx[4];
        for(int i = 0; i < landfxs.Length; i++)
        {
	        landfxs[i] = Instantiate(landfxprefab);
	        if(i < 2)
	        	landfxs[i].flip = true;
	        landfxs[i].gameObject.SetActive(false);
        }
        shockwave = Instantiate(waveprefab2);
        shockwaveflip = Instantiate(waveprefabflip);
        dinoattack = Instantiate(attackprefab);
        dinoattack.gameObject.SetActive(false);
        // Called last because it sets damage on dinoattack and on both shockwaves, which are
        // created just above.
        Difficulty();
    }

	 /// <summary>
	 /// Rotates toward turndir after the boss returns from off the grid, at 4 ticks per turn frame,
	 /// and roars once it faces turndir. The first block picks the frame and rotation sense for the
	 /// current facing; the repeated block picks them again for the next quarter after each
	 /// rotation.
	 /// </summary>
	 private void TurnBack()
    {
	    
	    if (dir == turndir)
	    {
		    //don't freak the turok out 
		    gamestate = "roar";
	    }
	    else
	    {
		    turning = true;
		
		    //clockwise
		    if (dir == 1)
		    {
			    // A true flip rotates dir upward (1 to 2) and a false one downward (1 to 0). From
			    // dir 1, targets 0 and 3 are reached through 0 and target 2 through 2; the other
			    // three facings follow the same pattern.
			    if (turndir == 0 || turndir == 3)
			    {
				    turnstartframe = 1;
				    flip = false;
			    }
			    else
			    {
				    turnstartframe = 3;
				    flip = true;
			    }
		    }
		    else if (dir == 0)
		    {
			    if (turndir == 3)
			    {
				    turnstartframe = 3;
				    flip = false;
			    }
			    else
			    {
				    turnstartframe = 1;
				    flip = true;
			    }
		    }
		    else if (dir == 3)
		    {
			    if (turndir == 2)
			    {
				    turnstartframe = 5;
				    flip = false;
			    }
			    else
			    {
				    turnstartframe = 7;
				    flip = true;
			    }
		    }
		    else if (dir == 2)
		    {
			    if (turndir == 1 || turndir == 0)
			    {
				    turnstartframe = 7;
				    flip = false;
			    }
			    else
			    {
				    turnstartframe = 5;
				    flip = true;
			    }
		    }
		
		    // Turn animation frame: the start frame plus 0 or 1. Draw divides it by 9.
		    framenum = turnstartframe + turnframe;
		    turncount++;
		    // Every 4 ticks turnframe advances, and after frames 0 and 1 the facing moves one
		    // quarter, so a quarter turn takes 8 ticks and a half turn 16.
		    if (turncount > 3)
		    {
			    turncount = 0;
			    turnframe++;
			    if (turnframe > 1)
			    {
				    turnframe = 0;
				    if (flip)
				    {
					    // dir wraps from 3 to 0 and from 0 to 3, which keeps it within 0..3 for
					    // every lookup.
					    dir++;
					    if (dir > 3)
					    {
						    dir = 0;
					    }
				    }
				    else
				    {
					    dir--;
					    if (dir < 0)
					    {
						    dir = 3;
					    }
				    }

				    if (dir == turndir)
				    {
					    //don't freak the turok out 
					    gamestate = "roar";
				    }
				    else
				    {
					    //clockwise
					    if (dir == 1)
					    {
						    if (turndir == 0 || turndir == 3)
						    {
							    turnstartframe = 1;
							    flip = false;
						    }
						    else
						    {
							    turnstartframe = 3;
							    flip = true;
						    }
					    }
					    else if (dir == 0)
					    {
						    if (turndir == 3)
						    {
							    turnstartframe = 3;
							    flip = false;
						    }
						    else
						    {
							    turnstartframe = 1;
							    flip = true;
						    }
					    }
					    else if (dir == 3)
					    {
						    if (turndir == 2)
						    {
							    turnstartframe = 5;
							    flip = false;
						    }
						    else
						    {
							    turnstartframe = 7;
							    flip = true;
						    }
					    }
					    else if (dir == 2)
					    {
						    if (turndir == 1 || turndir == 0)
						    {
							    turnstartframe = 7;
							    flip = false;
						    }
						    else
						    {
							    turnstartframe = 5;
							    flip = true;
						    }
					    }
				    }
			    }
		    }
	    }
    }

    /// <summary>
    /// Handles the death state. If dir is 2 or 3, the boss first makes one quarter turn toward the
    /// camera (2 goes to 1, 3 goes to 0) at 14 ticks, using Turn's frame choices; then it plays the
    /// death frames facing dir 0 or 1.
    /// </summary>
    private void Dead()
    {
	    if(dir > 1)
    	{
	        turndir = 1;
            turning = true;
            //clockwise
            if (dir == 1)
            {
                if (turndir == 0 || turndir == 3)
                {
                    turnstartframe = 1;
                    flip = false;
                }
                else
                {
                    turnstartframe = 3;
                    flip = true;
                }
            }
            else if (dir == 0)
            {
                if (turndir == 3)
                {
                    turnstartframe = 3;
                    flip = false;
                }
                else
                {
                    turnstartframe = 1;
                    flip = true;
                }
            }
            else if (dir == 3)
            {
                if (turndir == 2)
                {
                    turnstartframe = 5;
                    flip = false;
                }
                else
                {
                    turnstartframe = 7;
                    flip = true;
                }
            }
            else if (dir == 2)
            {
                if (turndir == 1 || turndir == 0)
                {
                    turnstartframe = 7;
                    flip = false;
                }
                else
                {
                    turnstartframe = 5;
                    flip = true;
                }
            }

            framenum = turnstartframe + turnframe;

            turncount++;
            if (turncount > 6)
            {
                turncount = 0;
                turnframe++;
                if (turnframe > 1)
                {
                    turnframe = 0;
                    if (flip)
                    {
                        dir++;
                        if (dir > 3)
                        {
                            dir = 0;
                        }
                    }
                    else
                    {
                        dir--;
                        if (dir < 0)
                        {
                            dir = 3;
                        }
                    }
                    //clockwise
                    if (dir == 1)
                    {
                        if (turndir == 0 || turndir == 3)
                        {
                            turnstartframe = 1;
                            flip = false;
                        }
                        else
                        {
                            turnstartframe = 3;
                            flip = true;
                        }
                    }
                    else if (dir == 0)
                    {
                        if (turndir == 3)
                        {
                            turnstartframe = 3;
                            flip = false;
                        }
                        else
                        {
                            turnstartframe = 1;
                            flip = true;
                        }
                    }
                    else if (dir == 3)
                    {
                        if (turndir == 2)
                        {
                            turnstartframe = 5;
                            flip = false;
                        }
                        else
                        {
                            turnstartframe = 7;
                            flip = true;
                        }
                    }
                    else if (dir == 2)
                    {
                        if (turndir == 1 || turndir == 0)
                        {
                            turnstartframe = 7;
                            flip = false;
                        }
                        else
                        {
                            turnstartframe = 5;
                            flip = true;
                        }
                    }
                    
                }
            }
        }
        else
        {
        	// dir is 0 or 1 here, and flip follows the same facing rule as in the other states.
        	if(dir == 1)
	        {
	            flip = false;
	        }
	        else
	        {
		        flip = true;
	        }
	        // Clearing turning lets Draw switch from the turn frames to the death frames.
	        turning = false;
            // Death frames advance every 6 ticks, up to 9. During the first 100 ticks, reaching
            // frame 4 resets the counter to 0, so frames 0 to 3 loop; after that the frames run on
            // to 9 and stop there.
            if (deadframe < 9)
            {
                deadstandtime++;
                deadcount++;
                if (deadcount > 5)
                {
                    deadcount = 0;
                    deadframe++;
	                if(deadframe == 5)
	                {
		                // The tag is cleared only after the looping ends and the animation reaches
		                // frame 5.
		                tag = "Untagged";
	                }
                    // Frame 6 is reached only once, after the loop, so the death sound and effect
                    // fire a single time, 5 sorting steps in front of the body.
                    if (deadframe == 6)
                    {
	                    Global.PlaySound(source, sounds[1], 0.4f);
                        deathfx.gameObject.SetActive(true);
                        deathfx.flip = flip;
                        deathfx.Reset();
                        deathfx.SetPos(X, Y, sr.sortingOrder + 5);
                    }
                    if (deadstandtime < 100 && deadframe > 3)
                    {
                        deadframe = 0;
                    }
                }
            }
        }
    }
	/// <summary>
	/// Stands for decidetime + 1 ticks, then picks the next action at random, weighted by position.
	/// From the four centre spots (row and col both 1 or 2): 60% direct jump, 40% roar into a
	/// chase. Elsewhere: 10% jump, 30% roar, 60% turn toward the turok. shouldjump forces the jump
	/// branch, and jumpintoblack rules jumping out.
	/// </summary>
	private void Decide()
    {
        // All action flags are cleared so Draw shows the standing, or dizzy, animation while the
        // boss waits.
        attacking = false;
        turning = false;
        running = false;
        jumping = false;
        
        
        // After three or more attacks finished while uncovered, the boss turns dizzy. With
        // decidewait at -180, this decision waits 186 ticks at decidetime 5, and Draw shows the
        // dizzy frames throughout.
        if(!covered && headhitnum > 2)
        {
	        decidewait = -180;	
	        headhitnum = 0;
	        dizzy = true;
	        Global.PlaySound(source, sounds[2], 0.4f);
        }
	    
        decidewait++;
        if (decidewait > decidetime)
        {
	        // The dizzy pause ends when the decision is made.
	        dizzy = false;
            decidewait = 0;
            attacking = false;
            running = false;
            sidejumpcount = 0;
            jumping = false;
            int option = Random.Range(0, 100);
        
	        if(row == 1 || row == 2)
            {
                if (col == 1 || col == 2)
                {
                    if ((option >= 40 || shouldjump) && !jumpintoblack)
                    { 
	                    // Taking the jump consumes shouldjump.
	                    gamestate = "directjump"; shouldjump = false;
                    }
                    else
                    { gamestate = "roar"; chasecount = 10; hitturokwhilerunning = false; chaseturn = 0; }
                }
                else
                {
	                if ((option >= 90 || shouldjump) && !jumpintoblack)
                    {
	                    gamestate = "directjump"; shouldjump = false;
                    }
                    else if (option >= 60)
                    {
                       // A roar opens a chase: chasecount 10 and chaseturn 0 make the next
                       // DecideTurn retarget toward the turok.
                       gamestate = "roar"; chasecount = 10; hitturokwhilerunning = false; chaseturn = 0;
                    }
                    else
                    { gamestate = "startturn"; }
                }
            }
            else
            {
	            if ((option >= 90 || shouldjump) && !jumpintoblack)
                {
	                gamestate = "directjump"; shouldjump = false;
                }
                else if (option >= 60)
                {
                    gamestate = "roar"; chasecount = 10; hitturokwhilerunning = false; chaseturn = 0;
                }
                else
                {
                    gamestate = "startturn";
                }
            }
        }
        
        // Mirroring follows the facing: dir 0 and 2 use flipped sprites, dir 1 and 3 unflipped
        // ones.
        if (dir == 1)
        {
            flip = false;
        }
        else if (dir == 0)
        {
            flip = true;
        }
        else if (dir == 2)
        {
            flip = true;
        }
        else if (dir == 3)
        {
            flip = false;
        } 
    }

	/// <summary>
	/// Chooses the next grid step of a chase. Once a turn has been made (chaseturn &gt; 0), it runs
	/// straight until the facing edge and then goes back to Decide. Otherwise it aims at the spot
	/// nearest the turok, or at row 0 when jumpintoblack is set, and turns or runs one spot toward
	/// it. In both cases row and col jump to the destination at once, and nextX and nextY are set
	/// for Run.
	/// </summary>
	private void DecideTurn()
    {
	    roaring = false;
	    // Each step uses up one of the 10 chase steps set by the roar; Turn reads the remainder
	    // when a turn finishes.
	    chasecount--;
        if (chaseturn > 0)
        {
            //hit a wall
            if (dir == 0 && row == 3)
            {
                
                // The four walls are dir 0 at row 3, dir 1 at col 0, dir 2 at row 0 and dir 3 at
                // col 3, and reaching one ends the chase. Of the four copies, the jumpintoblack
                // check can only pass in the dir 2, row 0 case, where it starts the run-up to the
                // off-grid jump.
                chaseturn = 0;
                chasecount = 0;
                gamestate = "decide";
                if (jumpintoblack)
                {
                    if (dir == 2)
                    {
                        if (row == 0)
                        {
                            gamestate = "beforejumpintoblack";
                            running = false;
                        }
                    }
                }

            }
            else if (dir == 1 && col == 0)
            {
                
                chaseturn = 0;
                chasecount = 0;
                gamestate = "decide";
                if (jumpintoblack)
                {
                    if (dir == 2)
                    {
                        if (row == 0)
                        {
                            gamestate = "beforejumpintoblack";
                            running = false;
                        }
                    }
                }
            }
            else if (dir == 2 && row == 0)
            {
                
                chaseturn = 0;
                chasecount = 0;
                gamestate = "decide";
                if (jumpintoblack)
                {
                    if (dir == 2)
                    {
                        if (row == 0)
                        {
                            gamestate = "beforejumpintoblack";
                            running = false;
                        }
                    }
                }
            }
            else if (dir == 3 && col == 3)
            {
                
                chaseturn = 0;
                chasecount = 0;
                gamestate = "decide";
                if (jumpintoblack)
                {
                    if (dir == 2)
                    {
                        if (row == 0)
                        {
                            gamestate = "beforejumpintoblack";
                            running = false;
                        }
                    }
                }
            }
            else
            {
                // Not yet at a wall: keep the facing and run one spot further.
                turndir = dir;
                if (turndir == 0)
                {
                    row++;
                }
                else if (turndir == 1)
                {
                   col--;
                }
                else if (turndir == 2)
                {
                    row--;
                }
                else if (turndir == 3)
                {
                    col++;
                }
                nextcol = col;
                nextrow = row;
                int spotnum = nextrow * 4 + nextcol;
                nextX = spots[spotnum].x;
                nextY = spots[spotnum].y;
                gamestate = "run";
            }


        }
        else
        {
	        
            // With jumpintoblack set, the target is row 0 in the current column, which leads the
            // boss to the edge where the off-grid jump starts.
            if (jumpintoblack)
            {
                nextrow = 0;
                nextcol = col;
            }
            else
            {
	            // check to closest spot
	            float closest = 100;
	            // Finds the spot nearest the turok by Manhattan distance |dx| + |dy|. The strict
	            // comparison lets the first spot win a tie, and if no spot is closer than 100,
	            // spot 0 is used.
	            int spotnum = 0;
	            for (int i = 0; i < spots.Length; i++)
	            {
		            if (Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y) < closest)
		            {
			            closest = Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y);
			            spotnum = i;
		            }
	            }

	            // Converts the index back to grid coordinates: col = index % 4, row = index / 4.
	            // Example: 14 gives row 3, col 2.
	            nextcol = spotnum % 4;
	            nextrow = spotnum / 4;
            }


            // Same rule for each facing. If the target lies in the lane straight ahead, keep
            // going; if it lies straight behind, turn around; at the edge with the target on the
            // current spot, pick a side at random. If the target is in another lane, keep going
            // while it is still ahead, otherwise turn toward its column or row.
            if (dir == 0)
            {
                if (nextcol == col)
                {
                    if (nextrow < row)
                    {
                        turndir = 2;
                    }
                    else if (row < 3)
                    {
                        turndir = dir;
                    }
                    else
                    {
	                    // A 50/50 pick between the two sideways facings.
	                    if (Random.Range(0, 100) >= 50)
                        {
                            turndir = 3;
                        }
	                    else
                        {
                            turndir = 1;
                        }
                    }
                }
                else
                {
                    if (row < nextrow)
                    {
                        turndir = dir;
                    }
                    else if (nextcol > col)
                    {
                        turndir = 3;
                    }
                    else if (nextcol < col)
                    {
                        turndir = 1;
                    }

                }
            }
            else if (dir == 1)
            {
                if (nextrow == row)
                {
                    if (nextcol > col)
                    {
                        turndir = 3;
                    }
                    else if (col > 0)
                    {
                        turndir = dir;
                    }
                    else
                    {
	                    if (Random.Range(0, 100) >= 50)
                        {
                            turndir = 0;
                        }
	                    else
                        {
                            turndir = 2;
                        }
                    }
                }
                else
                {
                    if (col > nextcol)
                    {
                        turndir = dir;
                    }
                    else if (nextrow > row)
                    {
                        turndir = 0;
                    }
                    else if (nextrow < row)
                    {
                        turndir = 2;
                    }
                }
            }
            else if (dir == 2)
            {
                if (nextcol == col)
                {
                    if (nextrow > row)
                    {
                        turndir = 0;
                    }
                    else if (row > 0)
                    {
                        turndir = dir;
                    }
                    else
                    {
	                    if (Random.Range(0, 100) >= 50)
                        {
                            turndir = 3;
                        }
	                    else
                        {
                            turndir = 1;
                        }
                    }
                }
                else
                {
                    if (row > nextrow)
                    {
                        turndir = dir;
                    }
                    else if (nextcol > col)
                    {
                        turndir = 3;
                    }
                    else if (nextcol < col)
                    {
                        turndir = 1;
                    }
                }
            }
            else if (dir == 3)
            {
                if (nextrow == row)
                {
                    if (nextcol < col)
                    {
                        turndir = 1;
                    }
                    else if (col < 3)
                    {
                        turndir = dir;
                    }
                    else
                    {
	                    if (Random.Range(0, 100) >= 50)
                        {
                            turndir = 0;
                        }
	                    else
                        {
                            turndir = 2;
                        }
                    }
                }
                else
                {
                    if (col < nextcol)
                    {
                        turndir = dir;
                    }
                    else if (nextrow > row)
                    {
                        turndir = 0;
                    }
                    else if (nextrow < row)
                    {
                        turndir = 2;
                    }
                }
            }

            // Counting the turn switches later DecideTurn calls to running straight.
            if (turndir != dir)
            {
                chaseturn++;
            }


            // Moves the destination one spot in the new facing.
            if (turndir == 0)
            {
                row++;
            }
            else if (turndir == 1)
            {
                col--;
            }
            else if (turndir == 2)
            {
                row--;
            }
            else if (turndir == 3)
            {
                col++;
            }

            // Clamping keeps the index within 0..15 when a random edge turn points off the grid.
            // The destination is then the current spot, so a run from there ends at once.
            if (row > 3)
            {
                row = 3;
            }
            else if (row < 0)
            {
                row = 0;
            }

            if (col > 3)
            {
                col = 3;
            }
            else if (col < 0)
            {
                col = 0;
            }

            nextcol = col;
            nextrow = row;
            int spotnum2 = nextrow * 4 + nextcol;
            nextX = spots[spotnum2].x;
            nextY = spots[spotnum2].y;

            // Keeping the facing runs right away; a new facing goes through Turn first.
            if (turndir == dir)
            {
                gamestate = "run";
            }
            else
            {
                gamestate = "turn"; 
            }
        }
    }

	/// <summary>
	/// Plays six roar frames of 5 ticks each (30 ticks), with the roar sound on frame 2, then hands
	/// over to DecideTurn.
	/// </summary>
	private void Roar()
    {
        
        turning = false;
        roaring = true;
        roarcount++;
        if(roarcount > 4)
        {
            roarcount = 0;
            roarframe++;
	        if(roarframe == 2)
	        {
		        Global.PlaySound(source, sounds[6], 0.4f);
            }
            if (roarframe > 6)
            {
                roarframe = 1;
                gamestate = "decideturn";
            }
        }
        if (gamestate == "roar")
        {
            if (dir == 1)
            {
                flip = false;
                framenum = 1 + roarframe;
            }
            else if (dir == 0)
            {
                flip = true;
                framenum = 1 + roarframe;
            }
            else if (dir == 2)
            {
                flip = true;
                framenum = 3 + roarframe;
            }
            else if (dir == 3)
            {
                flip = false;
                framenum = 3 + roarframe;
            }
        }
    }

    /// <summary>
    /// Plans a jump one lane sideways toward the turok. It takes the spot nearest the turok, limits
    /// the move to one row and one column, then cancels the part along the facing: dir 0 and 2 may
    /// change only the column, dir 1 and 3 only the row. If nothing is left to change, the boss
    /// attacks where it stands.
    /// </summary>
    private void BeforeSideJump()
    {
	    // check to closest spot
        float closest = 100;
        int spotnum = 0;
        for (int i = 0; i < spots.Length; i++)
        {
            if (Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y) < closest)
            {
                closest = Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y);
                spotnum = i;
            }
        }

        nextcol = spotnum % 4;
        nextrow = spotnum / 4;
        
        // Example: at row 1, col 1 facing dir 0, with the turok nearest spot 15 (row 3, col 3),
        // this step gives row 2, col 2. The facing rule below then resets the row to 1, so the
        // jump goes to spot 6.
        if (nextcol > col)
        {
            nextcol = col + 1;
        }
        else if (nextcol < col)
        {
            nextcol = col - 1;
        }

        if (nextrow > row)
        {
            nextrow = row + 1;
        }
        else if (nextrow < row)
        {
            nextrow = row - 1;
        }
        
        if (dir == 0)
        {
            nextrow = row;
        }
        else if (dir == 1)
        {
            nextcol = col;
        }
        else if (dir == 2)
        {
            nextrow = row;
        }
        else if (dir == 3)
        {
            nextcol = col;
        }

        sidejump = true;
        int spotnum2 = nextrow * 4 + nextcol;
        nextX = spots[spotnum2].x;
        nextY = spots[spotnum2].y;
        gamestate = "beforejump";
        // Starting upward speed shared by every jump; Jump describes the arc.
        jumpvel = 0.7f;
        Vector2 v2 = new Vector2();
        v2.x = nextX - X;
        v2.y = nextY - Y;
        // Unit direction to the target. Scaled by jumpspeed 0.17, it gives a one-column jump of
        // (3.72, 2.232) steps of about 0.146 in x and 0.087 in y.
        v2.Normalize();
        jxvel = (Mathf.Abs(v2.x)) * jumpspeed ;
        jyvel = (Mathf.Abs(v2.y)) * jumpspeed ;
        // The turok is already in this lane, so the boss skips the jump and attacks at once;
        // sidejump is cleared because no landing follows.
        if (col == nextcol && row == nextrow)
        {
            gamestate = "attack";
            attackframe = 1;
            sidejump = false;
        }

        // row and col are updated now, so from here on they name the landing spot.
        col = nextcol;
        row = nextrow;
    }

    /// <summary>
    /// Makes quarter turns toward turndir at 7 ticks per frame (14 per quarter). Once facing it,
    /// the boss runs while chase steps remain and otherwise side jumps. If covered or jumpintoblack
    /// is set, a side jump is replaced by a new roar and chase.
    /// </summary>
    private void Turn()
    {
	    // Checked before any turning, so a turn requested toward the current facing resolves on
	    // the same tick.
	    if (dir == turndir)
        {
            //lets hit the turok now
            if (chasecount > 0)
            {
                gamestate = "run";
            }
            else
            {
                gamestate = "beforesidejump";
                
                // A side jump ends in an attack; while covered, or while heading for the off-grid
                // jump, a fresh chase starts instead.
                if (covered || jumpintoblack)
                {
                    gamestate = "roar";
                    chasecount = 10;
                    hitturokwhilerunning = false;
                    chaseturn = 0;
                }
            }
        }
        else
        {
            turning = true;
            //clockwise
            if (dir == 1)
            {
                if (turndir == 0 || turndir == 3)
                {
                    turnstartframe = 1;
                    flip = false;
                }
                else
                {
                    turnstartframe = 3;
                    flip = true;
                }
            }
            else if (dir == 0)
            {
                if (turndir == 3)
                {
                    turnstartframe = 3;
                    flip = false;
                }
                else
                {
                    turnstartframe = 1;
                    flip = true;
                }
            }
            else if (dir == 3)
            {
                if (turndir == 2)
                {
                    turnstartframe = 5;
                    flip = false;
                }
                else
                {
                    turnstartframe = 7;
                    flip = true;
                }
            }
            else if (dir == 2)
            {
                if (turndir == 1 || turndir == 0)
                {
                    turnstartframe = 7;
                    flip = false;
                }
                else
                {
                    turnstartframe = 5;
                    flip = true;
                }
            }

            framenum = turnstartframe + turnframe;

            turncount++;
            // A threshold above 6 gives 7 ticks per turn frame and 14 per quarter turn, twice as
            // slow as TurnBack.
            if (turncount > 6)
            {
                turncount = 0;
                turnframe++;
                if (turnframe > 1)
                {
                    turnframe = 0;
                    if (flip)
                    {
                        dir++;
                        if (dir > 3)
                        {
                            dir = 0;
                        }
                    }
                    else
                    {
                        dir--;
                        if (dir < 0)
                        {
                            dir = 3;
                        }
                    }
                    // Checked again right after each quarter, so the follow-up state is set on the
                    // tick the facing arrives.
                    if (dir == turndir)
                    {
                        //lets hit the turok now
                        if (chasecount > 0)
                        {
                            gamestate = "run";
                        }
                        else
                        {
                            gamestate = "beforesidejump";
                            
                            if (covered || jumpintoblack)
                            {
                                gamestate = "roar";
                                chasecount = 10;
                                hitturokwhilerunning = false;
                                chaseturn = 0;
                            }
                        }
                    }
                    else
                    {
                        //clockwise
                        if (dir == 1)
                        {
                            if (turndir == 0 || turndir == 3)
                            {
                                turnstartframe = 1;
                                flip = false;
                            }
                            else
                            {
                                turnstartframe = 3;
                                flip = true;
                            }
                        }
                        else if (dir == 0)
                        {
                            if (turndir == 3)
                            {
                                turnstartframe = 3;
                                flip = false;
                            }
                            else
                            {
                                turnstartframe = 1;
                                flip = true;
                            }
                        }
                        else if (dir == 3)
                        {
                            if (turndir == 2)
                            {
                                turnstartframe = 5;
                                flip = false;
                            }
                            else
                            {
                                turnstartframe = 7;
                                flip = true;
                            }
                        }
                        else if (dir == 2)
                        {
                            if (turndir == 1 || turndir == 0)
                            {
                                turnstartframe = 7;
                                flip = false;
                            }
                            else
                            {
                                turnstartframe = 5;
                                flip = true;
                            }
                        }
                    }
                }
            }
        }
    }
	
	/// <summary>
	/// Plans a jump of at most one row and one column toward the spot nearest the turok, so
	/// diagonal moves are allowed. When that spot is the current one, the direction has zero
	/// length, Vector2.Normalize leaves it at zero, and the boss jumps straight up and lands in
	/// place.
	/// </summary>
	private void DirectJump()
    {
	    // check to closest spot
        float closest = 100;
        int spotnum = 0;
        for (int i = 0; i < spots.Length; i++)
        {
            if (Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y) < closest)
            {
                closest = Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y);
                spotnum = i;
            }
        }

        nextcol = spotnum % 4;
        nextrow = spotnum / 4;

        
        if (nextcol > col)
        {
            nextcol = col + 1;
        }
        else if (nextcol < col)
        {
            nextcol = col - 1;
        }

        if (nextrow > row)
        {
            nextrow = row + 1;
        }
        else if (nextrow < row)
        {
            nextrow = row - 1;
        }

        int spotnum2 = nextrow * 4 + nextcol;
        nextX = spots[spotnum2].x;
        nextY = spots[spotnum2].y;

        // row and col are updated ahead of the jump, so they already name the landing spot.
        col = nextcol;
        row = nextrow;
        gamestate = "beforejump";
        jumpvel = 0.7f;
        Vector2 v2 = new Vector2();
        v2.x = nextX - X;
        v2.y = nextY - Y;
        v2.Normalize();
        jxvel = (Mathf.Abs(v2.x)) * jumpspeed;
        jyvel = (Mathf.Abs(v2.y)) * jumpspeed;
    }

	/// <summary>
	/// Crouch before takeoff: jumpframe advances every 5 ticks, and once it passes 5 the jump sound
	/// and effect play and the state becomes jump. Starting from frame 1 this takes 25 ticks; a
	/// chained side jump starts at frame 2 and takes 20.
	/// </summary>
	private void BeforeJump()
    {
        jumping = true;
	    turning = false;
        jumpcount++;
        if (jumpcount > 4)
        {
            jumpcount = 0;
            jumpframe++;
            if (jumpframe > 5)
            {
	            Global.PlaySound(source, sounds[4], 0.4f);
                jumpfx.gameObject.SetActive(true);
                jumpfx.Reset();
                jumpfx.SetPos(X, Y, sr.sortingOrder-1);
                gamestate = "jump";
                // As a trigger, the collider no longer blocks bodies or raises OnCollisionEnter2D,
                // so no ramming happens in flight; Jump makes the collider solid again on landing.
                pcol.isTrigger = true;
            }
        }
        
        if (dir == 0)
        {
            flip = true;
        }
        else if (dir == 1)
        {
            flip = false;
        }
        else if (dir == 2)
        {
            flip = true;
        }
        else if (dir == 3)
        {
            flip = false;
        }
    }

    /// <summary>
    /// Moves one tick along the arc. The height gains jumpvel, which then drops by 0.1, while X and
    /// Y step toward the target by jxvel and jyvel and snap onto it within one step. If the boss
    /// would start falling while still more than 2 units away in Manhattan distance, jumpvel is
    /// held at 0 and it hangs at the peak until close enough. Touchdown snaps to the target and
    /// applies the landing effects.
    /// </summary>
    private void Jump()
    {
        // From 0.7, the heights run 0.7, 1.3, 1.8, 2.2, 2.5, 2.7, 2.8, and the fall mirrors the
        // climb.
        jumpheight += jumpvel;
        jumpvel -= 0.1f;
        if (jumpvel < 0)
        {
	        if (Mathf.Abs(X - nextX) + Mathf.Abs(Y - nextY) > 2)
        	{
	            jumpvel = 0;
            }
        }

        // Snapping when within one step keeps the boss from overshooting the target on either
        // axis.
        if (X < nextX - jxvel)
        {
            MoveX(jxvel);
        }
        else if (X > nextX + jxvel)
        {
            MoveX(-jxvel);
        }
        else
        {
            MoveX(nextX - X);
        }

        if (Y < nextY - jyvel)
        {
            MoveY(jyvel);
        }
        else if (Y > nextY + jyvel)
        {
            MoveY(-jyvel);
        }
        else
        {
            MoveY(nextY - Y);
        }

        // Falling shows frame 8. While rising, frame 6 from the crouch becomes 7 once jumpcount
        // passes 4.
        if (jumpvel < 0)
        {
            jumpframe = 8;
        }
        else if (jumpframe < 7)
        {
            jumpcount++;
            if (jumpcount > 4)
            {
                jumpframe++;
            }
        }
        
        if (dir == 0)
        {
            flip = true;
        }
        else if (dir == 1)
        {
            flip = false;
        }
        else if (dir == 2)
        {
            flip = true;
        }
        else if (dir == 3)
        {
            flip = false;
        }

        // Touchdown: the position is snapped onto the target and Land takes over from frame 9.
        if (jumpheight <= 0)
        {
            MoveX(nextX - X);
            MoveY(nextY - Y);
            jumpheight = 0;
                gamestate = "land";
                jumpframe++;
            pcol.isTrigger = false;

            // Each landing spawns a new DinoAttack from the prefab at the landing point, separate
            // from the reused dinoattack of Attack; -1 goes where Attack passes dir.
            DinoAttack jump = Instantiate(attackprefab);
            jump.SetPos(X, Y, -1);
		    Global.PlaySound(source, sounds[5], 0.4f);
	        
	        // row is -1 only after the off-grid jump, and that landing splashes instead of shaking
	        // the ground.
	        if (row >= 0)
	        {

		        for (int i = 0; i < landfxs.Length; i++)
		        {
			        landfxs[i].gameObject.SetActive(true);
			        landfxs[i].Reset();
			        if (i == 0)
			        {
				        landfxs[i].SetPos(X - 1.8f, Y + 1.2f, sr.sortingOrder-1);
			        }
			        else if (i == 1)
			        {
				        landfxs[i].SetPos(X + 1.9f, Y - 1f, sr.sortingOrder+1);
			        }
			        else if (i == 2)
			        {
				        landfxs[i].SetPos(X - 2.1f, Y - 1f, sr.sortingOrder+1);
			        }
			        else if (i == 3)
			        {
				        landfxs[i].SetPos(X + 1.6f, Y + 1.2f, sr.sortingOrder-1);
			        }
		        }

		        for (int i = 0; i < quakefx.Length; i++)
		        {
			        quakefx[i].gameObject.SetActive(true);
			        quakefx[i].Reset();
		        }
						
                // A grounded turok is stunned by the impact; an airborne one only gets camera
                // shake.
                if (turok.Jumpheight() <= 0)
                {
	                turok.GroundStun();
                } else { turok.shakecamera = 10; }
		        
		        // Andar is also hit on every on-grid landing, with -1 where the run collision
		        // passes dir.
		        andar.GetHit(-1);
	        }
	        else
	        {
		        Global.PlaySound(source, sounds[0], 0.4f);
                splasher.gameObject.SetActive(true);
                splasher.Reset();
                splasher.SetPos(X, Y, sr.sortingOrder + 5);
	        }


        }
    }

    /// <summary>
    /// Recovery after touchdown. It leads to an attack after a side jump, to a decision, to another
    /// chained side jump or, off the grid, to the return as covered. Frames advance every 6 ticks
    /// on the grid and every 16 off it, and the landing ends after frame 11.
    /// </summary>
    private void Land()
    {
	    // Off the grid, covered comes back as soon as the splash effect shows frame 3, before the
	    // landing ends.
	    if (row < 0 && splasher.framenum == 3)
	    {
		    covered = true;
	    }

	    jumpcount++;
        
        // Reads as (row >= 0 && jumpcount > 5) || jumpcount > 15, because && binds tighter than
        // ||.
        if (row >= 0 && jumpcount > 5 || jumpcount > 15)
        {
            jumpcount = 0;
            jumpframe++;
            if (jumpframe > 11)
            {
                // A side jump that lands on the grid is followed by an attack from the landing
                // spot.
                if (sidejump && row >= 0)
                {
                    gamestate = "attack";
                    sidejump = false;
                    attackframe = 1;
                }
                else
                {
                    gamestate = "decide";
	                
	                // After the off-grid landing the boss is covered again, gets 1800 ticks of
	                // uncovered time before the next jumpintoblack, and turns to dir 0 before
	                // roaring.
	                if (row < 0)
	                {
		                covered = true;
		                
		                turndir = 0;
		                gamestate = "turnback";
		                
		                attacking = false;
		                turning = false;
		                running = false;
		                jumping = false;
		                
		                cleantime = 1800;
		                hitwhileclean = false;
	                }
                }
                
                // Reset so the next jump's crouch starts at frame 1.
                jumpframe = 1;
            }
            else if (jumpframe > 9 && sidejumpcount < 3 && row >= 0)
            {
                if (jumpintoblack)
                {
                    if (dir == 2)
                    {
                        if (row == 0)
                        {
                            gamestate = "beforejumpintoblack";
                            running = false;
                        }
                    }
                }
                else if (sidejump)
                {
	                
	                // check to closest spot
                    float closest = 100;
                    int spotnum = 0;
                    for (int i = 0; i < spots.Length; i++)
                    {
                        if (Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y) < closest)
                        {
                            closest = Mathf.Abs(turok.X - spots[i].x) + Mathf.Abs(turok.Y - spots[i].y);
                            spotnum = i;
                        }
                    }

                    nextcol = spotnum % 4;
                    nextrow = spotnum / 4;

                    // The lane is the column for dir 0 and 2, which move along rows, and the row
                    // for dir 1 and 3.
                    bool samelane = false;
                    if (dir == 0 || dir == 2)
                    {
                        if (nextcol == col)
                        {
                            samelane = true;
                        }
                    }
                    else if (dir == 1 || dir == 3)
                    {
                        if (nextrow == row)
                        {
                            samelane = true;
                        }
                    }
                    
                    
                    if (!samelane)
                    {
                        gamestate = "beforesidejump";
                        // Frame 2 shortens the next crouch by one frame, and sidejumpcount caps
                        // the chain at 3.
                        jumpframe = 1;
                        if (gamestate == "beforesidejump")
                        {
                            jumpframe = 2;
                            sidejumpcount++;
                        }
                    }
                    
                }
            }


        }

        // Frames 1 to 5 of the landing clip face the camera and frames 6 and up face away; flip
        // mirrors both per facing.
        if (gamestate == "land")
        {
            if (dir == 0)
            {
                flip = true;
                framenum = 1 + jumpframe;
            }
            else if (dir == 1)
            {
                flip = false;
                framenum = 1 + jumpframe;
            }
            else if (dir == 2)
            {
                flip = true;
                framenum = 6 + jumpframe;
            }
            else if (dir == 3)
            {
                flip = false;
                framenum = 6 + jumpframe;
            }
        }
    }

    /// <summary>
    /// Stomp. Frames advance every 6 ticks on frame 1 and every 5 ticks after that. On frame 4 the
    /// hit area dinoattack and the matching shockwave appear in front of the boss and the camera
    /// shakes. Past frame 8 the attack ends holding frame 8, counts a head hit if uncovered and
    /// sets shouldjump for the next decision.
    /// </summary>
    private void Attack()
    {
        turning = false;
        jumping = false;
        attacking = true;
        attackcount++;
        // Reads as (attackframe == 1 && attackcount > 5) || (attackframe != 1 && attackcount > 4).
        if (attackframe == 1 && attackcount > 5 || attackframe != 1 && attackcount > 4)
        {
	        attackcount = 0;
            attackframe++;
            if (attackframe == 4)
            {
                dinoattack.gameObject.SetActive(true);
                dinoattack.Reset();


                // Offsets place the hit area about 2 units ahead along the facing, with y scaled
                // by 0.6 to follow the grid. Example for dir 0 at X, Y: (X + 2, Y - 1.2).
                if (dir == 0)
                {
                    dinoattack.SetPos(X + 2, Y - (2 * xratio), dir);
                }
                else if (dir == 1)
                {
                    dinoattack.SetPos(X - 2, Y - (1.8f * xratio), dir);
                }
                else if (dir == 2)
                {
                    dinoattack.SetPos(X - 2.1f, Y + (2 * xratio), dir);
                }
                else if (dir == 3)
                {
                    dinoattack.SetPos(X + 1.9f, Y + (2.1f * xratio), dir);
                }

                if (dir == 2 || dir == 0)
                {
                    shockwaveflip.gameObject.SetActive(true);
                    shockwaveflip.Reset();
                    // The shockwave starts where the hit area was just placed; the flipped variant
                    // serves the two mirrored facings.
                    shockwaveflip.SetPos(dinoattack.transform.position.x, dinoattack.transform.position.y, dir);
                }
                else
                {
                    shockwave.gameObject.SetActive(true);
                    shockwave.Reset();
                    shockwave.SetPos(dinoattack.transform.position.x, dinoattack.transform.position.y, dir);
                }

                turok.shakecamera = 10;
            }
            else if (attackframe > 8)
            {
                if (!covered)
                {
                    headhitnum++;
                }
                gamestate = "decide";
                attackframe = 8;
                shouldjump = true;
            }
        }
       

        if (gamestate == "attack")
        {
            if (dir == 0)
            {
                flip = true;
            }
            else if (dir == 1)
            {
                flip = false;
            }
            else if (dir == 2)
            {
                flip = true;
            }
            else if (dir == 3)
            {
                flip = false;
            }
        }
    }

    /// <summary>
    /// Moves toward nextX, nextY by runspeed in x and runspeed * 0.6 in y per tick, cycling six run
    /// frames every 5 ticks with footsteps on frames 2 and 5. On exact arrival it starts the
    /// off-grid run-up when jumpintoblack is set at row 0 facing dir 2, roars if the turok was
    /// rammed, and otherwise asks DecideTurn for the next step.
    /// </summary>
    private void Run()
    {
        roaring = false;
        turning = false;
        attacking = false;
        running = true;
        runcount++;
        if (runcount > 4)
        {
            runcount = 0;
            runframe++;
	        if(runframe == 2 || runframe == 5)
	        {
		        if (runframe == 2)
		        {
			        Global.PlaySound(source, sounds[7], 0.1f);
		        }
		        else
		        {
			        Global.PlaySound(source, sounds[8], 0.1f);
		        }
	        }

	        if (runframe > 6)
            {
                runframe = 1;
            }
        }

       

        // Each axis snaps to the target within one step, so arrival is exact. Because the grid
        // slope is 0.6, both axes need the same number of steps: at runspeed 0.15, 3.72 / 0.15 =
        // 24.8, so one spot takes 25 ticks.
        if (X < nextX - runspeed)
        {
            MoveX(runspeed);
        }
        else if (X > nextX + runspeed)
        {
            MoveX(-runspeed);
        }
        else
        {
            MoveX(nextX - X);
        }

        if (Y < nextY - runspeed * xratio)
        {
            MoveY(runspeed * xratio);
        }
        else if (Y > nextY + runspeed * xratio)
        {
            MoveY(-runspeed * xratio);
        }
        else
        {
            MoveY(nextY - Y);
        }



        if (dir == 1)
        {
            flip = false;
        }
        else if (dir == 0)
        {
            flip = true;
        }
        else if (dir == 3)
        {
            flip = false;
        }
        else if (dir == 2)
        {
            flip = true;
        }
        
        // Exact equality is reliable here because both axes snap onto the target.
        if(Mathf.Abs(X - nextX) + Mathf.Abs(Y - nextY) <= 0)
        {
	        if (jumpintoblack && dir == 2 && row == 0)
            {
                gamestate = "beforejumpintoblack";
                running = false;
            }
	        else if (hitturokwhilerunning)
            {
                chasecount = 0;
                gamestate = "roar";
            }
            else
            {
                gamestate = "decideturn";
            }


            
        }

    }

    /// <summary>
    /// Waits 61 ticks at the row-0 edge, then plans a jump 1.5 spot widths beyond it in the dir 2
    /// direction, off the grid. From a spot at (x, y) the target is (x - 5.58, y + 3.348). row is
    /// then set to -1 so that Jump and Land treat the landing as off the grid.
    /// </summary>
    private void BeforeJumpBlack()
    {
        
        jumpblackcount++;
        if (jumpblackcount > 60)
        {
            jumpblackcount = 0;
            nextrow = row;
            nextcol = col;
            int spotnum2 = nextrow * 4 + nextcol;
            nextX = spots[spotnum2].x - spotdist * 1.5f;
            nextY = spots[spotnum2].y + (spotdist * 1.5f * xratio);

            col = nextcol;
            row = nextrow;
            gamestate = "beforejump";
            jumpvel = 0.7f;
            Vector2 v2 = new Vector2();
            v2.x = nextX - X;
            v2.y = nextY - Y;
            // For this jump the unit vector is about (0.857, 0.514), giving steps of 0.146 in x
            // and 0.087 in y.
            v2.Normalize();
            jxvel = (Mathf.Abs(v2.x)) * jumpspeed;
            jyvel = (Mathf.Abs(v2.y)) * jumpspeed;
	  
            // row equal to negligible number indicates that it is on ground but completely blacked out
            row = -1;
        }
    }

    /// <summary>
    /// Each unpaused tick updates the cleanliness timer, checks for death, runs the handler for
    /// gamestate and then Draw. While paused nothing runs, including Draw.
    /// </summary>
    private void FixedUpdate()
    {
        if (!Global.gamepaused)
        {
            // Uncovered time runs cleantime down; at 0, jumpintoblack is set on every tick until
            // covered returns and clears it.
            if (!covered)
            {
                if (cleantime > 0)
                {
                    cleantime--;
                }
                else
                {
                    jumpintoblack = true;
                }
            }
            else
            {
                jumpintoblack = false;
            }
            
            // Death waits until the boss is on the ground, then is reapplied every tick,
            // overriding any other state.
            if (hp <= 0 && jumpheight <= 0)
            {
                hp = 0;
                dead = true;
                gamestate = "dead";
            }

            if (gamestate == "start")
            {
                gamestate = "walkout";
            }
            else if (gamestate == "dead")
            {
                Dead();
            }
            else if(gamestate == "walkout")
            {
	            // Walk-out: the boss faces dir 1 and runs from the start spot 7 two spots along
	            // its row to spot 5 (row 1, col 1) in one straight run.
	            dir = 1;
                nextrow = 1;
                nextcol = 1;
                nextX = spots[nextrow * 4 + nextcol].x;
                nextY = spots[nextrow * 4 + nextcol].y;
                col = nextcol;
                row = nextrow;
                gamestate = "run";
            }
            else if(gamestate == "decide")
            {
                Decide();
            }
            else if(gamestate == "decideturn")
            {
               DecideTurn();
            }
	        else if(gamestate == "turnback")
	        {
		        TurnBack();
	        }
            else if (gamestate == "roar")
            {
                Roar();
            }
            else if (gamestate == "beforesidejump")
            {
                BeforeSideJump();
            }


            else if(gamestate == "startturn")
            {
                // With jumpintoblack set, the boss turns to dir 2 toward row 0. Otherwise it faces
                // the turok's quadrant: right and above gives 3, right and below 0, left and above
                // 2, left and below 1.
                if (jumpintoblack)
                {
                    turndir = 2;
                }
                else
                {
                    if (turok.X > X)
                    {
                        if (turok.Y > Y)
                        {
                            turndir = 3;
                        }
                        else
                        {
                            turndir = 0;
                        }
                    }
                    else
                    {
                        if (turok.Y > Y)
                        {
                            turndir = 2;
                        }
                        else
                        {
                            turndir = 1;
                        }
                    }
                }
                
                gamestate = "turn";
            }
            else if(gamestate == "turn")
            {
               Turn();
            }
            
            else if (gamestate == "directjump")
            {
                DirectJump();
            }
            else if (gamestate == "beforejump")
            {
                BeforeJump();
            }
            else if (gamestate == "jump")
            {
                Jump();
            }
            else if (gamestate == "land")
            {
                Land();
            }
            else if (gamestate == "attack")
            {
                Attack();
            }
            else if(gamestate == "run")
            {
                Run();
            }
            else if (gamestate == "beforejumpintoblack")
            {
                BeforeJumpBlack();
            }

            Draw();
        }

    }

    /// <summary>
    /// Turns the state into visuals on the spawned objects: a red flash while hittime is above 1,
    /// mirroring from flip, and one body clip chosen by the first active flag in the order dead,
    /// turning, attacking, jumping, roaring, running, then dizzy (uncovered only) or standing. The
    /// covered and clean clip sets mirror each other. Each frame plays at normalized time counter /
    /// (frame count + 1).
    /// </summary>
    private void Draw()
    {

        if (hittime > 0)
        {
            if (hittime > 1)
            {
                drawsr.color = Color.red;
                drawhead.GetComponent<SpriteRenderer>().color = Color.red;
            }
            else
            {
                drawsr.color = Color.white;
                drawhead.GetComponent<SpriteRenderer>().color = Color.white;
            }

            hittime--;
        }


        if (flip)
        {
            drawsr.flipX = true;
            drawhead.GetComponent<SpriteRenderer>().flipX = true;
        }
        else
        {
            drawsr.flipX = false;
            drawhead.GetComponent<SpriteRenderer>().flipX = false;
        }

        fronthead = false;
        drawhead.gameObject.SetActive(true);
	    if (covered)
        {
	        
            // Back-facing clips leave fronthead false, so the head object is hidden for them.
            if (dead)
            {
                drawa.Play("deathlessdeath", 0, framenum / 5);
                drawhead.GetComponent<Animator>().Play("deathhead", 0, framenum / 5);
                fronthead = true;
            }
            else if (turning)
            {
                drawa.Play("deathlessturn", 0, framenum / 9);
            }
            else if (attacking)
            {
	            if (dir < 2)
                {
                    
                    // attackframe / 9 picks the frame within the clip; for example, frame 4 plays
                    // at about 0.444.
                    drawa.Play("deathlessattack", 0, attackframe / 9);
                    drawhead.GetComponent<Animator>().Play("attackheadcover", 0, attackframe / 9);
                    fronthead = true;
                }
                else
                {
                    drawa.Play("deathlessattackback", 0, attackframe / 9);
                }
            }
            else if (jumping)
            {
	            if (dir < 2)
                {
                    
                    drawa.Play("deathlessjump", 0, jumpframe / 12);
                    drawhead.GetComponent<Animator>().Play("jumpheadcover", 0, jumpframe / 12);
                    fronthead = true;
                }
                else
                {
                    drawa.Play("deathlessjumpback", 0, jumpframe / 12);
                }
            }
            else if (roaring)
            {
	            if (dir < 2)
                {
                    
                    drawa.Play("deathlessroar", 0, roarframe / 7);
                    drawhead.GetComponent<Animator>().Play("roarheadcover", 0, roarframe / 7);
                    fronthead = true;
                }
                else
                {
                    drawa.Play("deathlessroarback", 0, roarframe / 7);
                }
            }
            else if (running)
            {
	            if (dir < 2)
                {
                    
                    drawa.Play("deathlessrun", 0, runframe / 7);
                    drawhead.GetComponent<Animator>().Play("runheadcover", 0, runframe / 7);
                    fronthead = true;
                }
                else
                {
                    drawa.Play("deathlessrunback", 0, runframe / 7);
                }
            }
            else
            {
                // Six idle frames of 5 ticks each are counted here because no state handler
                // advances them.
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
	            if (dir < 2)
                {
                    
                    drawa.Play("deathlessstand", 0, standframe / 7);
                    drawhead.GetComponent<Animator>().Play("standheadcover", 0, standframe / 7);
                    fronthead = true;
                    
                }
                else
                {
                    drawa.Play("deathlessstandback", 0, standframe / 7);
                }
            }
        }
        else
        {
            if (dead)
            {
                if (turning)
                {
                    drawa.Play("deathlessturnclean", 0, framenum / 9);
                }
                else
                {
                    drawa.Play("deathlessdeathclean", 0, deadframe / 10);
                    drawhead.GetComponent<Animator>().Play("deathhead", 0, deadframe / 10);
                    fronthead = true;
                }
            }
            else if (turning)
            {
                drawa.Play("deathlessturnclean", 0, framenum / 9);
            }
            else if (attacking)
            {
	            if (dir < 2)
                {
		            
                    drawa.Play("deathlessattackclean", 0, attackframe / 9);
                    drawhead.GetComponent<Animator>().Play("attackhead", 0, attackframe / 9);
                    fronthead = true;
                }
                else
                {
                    drawa.Play("deathlessattackbackclean", 0, attackframe / 9);
                }
            }
            else if (jumping)
            {
	            if (dir < 2)
                {
                    
                    drawa.Play("deathlessjumpclean", 0, jumpframe / 12);
                    drawhead.GetComponent<Animator>().Play("jumphead", 0, jumpframe / 12);
                    fronthead = true;
                }
                else
                {
                    drawa.Play("deathlessjumpbackclean", 0, jumpframe / 12);
                }
            }
            else if (roaring)
            {
	            if (dir < 2)
                {
                    
                    drawa.Play("deathlessroarclean", 0, roarframe / 7);
                    drawhead.GetComponent<Animator>().Play("roarhead", 0, roarframe / 7);
                    fronthead = true;
                }
                else
                {
                    drawa.Play("deathlessroarbackclean", 0, roarframe / 7);
                }
            }
            else if (running)
            {
	            if (dir < 2)
                {
                    drawa.Play("deathlessrunclean", 0, runframe / 7);
                    drawhead.GetComponent<Animator>().Play("runhead", 0, runframe / 7);
                    fronthead = true;
                    
                }
                else
                {
                    drawa.Play("deathlessrunbackclean", 0, runframe / 7);
                }
            }
            else if (dizzy)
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
	            if (dir < 2)
                {
		            
                    drawa.Play("deathlessdizzy", 0, standframe / 7);
                    drawhead.GetComponent<Animator>().Play("dizzyhead", 0, standframe / 7);
                    fronthead = true;
                    
                }
                else
                {
                    drawa.Play("deathlessdizzyback", 0, standframe / 7);
                }
                
            }
            else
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
	            if (dir < 2)
                {
                    drawa.Play("deathlessstandclean", 0, standframe / 7);
                    drawhead.GetComponent<Animator>().Play("standhead", 0, standframe / 7);
                    fronthead = true;
                    
                }
                else
                {
                    drawa.Play("deathlessstandbackclean", 0, standframe / 7);
                }
            }
        }
        
        // The body takes the hidden sprite's order, so it sorts by ground position; the head sits
        // 120 above to draw over the body, and the shadow 10 below.
        drawsr.sortingOrder = sr.sortingOrder;
        drawhead.GetComponent<SpriteRenderer>().sortingOrder = sr.sortingOrder + 120;


	    shadesr.sortingOrder = sr.sortingOrder - 10;
        // Only the drawn sprites rise by jumpheight; the transform, the collider and the shadow
        // stay at ground level.
        draw.transform.position = new Vector3(transform.position.x, transform.position.y + jumpheight, transform.position.z);
        drawhead.transform.position = new Vector3(transform.position.x, transform.position.y + jumpheight, transform.position.z);
        shade.transform.position = transform.position;
	    if (fronthead)
        {
            drawhead.gameObject.SetActive(true);
        }
        else
        {
            drawhead.gameObject.SetActive(false);
        }
    }
    
	/// <summary>
	/// Moves along x and refreshes the X cache, because the handlers read X rather than the
	/// transform.
	/// </summary>
	void MoveX(float x)
    {
        transform.position = new Vector3(transform.position.x + x, transform.position.y, transform.position.z);
        X = transform.position.x;
    }

    /// <summary>
    /// Also recomputes the sorting order from the new y, plus 40. At y = 2, (int)(2 * -60 + 40) =
    /// -80; a lower y gives a higher order, so the sprite draws in front.
    /// </summary>
    void MoveY(float y)
    {
        transform.position = new Vector3(transform.position.x, transform.position.y + y, transform.position.z);
        sr.sortingOrder = (int)((transform.position.y * -60) + 40);
        Y = transform.position.y;
    }

    /// <summary>
    /// Moves straight to a point and refreshes X, Y and the sorting order without the +40 that
    /// MoveY adds.
    /// </summary>
    void SetXY(float x, float y)
    {
        transform.position = new Vector3(x, y, transform.position.z);
        X = transform.position.x;
        sr.sortingOrder = (int)((transform.position.y * -60));
        Y = transform.position.y;
    }

    /// <summary>
    /// Takes hits from turok attacks and arrows only while alive and within 0.2 of the ground. When
    /// covered, a melee hit bounces the turok and an arrow breaks. When uncovered, hp drops by the
    /// attack's charge or the arrow's strength, run speed is refreshed and the red flash starts.
    /// Objects already flagged as used are ignored.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!dead)
        {
            if (jumpheight <= 0.2f)
            {
                if (collision.gameObject.tag == "TurokAttack")
                {
                    TurokAttack ta = collision.gameObject.GetComponent<TurokAttack>();
                    if (!ta.hit)
                    {
                        if (covered)
                        {
                            turok.AttackBounce();
                            ta.hit = true;
                        }
                        else
                        {
                            fxpool.Slashfx(ta.charge, X, Y + 1, sr.sortingOrder+1);
                            // Refreshing run speed right after the damage makes the boss faster at
                            // once as hp drops.
                            hp -= ta.charge;
	                        SetRunSpeed();
                            turok.shakecamera = 5;
                            turok.HitEnemy(ta.charge);
                            hittime = 5;
                            hitwhileclean = true;
		                    Global.PlaySound(source, sounds[3], 0.4f);
                        }

                    }
                } else if (collision.gameObject.tag == "Arrow")
                {
	                Arrow ar = collision.gameObject.GetComponent<Arrow>();
	                if (!ar.destroy && !ar.hit)
                    {
                        if (covered)
                        {
                            ar.broken = true;
                            ar.destroy = true;
                        }
                        else
                        {
                            hp -= ar.strength;
	                        SetRunSpeed();
                            hittime = 5;
                            ar.destroy = true;
                            ar.hitenemy = true;
                            ar.hit = true;
                            hitwhileclean = true;
		                    Global.PlaySound(source, sounds[3], 0.4f);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ramming damage while running: a turok whose hittime is 0 or less loses 10 hp, is knocked
    /// back along dir, and the run then ends in a roar. Andar is hit with dir as well. These events
    /// cannot occur in flight, because the collider is a trigger then.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
	    if (!dead)
        {
            if (running)
            {
                if (collision.gameObject.tag == "Turok")
                {
                    Turok t = collision.gameObject.GetComponent<Turok>();
                    if (t.hittime <= 0)
                    {
	                    t.hp -= 10;
                        t.getHit(dir, 0.1f);
                        hitturokwhilerunning = true;
                    }
                }
                else if (collision.gameObject.tag == "Andar")
                {
                    Andar a = collision.gameObject.GetComponent<Andar>();
                    a.GetHit(dir);
                }
            }
        }
    }
    
}
