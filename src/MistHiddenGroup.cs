/*
 * Runs a scripted ambush as a string-keyed state machine in FixedUpdate. When Turok enters the
 * trigger, he is locked and Andar is sent ahead. Turok walks to twalkpos, a hidden man speaks, and
 * then waves of hiddenmen join, each after the current fighters are dead or 2300 ticks pass, while
 * the middle mist thickens. Clearing the last wave opens the doors, plays a short dialogue, saves
 * the win and drops the invisible walls. If Global.beatlevel6misthidden is already set, Start
 * opens the doors and done blocks the trigger.
 */
using System.Collections.Generic;
using UnityEngine;

public class MistHiddenGroup : MonoBehaviour {
  public GameObject door1, door2;
  public GameObject twalkpos;
  private Turok turok;
  private Andar andar;
  /// <summary>
  /// Stays "wait", doing nothing, until OnTriggerEnter2D sets "start".
  /// </summary>
  private string gamestate = "wait";
  private int count;
  private SpeechBubble bubble;
  private bool start, done;
  public SpeechBubble bubbleprefab;
  private CameraControl camerac;
  public InvisibleWall[] invisiblewalls;
  public MistHiddenMen[] hiddenmen;
  private Vector2 campos;
  public VersusScreen vsscreen;
  private bool nextwave;
  Vector3 tpos;
  Vector2 tempv;
  public Mist[] middlemist;


  private Vector3 TPos(float x, float y, float z) {
    tpos.x = x; tpos.y = y; tpos.z = z;
    return tpos;
  }
  private Vector2 TempV(float x, float y) {
    tempv.x = x; tempv.y = y;
    return tempv;
  }

  /// <summary>
  /// One speech bubble is made here and reused for every line of dialogue. OnDestroy destroys it.
  /// </summary>
  private void Awake() {
    bubble = Instantiate(bubbleprefab);
    bubble.gameObject.SetActive(false);
  }

  private void Start() {

    if (Global.beatlevel6misthidden) {
      door1.GetComponent<PolygonCollider2D>().isTrigger = true;
      door2.GetComponent<PolygonCollider2D>().isTrigger = true;
      done = true;
    }

    turok = GameObject.FindObjectOfType<Turok>();
    andar = GameObject.FindObjectOfType<Andar>();
    camerac = GameObject.FindObjectOfType<CameraControl>();
    campos.x = transform.position.x;
    campos.y = transform.position.y + 5;

    // Every hidden man is removed at first and added back only when his wave begins.
    for (int i = 0; i < hiddenmen.Length; i++) {
      hiddenmen[i].Remove();
    }
  }

  private void OnDestroy() {
    if (bubble != null) {
      Destroy(bubble.gameObject);
    }
  }

  void FixedUpdate() {

    switch (gamestate) {
      case "start":
        // Stays in "start" until Turok.Walk toward twalkpos returns true.
        if (turok.Walk(TempV(twalkpos.transform.position.x, twalkpos.transform.position.y))) {
          gamestate = "t2";
          bubble.gameObject.SetActive(true);
          hiddenmen[0].Add();
          bubble.SetPerson(hiddenmen[0].gameObject);
          bubble.NewActualText("You find way through. /You find way to death!");
          camerac.targetturok = false;
          // The camera stops following Turok and holds a point 5 units above this object.
          camerac.target = campos;
        }
        break;
      case "t2":
        if (bubble.done) {
          vsscreen.gameObject.SetActive(true);
          Global.songnum = -8;
          Global.playsong = true;
          gamestate = "fight";
          bubble.Remove();
          turok.CanMove();
          camerac.targetturok = true;
          hiddenmen[0].fight = true;
          // Turning isTrigger off makes the man's collider solid once he fights. Making door1
          // solid shuts the exit.
          hiddenmen[0].GetComponent<PolygonCollider2D>().isTrigger = false;
          andar.followturok = true;
          andar.dontattack = false;
          andar.battlemode = true;
          andar.battlemidx = transform.position.x;
          andar.battlemidy = transform.position.y;
          andar.battlesize = 0.4f;
          door1.GetComponent<PolygonCollider2D>().isTrigger = false;
        }
        break;
      case "fight":
        count++;
        // 2300 fixed ticks is about 46 seconds at Unity's default 50 ticks per second.
        if (count > 2300 || hiddenmen[0].dead) {
          for (int i = 0; i < middlemist.Length; i++) {
            middlemist[i].nexta = 0.3f;
          }
          hiddenmen[1].Add();
          hiddenmen[2].Add();

          hiddenmen[1].fight = true;
          hiddenmen[1].GetComponent<PolygonCollider2D>().isTrigger = false;
          hiddenmen[2].fight = true;
          hiddenmen[2].GetComponent<PolygonCollider2D>().isTrigger = false;
          gamestate = "fight2";
          count = 0;

        }
        break;
      case "fight2":
        count++;
        nextwave = true;
        // The next wave waits until no man with fight set is still alive, earlier waves included.
        for (int i = 0; i < hiddenmen.Length; i++) {
          if (hiddenmen[i].fight && !hiddenmen[i].dead) {
            nextwave = false;
          }
        }
        if (count > 2300 || nextwave) {
          for (int i = 0; i < middlemist.Length; i++) {
            middlemist[i].nexta = 0.6f;
          }
          hiddenmen[3].Add();
          hiddenmen[3].fight = true;
          hiddenmen[3].GetComponent<PolygonCollider2D>().isTrigger = false;
          hiddenmen[4].Add();
          hiddenmen[4].fight = true;
          hiddenmen[4].GetComponent<PolygonCollider2D>().isTrigger = false;
          gamestate = "fight3";
          count = 0;
        }
        break;
      case "fight3":
        count++;
        nextwave = true;
        for (int i = 0; i < hiddenmen.Length; i++) {
          if (hiddenmen[i].fight && !hiddenmen[i].dead) {
            nextwave = false;
          }
        }
        if (count > 2300 || nextwave) {
          for (int i = 0; i < middlemist.Length; i++) {
            middlemist[i].nexta = 0.8f;
          }
          hiddenmen[6].Add();
          hiddenmen[6].fight = true;
          hiddenmen[6].GetComponent<PolygonCollider2D>().isTrigger = false;
          hiddenmen[7].Add();
          hiddenmen[7].fight = true;
          hiddenmen[7].GetComponent<PolygonCollider2D>().isTrigger = false;
          count = 0;
          gamestate = "fight4";
        }
        break;
      case "fight4":
        count++;
        nextwave = true;
        for (int i = 0; i < hiddenmen.Length; i++) {
          if (hiddenmen[i].fight && !hiddenmen[i].dead) {
            nextwave = false;
          }
        }
        if (count > 2300 || nextwave) {
          for (int i = 0; i < middlemist.Length; i++) {
            middlemist[i].nexta = 1f;
          }
          hiddenmen[8].Add();
          hiddenmen[8].fight = true;
          hiddenmen[8].GetComponent<PolygonCollider2D>().isTrigger = false;
          count = 0;
          gamestate = "fight5";
        }
        break;
      // Has no timer. It checks every active man rather than only fighters, and ends when none is
      // left alive.
      case "fight5":
        bool dn = true;
        for (int i = 0; i < hiddenmen.Length; i++) {
          if (hiddenmen[i].gameObject.activeSelf && !hiddenmen[i].dead) {
            dn = false;
          }
        }
        if (dn) {
          Global.endsong = true;
          door1.GetComponent<PolygonCollider2D>().isTrigger = true;
          door2.GetComponent<PolygonCollider2D>().isTrigger = true;
          gamestate = "rightandar";
          andar.followturok = true;
          andar.battlemode = false;
        }
        break;
      // Lasts one tick: it freezes Turok and starts the first dialogue line.
      case "rightandar":
        turok.CantMove();
        bubble.Add();
        bubble.SetPerson(turok.gameObject);
        bubble.NewActualText("You were right Andar.");
        gamestate = "rightandart1";
        break;
      case "rightandart1":
        if (bubble.done) {
          bubble.SetPerson(andar.gameObject);
          bubble.NewActualText("It was not those men that /I saw earlier.");
          gamestate = "rightandart2";
        }
        break;
      case "rightandart2":
        if (bubble.done) {
          bubble.Remove();
          gamestate = "done";
          turok.CanMove();
          // This is the flag Start checks to skip the encounter and open the doors.
          Global.beatlevel6misthidden = true;
          Global.SavePoint();
          for (int i = 0; i < invisiblewalls.Length; i++) {
            invisiblewalls[i].active = false;
          }
        }
        break;
    }
  }
  /// <summary>
  /// start and done make the trigger fire at most once.
  /// </summary>
  private void OnTriggerEnter2D(Collider2D collision) {
    if (!start && !done) {
      if (collision.gameObject.tag == "Turok") {
        start = true;
        gamestate = "start";
        // Andar runs to the same spot Turok is walked to, and is told not to attack during the
        // dialogue.
        andar.Runto(twalkpos.transform.position);
        turok.CantMove();
        andar.dontattack = true;

        for (int i = 0; i < invisiblewalls.Length; i++) {
          invisiblewalls[i].active = true;
        }
      }
    }
  }


}
