/*
 * Drives a ground enemy whose own sprite is hidden, while a separately spawned drawer object shows
 * its frames and a shadow object follows its feet. On each unpaused physics tick, FixedUpdate
 * first waits until an area releases the enemy. After that it either sinks and removes a dead
 * enemy, advances a jump arc, or walks diagonally toward a target it re-picks on a timer. The walk
 * turns into a jump once that target is within 4 units. Every position change goes through MoveX
 * and MoveY so the cached X, Y and the depth sort order stay in step. The trigger handlers lower
 * hp on hits and hurt Turok on contact during a jump.
 */
using UnityEngine;

public class GrassHonker : MonoBehaviour
{
    protected Transform form;
    protected Animator anim;
    protected SpriteRenderer sr;
    public GameObject shadow;
    /// <summary>
    /// Prefab copied once in Awake. The copy carries the visible SpriteRenderer and Animator and is
    /// placed jumpheight above this object each tick.
    /// </summary>
    public GameObject drawer;
    protected Turok turok;
    protected GameObject shade;
    protected GameObject draw;
    private SpriteRenderer drawsr;
    /// <summary>
    /// Frame index fed to the Animator: walk frames 1–8 for dirs 0 and 2, walk frames 9–16 for dirs
    /// 4 and 6, and 1 or 2 for the attack clip while jumping or dead.
    /// </summary>
    protected float framenum;
    /// <summary>
    /// Cached transform position, refreshed by MoveX and MoveY after each move. Distances to
    /// turok.X and turok.Y are measured from these values.
    /// </summary>
    protected float X;
    protected float Y;
    private float movespeed = 0.2f;
    private bool flip;
    private bool jumping;
    private float jumpvel;
    private float jumpheight;
    protected Vector2 nextpos;
    /// <summary>
    /// Scale applied to vertical steps: a 0.1 diagonal step moves 0.1 in x but 0.0625 in y.
    /// </summary>
    private float yratio = 0.625f;
    /// <summary>
    /// Ticks since the last target choice. Passing 60, or 30 once attackwait is spent, picks a new
    /// target.
    /// </summary>
    private int turntime;
    private float lastmovex;
    private float lastmovey;
    private int count;
    /// <summary>
    /// Facing code, only ever 0, 2, 4 or 6: 0 is right-down, 2 left-down, 4 left-up and 6 right-up.
    /// dir/2 is passed to Turok.getHit as 0–3.
    /// </summary>
    private int dir;
    private float jx;
    private float jy;
    /// <summary>
    /// Ticks left before the enemy charges straight at Turok. While this is positive it circles at
    /// a distance at the slower move speed.
    /// </summary>
    private int attackwait;
    private bool firstturn;
    private float frontx;
    /// <summary>
    /// Read by OldGrassHonker: while true, the enemy forgets Turok and heads back to runbackpos.
    /// </summary>
    public bool stop = true;
    public Vector2 runbackpos;
    private bool seeturok;
    /// <summary>
    /// Ticks left of the red hit flash; a TurokAttack hit sets it to 100.
    /// </summary>
    private int hittime = 0;
    private int hp = 100;
    private bool dead;
    private int deadcount;
    public float areax, areay;
    public int areawidth = 5;
    public int areaheight = 5;
    private FXPOOL fxpool;
    public AudioClip[] sounds;
    private AudioSource source;
    private Vector2[,] blocks;
    private Animator drawa;
    /// <summary>
    /// Index 0 holds the run controller and index 1 the attack controller. FixedUpdate swaps them
    /// on drawa each tick.
    /// </summary>
    public RuntimeAnimatorController[] animations;
    /// <summary>
    /// Cleared by GrassHonkerArea when Turok first enters its trigger. Until then the enemy neither
    /// moves nor counts down its attack.
    /// </summary>
    public bool waitforstart = true;

    private void Awake()
    {
        fxpool = FindObjectOfType<FXPOOL>();
        source = GetComponent<AudioSource>();
        form = transform;
        sr = GetComponent<SpriteRenderer>();
        X = form.position.x;
        Y = form.position.y;
        // The enemy's own renderer is given Global.invisible. It still supplies the sort order
        // that drawsr copies each tick.
        sr.color = Global.invisible;
        shade = Instantiate(shadow);
        draw = Instantiate(drawer);
        drawsr = draw.GetComponent<SpriteRenderer>();
        // Depth sort: a higher y gives a lower order, so objects further down the screen draw in
        // front. For example, y = 2 gives -120 and y = -1 gives 60.
        sr.sortingOrder = (int)(form.position.y * (-60));
        shade.transform.position = form.position;
        draw.transform.position = form.position;
        drawa = draw.GetComponent<Animator>();
        // With speed 0 the Animator never advances on its own. FixedUpdate picks each frame by
        // calling Play with a normalized time.
        drawa.speed = 0;
        turok = FindObjectOfType<Turok>();
        nextpos = new Vector2(X, Y);
        // Int Random.Range excludes its upper bound, so the first charge comes after 60–119 ticks
        // of walking.
        attackwait = Random.Range(60, 120);
        stop = true;
        // The home point for running back defaults to the spawn position.
        runbackpos.x = X;
        runbackpos.y = Y;
    }

    private void SetupBlocks() {
        
    }

    private void FixedUpdate()
    {
        if (!Global.gamepaused) {
            float tempx = 0;
            float tempy = 0;
            //run to turok and jump
            if (attackwait <= 0) {
                movespeed = 0.2f;
            } else {
                movespeed = 0.1f;
            }

            if (waitforstart) {//if the player hasn't entered the area yet
                
            } else if (dead) {
                // Death sinks the drawn sprite 0.05 per tick below the shadow and destroys the
                // object once deadcount passes 20, on the 21st tick. OnDestroy then removes the
                // drawer and shadow.
                deadcount++;
                jumpheight -= 0.05f;
                if (deadcount > 20) {
                    Destroy(gameObject);
                }
                // Dead and jumping enemies both show the attack clip, using framenum 1 for the
                // downward dirs and 2 for the upward ones.
                if (dir == 0) {
                    flip = true;
                    framenum = 1;
                } else if (dir == 2) {
                    flip = false;
                    framenum = 1;
                } else if (dir == 4) {
                    framenum = 2;
                    flip = true;
                } else if (dir == 6) {
                    framenum = 2;
                    flip = false;
                }
            } else if (jumping) {//jumping
                // Gravity arc: starting from jumpvel 0.4 and losing 0.03 a tick, the height peaks
                // near 2.9 after 14 ticks and returns to 0 on about the 28th tick.
                jumpheight += jumpvel;
                jumpvel -= 0.03f;
                // Landing ends the jump and restarts the 60–119 tick wait before the next charge.
                if (jumpheight <= 0) {
                    jumpheight = 0;
                    jumping = false;
                    attackwait = Random.Range(60, 120);
                    turntime = 61; //to force it to turn
                }
                // During the jump the body moves a fixed 0.1 per axis along the diagonal named by
                // dir, with y scaled by yratio, however far away Turok is.
                float speed = 0.1f;
                if (dir == 0) {
                    flip = true;
                    framenum = 1;
                    jx = speed;
                    jy = -speed;
                } else if (dir == 2) {
                    flip = false;
                    framenum = 1;
                    jx = -speed;
                    jy = -speed;
                } else if (dir == 4) {
                    framenum = 2;
                    flip = true;
                    jx = -speed;
                    jy = speed;
                } else if (dir == 6) {
                    framenum = 2;
                    flip = false;
                    jx = speed;
                    jy = speed;
                }
                MoveX(jx);
                MoveY(jy * yratio);
            } else { //not jumping, not dead
                // Keeps stepping with the move chosen at the last retarget, so between retargets
                // the enemy walks in a straight diagonal.
                tempx = lastmovex;
                tempy = lastmovey;
                turntime++;
                // Walk frames advance one step every 5 ticks (count > 4), cycling 9–16 for upward
                // dirs and 1–8 otherwise. An out-of-range framenum, such as 2 after a jump, snaps
                // to the start of its cycle.
                if (tempx != 0 && tempy != 0) {//moving
                    if (dir == 4 || dir == 6) {
                        if (framenum < 9 || framenum > 16) {
                            framenum = 9;
                        }
                        count++;
                        if (count > 4) {
                            count = 0;
                            framenum += 1;
                            if (framenum > 16) {
                                framenum = 9;
                            }
                        }
                    } else {
                        if (framenum < 1 || framenum > 8) {
                            framenum = 1;
                        }
                        count++;
                        if (count > 4) {
                            count = 0;
                            framenum += 1;
                            if (framenum > 8) {
                                framenum = 1;
                            }
                        }
                    }
                }
                attackwait--;
                // Retargets after 30 ticks when a charge is due, and otherwise every 60 ticks.
                if ((attackwait <= 0 && turntime > 30) || turntime > 60) {
                    turntime = 0;
                    if (attackwait <= 0) {
                        // A charge aims straight at Turok's current position.
                        nextpos.x = turok.X;
                        nextpos.y = turok.Y;
                    } else {
                        // Otherwise the target is a point 8 units from Turok, at an angle taken
                        // from the slope between them plus a random whole number of radians from
                        // -10 to 9.
                        Vector2 direction2;
                        direction2 = new Vector2();
                        direction2.x = X - turok.X;
                        direction2.y = Y - turok.Y;
                        direction2.Normalize();
                        float angle = Mathf.Atan(direction2.y / direction2.x);
                        angle += Random.Range(-10, 10);
                        direction2.x = Mathf.Cos(angle);
                        direction2.y = Mathf.Sin(angle);
                        nextpos.x = turok.X + direction2.x * 8;
                        nextpos.y = turok.Y + direction2.y * 8;
                    }
                    // A Manhattan distance under 4 to the chosen point starts a jump instead of a
                    // walk. For example, a target 2 right and 1.5 up gives 3.5 and jumps.
                    if (Mathf.Abs(nextpos.x - X) + Mathf.Abs(nextpos.y - Y) < 4) {
                        attackwait = Random.Range(30, 200);
                        jumping = true;
                        Global.PlaySound(source, sounds[0], 0.1f);
                        jumpheight = 0;
                        jumpvel = 0.4f;
                        // The jump diagonal is aimed at Turok's side of the enemy, even when the
                        // target was the offset point.
                        if (turok.Y > Y) {
                            if (turok.X > X) {
                                dir = 6;
                            } else {
                                dir = 4;
                            }
                        } else {
                            if (turok.X > X) {
                                dir = 0;
                            } else {
                                dir = 2;
                            }
                        }
                    } else {
                        // Only the signs of the direction matter here. The step is snapped to ±0.5
                        // on each axis and then scaled by movespeed, so a target to the right and
                        // below gives (0.1, -0.1) when charging.
                        float sep = (nextpos.x - X);
                        float sep2 = (nextpos.y - Y);
                        Vector2 direction = new Vector2(sep, sep2);
                        direction.Normalize();
                        tempx = direction.x * movespeed;
                        tempy = direction.y * movespeed;
                        if (tempx > 0) {
                            if (tempy > 0) {
                                tempx = 0.5f;
                                tempy = 0.5f;
                            } else {
                                tempy = -0.5f;
                                tempx = 0.5f;
                            }
                        } else {
                            if (tempy > 0) {
                                tempx = -0.5f;
                                tempy = 0.5f;
                            } else {
                                tempy = -0.5f;
                                tempx = -0.5f;
                            }
                        }
                        tempx *= movespeed;
                        tempy *= movespeed;
                    }
                    //set the animation depending on where the player is headed.
                    if (tempx != 0 && tempy != 0 && !jumping) {
                        if (dir == 4 || dir == 6) {
                            if (framenum < 9 || framenum > 16) {
                                framenum = 9;
                            }
                            count++;
                            if (count > 4) {
                                count = 0;
                                framenum += 1;
                                if (framenum > 16) {
                                    framenum = 9;
                                }
                            }
                        } else {
                            if (framenum < 1 || framenum > 8) {
                                framenum = 1;
                            }
                            count++;
                            if (count > 4) {
                                count = 0;
                                framenum += 1;
                                if (framenum > 8) {
                                    framenum = 1;
                                }
                            }
                        }
                        if (tempx > 0) {
                            if (tempy > 0) {
                                dir = 6;
                            } else {
                                dir = 0;
                            }
                        } else {
                            if (tempy > 0) {
                                dir = 4;
                            } else {
                                dir = 2;
                            }
                        }
                    }
                }
            }
            //if not jumping or dead, move forward
            lastmovex = tempx;
            // While jumping or dead, tempx stays 0, so the stored step is cleared. The forced
            // retarget on landing supplies a new step.
            lastmovey = tempy;
            // Jump and death movement were already applied above, so only the walking step is
            // applied here.
            if (!jumping && !dead) {
                MoveX(tempx);
                MoveY(tempy * yratio);
            }
            // After a hit, the drawer stays red for 99 ticks and turns back to white on the tick
            // hittime reaches 0.
            if (hittime > 0) {
                hittime--;
                if (hittime > 0) {
                    drawsr.color = Color.red;
                } else {
                    drawsr.color = Color.white;
                }
            }
            // Mirroring is decided from dir alone: dirs 0 and 4 flip the sprite, while 2 and 6
            // leave it as drawn.
            if (dir == 0 || dir == 4) {
                flip = true;
            } else {
                flip = false;
            }
            if (flip) {
                drawsr.flipX = true;
            } else {
                drawsr.flipX = false;
            }

            // With the Animator stopped, Play jumps straight to a normalized time. Attack frames 1
            // and 2 map to about 0.33 and 0.67, and run frames map to framenum/17, so frame 9
            // gives about 0.53. The added 0.001 places the time just after each boundary.
            if (dead) {
                drawa.runtimeAnimatorController = animations[1];
                drawa.Play("grasshonkerattack", 0, (float)framenum / 3f + 0.001f);
            } else if (jumping) {//jump
                drawa.runtimeAnimatorController = animations[1];
                drawa.Play("grasshonkerattack", 0, (float)framenum / 3f + 0.001f);
            } else {//not jumping
                drawa.runtimeAnimatorController = animations[0];
                drawa.Play("grasshonkerrun", 0, (float)framenum / 17f + 0.001f);
            }
            shade.transform.position = form.position;
            // The drawer is raised by jumpheight while this object and the shadow stay on the
            // ground line. Collisions and sorting therefore use the ground position.
            draw.transform.position = new Vector3(form.position.x, form.position.y + jumpheight, form.position.z);
            drawsr.sortingOrder = sr.sortingOrder;
        }
    }

    /// <summary>
    /// Alternative behaviour with a sight check and a home point to run back to. It uses the same
    /// fields and movement helpers as FixedUpdate.
    /// </summary>
    private void OldGrassHonker() {
        if (stop) {
            seeturok = false;
        }
        // Turok is noticed within a Manhattan distance of 7 and stays noticed until stop is set.
        if (!seeturok && Mathf.Abs(X - turok.X) + Mathf.Abs(Y - turok.Y) < 7) {
            seeturok = true;//seen the player
        }
        float tempx = 0;
        float tempy = 0;
        // The attack countdown only runs while the enemy is not stopped and has seen Turok.
        if (attackwait > 0) {
            if (!stop && seeturok) {
                attackwait--;
            }
            if (attackwait <= 0) {
                nextpos.x = turok.X;
                nextpos.y = turok.Y;
            }
        }

        if (jumping) {
            jumpheight += jumpvel;
            jumpvel -= 0.03f;
            if (jumpheight <= 0) {
                jumpheight = 0;
                jumping = false;
                attackwait = Random.Range(60, 120);
                turntime = 61; //to force it to turn
            }
            if (dir == 0) {
                flip = true;
                framenum = 1;
            } else if (dir == 2) {
                flip = false;
                framenum = 1;
            } else if (dir == 4) {
                framenum = 2;
                flip = true;
            } else if (dir == 6) {
                framenum = 2;
                flip = false;
            }
            // Here the jump homes in on Turok each tick at movespeed along the normalized
            // direction, with no yratio scaling.
            Vector2 direction;
            direction.x = turok.X - X;
            direction.y = turok.Y - Y;
            direction.Normalize();
            jx = direction.x * movespeed;
            jy = direction.y * movespeed;
            MoveX(jx);
            MoveY((jy));
        } else if (attackwait <= 0) {//if not waiting to attack
            // While stopped or unaware, attackwait is put back to 1. Because the countdown is then
            // frozen, later ticks stay in the waiting branch.
            if (stop || !seeturok) {
                attackwait = 1;//immediately sets the attack to wait time
            }
            // The approach has two legs. First it slides diagonally until the enemy lies within
            // one step of the slope -yratio line through a point 3 units off Turok. It then sets
            // firstturn and charges the point at Turok plus frontx.
            if (!firstturn) {
                // Enemies below Turok line up on a point 3 right and 1.875 lower than him; enemies
                // above line up on a point 3 left and 1.875 higher, both shifted by frontx along
                // the diagonal.
                if (Y < turok.Y) {
                    nextpos.x = turok.X + 3 + frontx;
                    nextpos.y = turok.Y - 3 * yratio + frontx * yratio;
                    if (Y < -yratio * (X - nextpos.x) + nextpos.y - movespeed * yratio) {
                        tempx = movespeed;
                        tempy = movespeed * yratio;
                    } else if (Y > -yratio * (X - nextpos.x) + nextpos.y + movespeed * yratio) {
                        tempx = -movespeed;
                        tempy = -movespeed * yratio;
                    } else {
                        firstturn = true;
                        nextpos.x = turok.X + frontx;
                        nextpos.y = turok.Y + frontx * yratio;
                    }
                } else {
                    nextpos.x = turok.X - 3 + frontx;
                    nextpos.y = turok.Y + 3 * yratio + frontx * yratio;
                    if (Y < -yratio * (X - nextpos.x) + nextpos.y - movespeed * yratio) {
                        tempx = movespeed;
                        tempy = movespeed * yratio;
                    } else if (Y > -yratio * (X - nextpos.x) + nextpos.y + movespeed * yratio) {
                        tempx = -movespeed;
                        tempy = -movespeed * yratio;
                    } else {
                        firstturn = true;
                        nextpos.x = turok.X + frontx;
                        nextpos.y = turok.Y + frontx * yratio;
                    }
                }
            } else {
                float sep = (nextpos.x - X);
                float sep2 = (nextpos.y - Y);
                Vector2 direction = new Vector2(sep, sep2);
                direction.Normalize();
                tempx = direction.x * movespeed;
                tempy = direction.y * movespeed;
                if (tempx > 0) {
                    if (tempy > 0) {
                        tempx = 0.5f;
                        tempy = 0.5f;
                    } else {
                        tempy = -0.5f;
                        tempx = 0.5f;
                    }
                } else {
                    if (tempy > 0) {
                        tempx = -0.5f;
                        tempy = 0.5f;
                    } else {
                        tempy = -0.5f;
                        tempx = -0.5f;
                    }
                }
                // The snapped ±0.5 becomes a step of movespeed in x and movespeed·yratio in y, for
                // example 0.2 and 0.125 with movespeed 0.2.
                tempx = tempx * movespeed * 2;
                tempy = tempy * movespeed * yratio * 2;

                // Within a Manhattan distance of 4, the charge turns into a jump.
                if (Mathf.Abs(X - nextpos.x) + Mathf.Abs(Y - nextpos.y) < 4) {
                    jumping = true;
                    Global.PlaySound(source, sounds[0], 0.4f);
                    jumpheight = 0;
                    jumpvel = 0.4f;
                    jx = tempx * 1;
                    jy = tempy * 1;
                }
            }
            MoveX(tempx);
            MoveY((tempy));
            if (tempx != 0 && tempy != 0) {
                if (dir == 4 || dir == 6) {
                    if (framenum < 9 || framenum > 16) {
                        framenum = 9;
                    }
                    count++;
                    if (count > 4) {
                        count = 0;
                        framenum += 1;
                        if (framenum > 16) {
                            framenum = 9;
                        }
                    }
                } else {
                    if (framenum < 1 || framenum > 8) {
                        framenum = 1;
                    }
                    count++;
                    if (count > 4) {
                        count = 0;
                        framenum += 1;
                        if (framenum > 8) {
                            framenum = 1;
                        }
                    }
                }
                if (tempx > 0) {
                    if (tempy > 0) {
                        dir = 6;
                    } else {
                        dir = 0;
                    }
                } else {
                    if (tempy > 0) {
                        dir = 4;
                    } else {
                        dir = 2;
                    }
                }
            }
        } else {//is waiting to attack
            // turntime is incremented twice per tick here, so a new target is picked every 31
            // ticks.
            turntime++;
            tempx = lastmovex;
            tempy = lastmovey;

            turntime++;
            if (tempx != 0 && tempy != 0) {//moving
                if (dir == 4 || dir == 6) {
                    if (framenum < 9 || framenum > 16) {
                        framenum = 9;
                    }
                    count++;
                    if (count > 4) {
                        count = 0;
                        framenum += 1;
                        if (framenum > 16) {
                            framenum = 9;
                        }
                    }
                } else {
                    if (framenum < 1 || framenum > 8) {
                        framenum = 1;
                    }
                    count++;
                    if (count > 4) {
                        count = 0;
                        framenum += 1;
                        if (framenum > 8) {
                            framenum = 1;
                        }
                    }
                }
            }

            if (turntime > 60) {
                //setup nextpos;
                turntime = 0;
                Vector2 direction;
                direction = new Vector2();
                direction.x = X - turok.X;
                direction.y = Y - turok.Y;
                direction.Normalize();
                // The bearing from Turok is snapped to one of two sides. Angles outside (-2.57,
                // 0.47] become about 2.6 radians (up-left of Turok) and the rest about -0.54
                // (down-right), each varied by -0.10 to 0.09.
                float angle = Mathf.Atan2(direction.y, direction.x);
                if (angle < -2.57 || angle > 0.47f) {
                    angle = 2.6f + Random.Range(-10, 10) * 0.01f;
                } else {
                    angle = -0.54f + Random.Range(-10, 10) * 0.01f;
                }
                direction.x = Mathf.Cos(angle);
                direction.y = Mathf.Sin(angle);
                // Stopped enemies head straight home, unaware ones wander to a point up to 10
                // units from home on each axis, and aware ones circle 6 units from Turok.
                if (stop) {
                    nextpos.x = runbackpos.x;
                    nextpos.y = runbackpos.y;
                } else
                  if (!seeturok) {
                    nextpos.x = runbackpos.x + Random.Range(-20,20) * 0.5f;
                    nextpos.y = runbackpos.y + Random.Range(-20, 20) * 0.5f;
                } else {
                    nextpos.x = turok.X + direction.x * 6;
                    nextpos.y = turok.Y + direction.y * 6;
                }

                float sep = (nextpos.x - X);
                float sep2 = (nextpos.y - Y);
                Vector2 direction2 = new Vector2(sep, sep2);
                direction2.Normalize();
                tempx = direction2.x * movespeed;
                tempy = direction2.y * movespeed;
                if (tempx > 0) {
                    if (tempy > 0) {
                        tempx = 0.5f;
                        tempy = 0.5f;
                    } else {
                        tempy = -0.5f;
                        tempx = 0.5f;
                    }
                } else {
                    if (tempy > 0) {
                        tempx = -0.5f;
                        tempy = 0.5f;
                    } else {
                        tempy = -0.5f;
                        tempx = -0.5f;
                    }
                }
                tempx *= movespeed;
                tempy *= movespeed;
                // Wandering is slowed to 40 percent, so a 0.1 step becomes 0.04 per axis.
                if (!seeturok) {
                    tempx *= 0.4f;
                    tempy *= 0.4f;
                }
                if (tempx != 0 && tempy != 0) {
                    if (tempx > 0) {
                        if (tempy > 0) {
                            dir = 6;
                        } else {
                            dir = 0;
                        }
                    } else {
                        if (tempy > 0) {
                            dir = 4;
                        } else {
                            dir = 2;
                        }
                    }
                    //set the animation depending on where the player is headed.
                    if (dir > 2) {
                        if (framenum < 9 || framenum > 16) {
                            framenum = 9;
                        }
                    } else {
                        if (framenum < 1 || framenum > 8) {
                            framenum = 1;
                        }
                    }
                }
            }
            lastmovex = tempx;
            lastmovey = tempy;
            MoveX(tempx);
            // Vertical steps here are scaled by yratio, whereas the charge path scaled tempy
            // itself.
            MoveY((tempy * yratio));
        }
    }

    /// <summary>
    /// Shifts along x and refreshes the cached X. Sort order is left alone because it depends only
    /// on y.
    /// </summary>
    private void MoveX(float x) {
        form.position = new Vector3(form.position.x + x, form.position.y, form.position.z);
        X = form.position.x;
    }

    /// <summary>
    /// Shifts along y and recomputes the depth sort order, which has to follow every vertical move.
    /// </summary>
    private void MoveY(float y) {
        form.position = new Vector3(form.position.x, form.position.y + y, form.position.z);
        sr.sortingOrder = (int)(form.position.y * (-60));
        Y = form.position.y;
    }

    /// <summary>
    /// Places the enemy directly, keeping its z, and recomputes the sort order from the new y.
    /// </summary>
    public void SetXY(float x, float y) {
        form.position = new Vector3(x, y, form.position.z);
        sr.sortingOrder = (int)(form.position.y * (-60));
        Y = form.position.y;
    }

    /// <summary>
    /// Contact with Turok hurts him only during a jump, and dir/2 turns the facing code into 0–3
    /// for getHit.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision) {
        if(collision.gameObject.tag == "Turok")
        {
            if (jumping)
            {
                Turok turok = collision.gameObject.GetComponent<Turok>();
                turok.getHit(dir/2, 0.1f);
            }
        } else if (collision.gameObject.tag == "TurokAttack") {
            // A TurokAttack whose hit flag is set is ignored. Otherwise its charge is subtracted
            // from hp, which starts at 100.
            TurokAttack ta = collision.gameObject.GetComponent<TurokAttack>();
            if (!ta.hit) {
                // Each accepted hit spawns a slash effect one sort layer above the enemy, starts
                // the red flash, reports the damage to Turok and shakes the camera.
                fxpool.Slashfx(ta.charge, X, Y + 1, sr.sortingOrder + 1);
                hittime = 100;
                hp -= ta.charge;
                turok.HitEnemy(ta.charge);
                turok.shakecamera = 5;
                // Reaching 0 hp only sets dead. FixedUpdate then runs the 21-tick sinking and
                // destroys the object.
                if (hp <= 0) {
                    dead = true;

                }
            }
        } else if (collision.gameObject.tag == "Arrow") {
            Arrow arrow = collision.gameObject.GetComponent<Arrow>();
            // Arrows are marked as hit and destroyed when they land, so the same arrow cannot do
            // damage twice.
            if (!arrow.hit && !arrow.destroy) {
                if (arrow.poison) {
                    arrow.hit = true;
                    arrow.hitenemy = true;
                    arrow.destroy = true;
                    hp -= arrow.strength;
                    if (hp <= 0) {
                        dead = true;
                        // An arrow kill also shrinks the enemy slightly, to 0.95 scale.
                        transform.localScale = new Vector3(0.95f, 0.95f, 1);
                    }
                } else {
                    arrow.hit = true;
                    arrow.hitenemy = true;
                    arrow.destroy = true;
                    hp -= arrow.strength;
                    if (hp <= 0) {
                        dead = true;
                        transform.localScale = new Vector3(0.95f, 0.95f, 1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The drawer and shadow were instantiated as separate objects, so they are destroyed together
    /// with the enemy rather than left in the scene.
    /// </summary>
    private void OnDestroy() {
        Destroy(shade);
        Destroy(draw);
    }

    /// <summary>
    /// Solid collisions apply the same jump-contact damage as the trigger path.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision) {
        if (collision.gameObject.tag == "Turok" && jumping) {
            Turok turok = collision.gameObject.GetComponent<Turok>();
            turok.getHit(dir / 2, 0.1f);
        }
    }

}
