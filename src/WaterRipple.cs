/*
 * Scrolls a sprite diagonally left and up each physics step and wraps it back near its start once
 * it has drifted a set distance left, so it loops endlessly. Objects flagged as waves move faster,
 * travel farther before wrapping and pick a new speed on each loop.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class WaterRipple : MonoBehaviour {
    private float speed = 0.01f;
    public bool wave;    
    private float X;
    private float Y;
    private float resetdistance = 2.46f;
    private float yratio = 0.625f;    
    private Vector3 tpos;
    private Vector2 tempv;
    private Vector3 TPos(float x, float y, float z) {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }
    private Vector2 TempV(float x, float y) {
        tempv.x = x;
        tempv.y = y;
        return tempv;
    }
    void Start () {
        X = transform.position.x;
        Y = transform.position.y;
        if (wave) {
            // Integer Random.Range excludes its maximum, so the starting wave speed is 0.10 to
            // 0.13.
            speed = 0.1f + Random.Range(0, 4) * 0.01f;
            resetdistance = 30;
        }
    }

    void FixedUpdate() {
        transform.position = TPos(transform.position.x - speed, transform.position.y + speed * yratio, 0);
        if (transform.position.x < X - resetdistance) {
            // The overshoot d is carried into the wrapped position so the loop stays smooth: with
            // X 0 and x at -2.47, d is 0.01 and x becomes -0.01.
            float d = X - resetdistance- transform.position.x;
            transform.position = TPos(X - d, Y + d * yratio, 0);
            if (wave) {
                speed = 0.1f + Random.Range(0, 10) * 0.01f;
            }
        }
    }
}
