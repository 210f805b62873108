/*
 * Animates a versus intro on a fixed-tick counter. Start records each piece's resting local
 * position and pushes it off by 30 or 35 units. FixedUpdate then counts up from -40 and, at
 * staggered counts, slides the pieces back one step per tick and plays four clips from VSsounds.
 * At count -30 it sets Global.inversus and Global.gamepaused, and at count 225, after the whole
 * screen has risen, it clears both and deactivates itself. Only Global.inpause stops the counter,
 * so the pause it sets itself does not freeze it. When skippable, a fresh jump press jumps
 * straight to the exit.
 */
using UnityEngine;

public class VersusScreen : MonoBehaviour
{
    public GameObject v;
    public GameObject s;
    public GameObject bar;
    public GameObject topbar;
    public GameObject leftname;
    public GameObject rightname;
    public GameObject leftteam;
    public GameObject rightteam;
    public GameObject back;

    /// <summary>
    /// Zero-based input device index; Jstring adds one, so 0 reads the p1 buttons.
    /// </summary>
    private int controldevice;

    /// <summary>
    /// Resting local positions captured in Start; every slide ends by snapping its piece onto one
    /// of these.
    /// </summary>
    private Vector2 vpos;
    private Vector2 spos;
    private Vector2 barpos;
    private Vector2 topbarpos;
    private Vector2 lnpos;
    private Vector2 rnpos;
    private Vector2 ltpos;
    private Vector2 rtpos;
    private Vector2 backpos;

    /// <summary>
    /// Tick counter that drives the whole sequence; Start sets it to -40 and the screen switches
    /// off at 225.
    /// </summary>
    private int count;
    /// <summary>
    /// Set once v, s, leftteam or rightteam reach rest, which switches v and s to shaking and the
    /// team pieces to drifting.
    /// </summary>
    private bool vdone;
    private bool sdone;
    private bool ltdone;
    private bool rtdone;
    /// <summary>
    /// When true, the jump button can cut the sequence short.
    /// </summary>
    public bool skippable;

    private VSsounds vssounds;

    private Vector3 tpos;
    private Vector2 tempv;

    /// <summary>
    /// Per-tick drift of the team pieces after they land, so they keep creeping in the direction
    /// they slid in.
    /// </summary>
    private float slow = .005f;
    /// <summary>
    /// Starts true so that a jump button already held when the screen appears is not read as a new
    /// press.
    /// </summary>
    private bool lastpjump = true;

    /// <summary>
    /// Writes into the shared tpos field and returns it; Vector3 is a struct, so each caller gets
    /// its own copy and reusing the field does not link callers.
    /// </summary>
    private Vector3 TPos(float x, float y, float z)
    {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }
    private Vector2 TempV(float x, float y)
    {
        tempv.x = x;
        tempv.y = y;
        return tempv;
    }
    /// <summary>
    /// The VSsounds lookup has to succeed before count reaches -10, where its first clip is played.
    /// </summary>
    private void Start()
    {
        vssounds = GameObject.FindObjectOfType<VSsounds>();
        // Ten ticks pass before the pause flags at -30, and twenty before the first slide at -19.
        count = -40;
        vpos = v.transform.localPosition;
        spos = s.transform.localPosition;
        barpos = bar.transform.localPosition;
        topbarpos = topbar.transform.localPosition;
        lnpos = leftname.transform.localPosition;
        rnpos = rightname.transform.localPosition;
        ltpos = leftteam.transform.localPosition;
        rtpos = rightteam.transform.localPosition;
        backpos = back.transform.localPosition;

        // Each piece is shoved 30 units from rest (35 for the team pieces) along the axis it later
        // slides on: v and leftname left, s and rightname right, bar, topbar and back up, leftteam
        // right and rightteam left.
        v.transform.localPosition = TPos(v.transform.localPosition.x - 30, v.transform.localPosition.y, v.transform.localPosition.z);
        s.transform.localPosition = TPos(s.transform.localPosition.x + 30, s.transform.localPosition.y, s.transform.localPosition.z);
        bar.transform.localPosition = TPos(bar.transform.localPosition.x, bar.transform.localPosition.y + 30, bar.transform.localPosition.z);
        topbar.transform.localPosition = TPos(topbar.transform.localPosition.x, topbar.transform.localPosition.y + 30, topbar.transform.localPosition.z);
        leftname.transform.localPosition = TPos(leftname.transform.localPosition.x - 30, leftname.transform.localPosition.y, leftname.transform.localPosition.z);
        rightname.transform.localPosition = TPos(rightname.transform.localPosition.x + 30, rightname.transform.localPosition.y, rightname.transform.localPosition.z);
        leftteam.transform.localPosition = TPos(leftteam.transform.localPosition.x + 35, leftteam.transform.localPosition.y, leftteam.transform.localPosition.z);
        rightteam.transform.localPosition = TPos(rightteam.transform.localPosition.x - 35, rightteam.transform.localPosition.y, rightteam.transform.localPosition.z);
        back.transform.localPosition = TPos(back.transform.localPosition.x, back.transform.localPosition.y + 30, back.transform.localPosition.z);
    }
    private void FixedUpdate()
    {
        if (!Global.inpause)
        {
            count++;
            // Fires once, ten ticks after Start; VineVillage's FixedUpdate checks
            // Global.gamepaused and sits idle while this screen runs.
            if (count == -30)
            {
                Global.inversus = true;
                Global.gamepaused = true;
            }
            if (skippable)
            {
                bool thispjump = false;
                if (Input.GetButton(Jstring("jump")))
                {
                    thispjump = true;
                }
                // Edge detection: only a press that was up on the previous tick counts, and only
                // while count is 1 to 219; setting count to 220 lets the rise start on the very
                // next tick.
                if (Global.inversus && count > 0 && count < 220 && thispjump && !lastpjump)
                {
                    count = 220;
                }
                lastpjump = thispjump;
            }
            // Exit: for counts 221 to 225 the whole screen moves up 1.9 per tick, 9.5 units in
            // all, and at 225 the flags are cleared after the last move and the object is switched
            // off.
            if (count > 220)
            {
                transform.localPosition = TPos(transform.localPosition.x,transform.localPosition.y + 1.9f, transform.localPosition.z);
                if (count == 225)
                {
                    Global.inversus = false;
                    Global.gamepaused = false;
                    gameObject.SetActive(false);
                }
            }
            // Bars and backdrop start at count -19 and slide down 1.9 per tick. From 30 above,
            // fifteen steps leave 1.5, which is not more than 1.9, so the sixteenth tick (count
            // -4) snaps each one to rest.
            if (count > -20)
            {
                if (count == -10)
                {
                    Global.PlaySound(vssounds.source, vssounds.sounds[0], 1);
                }
                float movespeed = 1.9f;
                // An exact inequality works because the else branch writes the stored value
                // itself, so once snapped the block stops touching the piece; the snap also forces
                // z to 5 rather than the recorded z.
                if (bar.transform.localPosition.y != barpos.y)
                {
                    if (bar.transform.localPosition.y > barpos.y + movespeed)
                    {
                        MoveY(bar, -movespeed);
                    }
                    else
                    {
                        bar.transform.localPosition = TPos(barpos.x, barpos.y, 5f);
                    }
                }
                if (topbar.transform.localPosition.y != topbarpos.y)
                {
                    if (topbar.transform.localPosition.y > topbarpos.y + movespeed)
                    {
                        MoveY(topbar, -movespeed);
                    }
                    else
                    {
                        topbar.transform.localPosition = TPos(topbarpos.x, topbarpos.y, 5f);
                    }
                }
                if (back.transform.localPosition.y != backpos.y)
                {
                    if (back.transform.localPosition.y > backpos.y + movespeed)
                    {
                        MoveY(back, -movespeed);
                    }
                    else
                    {
                        back.transform.localPosition = TPos(backpos.x, backpos.y, 5f);
                    }
                }
            }
            // Team pieces start at count 31 at 1.5 per tick: 35 units is 23 steps plus 0.5, so
            // each one snaps on the 24th tick (count 54) and sets its done flag.
            if (count > 30)
            {
                if (count == 40)
                {
                    Global.PlaySound(vssounds.source, vssounds.sounds[1], 1);
                }
                float movespeed = 1.5f;
                // The done flag is tested before the distance, so after snapping the piece drifts
                // by slow every tick and never re-enters the snap branch; from count 55 to 220
                // that adds up to about 0.83 units.
                if (ltdone)
                {
                    MoveX(leftteam, -slow);
                }
                else if (leftteam.transform.localPosition.x != ltpos.x)
                {
                    if (leftteam.transform.localPosition.x > ltpos.x + movespeed)
                    {
                        MoveX(leftteam, -movespeed);
                    }
                    else
                    {
                        leftteam.transform.localPosition = TPos(ltpos.x, ltpos.y, 5f);
                        ltdone = true;
                    }
                }
                if (rtdone)
                {
                    MoveX(rightteam, slow);
                }
                else if (rightteam.transform.localPosition.x != rtpos.x)
                {
                    if (rightteam.transform.localPosition.x < rtpos.x - movespeed)
                    {
                        MoveX(rightteam, movespeed);
                    }
                    else
                    {
                        rightteam.transform.localPosition = TPos(rtpos.x, rtpos.y, 5f);
                        rtdone = true;
                    }
                }
            }
            // Names start at count 41 at 1.2 per tick; 30 units takes about 25 ticks, and the snap
            // closes the last short gap.
            if (count > 40)
            {
                if (count == 50)
                {
                    Global.PlaySound(vssounds.source, vssounds.sounds[2], 1);
                }
                float movespeed = 1.2f;
                if (leftname.transform.localPosition.x != lnpos.x)
                {
                    if (leftname.transform.localPosition.x < lnpos.x - movespeed)
                    {
                        MoveX(leftname, +movespeed);
                    }
                    else
                    {
                        leftname.transform.localPosition = TPos(lnpos.x, lnpos.y, 5f);
                    }
                }
                if (rightname.transform.localPosition.x != rnpos.x)
                {
                    if (rightname.transform.localPosition.x > rnpos.x + movespeed)
                    {
                        MoveX(rightname, -movespeed);
                    }
                    else
                    {
                        rightname.transform.localPosition = TPos(rnpos.x, rnpos.y, 5f);
                    }
                }
            }
            // v and s start at count 91 at 1.3 per tick: 23 steps leave 0.1, so they snap at count
            // 114. After that, each tick places them at rest plus a random offset of up to 0.1 on
            // x and y, so they shake around a fixed point instead of wandering away.
            if (count > 90)
            {
                float movespeed = 1.3f;
                float shake = 0.1f;
                if (count == 100)
                {
                    Global.PlaySound(vssounds.source, vssounds.sounds[3], 1);
                }
                if (vdone)
                {
                    v.transform.localPosition = TPos(vpos.x + Random.Range(-shake, shake), vpos.y + Random.Range(-shake, shake), 5f);
                }
                else if (v.transform.localPosition.x != vpos.x)
                {
                    if (v.transform.localPosition.x < vpos.x - movespeed)
                    {
                        MoveX(v, +movespeed);
                    }
                    else
                    {
                        v.transform.localPosition = TPos(vpos.x, vpos.y, 5f);
                        vdone = true;
                    }
                }
                if (sdone)
                {
                    s.transform.localPosition = TPos(spos.x + Random.Range(-shake, shake), spos.y + Random.Range(-shake, shake), 5f);
                }
                else if (s.transform.localPosition.x != spos.x)
                {
                    if (s.transform.localPosition.x > spos.x + movespeed)
                    {
                        MoveX(s, -movespeed);
                    }
                    else
                    {
                        s.transform.localPosition = TPos(spos.x, spos.y, 5f);
                        sdone = true;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Helpers that shift one axis of the local position by d and keep the other two.
    /// </summary>
    private void MoveX(GameObject o, float d)
    {
        o.transform.localPosition = TPos(o.transform.localPosition.x + d, o.transform.localPosition.y, o.transform.localPosition.z);
    }
    private void MoveY(GameObject o, float d)
    {
        o.transform.localPosition = TPos(o.transform.localPosition.x, o.transform.localPosition.y + d, o.transform.localPosition.z);
    }
    /// <summary>
    /// Builds the input button name: controldevice 0 with "jump" gives "p1jump".
    /// </summary>
    private string Jstring(string type)
    {
        return "p" + (controldevice + 1) + type;
    }
}
