/*
 * Runs the second level as a state machine keyed by a string and advanced once per FixedUpdate. It
 * plays a walk-in cutscene and sets up camp, then a crab area, a raft ride with waves of turtle
 * people and sawtooths, an island camp and a longneck boss fight, and ends by setting
 * Global.gotolevel to 3. Awake creates the pooled enemies and speech bubbles, Start reads Global
 * progress flags to pick the entry state and place Turok, Andar and the raft, and OnDestroy
 * destroys what was instantiated. Most states wait on bubble.done, on hud.darkalpha after
 * turok.godark, or on the shared raftridetime and waitcount step counters, and they write Global
 * flags that Start reads on later loads.
 */
using UnityEngine;

public class WaterLevel : MonoBehaviour {
  /// <summary>
  /// Name of the current state, switched on in FixedUpdate; Start may replace this "start" default
  /// before the first step runs.
  /// </summary>
  string gamestate = "start";
  public Raft raft;
  public CrabArea crabarea1;
  Turok turok;
  public HUD hud;
  public GameObject raftstartspot;
  /// <summary>
  /// Step counter shared by the raft, island and ending states; each state either resets it on
  /// handover or jumps it to a chosen value such as 300 or 500.
  /// </summary>
  int raftridetime;
  /// <summary>
  /// Fixed steps still to run at the slowed time scale; set to 2 whenever turok.SlowTime returns a
  /// positive value.
  /// </summary>
  int slowcount;
  public CameraControl camerac;
  public TurtlePerson turtlepersonprefab;
  public SawTooth sawtoothprefab;
  public Mosasaur mosasaurprefab;
  public Longneck longneckprefab;
  public SpeechBubble bubbleprefab;
  public SpeechBubble infobubbleprefab;
  /// <summary>
  /// Latches on the first rock touch so the interact hint is shown only once per load.
  /// </summary>
  bool touchrock;
  public GameObject camp1;
  Longneck longneck;
  Mosasaur mosasaur;
  TurtlePerson[] turtlepeople;
  SawTooth[] sawtooths;
  public bool done;

  /// <summary>
  /// Counts the boss intro up to 90, then, after being reset to 0, the 190-step wait before the
  /// boss fight.
  /// </summary>
  int andarfalltime;
  SpeechBubble bubble;
  SpeechBubble infobubble;
  /// <summary>
  /// Shared by the title wait and the fade waits; each of those states resets it on exit so the
  /// next wait starts from 0.
  /// </summary>
  int waitcount;
  public GameObject walkinpos;
  public GameObject walktopos;
  public GameObject andarstandpos;
  Andar andar;
  JumpDown[] jumpspots;
  /// <summary>
  /// Vertical-per-horizontal ratio used for diagonal raft motion and spawn offsets, e.g. a
  /// horizontal speed of -0.012 pairs with -0.012 × 0.625 = -0.0075 vertically.
  /// </summary>
  float yratio = 0.625f;
  public GameObject camp2pos;
  public GameObject camp1top;
  public GameObject camp2;
  public GameObject islandtree1;
  public GameObject islandtree2;
  public OceanEffects oceaneffects;
  bool turtletalk;
  /// <summary>
  /// Stage 0 to 4 of the turtle-person dialogue; each stage after 0 advances only when the current
  /// bubble reports done.
  /// </summary>
  int turtlestate;
  public GameObject infopos;
  public GameObject camp2bed;
  public VersusScreen vsscreentp;
  public VersusScreen vsscreenwh;
  public VersusScreen vsscreenln;
  /// <summary>
  /// Makes the Global.andargone check in FixedUpdate run on the first fixed step only.
  /// </summary>
  bool andarcheck;
  Camera cam;
  public BlockTurtle blockturtle;
  public GameObject bossshadow;
  /// <summary>
  /// Set when the first-ever dolphin versus screen is shown as the warning bubble closes; the
  /// 450-step branch checks it so that screen is not shown twice in the same ride.
  /// </summary>
  bool firstdolphinvs;
  /// <summary>
  /// Fills the reused tpos field and returns it; Vector3 is a struct, so the caller gets a copy.
  /// TempV does the same with tempv.
  /// </summary>
  Vector3 TPos(float x, float y, float z) {
    tpos.x = x;
    tpos.y = y;
    tpos.z = z;
    return tpos;
  }
  Vector3 tpos;
  Vector2 TempV(float x, float y) {
    tempv.x = x;
    tempv.y = y;
    return tempv;
  }
  Vector2 tempv;

  /// <summary>
  /// Fits a 16:9 viewport into the window with bars. A 4:3 window gives scaleheight 1.333/1.778 =
  /// 0.75, so rect is (0, 0.125, 1, 0.75) with bars top and bottom; a 21:9 window gives 1.3125, so
  /// width is 0.762 and x is 0.119 with bars at the sides. An exact 16:9 window leaves cam.rect
  /// unchanged.
  /// </summary>
  void Aspect() {
    cam = FindObjectOfType<Camera>();
    var targetaspect = 16.0f/9.0f;
    var windowaspect = (float)Screen.width/ (float)Screen.height;
    var scaleheight = windowaspect / targetaspect;
    if (scaleheight < 1.0f) {
      var diff = 1.0f - scaleheight;
      diff /= 2.0f;
      cam.rect = new Rect(0,diff,1.0f,scaleheight);
    }
    else if (1.0f < scaleheight) {
      var scalewidth = 1.0f / scaleheight;
      var diff = 1.0f - scalewidth;
      diff /= 2.0f;
      cam.rect = new Rect(diff,0,scalewidth,1.0f);
    }
  }


	// Use this for initialization
	void Awake () {
    Global.levelnum = 2;
    // Pools of 10 turtle people and 13 sawtooths, created hidden; the raft states show them later
    // by index instead of instantiating during play.
    turtlepeople = new TurtlePerson[10];
    for(int v=0;v<10;v++) {
      turtlepeople[v] = Instantiate(turtlepersonprefab);
      turtlepeople[v].gameObject.SetActive(false);
    }
    sawtooths = new SawTooth[13];
    for(int v=0;v<13;v++) {
      sawtooths[v] = Instantiate(sawtoothprefab);
      sawtooths[v].Remove();
    }
    bubble = Instantiate(bubbleprefab);
    bubble.gameObject.SetActive(false);
    infobubble = Instantiate(infobubbleprefab);
    infobubble.gameObject.SetActive(false);
	}

	// Use this for initialization
  void Start () {
    turok = FindObjectOfType<Turok>();
    andar = FindObjectOfType<Andar>();
    hud.levelnum = 2;
    Global.levelnum = 2;
    Global.voting = true;
    // Restores the tomahawk if an earlier run set this flag, which happens in "nearland" when
    // Turok leaves the raft holding it.
    if (Global.beatlevel2findtomahawk) {
      turok.tomahawk = true;
    }


    // Checkpoint at the island camp: places Turok at camp2pos and the raft 4 right and 4.8 below
    // it, and makes raft wall 2 a trigger so it no longer blocks as a solid collider until
    // "islandcamp" restores it.
    if (Global.level2campsite == 2) {
      turok.SetPosAndDir(camp2pos.transform.position.x - 0.5f,camp2pos.transform.position.y - 1.6f,1);
      turok.dir = 2;
      raft.Setpos(camp2pos.transform.position.x + 4.0f,camp2pos.transform.position.y - 4.8f);
      andar.SetPosAndDir(raft.transform.position.x + 0.5f,raft.transform.position.y - 1.2f,2);
      gamestate = "islandcamp";
      raft.walls[2].GetComponent<PolygonCollider2D>().isTrigger = true;
      raft.effects = false;
    }

    // Once camp 2 has been built, the island trees are hidden; otherwise the camp and bed are
    // hidden until "setupisland" swaps them.
    if (Global.level2setupcamp2) {
      islandtree1.gameObject.SetActive(false);
      islandtree2.gameObject.SetActive(false);
    }
    else {
      camp2.gameObject.SetActive(false);
      camp2bed.gameObject.SetActive(false);
   }

    // First entry into the level: this assignment comes after the campsite-2 check, so
    // "walkinstart" wins over it, and the camp stays hidden until the fade in "waitforcampdark".
    if (!Global.startedlevel2) {
      camp1.gameObject.SetActive(false);
      camp1top.gameObject.SetActive(false);
      gamestate = "walkinstart";
      turok.wakeup = false;
      turok.CantMove();
    }

    Global.levelnum = 2;
    // Collected once here and used by the climb and jump-down handling in FixedUpdate.
    jumpspots = FindObjectsOfType<JumpDown>();
    if (Global.bone2) {
      FindObjectOfType<BonePile>().gameObject.SetActive(false);
    }

    // Crabs beaten but still at camp 1: skips straight to boarding, with the same raft setup that
    // "waitfordark" performs.
    if (Global.beatlevel2crabs && Global.level2campsite == 1) {
      raft.Setpos(raftstartspot.transform.position.x,raftstartspot.transform.position.y);
      raft.walls[1].GetComponent<PolygonCollider2D>().isTrigger = true;
      raft.effects = false;
      gamestate = "turokgetonraft";
      andar.SetPosAndDir(raft.transform.position.x + 0.5f,raft.transform.position.y - 1.2f,2);
    }

    Aspect();
  }

	void OnDestroy () {
    if (bubble != null) {
      Destroy(bubble.gameObject);
    }
    if (infobubble != null) {
      Destroy(infobubble.gameObject);
    }
    for(int v=0;v<turtlepeople.Length;v++) {
      if (turtlepeople[v] != null) {
        Destroy(turtlepeople[v].gameObject);
      }
    }
    for(int v=0;v<sawtooths.Length;v++) {
      if (sawtooths[v] != null) {
        Destroy(sawtooths[v].gameObject);
      }
    }
    if (longneck != null) {
      Destroy(longneck.gameObject);
    }
  }

	// Called every fixed timestep
  void FixedUpdate () {
    // On the first fixed step only, Andar is removed if an earlier run set Global.andargone.
    if (!andarcheck) {
      andarcheck = true;
      if (Global.andargone) {
        andar.Remove();
      }
    }
    if (!Global.gamepaused) {
      // A positive SlowTime result drops the time scale to 0.2 for 2 fixed steps and shakes the
      // camera by that amount; a plain shakecamera request is applied only on steps with no
      // slow-down, and is cleared after use.
      int slow = turok.SlowTime();
      if (slow > 0) {
        Time.timeScale = 0.2f;
        slowcount = 2;
        camerac.Shake(slow);
      }
      else 
      if (turok.shakecamera > 0) {
        camerac.Shake(turok.shakecamera);
        turok.shakecamera = 0;
      }
      // Turok's climb level decides each jump spot's state. With climblevel 2, a spot at level 2
      // is SameLevel on a climb but LowerLevel on a jump down, because the jump-down test is
      // strict (<) while the climb test is <=.
      if (turok.startclimb) {
        for(int v=0;v<jumpspots.Length;v++) {
          if (jumpspots[v].climblevel <= turok.climblevel) {
            jumpspots[v].SameLevel();
          }
          else {
            jumpspots[v].LowerLevel();
          }
        }
        turok.startclimb = false;
      }
      else 
      if (turok.startjumpdown) {
        for(int v=0;v<jumpspots.Length;v++) {
          if (jumpspots[v].climblevel < turok.climblevel) {
            jumpspots[v].SameLevel();
          }
          else {
            jumpspots[v].LowerLevel();
          }
        }
        turok.startjumpdown = false;
      }
      // Counts the slow-down off; the check below also puts any other time scale back to 1
      // whenever no slow-down is pending.
      if (slowcount > 0) {
        slowcount--;
        if (slowcount <= 0) {
          Time.timeScale = 1.0f;
        }
      }
      if (slowcount <= 0) {
        if (Time.timeScale != 1.0f) {
          Time.timeScale = 1.0f;
        }
      }
      // While Andar is in the water, he is pinned each step at (0.6, -2.1) from the raft so he
      // moves with it.
      if (andar.inwater) {
        andar.SetPosAndDir(raft.X+0.6f,raft.Y-2.1f,2);
      }
      switch (gamestate) {
        case "walkinstart":
          hud.HideHUD();
          turok.slowwalk = true;
          andar.walkingin = true;
          camerac.targetturok = false;
          // The camera leaves Turok and holds on a point left of and below camp 1 for the walk-in.
          camerac.target = TempV(camp1.transform.position.x - 5.0f,camp1.transform.position.y - 2.0f);
          turok.SetPosAndDir(walkinpos.transform.position.x,walkinpos.transform.position.y,0);
          andar.SetPosAndDir(walkinpos.transform.position.x - 3.0f,walkinpos.transform.position.y + 1.0f,0);
          gamestate = "waitfortitle";
          break;
        case "waitfortitle":
          waitcount++;
          // Holds for 160 steps (about 3.2 s at Unity's default 0.02 s fixed step) before the walk
          // starts.
          if (waitcount > 160) {
            waitcount = 0;
            gamestate = "walkin";
            andar.Runto(TempV(walktopos.transform.position.x - 1.0f,walktopos.transform.position.y + 1.0f));
          }
          break;
        case "walkin":
          if (turok.Walk(walktopos.transform.position)) {
            gamestate = "camptalk";
            bubble.gameObject.SetActive(true);
            bubble.SetPerson(turok.gameObject);
            bubble.NewActualText("It looks like we are still /in Lost Valley.");
          }
          break;
        case "camptalk":
          if (bubble.done) {
            gamestate = "camptalk2";
            bubble.SetPerson(turok.gameObject);
            bubble.NewActualText("Let us set up a camp /here.");
          }
          break;
        case "camptalk2":
          if (bubble.done) {
            bubble.Remove();
            turok.godark = true;
            gamestate = "waitforcampdark";
          }
          break;
        case "waitforcampdark":
          waitcount++;
          // Fade waits end when the HUD is nearly dark or after 100 steps, whichever comes first,
          // so a fade that never completes cannot stall the level.
          if (hud.darkalpha >= 0.99f || waitcount > 100) {
            hud.ShowHUD();
            turok.slowwalk = false;
            andar.walkingin = false;
            camerac.targetturok = true;
            camp1.gameObject.SetActive(true);
            camp1top.gameObject.SetActive(true);
            andar.SetPosAndDir(andarstandpos.transform.position.x,andarstandpos.transform.position.y,0);
            turok.SetPosAndDir(andarstandpos.transform.position.x - 4.0f,andarstandpos.transform.position.y + 5.0f,0);
            gamestate = "wakeup";
            waitcount = 0;
            // Marks the intro as seen and saves, so the next Start skips "walkinstart" and shows
            // camp 1 at once.
            Global.startedlevel2 = true;
            Global.SavePoint();
          }
          break;
        case "wakeup":
          bubble.gameObject.SetActive(true);
          bubble.SetPerson(andar.gameObject);
          bubble.NewActualText("We need a raft if we are /going to cross this water.");
          gamestate = "andartext1";
          turok.CantMove();
          break;
        case "andartext1":
          if (bubble.done) {
            gamestate = "andartext2";
            bubble.SetPerson(andar.gameObject);
            bubble.NewActualText("These giant crabs are /in the way.");
          }
          break;
        case "andartext2":
          if (bubble.done) {
            gamestate = "andartext3";
            bubble.SetPerson(andar.gameObject);
            bubble.NewActualText("Clear the area so we /can make a raft.");
          }
          break;
        case "andartext3":
          if (bubble.done) {
            bubble.Remove();
            gamestate = "start";
            turok.CanMove();
          }
          break;
        case "start":
          // Leaves only when the crab area reports done; until then it shows hints and closes any
          // bubble that has finished.
          if (crabarea1.done) {
            turok.godark = true;
            gamestate = "waitfordark";
            turok.CantMove();
            if (bubble.gameObject.activeSelf) {
              bubble.Remove();
            }
            if (infobubble.gameObject.activeSelf) {
              infobubble.Remove();
            }
          }
          else {
            // The bounce hint can reappear each time the bubble is inactive while
            // turok.attackbounce is set.
            if (turok.attackbounce && bubble.gameObject.activeSelf == false) {
              bubble.Add();
              bubble.SetPerson(andar.gameObject);
              bubble.NewActualText("Your attacks bounce right /off their hard shells.");
            }
            // The interact hint names the gamepad Y button or the keyboard Q key, depending on
            // Global.gamepad.
            if (turok.touchingrock && !touchrock) {
              touchrock = true;
              infobubble.Add();
              infobubble.SetPerson(infopos.gameObject);
              if (Global.gamepad) {
                infobubble.NewActualText("Press Y to interact");
              }
              else {
                infobubble.NewActualText("Press Q to interact");
              }
            }
            if (bubble.done && bubble.gameObject.activeSelf) {
              bubble.Remove();
            }
            if (infobubble.gameObject.activeSelf) {
              if (infobubble.done) {
                infobubble.Remove();
              }
            }
          }
          break;
        case "waitfordark":
          waitcount++;
          // After the fade, Andar and Turok are placed on the raft at raftstartspot; wall 1
          // becomes a trigger until Turok boards.
          if (hud.darkalpha >= 0.99f || waitcount > 100) {
            bubble.Remove();
            raft.Setpos(raftstartspot.transform.position.x,raftstartspot.transform.position.y);
            raft.walls[1].GetComponent<PolygonCollider2D>().isTrigger = true;
            gamestate = "turokgetonraft";
            andar.SetPosAndDir(raft.transform.position.x + 0.5f,raft.transform.position.y - 1.2f,2);
            turok.SetPosAndDir(raft.transform.position.x,raft.transform.position.y,2);
            turok.CanMove();
            waitcount = 0;
          }
          break;
        case "turokgetonraft":
          // Boards when the Manhattan distance to the raft is under 1; e.g. offsets (0.4, -0.5)
          // sum to 0.9 and pass. Wall 1 is then made solid again and the raft drifts diagonally at
          // (-0.012, -0.0075).
          if (Mathf.Abs(turok.X - raft.X) + Mathf.Abs(turok.Y - raft.Y) < 1.0f) {
            raft.effects = true;
            raft.walls[1].GetComponent<PolygonCollider2D>().isTrigger = false;
            raft.xvel = -0.012f;
            raft.yvel = -0.0075f;
            gamestate = "turokonraft";
            andar.battlesize = 0.13f;
          }
          break;
        case "turokonraft":
          // The ride clock stops while the turtle people are talking, so the spawn times below
          // count only ride steps.
          if (!turtletalk) {
            raftridetime++;
          }
          andar.battlemidx = raft.X;
          andar.battlemidy = raft.Y;
          // The dialogue runs one line per finished bubble: Andar, Turok, then turtle person 1
          // twice. Stage 4 starts the fight, restores the raft velocity and plays song 9 with no
          // loop.
          if (turtletalk) {
            if (turtlestate == 0) {
              bubble.Add();
              bubble.SetPerson(andar.gameObject);
              bubble.NewActualText("Where did they come from?");
              turtlestate = 1;
            }
            else 
            if (turtlestate == 1) {
              if (bubble.done) {
                bubble.SetPerson(turok.gameObject);
                bubble.NewActualText("We come in peace! /There is no need to /fight with us!");
                turtlestate = 2;
              }
            }
            else 
            if (turtlestate == 2) {
              if (bubble.done) {
                bubble.SetPerson(turtlepeople[1].gameObject);
                bubble.NewActualText("Get strangers!");
                turtlestate = 3;
              }
            }
            else 
            if (turtlestate == 3) {
              if (bubble.done) {
                bubble.SetPerson(turtlepeople[1].gameObject);
                bubble.NewActualText("This our land! /No strangers leave alive!");
                turtlestate = 4;
              }
            }
            else 
            if (turtlestate == 4) {
              if (bubble.done) {
                andar.dontattack = false;
                andar.battlemode = true;
                for(int vt=0;vt<turtlepeople.Length;vt++) {
                  turtlepeople[vt].talking = false;
                }
                raft.effects = true;
                turtletalk = false;
                raft.xvel = -0.012f;
                raft.yvel = -0.0075f;
                bubble.Remove();
                turok.CanMove();
                vsscreentp.gameObject.SetActive(true);
                Global.noloopsong = true;
                Global.songnum = 9;
                Global.playsong = true;
                blockturtle.dive = true;
              }
            }
          }
          else 
          if (raftridetime == 400) {
            andar.battlemode = true;
            int test = Random.Range(0,8);
            float tx = 0;
            float ty = 0;
            tx = raft.X - 9.0f;
            ty = raft.Y + 4*yratio;
            tx += test;
            ty += test*yratio;
            turtlepeople[0].gameObject.SetActive(true);
            turtlepeople[0].SetPos(tx,ty,1);
            test = Random.Range(0,8);
            tx = raft.X + 1.0f;
            ty = raft.Y - 9*yratio;
            tx += test;
            ty += test*yratio;
            turtlepeople[1].gameObject.SetActive(true);
            turtlepeople[1].SetPos(tx,ty,2);
            // On the very first encounter the raft is frozen and the talk scene starts, and the
            // counter is stepped past 400. On later runs the versus screen and song play at once.
            if (!Global.level2startedturtlepeople) {
              Global.level2startedturtlepeople = true;
              for(int vt=0;vt<turtlepeople.Length;vt++) {
                turtlepeople[vt].talking = true;
              }
              andar.dontattack = true;
              turtletalk = true;
              raft.effects = false;
              raft.xvel = 0;
              raft.yvel = 0;
              turok.CantMove();
              turok.SetPosAndDir(turok.X,turok.Y,0);
              raftridetime++;
              andar.battlemode = false;
              blockturtle.gameObject.SetActive(true);
            }
            else {
              vsscreentp.gameObject.SetActive(true);
              Global.noloopsong = true;
              Global.songnum = 9;
              Global.playsong = true;
            }
          }
          else 
          if (raftridetime == 1000) {
            int test = Random.Range(0,8);
            float tx = 0;
            float ty = 0;
            tx = raft.X + 1.0f;
            ty = raft.Y + 10*yratio;
            tx += test;
            ty -= test*yratio;
            turtlepeople[2].gameObject.SetActive(true);
            turtlepeople[2].SetPos(tx,ty,0);
            test = Random.Range(0,8);
            tx = raft.X + 1.0f;
            ty = raft.Y + 10*yratio;
            tx += test;
            ty -= test*yratio;
            turtlepeople[3].gameObject.SetActive(true);
            turtlepeople[3].SetPos(tx,ty,0);
          }
          else 
          if (raftridetime == 2000) {
            int test = Random.Range(0,8);
            float tx = 0;
            float ty = 0;
            tx = raft.X - 9.0f;
            ty = raft.Y + 4*yratio;
            tx += test;
            ty += test*yratio;
            turtlepeople[4].gameObject.SetActive(true);
            turtlepeople[4].SetPos(tx,ty,1);
            test = Random.Range(0,8);
            tx = raft.X + 1.0f;
            ty = raft.Y - 9*yratio;
            tx += test;
            ty += test*yratio;
            turtlepeople[5].gameObject.SetActive(true);
            turtlepeople[5].SetPos(tx,ty,2);
          }
          else 
          if (raftridetime == 2740) {
            for(int vt=0;vt<turtlepeople.Length;vt++) {
              turtlepeople[vt].stop = true;
            }
          }
          else 
          if (raftridetime == 3040) {
            gamestate = "nearland";
            raftridetime = 0;
            andar.battlemode = false;
            if (!Global.beatlevel2turtlepeople) {
              bubble.Add();
              bubble.SetPerson(andar.gameObject);
              bubble.NewActualText("What was that all about?");
              Global.beatlevel2turtlepeople = true;
            }
          }
          break;
        case "nearland":
          // The raft only moves while Turok is on it, at (0.012, -0.0075). Wall 0 becomes solid at
          // step 150 and speed rises to 0.04, and after step 650 the raft heads out to sea.
          if (turok.onraft) {
            if (bubble.gameObject.activeSelf) {
              if (bubble.done) {
                bubble.Remove();
              }
            }
            raftridetime++;
            raft.xvel = 0.012f;
            raft.yvel = -0.012f*yratio;
            if (raftridetime == 150) {
              raft.walls[0].GetComponent<PolygonCollider2D>().isTrigger = false;
            }
            if (raftridetime > 150) {
              raft.xvel = 0.04f;
              raft.yvel = -0.04f*yratio;
            }
            if (raftridetime > 650) {
              raftridetime = 0;
              gamestate = "outtosea";
            }
          }
          else {
            raft.xvel = 0;
            raft.yvel = 0;
            // Stepping off the raft with the tomahawk records it, which Start uses to give it back
            // on later loads.
            if (turok.tomahawk) {
              Global.beatlevel2findtomahawk = true;
            }
          }
          break;
        case "outtosea":
          andar.battlemidx = raft.X;
          andar.battlemidy = raft.Y;
          // The warning bubble closing starts the fight: the counter is set to 300, and then
          // becomes 301 with the increment below. On the first run this is also when the versus
          // screen and song -8 start.
          if (bubble.gameObject.activeSelf && bubble.done) {
            bubble.Remove();
            if (!Global.level2starteddolphins) {
              vsscreenwh.gameObject.SetActive(true);
              firstdolphinvs = true;
              Global.songnum = -8;
              Global.playsong = true;
            }
            Global.level2starteddolphins = true;
            raftridetime = 300;
            andar.battlemode = true;
            andar.dontattack = false;
            turok.CanMove();
            for(int vtx=0;vtx<sawtooths.Length;vtx++) {
              sawtooths[vtx].dontattack = false;
            }
          }
          else 
          if (bubble.gameObject.activeSelf) {
            raftridetime = 500;
          }
          raftridetime++;
          // At step 250, wave one spawns 30 and 45 units ahead of the stopped raft, plus sawtooth
          // 10 at difficulty 2 and above and sawtooth 9 at difficulty 3. On a first run Turok,
          // Andar and the sawtooths are held back until the warning closes.
          if (raftridetime == 250) {
            if (!Global.level2starteddolphins) {
              andar.battlemode = false;
              turok.CantMove();
              andar.dontattack = true;
              for(int vtx=0;vtx<sawtooths.Length;vtx++) {
                sawtooths[vtx].dontattack = true;
              }
            }
            andar.battlemode = true;
            sawtooths[0].Add();
            sawtooths[0].Setpos(raft.X + 30.0f,raft.Y);
            sawtooths[1].Add();
            sawtooths[1].Setpos(raft.X + 45.0f,raft.Y);
            raft.xvel = 0;
            raft.yvel = 0;
            oceaneffects.move = true;
            if (Global.difficultylevel > 1) {
              sawtooths[10].Add();
              sawtooths[10].Setpos(raft.X + 55.0f,raft.Y);
            }
            if (Global.difficultylevel > 2) {
              sawtooths[9].Add();
              sawtooths[9].Setpos(raft.X + 65.0f,raft.Y);
            }
          }
          else 
          if (raftridetime == 450) {
            if (!Global.level2starteddolphins) {
              bubble.Add();
              bubble.SetPerson(turok.gameObject);
              bubble.NewActualText("We are being surrounded by /water honkers!");
            }
            else 
            if (!firstdolphinvs) {
              vsscreenwh.gameObject.SetActive(true);
              Global.songnum = -8;
              Global.playsong = true;
            }
          }
          else 
          if (raftridetime == 600) {
            sawtooths[2].Add();
            sawtooths[2].Setpos(raft.X + 35.0f,raft.Y);
            sawtooths[3].Add();
            sawtooths[3].Setpos(raft.X + 45.0f,raft.Y);
            if (Global.difficultylevel > 1) {
              sawtooths[8].Add();
              sawtooths[8].Setpos(raft.X + 55.0f,raft.Y);
            }
            if (Global.difficultylevel > 2) {
              sawtooths[7].Add();
              sawtooths[7].Setpos(raft.X + 65.0f,raft.Y);
            }
          }
          else 
          if (raftridetime == 1200) {
            sawtooths[4].Add();
            sawtooths[4].Setpos(raft.X + 35.0f,raft.Y);
            sawtooths[5].Add();
            sawtooths[5].Setpos(raft.X + 45.0f,raft.Y);
            sawtooths[6].Add();
            sawtooths[6].Setpos(raft.X + 55.0f,raft.Y);
            if (Global.difficultylevel > 1) {
              sawtooths[11].Add();
              sawtooths[11].Setpos(raft.X + 65.0f,raft.Y);
            }
            if (Global.difficultylevel > 2) {
              sawtooths[12].Add();
              sawtooths[12].Setpos(raft.X + 75.0f,raft.Y);
            }
            gamestate = "killsawtooths";
          }
          break;
        case "killsawtooths":
          // Only sawtooths whose GameObject is active are checked; the state moves on once none of
          // them is alive, ending the song and stopping the ocean motion.
          bool deaddua = true;
          for(int adua=0;adua<sawtooths.Length;adua++) {
            if (sawtooths[adua].gameObject.activeSelf) {
              if (!sawtooths[adua].dead) {
                deaddua = false;
              }
            }
          }
          if (deaddua) {
            Global.endsong = true;
            gamestate = "gotoisland";
            raftridetime = 0;
            andar.battlemode = false;
            oceaneffects.move = false;
          }
            break;
        case "mosasaur":
          if (mosasaur.dead) {
            gamestate = "boss";
            longneck = Instantiate(longneckprefab);
            longneck.SetPos(raft.X + 10,raft.Y + 10,raft.X + 1.3f,raft.Y + 2.8f);
          }
          break;
        case "gotoisland":
          andar.battlemidx = raft.X;
          andar.battlemidy = raft.Y;
          raft.xvel = 0.060f;
          raft.yvel = -0.060f*yratio;
          raftridetime++;
          // After 250 steps at (0.06, -0.0375), the raft stops at the island. The rest text is
          // shown only before camp 2 exists; otherwise the fade starts straight away.
          if (raftridetime == 250) {
            raft.xvel = 0f;
            raft.yvel = 0f;
            if (!Global.level2setupcamp2) {
              bubble.gameObject.SetActive(true);
              bubble.SetPerson(turok.gameObject);
              bubble.NewActualText("We should rest on this /island.");
              gamestate = "islandtext";
            }
            else {
              turok.godark = true;
              waitcount = 0;
              gamestate = "setupisland";
            }
            turok.CantMove();
          }
          break;
        case "islandtext":
          if (bubble.done) {
            bubble.Remove();
            gamestate = "setupisland";
            turok.godark = true;
            waitcount = 0;
          }
          break;
        case "setupisland":
          waitcount++;
          // After the fade, Turok rests and is placed at camp 2. The campsite flags are then
          // saved, the same ones the campsite-2 branch of Start reads, and the island trees are
          // swapped for the camp.
          if (hud.darkalpha >= 0.99f || waitcount > 100) {
            turok.Rest();
            turok.SetPosAndDir(camp2pos.transform.position.x,camp2pos.transform.position.y,1);
            raft.Setpos(camp2pos.transform.position.x + 4.0f,camp2pos.transform.position.y - 4.8f);
            andar.SetPosAndDir(raft.transform.position.x + 0.5f,raft.transform.position.y - 1.2f,2);
            gamestate = "islandcamp";
            raft.walls[2].GetComponent<PolygonCollider2D>().isTrigger = true;
            turok.CanMove();
            raftridetime = 0;
            waitcount = 0;
            Global.beatlevel2beforeboss = true;
            Global.level2setupcamp2 = true;
            Global.level2campsite = 2;
            Global.SavePoint();
            raft.effects = false;
            islandtree1.gameObject.SetActive(false);
            islandtree2.gameObject.SetActive(false);
            camp2.gameObject.SetActive(true);
            camp2bed.gameObject.SetActive(true);
          }
          break;
        case "islandcamp":
          // Leaving the island: wall 2 becomes solid at step 10, speed rises after step 50, and
          // the raft stops after step 350, when Andar is sent back to his raft spot unless he is
          // in the water.
          if (turok.onraft) {
            raftridetime++;
            raft.xvel = 0.04f;
            raft.yvel = -0.04f*yratio;
            if (raftridetime == 10) {
              raft.walls[2].GetComponent<PolygonCollider2D>().isTrigger = false;
            }
            if (raftridetime > 50) {
              raft.xvel = 0.060f;
              raft.yvel = -0.060f*yratio;
              raft.effects = true;
            }
            if (raftridetime > 350) {
              raft.xvel = 0;
              raft.yvel = 0;
              oceaneffects.move = true;
              // With the longneck already beaten, the boss is skipped. Starting "end" at 500 means
              // its 100-step line never fires and the level switch comes 200 steps later.
              if (Global.beatlongneck) {
                gamestate = "end";
                raftridetime = 500;
              }
              else {
                gamestate = "bossintro";
              }
              if (!andar.inwater) {
                andar.Runto(TempV(raft.transform.position.x + 0.5f,raft.transform.position.y - 1.2f));
              }
            }
          }
          else {
            raft.xvel = 0;
            raft.yvel = 0;
          }
          break;
        case "bossintro":
          // Once the counter passes 20, the boss shadow slides by (0.7, 0.4375) each step. At 60
          // the camera shakes, the pad rumbles and Andar falls in, and at 90 Turok speaks.
          if (andarfalltime > 20) {
            bossshadow.transform.position = TPos(bossshadow.transform.position.x + 0.7f,bossshadow.transform.position.y + 0.7f*yratio,bossshadow.transform.position.z);
          }
          if (andarfalltime < 90) {
            andarfalltime++;
          }
          if (andarfalltime == 60) {
            camerac.Shake(15);
            andar.SetPosAndDir(raft.transform.position.x + 0.5f,raft.transform.position.y - 1.2f,2);
            andar.fallinwater = true;
            Global.Rumble(1.0f,15);
          }
          else 
          if (andarfalltime == 90) {
            gamestate = "bosst1";
            bubble.gameObject.SetActive(true);
            bubble.SetPerson(turok.gameObject);
            bubble.NewActualText("What was that?");
          }
          break;
        case "bosst1":
          if (bubble.done) {
            bubble.Remove();
            gamestate = "bosswait";
            andarfalltime = 0;
            // The longneck is created at (+10, +10) from the raft with a second point at (+1.3,
            // +2.8), then given 190 steps before the versus screen and song -4.
            longneck = Instantiate(longneckprefab);
            longneck.SetPos(raft.X + 10,raft.Y + 10,raft.X + 1.3f,raft.Y + 2.8f);
          }
          break;
        case "bosswait":
          andarfalltime++;
          if (andarfalltime > 190) {
            vsscreenln.gameObject.SetActive(true);
            Global.songnum = -4;
            Global.playsong = true;
            gamestate = "boss";
          }
          break;
        case "boss":
          // The HUD boss bar is started only while hud.inboss is false and after the versus screen
          // object has become inactive.
          if (!hud.inboss) {
            if (!vsscreenln.gameObject.activeSelf) {
              hud.longneck = longneck;
              hud.StartBoss();
            }
          }
          // Beating the longneck ends the song, records the win and achievement 1, and saves
          // before the ending sequence.
          if (longneck.dead) {
            gamestate = "end";
            raftridetime = 0;
            Global.endsong = true;
            Global.beatlongneck = true;
            Global.Achievement(1);
            Global.SavePoint();
          }
          break;
        case "end":
          // The ending counts from 0 after the boss: Andar's closing line comes at step 100 and
          // the switch to level 3 at step 700.
          raftridetime++;
          if (raftridetime == 100) {
            bubble.Add();
            bubble.SetPerson(andar.gameObject);
            bubble.NewActualText("I hope there is a way out /of Lost Valley on the other /side of this water.");
          }
          if (raftridetime == 700) {
            Global.gotolevel = 3;
          }
          break;
      }
    }
  }
}
