/*
 * Drives a boss that swims between three slots on a diagonal, attacks from them and can be hurt. A
 * hidden sprite holds the logic while a separate `draw` instance, with its animator frozen, shows
 * frames that the code picks by normalized time. FixedUpdate picks one state per step: dying,
 * running the current attack, or swimming toward the next slot. When a swim reaches its slot, an
 * attack is chosen from slot, health and `attackagain`. The attack then sets the wait before the
 * next move and attack. Damage comes from a body collider flag during strike windows and from
 * player attacks or arrows hitting this object's trigger.
 */
using UnityEngine;

public class Longneck : MonoBehaviour {
  protected Transform form = null;
  protected Animator anim = null;
  protected SpriteRenderer sr = null;
  /// <summary>
  /// Prefab cloned in Awake as the visible sprite; this object's own renderer is made invisible and
  /// only positions and sorts it.
  /// </summary>
  public GameObject drawer = null;
	protected Turok turok=null;
	protected GameObject draw=null;
	private SpriteRenderer drawsr=null;
  public RuntimeAnimatorController[] animations=null;
  protected float framenum=0;
  protected float X = 0;//xpos
  protected float Y = 0;//ypos
	public int maxhp = 1000;
	public int hp = 1000;
	private int hitstrength = 10;
	/// <summary>
	/// Step counters: when `movewait` hits 0 a new slot is chosen, and `attackwait` counts down at
	/// the slot before an attack starts; both are reset when an attack ends.
	/// </summary>
	private int movewait=50;
	private int attackwait=50;
	public GameObject moveeffectprefab=null;
	private GameObject moveeffect=null;
	private SpriteRenderer mesr=null;
	private Animator meani=null;
	private float deadframe=1;
	private float swimframe = 1;
	private float moveeffectframe = 1;
	private float moveframe = 1;
	public Trigger a1prefab=null;
	private Trigger attacktrigger=null;
	public fx afx1=null;
	public fx afx2=null;
	private fx attackfx1=null;
	private fx attackfx2=null;
	private Trigger attack1collide=null;
	private int attackstrength=10;
	/// <summary>
	/// Steps that frame 9 of attack 0 is held, the window where the lowered body can be struck.
	/// </summary>
	private int opentime = 30;
	public bool dead = false;
	private Raft raft=null;
	/// <summary>
	/// Attack in progress: 0 and 4 are strikes that open a punish window, and 2 and 3 are slams
	/// whose trigger slides down-right or up-left along the diagonal.
	/// </summary>
	private int attacknum=0;
	private float attackcount=0;
	private float attackframe=0;
	private bool attacking=false;
	/// <summary>
	/// Current slot, 0 to 2, counted from `startpos` along the diagonal.
	/// </summary>
	private int swimpos=0;
	/// <summary>
	/// Origin of the slot diagonal, set from the spawn point in Awake or passed in through SetPos.
	/// </summary>
	private Vector2 startpos = Vector2.zero;
	private Vector2 nextpos = Vector2.zero;
	private bool hit=false;
	private bool hitthisattack=false;
	private int hitcount=0;
	private int hitframe=0;
	private int deadcount=0;
	private int hittime=0;
	public AudioClip[] sounds=null;
	private AudioSource source=null;
	private float movespeed=0.1f;
	private int rehit=0;
	/// <summary>
	/// Attacks left in the faster, red variant; above 0 it doubles swim speed, picks attack 4 over
	/// 0 and selects red animations.
	/// </summary>
	private int attackagain=0;
	private bool gothit=false;
	private int swimcount=0;
	private Color visible=new Color();
	private Color invisible=new Color();
	private int moveeffectcount=0;
	private bool hitturokthisattack=false;
	/// <summary>
	/// Extra steps held on each of slam frames 2 to 4, set per difficulty.
	/// </summary>
	private int slamwindup=0;
	private Animator drawa=null;
		private Vector3 tpos=new Vector3();
		private Vector2 tempv=new Vector2();
		
		/// <summary>
		/// Reuses one Vector3 field instead of building a new one each call; the struct is returned
		/// by value.
		/// </summary>
		private Vector3 TPos(float x,float y,float z){
			tpos.x=x;
			tpos.y=y;
			tpos.z=z;
			return tpos;
		}
		private Vector2 TempV(float x,float y){
			tempv.x=x;
			tempv.y=y;
			return tempv;
		}
		/// <summary>
		/// Vertical scale for the diagonal: a move of x sideways goes 0.625·x vertically, so slot 1
		/// at +1.25 in x sits 0.78125 lower.
		/// </summary>
		private float xratio=0.625f;
		/// <summary>
		/// Overrides the 700 hp set in Awake for levels 1 to 3; any other level keeps 700 and the
		/// field defaults.
		/// </summary>
		private void Difficulty(){
			if(Global.difficultylevel==1){
				hp = 60;
				maxhp = hp;
				opentime=28;
				movespeed=0.06f;
				attackstrength=10;
				slamwindup=2;
			}else if(Global.difficultylevel==2){
				hp = 80;
				maxhp = hp;
				opentime=22;
				movespeed=0.12f;
				attackstrength=20;
				slamwindup=1;
			}else if(Global.difficultylevel==3){
				hp = 80;
				maxhp = hp;
				opentime=17;
				movespeed=0.17f;
				attackstrength=30;
				slamwindup=0;
			}
		}
		/// <summary>
		/// Builds every helper object before Start, so SetPos, which moves `draw`, depends on Awake
		/// having run.
		/// </summary>
		private void Awake(){
			visible=Color.white;
			invisible=Global.invisible;
			source=GetComponent<AudioSource>();
      form = this.transform;
      sr = GetComponent<SpriteRenderer>();
	    X = form.position.x+0.1f;
	    Y = form.position.y-0.1f;
			sr.color=Global.invisible;
		  draw=Instantiate(drawer);
			drawsr=draw.GetComponent<SpriteRenderer>();
			draw.transform.position=form.position;
			drawa=draw.GetComponent<Animator>();
			// With speed 0 the animator never advances by itself; Draw sets each frame through
			// Play's normalized time.
			drawa.speed=0;
      turok = FindObjectOfType<Turok>();
      // Lower objects sort in front: y = -2 gives order 120. SortingOrder replaces this from the
      // first Draw on.
      sr.sortingOrder = (int)(form.position.y * -60);
			drawsr.sortingOrder=sr.sortingOrder;
			startpos.x=X;
			startpos.y=Y;
			nextpos.x=X;
			nextpos.y=Y;
			attack1collide=Instantiate(a1prefab);
			attackfx1=Instantiate(afx1);
			attackfx1.gameObject.SetActive(false);
			attackfx2=Instantiate(afx2);
			attackfx2.gameObject.SetActive(false);
			attacktrigger=Instantiate(a1prefab);
			attacktrigger.gameObject.SetActive(false);
			hp=700;
			maxhp=700;
			moveeffect=Instantiate(moveeffectprefab);
			mesr=moveeffect.GetComponent<SpriteRenderer>();
			meani=moveeffect.GetComponent<Animator>();
			Difficulty();
		}
	/// <summary>
	/// Removes the clones made in Awake, since they are separate scene objects that would outlive
	/// this one.
	/// </summary>
	void OnDestroy(){
		if(attack1collide!=null){
      Destroy(attack1collide.gameObject);
		}
    Destroy(draw);
    if(attackfx1!=null){
      Destroy(attackfx1.gameObject);
    }
    if(attackfx2!=null){
      Destroy(attackfx2.gameObject);
    }
    if(attacktrigger!=null){
      Destroy(attacktrigger.gameObject);
    }
    if(moveeffect!=null){
      Destroy(moveeffect.gameObject);
    }
	}
	void Start () {
	raft=FindObjectOfType<Raft>();
	}
	/// <summary>
	/// Places the boss and resets its slot origin; nextpos is left as it was, so Swim keeps heading
	/// to the old target until it picks a new slot.
	/// </summary>
	public void SetPos(float x,float y,float startx,float starty){
		form.position = TPos(x, y, form.position.z);
		X = form.position.x;
		Y = form.position.y;
		draw.transform.position=form.position;
		startpos.x=startx;
		startpos.y=starty;
	}
	/// <summary>
	/// Turns on the two reused effects, offset down-left, one drawn above and one below the boss.
	/// </summary>
	void AddFx(){
		attackfx1.gameObject.SetActive(true);
		attackfx1.Reset();
		attackfx1.SetPos(X-4.9f,Y-4.2f,sr.sortingOrder+10);
		attackfx2.gameObject.SetActive(true);
		attackfx2.Reset();
		attackfx2.SetPos(X-6.3f,Y-3f,sr.sortingOrder-10);
	}
	/// <summary>
	/// Advances the death frame every 8 steps until it reaches 15, with a sound at frame 8, while
	/// drifting up-left by 0.02 in x and 0.0125 in y each step.
	/// </summary>
	void Dead(){
    if (deadframe < 15)
    {
      mesr.color = invisible;
      deadcount++;
      if (deadcount > 7)
      {
        deadcount = 0;
        deadframe++;
		      if(deadframe==8){
						Global.PlaySound(source,sounds[3],0.6f);
		      }
      }
				framenum=deadframe;
	  }
		MoveX(-0.02f);
	  MoveY(0.02f*xratio);
	}
		void Hit(){
			if(attack1collide.hitbyturok&&hittime<=0){
				if(hittime<=0){
					hitthisattack=true;
					hitcount=0;
					hittime=5;
					if(hp<=0){
						hp=0;
						dead=true;
						attack1collide.coll.isTrigger=true;
						attack1collide.canthit=true;
					}
					Global.PlaySound(source,sounds[5],0.5f);
					attack1collide.hitbyturok=false;
				}
			}
		if(hitcount==0){
			if(hp<=0){
          hp = 0;
          dead = true;
			}
		 }
		 if(attacknum==0){
			 hitcount++;
			 if(hitcount>9){
				 hitframe++;
				 hitcount=0;
				 if(hitframe>=5){
					 hitframe=0;
					 rehit++;
					 if(rehit>1){
					 hit=false;
					 rehit=0;
				 }
			 }
			}
			framenum=hitframe;
		}else if(attacknum==1){
			hitcount++;
			if(hitcount>9){
				hitframe++;
				hitcount=0;
				if(hitframe>=4){
					hitframe=0;
					hit=false;
				}
			}
		framenum=hitframe;
		}
	}
	/// <summary>
	/// Runs one step of the current attack: attackcount times the frames, and each frame change
	/// fires that frame's sounds, triggers and effects.
	/// </summary>
	void Attacking(){
		attackcount++;
		// Strike damage is checked once per frame, on its second step. It needs the trigger to be
		// touching the player and the player to have hittime of 20 or less and not be invincible.
		if(attackcount==2){
			if(attacknum==0||attacknum==4){
				if(attackframe==5){
					if(attacktrigger.turokhit&&turok.hittime<=20&&!turok.invincible){
						turok.hp-=attackstrength;
						turok.getHit(1,0.1f);
						}
				}else if(attackframe==6){
						if(attacktrigger.turokhit&&turok.hittime<=20&&!turok.invincible){
							turok.hp-=attackstrength;
							turok.getHit(1,0.1f);
						}
					// After frame 6 the strike trigger is switched off and the body collider turns
					// solid again, clearing any hit flag it collected.
					attacktrigger.gameObject.SetActive(false);
					attack1collide.coll.isTrigger=false;
					attack1collide.canthit=false;
					attack1collide.hitbyturok=false;
				}
			}
		}
	// && binds tighter than ||, so frames advance after 6 steps except frame 9 of attack 0, which
	// waits past `opentime` (level 1: about 29 steps).
	if((attackframe!=9||attacknum!=0)&&attackcount>6||attackcount>opentime){
			attackcount=0;
			attackframe++;
		if(attacknum==0){
			if(attackframe==5){
				Global.PlaySound(source,sounds[0],0.3f);
			}else if(attackframe==6){
				Global.PlaySound(source,sounds[1],0.3f);
			}
			if(attackframe==5){
				attacktrigger.gameObject.SetActive(true);
				attacktrigger.Reset();
				attacktrigger.Setpos(X+3,Y+3f*xratio);
			}
			if(attackframe==6){
				attacktrigger.Reset();
				attacktrigger.Setpos(X,Y);
			}else if(attackframe==7){
				AddFx();
			}else if(attackframe==11){
				// From frame 11 the body collider is a trigger again.
				attack1collide.coll.isTrigger=true;
				attack1collide.canthit=true;
			}
		}else
		if(attacknum==4){
			// Starting the count at 1 makes attack 4 advance one step sooner per frame than attack
			// 0, and its damage check lands on the next step.
			attackcount=1;
			if(attackframe==5){
				Global.PlaySound(source,sounds[0],0.3f);
			}else if(attackframe==6){
				Global.PlaySound(source,sounds[1],0.3f);
			}
			if(attackframe==5){
				attacktrigger.gameObject.SetActive(true);
				attacktrigger.Reset();
				attacktrigger.Setpos(X+3,Y+3f*xratio);
			}
			if(attackframe==6){
				attacktrigger.Reset();
				attacktrigger.Setpos(X,Y);
			}else if(attackframe==7){
				AddFx();
			}else if(attackframe==11){
				attack1collide.coll.isTrigger=true;
				attack1collide.canthit=true;
			}
		}else
		if(attacknum==2){
      // After the reset to 0 the count goes negative: with slamwindup 2 a frame needs 9 steps
      // instead of 7.
      if (attackframe >= 2 && attackframe <= 4)
      {
        attackcount -= slamwindup;
      }
      if (attackframe == 5)
      {
        Global.PlaySound(source, sounds[2], 0.3f);
        turok.shakecamera = 10;
        Global.Rumble(1, 15);
        // Impact frame: sound, camera shake, rumble and a splash on the raft.
        raft.Splash1();
      }
      else if (attackframe == 7)
      {
        Global.PlaySound(source, sounds[4], 0.5f);
      }
      if (attackframe == 5)
      {
        attacktrigger.gameObject.SetActive(true);
        attacktrigger.Setpos(X, Y);
        attacktrigger.Reset();
      }
      else if (attackframe >= 5 && attackframe < 12)
      {
        // turokairhit damages the player at most once per slam, guarded by `hitturokthisattack`,
        // which is cleared when an attack starts.
        if (attacktrigger.turokairhit)
        {
          if (turok.hittime < 20 && !hitturokthisattack)
          {
            turok.hp -= attackstrength;
            turok.getHit(0, 0.1f);
          }
          hitturokthisattack = true;
        }
				// The trigger slides down-right, faster each phase: at frame 10 it sits 5·0.65 =
				// 3.25 right of X and 2.03 lower.
				if(attackframe<8){
					attacktrigger.Setpos(X + (attackframe-5)*0.1f, Y - (attackframe - 5)*0.1f * xratio);
				}else if(attackframe>9){
					attacktrigger.Setpos(X + (attackframe-5)*0.65f, Y - (attackframe - 5)*0.65f * xratio);
				}else{
					attacktrigger.Setpos(X + (attackframe-5)*0.45f, Y - (attackframe - 5)*0.45f * xratio);
				}
      }
      else if (attackframe == 12)
      {
        // The trigger is switched off and moved 100 units left, out of reach.
        attacktrigger.gameObject.SetActive(false);
        attacktrigger.Setpos(X-100, Y);
      }
		}else
		if(attacknum==3){
      if (attackframe >= 2 && attackframe <= 4)
      {
        attackcount -= slamwindup;
      }
      if (attackframe == 5)
      {
        Global.PlaySound(source, sounds[2], 0.3f);
        turok.shakecamera = 10;
        Global.Rumble(1, 15);
        raft.Splash2();
      }
      else if (attackframe == 7)
      {
        Global.PlaySound(source, sounds[4], 0.5f);
      }
      if (attackframe == 5)
      {
        attacktrigger.gameObject.SetActive(true);
        attacktrigger.Setpos(X, Y);
        attacktrigger.Reset();
      }
      else if (attackframe >= 5 && attackframe < 12)
      {
        if (attacktrigger.turokairhit)
        {
          if (turok.hittime < 20 && !hitturokthisattack)
          {
            turok.hp -= attackstrength;
            turok.getHit(0, 0.1f);
          }
          hitturokthisattack = true;
        }
				// Same slide as attack 2, mirrored up-left.
				if(attackframe<8){
					attacktrigger.Setpos(X - (attackframe-5)*0.1f, Y + (attackframe - 5)*0.1f * xratio);
				}else if(attackframe>9){
					attacktrigger.Setpos(X - (attackframe-5)*0.65f, Y + (attackframe - 5)*0.65f * xratio);
				}else{
					attacktrigger.Setpos(X - (attackframe-5)*0.45f, Y + (attackframe - 5)*0.45f * xratio);
				}
      }
      else if (attackframe == 12)
      {
        attacktrigger.gameObject.SetActive(false);
        attacktrigger.Setpos(X-100, Y);
      }
    }
			// Attack 0 ends after frame 12 and the others after frame 13.
			if((attacknum==0&&attackframe>=12)||attackframe>=13){
        attacking = false;
        attackframe = 0;
					// hp/maxhp is integer division, so it is 1 only at full health: waits are 40
					// steps at full hp and 10 otherwise.
					attackwait=30*(hp/maxhp)+10;
					movewait=30*(hp/maxhp)+10;
					// A slam carries the boss to the far slot: attack 2, started from slot 0, ends
					// at slot 2, and attack 3 returns it to slot 0.
					if(attacknum==2){
						SetX(startpos.x+2.5f);
						SetY(startpos.y-1.5625f);
						swimpos=2;
					}else if(attacknum==3){
						SetX(startpos.x);
						SetY(startpos.y);
						swimpos=0;
					}
      }
		framenum=attackframe+1;
		}
	if(attacknum==2||attacknum==3){
		// The ground hit at impact uses turokhit and ignores `hitturokthisattack`, but it still
		// sets that flag so the air check cannot also hit in this slam.
		if(attackframe==5&&attacktrigger.turokhit){
			if(turok.hittime<=20){
					turok.hp-=attackstrength;
					turok.getHit(1,0.1f);
			}
			hitturokthisattack=true;
		}
	}
	if(attacknum==1){
		if(swimpos==0||swimpos==3){
		framenum=attackframe+12;
		}else{
		framenum=attackframe;
		}
	}else{
		framenum=attackframe;
	}
		if(attacknum==0||attacknum==4){
			// Punish window, frames 6 to 9 of a strike: a body hit costs the weapon's hitstrength,
			// and hittime 5 blocks another hit until the flash ends.
			if(attackframe>=6&&attackframe<10&&attack1collide.hitbyturok){
				if(hittime<=0){
					hitthisattack=true;
					hitcount=0;
					turok.HitEnemy(attack1collide.hitstrength);
					hp-=attack1collide.hitstrength;
					Global.PlaySound(source,sounds[5],0.5f);
					hittime=5;
					gothit=true;
					if(hp<=0){
						hp=0;
						dead=true;
						attack1collide.coll.isTrigger=true;
						attack1collide.canthit=true;
					}
					attack1collide.hitbyturok=false;
				}
				// The flag is cleared even when hittime blocked the hit, so hits during the flash
				// are dropped, not queued.
				attack1collide.hitbyturok=false;
			}
		}
		// attacking turns false only on an attack's last step, so this counts down once per
		// finished attack.
		if(!attacking){
			attackagain--;
			if(attackagain<=0){
				if(gothit){
					gothit=false;
					// Missing hp divided by 100 bounds the random count, which is raised to at
					// least 2; with hp 80 or less the range is empty and the count is 2.
					int num=maxhp-hp;
					num/=100;//400/100=4
					attackagain=Random.Range(0,num);
					if(attackagain<2){
						attackagain=2;
					}
				}
			}
		}
	}
	/// <summary>
	/// Cycles the swim frame 1 to 6, one frame per 5 steps. It then either waits out movewait to
	/// pick a slot, or moves toward nextpos and starts an attack after arriving.
	/// </summary>
	void Swim(){
		swimcount++;
		if(swimcount>4){
			swimcount=0;
			swimframe++;
			if(swimframe>6){
				swimframe=1;
			}
		}
		if(movewait>0){
			movewait--;
			// After attack 4 the wait is dropped, so a new slot is picked in the same step.
			if(attacknum==4){
				movewait=0;
			}
			if(movewait<=0){
			// Picks slot 0 to 2; a match with the current slot is bumped to the next one, wrapping
			// 2 to 0, so the boss always moves.
			int num=Random.Range(0,3);
				if(swimpos==num){
					num++;
					if(num>2){
						num=0;
					}
				}
			if(num==0){
				nextpos.x=startpos.x;
				nextpos.y=startpos.y;
			}else
			if(num==1){
				nextpos.x=startpos.x+1.25f;
				nextpos.y=startpos.y-0.78125f;
			}else if(num==2){
				nextpos.x=startpos.x+2.5f;
				nextpos.y=startpos.y-1.5625f;
			}else if(num==3){
				nextpos.x=startpos.x+1.25f;
				nextpos.y=startpos.y+0.53125f;
			}else if(num==4){
				nextpos.x=startpos.x+3.75f;
				nextpos.y=startpos.y-1.03125f;
			}
			swimpos=num;
			}
		}else{
			// Within 0.1 Manhattan distance the boss snaps to the slot and starts counting
			// attackwait down.
			if(Mathf.Abs(X-nextpos.x)+Mathf.Abs(Y-nextpos.y)<0.1){
				mesr.color=invisible;
				X=nextpos.x;
				Y=nextpos.y;
				if(attackwait>0){
					attackwait--;
					if(attackwait<=0){
						// Below half hp, a slam replaces the strike when the boss sits at an end
						// slot: a 69 in 100 chance in the red variant and 49 in 100 otherwise.
						if(attackagain>0){
							attacknum=4;
							if(hp<maxhp/2){
								if(swimpos==0){
									if(Random.Range(0,100)>30){
										attacknum=2;
									}
								}else if(swimpos==2){
									if(Random.Range(0,100)>30){
									attacknum=3;
								}
							}
							}
						}else{
							attacknum=0;
							if(hp<maxhp/2){
								if(swimpos==0){
									if(Random.Range(0,100)>50){
										attacknum=2;
									}
								}else if(swimpos==2){
									if(Random.Range(0,100)>50){
										attacknum=3;
									}
								}
							}
						}
						// Clears all per-attack hit flags so earlier contacts don't count against
						// the new attack.
						attackcount=0;
						attackframe=0;
						attacking=true;
						hitturokthisattack=false;
						hitthisattack=false;
						attack1collide.hitbyturok=false;
						attack1collide.canthit=true;
						if(attacknum==4){
							// Attack 4 starts at frame 3, skipping the early wind-up frames.
							attackframe=3;
						}
					}
				}
			}else{
				float movex=0;
				float movey=0;
				// Each axis moves at most movespeed per step, doubled in the red variant, with y
				// scaled by xratio. Inside one step it moves the exact remainder so it can't
				// overshoot.
				if(attackagain>0){
					if(X<nextpos.x-movespeed*2){
						movex=movespeed*2;
					}else if(X>nextpos.x+movespeed*2){
						movex=-movespeed*2;
					}else{
						movex=nextpos.x-X;
					}
					if(Y<nextpos.y-movespeed*xratio*2){
						movey=movespeed*xratio*2;
					}else if(Y>nextpos.y+movespeed*xratio*2){
						movey=-movespeed*xratio*2;
					}else{
						movey=nextpos.y-Y;
					}
				}else{
					if(X<nextpos.x-movespeed*1){
						movex=movespeed*1;
					}else if(X>nextpos.x+movespeed*1){
						movex=-movespeed*1;
					}else{
						movex=nextpos.x-X;
					}
					if(Y<nextpos.y-movespeed*xratio*1){
						movey=movespeed*xratio*1;
					}else if(Y>nextpos.y+movespeed*xratio*1){
						movey=-movespeed*xratio*1;
					}else{
						movey=nextpos.y-Y;
					}
				}
				// The trail frame flips between 1 and 2 every 9 moving steps, offset by direction:
				// up-left uses 1 and 2, down-right 3 and 4, anything else 5 and 6.
				if(movex!=0||movey!=0){
					moveeffectcount++;
					if(moveeffectcount>8){
						moveeffectcount=0;
						moveeffectframe++;
						if(moveeffectframe>2){
							moveeffectframe=1;
						}
					}
					if(movex<0&&movey>0){
						moveframe=moveeffectframe;
					}else if(movex>0&&movey<0){
							moveframe = moveeffectframe+2;
					}else{
					moveframe=moveeffectframe+4;
				}
        moveeffect.transform.position = transform.position;
        mesr.color = visible;
        // Dividing by 7 maps the trail frame into the clip's normalized time.
        meani.Play("longneckmoveeffect", 0, moveframe / 7);
      }
      else
      {
        mesr.color = invisible;
      }
				MoveX(movex);
				MoveY(movey);
			}

		}
	// The trail is hidden for the whole attack.
	if(attacking){
		mesr.color=invisible;
	}
	}
	/// <summary>
	/// Runs nothing while paused. Dying skips swimming and attacking; otherwise attacking and
	/// swimming are exclusive. The body collider and sprite are synced every step.
	/// </summary>
	void FixedUpdate () {
		if (!Global.gamepaused) {
		if(dead){
			Dead();
		}else if(hit){
			Hit();
		}
		if(attacking&&!hit&&!dead){
		Attacking();
		}else
		if(!hit&&!dead){
		Swim();
		}
			// The body collider trails the boss by a fixed offset of 0.2 left and 0.2 up.
			attack1collide.Setpos(X-0.2f,Y+0.2f);
      Draw();
		}
	}
  /// <summary>
  /// Picks the clip for the state and red variant, sets the frame by normalized time (frame/16,
  /// /14, /15 or /7), then runs the hit flash and sort order.
  /// </summary>
  void Draw()
  {
    if (dead)
    {
				drawa.Play("deathnew", 0, deadframe / 16);
    }
    else if (attacking)
    {
      if(attacknum==0){
				drawa.Play("longneckattack", 0, framenum / 14);
      }else if(attacknum==4){
				drawa.Play("longneckattackred", 0, framenum / 14);
			}else if (attacknum == 1)
      {
				drawa.Play("longneckattack2", 0, framenum / 15);
      }else if (attacknum == 2)
      {
        if(attackagain>0){
					drawa.Play("longneckattack2red", 0, framenum / 15);
				}else{
					drawa.Play("longneckattack2", 0, framenum / 15);
				}
      }else if (attacknum == 3)
      {
        if(attackagain>0){
					drawa.Play("longneckattack3red", 0, framenum / 15);
				}else{
					drawa.Play("longneckattack3", 0, framenum / 15);
				}
      }
    }
    else
    {
			if(attackagain>0){
				drawa.Play("longneckswimred", 0, swimframe / 7);
			}else{
				drawa.Play("longneckswim", 0, swimframe / 7);
      }
    }
		// hittime 5 shows red for four steps and white on the last one, and it counts down here
		// once per step.
		if(hittime>0){
			if(hittime>1){
				drawsr.color=Color.red;
			}else{
				drawsr.color=Color.white;
			}
			hittime--;
		}
    SortingOrder();
  }
	/// <summary>
	/// Draws the boss behind the player (-55) when it lies above a line of slope 0.625 through the
	/// player, and in front (+55) otherwise. During slams the line test uses the sliding trigger's
	/// position.
	/// </summary>
	void SortingOrder(){
		if(attacking&&attacknum==3){
			if(attackframe>9){
				sr.sortingOrder=turok.GetComponent<SpriteRenderer>().sortingOrder-55;
			}else if(attackframe>=7){
				if(Y+(attackframe-5) * 0.45f * 0.625f>(X-(attackframe-5)*0.45f - turok.X) * 0.625 + turok.Y){
				sr.sortingOrder=turok.GetComponent<SpriteRenderer>().sortingOrder-55;
			}else{
					sr.sortingOrder=turok.GetComponent<SpriteRenderer>().sortingOrder+55;
				}
			}else if(Y > (X-turok.X) * 0.625 + turok.Y){
				sr.sortingOrder=turok.GetComponent<SpriteRenderer>().sortingOrder-55;
			}else{
				sr.sortingOrder=turok.GetComponent<SpriteRenderer>().sortingOrder+55;
			}
		}else
		if(attacking&&attacknum==2){
			if(attackframe>8){
				// Late in slam 2 the order depends only on jump height: above 0.7 the player is
				// drawn in front.
				if(turok.Jumpheight()>0.7f){
				sr.sortingOrder=turok.GetComponent<SpriteRenderer>().sortingOrder-55;
			}else{
					sr.sortingOrder=turok.GetComponent<SpriteRenderer>().sortingOrder+55;
				}
			}else if(attackframe>=7){
				if(Y-(attackframe-5) * 0.45f * 0.625f>(X+(attackframe-5)*0.45f - turok.X) * 0.625 + turok.Y){
				sr.sortingOrder=turok.GetComponent<SpriteRenderer>().sortingOrder-55;
			}else{
					sr.sortingOrder=turok.GetComponent<SpriteRenderer>().sortingOrder+55;
				}
			}else if(Y > (X-turok.X) * 0.625 + turok.Y){
				sr.sortingOrder=turok.GetComponent<SpriteRenderer>().sortingOrder-55;
			}else{
				sr.sortingOrder=turok.GetComponent<SpriteRenderer>().sortingOrder+55;
			}
		}else if(Y > (X-turok.X) * 0.625 + turok.Y){
			sr.sortingOrder=turok.GetComponent<SpriteRenderer>().sortingOrder-55;
		}else{
			sr.sortingOrder=turok.GetComponent<SpriteRenderer>().sortingOrder+55;
		}
		drawsr.sortingOrder=sr.sortingOrder;
		}
	/// <summary>
	/// Moves only the logic transform; callers follow it with MoveY, which also moves `draw`.
	/// </summary>
	void MoveX(float x) {
		form.position = TPos(form.position.x + x, form.position.y, form.position.z);
		X = form.position.x;
	}
	void MoveY(float y) {
		form.position = TPos(form.position.x, form.position.y + y, form.position.z);
		Y = form.position.y;
		draw.transform.position=form.position;
	}
	public void SetX(float x){
		form.position = TPos(x, form.position.y, form.position.z);
		X = form.position.x;
		draw.transform.position=form.position;
	}
	public void SetY(float y){
		form.position = TPos(form.position.x, y, form.position.z);
		Y = form.position.y;
		draw.transform.position=form.position;
	}
	/// <summary>
	/// Each player attack or arrow costs 1 hp and is marked hit, so one object can't damage twice.
	/// The player is credited a third of its charge or strength.
	/// </summary>
	void OnTriggerEnter2D(Collider2D collision) {
		if (collision.gameObject.tag == "TurokAttack")
		{
			TurokAttack attack = collision.gameObject.GetComponent<TurokAttack>();
			if (!attack.hit)
			{
				attack.hit = true;
				hp--;
				Global.PlaySound(source, sounds[5], 0.2f);
				turok.HitEnemy(attack.charge/3);
				hittime = 5;
				gothit=true;
				if(hp<=0){
					hp = 0;
					attack1collide.coll.isTrigger=true;
					attack1collide.canthit=true;
					dead = true;
				}
			}
		}else
		if (collision.gameObject.tag == "Arrow")
		{
			Arrow arrow = collision.gameObject.GetComponent<Arrow>();
			if (!arrow.destroy&&!arrow.hit)
			{
				hp--;
				Global.PlaySound(source, sounds[5], 0.2f);
				arrow.hit=true;
				arrow.hitenemy=true;
				turok.HitEnemy(arrow.strength/3);
				hittime = 5;
				gothit=true;
					if(hp<=0){
						hp = 0;
						dead = true;
						attack1collide.coll.isTrigger=true;
						attack1collide.canthit=true;
					}
			}
		}
	}
}
