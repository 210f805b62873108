/*
 * Bobs a mist sprite up and down around its starting height, with a random range and speed. Mist
 * flagged middle starts invisible and fades in toward the alpha nexta, which MistHiddenGroup
 * raises wave by wave.
 */
using UnityEngine;

public class Mist : MonoBehaviour {
  public float yoff;
  float floatspeed = 0.01f, floatposy, maxfloat;
  int dir;
  float Y;
  private float X;
  public bool donemove;
  Vector3 tpos;
  Vector3 tempv;
  public bool middle;
  Color colora;
  SpriteRenderer sr;
  public float nexta;

  private Vector3 TPos(float x, float y, float z) {
    tpos.x = x; tpos.y = y; tpos.z = z;
    return tpos;
  }

  private Vector2 TempV(float x, float y) {
    tempv.x = x; tempv.y = y;
    return tempv;
  }

  private void Start() {
    // Lower sprites sort in front: y = 2 with yoff 0 gives order -120.
    GetComponent<SpriteRenderer>().sortingOrder = (int)(transform.position.y * -60.0f + yoff);
    maxfloat = Random.Range(0.1f, 1.0f);
    floatposy = Random.Range(-maxfloat, maxfloat);
    // Otherwise dir stays 0, so the float starts downward.
    if (Random.Range(0, 100) > 50) {
      dir = 1;
    }
    // The integer Random.Range excludes its upper bound, so the speed is 0.002 to 0.008 per tick.
    floatspeed = Random.Range(1, 5) * 0.002f;

    Y = transform.position.y;

    colora = Color.white;
    sr = GetComponent<SpriteRenderer>();

    if (middle) {
      colora.a = 0;
      sr.color = colora;
    }

  }

  private void FixedUpdate() {
    if (maxfloat > 0) {
      if (dir == 1) {
        if (floatposy < maxfloat) {
          floatposy += floatspeed;
        } else {
          dir = 0;
        }
      } else {
        if (floatposy > -maxfloat) {
          floatposy -= floatspeed;
        } else { dir = 1; }
      }
      transform.position = TPos(transform.position.x, Y + floatposy, 0);
    }

    // Alpha rises 0.01 per tick until it reaches nexta; going from 0 to 0.3 takes about 30 ticks.
    if (middle && colora.a < nexta) {
      colora.a += 0.01f;
      sr.color = colora;
    }
  }
}
