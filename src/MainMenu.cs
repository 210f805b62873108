/*
 * Runs a title menu from keyboard, gamepad and mouse. Each fixed tick, GetInput turns axes and
 * buttons into direction, confirm and back flags. Then one of MainUpdate, DifficultyUpdate or
 * LegalUpdate runs, chosen by secondmenu and its sub-flags. Actions fire only on the tick a flag
 * turns on, which is found by comparing it with the last* copies saved at the end of FixedUpdate.
 * When a choice sets done, FixedUpdate raises continuegame, startnewgame or gotocredits, or quits.
 * A blink counter shared by both Refresh methods makes the highlighted entry flash.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using XInputDotNetPure;

public class MainMenu : MonoBehaviour {
  /// <summary>
  /// Main menu cursor, 0 to 4: 0 continues, 1 opens difficulty, 2 goes to credits, 3 opens the
  /// legal screen, 4 quits.
  /// </summary>
  private int select = 1;
  public HUDIMAGE[] maintext;
  public HUDIMAGE[] difficultytext;
  public GameObject main;
  public GameObject difficulty;
  private bool pdown, pup, pright, pleft, pdodge, pjump;
  /// <summary>
  /// The previous-tick flags start true, so a button already held when the menu appears does not
  /// count as a fresh press on the first tick.
  /// </summary>
  private bool lastpright = true, lastpleft = true, lastpup = true, lastpdown = true;
  private bool lastpdodge = true, lastpjump = true;
  private int controldevice;
  private int diffselect = 1;
  private bool secondmenu, indifficulty;
  private bool inlegal;
  private bool havesave;
  private bool done;
  public bool gotocredits;
  public bool startnewgame;
  public bool continuegame;
  public GameObject legal;
  public GameObject legalback;
  Vector3 tpos;
  private float legalstarty, legalendy;
  private int blink;
  public AudioClip[] sounds;
  private AudioSource source;

  public MouseOver[] movers;

  /// <summary>
  /// Fills one reused field and returns it; Vector3 is a struct, so the caller receives a copy.
  /// </summary>
  private Vector3 Tpos(float x, float y, float z) {
    tpos.x = x; tpos.y = y; tpos.z = z;
    return tpos;
  }
  Vector2 tempv;
  private Vector2 Tempv(float x, float y) {
    tempv.x = x; tempv.y = y;
    return tempv;
  }


  void GetInput() {
    float joyh = Input.GetAxis(Jstring("lsh"));
    float joyv = Input.GetAxis(Jstring("lsv"));

    // keyd is a copy of the returned struct, so changing it leaves tempv untouched.
    Vector2 keyd = Tempv(0, 0);
    // The up key makes y negative, matching the stick, where a vertical axis below -0.2 means up.
    if (Input.GetButton(Jstring("pu"))) { keyd.y -= 1; }
    if (Input.GetButton(Jstring("pd"))) { keyd.y += 1; }
    if (Input.GetButton(Jstring("pr"))) { keyd.x += 1; }
    if (Input.GetButton(Jstring("pl"))) { keyd.x -= 1; }
    // Any pressed direction key replaces both stick values.
    if (keyd.x != 0 || keyd.y != 0) {
      joyh = keyd.x;
      joyv = keyd.y;
    }
    if (Mathf.Abs(joyh) < 0.2 && Mathf.Abs(joyv) < 0.2) {
      joyh = 0; joyv = 0;
    }
    // Each direction flag reads the raw stick axis again with a 0.2 threshold, or the matching
    // key.
    if (Input.GetAxis(Jstring("lsv")) > 0.2 || keyd.y > 0) {
      pdown = true;
    } else { pdown = false; }
    if (Input.GetAxis(Jstring("lsv")) < -0.2 || keyd.y < 0) {
      pup = true;
    } else { pup = false; }
    if (Input.GetAxis(Jstring("lsh")) < -0.2 || keyd.x < 0) {
      pleft = true;
    } else { pleft = false; }
    if (Input.GetAxis(Jstring("lsh")) > 0.2 || keyd.x > 0) {
      pright = true;
    } else { pright = false; }
    if (Input.GetButton(Jstring("jump")) || Input.GetButton(Jstring("interact")) || Input.GetButton(Jstring("normal"))) {
      pjump = true;
    } else { pjump = false; }
    // Back can come from Unity's standard "Cancel" button as well as the player's roll and bow
    // buttons.
    if (Input.GetButton(Jstring("roll")) || Input.GetButton("Cancel") || Input.GetButton(Jstring("bow"))) {
      pdodge = true;
    } else { pdodge = false; }
  }

  private void Start() {
    source = gameObject.GetComponent<AudioSource>();
    legalstarty = legal.transform.position.y;
    legalendy = legalstarty + 13000;

    RefreshDifficultyText();
    RefreshMainText();

    // With Global.NoLoadGame set, entry 0 (continue) is hidden, so the cursor starts on entry 1.
    if (Global.NoLoadGame) {
      select = 1;
    } else {
      select = 0;
    }
  }

  /// <summary>
  /// blink counts 0 to 50 and wraps. The selected entry shows frame 2 while blink is 11 to 50 and
  /// frame 1 during 0 to 10, so it dims for 11 of every 51 calls. Setting blink to 11 after a move
  /// shows the new entry lit at once.
  /// </summary>
  private void RefreshMainText() {
    blink++;
    if (blink > 50) {
      blink = 0;
    }
    for (int i = 0; i < maintext.Length; i++) {
      if (i == select) {
        if (blink > 10) {
          maintext[i].SetFrame(2);
        } else {
          maintext[i].SetFrame(1);
        }
      } else {
        maintext[i].SetFrame(1);
      }
    }
    if (Global.NoLoadGame && maintext[0].gameObject.activeSelf) {
      maintext[0].gameObject.SetActive(false);
    }
  }

  

  /// <summary>
  /// Uses the same shared blink counter and cycle as RefreshMainText, for the three difficulty
  /// entries.
  /// </summary>
  private void RefreshDifficultyText() {
    blink++;
    if (blink > 50) {
      blink = 0;
    }
    for (int i = 0; i < difficultytext.Length; i++) {
      if (i == diffselect) {
        if (blink > 10) {
          difficultytext[i].SetFrame(2);
        } else {
          difficultytext[i].SetFrame(1);
        }
      } else {
        difficultytext[i].SetFrame(1);
      }
    }
  }

  private void MainUpdate() {
    RefreshMainText();
    if (pdown && !lastpdown) {
      if (select < 4) {
        select++;
        Global.PlaySound(source, sounds[2], 1.0f);
        blink = 11;
        RefreshMainText();
      }
    } else if (pup && !lastpup) {
      // && binds tighter than ||, so this reads (select > 0 && !NoLoadGame) || select > 1. With
      // NoLoadGame set, the cursor stops at 1.
      if (select > 0 && !Global.NoLoadGame || select > 1) {
        select--;
        Global.PlaySound(source, sounds[2], 1.0f);
        blink = 11;
        RefreshMainText();
      }
    } else {
      // Hover is checked only on ticks with no fresh up or down press. The mover index equals the
      // menu entry index, and if several report over, the last one wins.
      for (int i = 0; i < movers.Length; i++) {
        if (movers[i].over && select != i) {
          if (i > 0 || !Global.NoLoadGame) {
            select = i;
            Global.PlaySound(source, sounds[2], 1.0f);
            blink = 11;
            RefreshMainText();
          }
        }
      }
    }

    if (pjump && !lastpjump) {
      bool pass = false;
      // When the left mouse button is held, confirm counts only with the pointer over an entry, so
      // clicking empty space does nothing. Button confirms always pass.
      if (Input.GetMouseButton(0)) {
        for (int i = 0; i < movers.Length; i++) {
          if (movers[i].over) {
            pass = true;
          }
        }
      } else {
        pass = true;
      }
      if (pass) {
        // Records whether player one's XInput pad is connected, taken at the moment of confirming.
        var st = GamePad.GetState(PlayerIndex.One);
        if (st.IsConnected) {
          Global.gamepad = true;
        } else {
          Global.gamepad = false;
        }

        // Entries 0, 2 and 4 finish at once; FixedUpdate acts on done. Entries 1 and 3 swap the
        // main panel for a sub-screen.
        if (select == 0) {
          done = true;
        } else if (select == 1) {
          secondmenu = true;
          main.gameObject.SetActive(false);
          indifficulty = true;
          difficulty.SetActive(true);
          RefreshDifficultyText();
        } else if (select == 2) {
          done = true;
        } else if (select == 3) {
          secondmenu = true;
          main.gameObject.SetActive(false);
          inlegal = true;
          legalback.gameObject.SetActive(true);
          legal.gameObject.SetActive(true);
        } else if (select == 4) {
          done = true;
        }

        Global.PlaySound(source, sounds[0], 1.0f);
      }
    }
  }

  private void DifficultyUpdate() {
    RefreshDifficultyText();
    if (pdown && !lastpdown) {
      // diffselect ranges 0 to 2.
      if (diffselect < 2) {
        diffselect++;
        Global.PlaySound(source, sounds[2], 1.0f);
        blink = 11;
        RefreshDifficultyText();
      }
    } else if (pup && !lastpup) {
      if (diffselect > 0) {
        diffselect--;
        Global.PlaySound(source, sounds[2], 1.0f);
        blink = 11;
        RefreshDifficultyText();
      }
    } else {
      // Movers 1 to 3 are reused as hover targets for the three difficulties, with mover i
      // selecting diffselect i - 1.
      for (int i = 1; i < 4; i++) {
        if (movers[i].over) {
          if (diffselect != (i - 1) && i > 0) {
            diffselect = (i - 1);
            Global.PlaySound(source, sounds[2], 1.0f);
            blink = 11;
            RefreshDifficultyText();
          }
        }
      }
    }

    if (pjump && !lastpjump) {
      bool pass = false;
      if (Input.GetMouseButton(0)) {
        for (int i = 1; i < 4; i++) {
          if (movers[i].over) {
            pass = true;
          }
        }
      } else {
        pass = true;
      }
      if (pass) {
        // select is still 1 here, so FixedUpdate starts a new game with this difficulty.
        done = true;
        Global.PlaySound(source, sounds[0], 1.0f);
      }
    } else if (pdodge && !lastpdodge) {
      indifficulty = false;
      secondmenu = false;
      Global.PlaySound(source, sounds[1], 1.0f);
      difficulty.gameObject.SetActive(false);
      main.gameObject.SetActive(true);
      RefreshMainText();
    }
  }

  /// <summary>
  /// Only a fresh back press leaves the legal screen.
  /// </summary>
  private void LegalUpdate() {
    if (pdodge && !lastpdodge) {
      inlegal = false;
      secondmenu = false;
      main.gameObject.SetActive(true);
      legal.gameObject.SetActive(false);
      legalback.gameObject.SetActive(false);
      RefreshMainText();
    }
  }


  void FixedUpdate() {
    GetInput();

    if (secondmenu) {
      if (inlegal) {
        LegalUpdate();
      } else if (indifficulty) {
        DifficultyUpdate();
      }
    } else {
      MainUpdate();
    }

    // done stays set, so the chosen flag is set again on every later tick.
    if (done) {
      if (select == 0) {
        continuegame = true;
      } else if (select == 1) {
        startnewgame = true;
        // Stored difficulty is one-based; for example diffselect 0 gives difficultylevel 1.
        Global.difficultylevel = diffselect + 1;
      } else if (select == 2) {
        gotocredits = true;
      } else if (select == 4) {
        Application.Quit();
      }
    }
    // Saved after the menu updates, so the next tick can find presses that just started.
    lastpdodge = pdodge; lastpjump = pjump;
    lastpup = pup; lastpdown = pdown; lastpright = pright; lastpleft = pleft;
  }

  /// <summary>
  /// Builds player-prefixed input names; with controldevice 0, "lsh" becomes "p1lsh".
  /// </summary>
  string Jstring(string type) {
    return ("p" + (controldevice + 1) + type);
  }
}
