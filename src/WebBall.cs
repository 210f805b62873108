/*
 * A lobbed web projectile: Shoot sets a landing point, and each physics step moves its ground
 * position straight toward that point while a separate height rises and falls under gravity. Its
 * own sprite stays invisible. A spawned drawer object shows the ball raised by height, and a
 * spawned shadow follows the ground position. When height is zero and the target is reached, it
 * asks the Spider to place a web there and hides itself.
 */
using UnityEngine;

public class WebBall : MonoBehaviour {
    private float shotspeed = 0.2f;    
    private float X;
    private float Y;
    private SpriteRenderer sr;
    public GameObject shadow;
    public GameObject drawer;
    private GameObject shade;
    private GameObject draw;
    private float landx;
    private float landy;
    private float height;
    private float vel;
    private float xvel;
    private float yvel;
    public Web webprefab;
    private Spider spider;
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
    private void Awake() {
        sr = GetComponent<SpriteRenderer>();
        X = transform.position.x;
        Y = transform.position.y;
        sr.color = Global.invisible;
        shade = Instantiate<GameObject>(shadow);
        draw = Instantiate<GameObject>(drawer);
        // Sorting order is -60 times y, so objects lower on screen draw in front; MoveY and SetXY
        // keep it current.
        sr.sortingOrder = (int)(transform.position.y * -60);
        shade.transform.position = transform.position;
        draw.transform.position = transform.position;
    }
    private void OnDestroy() {
        Destroy(shade);
        Destroy(draw);
    }
    void Start() {
        // A Spider must exist in the scene, because landing calls SetWeb on it.
        spider = FindObjectOfType<Spider>();
    }
    public void Add() {
        gameObject.SetActive(true);
        Reset();
        draw.gameObject.SetActive(true);
        shade.gameObject.SetActive(true);
    }
    public void Remove() {
        // Moves the ball and its drawer 100 units up before deactivating them.
        transform.position = TPos(transform.position.x, transform.position.y + 100, 0);
        draw.transform.position = TPos(transform.position.x, transform.position.y + 100, 0);
        draw.gameObject.SetActive(false);
        shade.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }
    void FixedUpdate () {
        if (!Global.gamepaused) {
            height += vel;
            vel -= 0.02f;
            // When less than one step remains, the ball snaps to the target coordinate, so the
            // exact equality checked below can become true.
            if (Mathf.Abs(X - landx) < Mathf.Abs(xvel)) {
                SetXY(landx, Y);
            } else {
                MoveX(xvel);
            }
            if (Mathf.Abs(Y - landy) < Mathf.Abs(yvel)) {
                SetXY(X, landy);
            } else {
                MoveY(yvel);
            }
            if (height <= 0) {
                height = 0;                
            }
            if (height == 0 && X == landx && Y == landy) {
                spider.SetWeb(X, Y);
                Remove();
            }
            draw.transform.position = TPos(transform.position.x, transform.position.y + height, transform.position.z);
            shade.transform.position = transform.position;
        }
    }
    public void Shoot(float startX, float startY, float endX, float endY) {
        SetXY(startX, startY);
        landx = endX;
        landy = endY;
        // Launch speed grows with Manhattan distance, so longer throws arc higher. From (0,0) to
        // (3,4), vel is 7/20 = 0.35, and the direction (0.6,0.8) times 0.2 gives xvel 0.12 and
        // yvel 0.16.
        vel = (Mathf.Abs(startX - endX) + Mathf.Abs(startY - endY)) / 20;
        Vector2 angle;
        angle.x = endX - startX;
        angle.y = endY - startY;
        angle.Normalize();
        xvel = angle.x * shotspeed;
        yvel = angle.y * shotspeed;
    }
    void MoveX(float x) {       
        transform.position = TPos(transform.position.x + x, transform.position.y, transform.position.z);
        X = transform.position.x;
    }
    void MoveY(float y) {
        transform.position = TPos(transform.position.x, transform.position.y + y, transform.position.z);        
        sr.sortingOrder = (int)(transform.position.y * -60);
        Y = transform.position.y;
    }
    public void Reset() {
        xvel = 0;
        yvel = 0;
        height = 0;
        vel = 0;
    }
    void SetXY(float x, float y) {
        transform.position = TPos(x, y, transform.position.z);
        X = transform.position.x;        
        sr.sortingOrder = (int)(transform.position.y * -60);
        Y = transform.position.y;       
    }       
}
