/*
 * Draws the player's health, arrow, item and boss health displays and runs a fade to black, by
 * polling the player object and the static Global state each tick rather than being told of
 * changes. Start hides whatever the save flags have not unlocked and zeroes the health trackers.
 * Refresh redraws the icon counters; it is called from Start, from the Show methods and once from
 * FixedUpdate when the HUD is first seen active. StartBoss and StartBoss2 size and reveal the boss
 * bars for the current levelnum, and while inboss or inboss2 is set FixedUpdate runs that level's
 * boss bar routine every tick. Each health bar pairs a bar that follows hp at once with a yellow
 * trail that waits 30 ticks after the last change and then drains toward it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HUD : MonoBehaviour {


    /// <summary>
    /// Found in Start; its hp, armor and arrow fields are read every tick and on every Refresh.
    /// </summary>
    private Turok turok;
    public GameObject black;
    private bool godark;
    /// <summary>
    /// Ticks the screen stays fully dark; it only counts down once darkalpha has reached 1.
    /// </summary>
    private int darktime;
    /// <summary>
    /// Opacity of the black overlay, kept between 0 and 1 by the fade in FixedUpdate.
    /// </summary>
    public float darkalpha;
    public HUDIMAGE turokredhp;
    public HUDIMAGE turokyellowhp;
    public HUDIMAGE turokhp;
    public HUDIMAGE arrowtype;
    public HUDIMAGE arrowcount;
    public HUDIMAGE bossname;
    public NewKillerHonker killerhonker;
    public Bear bear;
    public ThreeHorn threehorn;
    public Longneck longneck;
    public GiantFlyingHonker giantflying;
    public MoonLizard moonlizard;
    public Spider spider;
    public VanishingHonker vanishing1;
    public VanishingHonker vanishing2;
    public Deathless deathless;
    /// <summary>
    /// Copied from Global.levelnum in Start; it picks the chapter title flag, the bar sizes and
    /// which boss fields are read, so only values 1 to 6 have any effect.
    /// </summary>
    public int levelnum;
    public HUDIMAGE bossname2;
    public HUDIMAGE pausemenu;
    public HUDIMAGE pausebg;
    public HUDIMAGE endbg;
    public HUDIMAGE endtext;
    public BossHP newbosshp;
    public BossHP newbosshp2;
    public BossHP newbosshp3;
    public bool inboss;
    public bool inboss2;
    public bool boss2done;
    private int boss2count;
    public ChapterTitle cht;
    public GameObject bosshealth;
    public GameObject bosshealthyellow;
    public GameObject bosshealthred;
    public GameObject healplant;
    public GameObject flint;
    public GameObject poisonberry;
    public GameObject bosshealth2;
    public HUDIMAGE berrycount;
    public GameObject hudstuff;
    public GameObject healthbarbear;
    public GameObject healthbar;
    /// <summary>
    /// Ticks left before the player's yellow trail starts draining; set back to 30 whenever hp
    /// changes.
    /// </summary>
    private int yellowwaittime = 60;
    /// <summary>
    /// Last player hp seen, used to tell a fresh hit from a gap that is already counting down.
    /// </summary>
    private int currentslowhp = 100;
    /// <summary>
    /// hp the player's yellow trail currently shows.
    /// </summary>
    private float currenthp = 100;
    /// <summary>
    /// Width of a boss bar at full health, set by StartBoss or StartBoss2; each boss bar scale is
    /// the hp fraction times this.
    /// </summary>
    private float bossbarlength = 1.0f;
    /// <summary>
    /// hp shown by the first boss's yellow trail, seeded with maxhp in StartBoss.
    /// </summary>
    private float bosshudhp;
    private int bossyellowwaittime = 60;
    private int bosscurrentslowhp;
    private int bossyellowwaittime2 = 60;
    public GameObject bosshealthyellow2;
    public GameObject bosshealthred2;
    private float bosshudhp2;
    private int bosscurrentslowhp2;

    /// <summary>
    /// Tint for the ammo counter when ammo equals maxarrowammo, a faint shade off white.
    /// </summary>
    private Color ammofull = new Color(1.0f, 0.95f, 0.95f, 1.0f);
    /// <summary>
    /// Set the first tick the HUD is seen active, so FixedUpdate calls Refresh only that once.
    /// </summary>
    private bool firstrefresh;

    private Color acolor = Color.white;
    /// <summary>
    /// Overwrites the shared acolor and returns it; Color is a struct, so each caller gets its own
    /// copy and the field carries nothing between calls.
    /// </summary>
    private Color NColor(float nred, float ngreen, float nblue, float nalpha) {
        acolor.r = nred;
        acolor.g = ngreen;
        acolor.b = nblue;
        acolor.a = nalpha;
        return acolor;
    }

    private Vector3 tpos;
    /// <summary>
    /// Same pattern as NColor for Vector3, used for every localScale in this class.
    /// </summary>
    private Vector3 TPos(float x, float y, float z) {
        tpos.x = x;
        tpos.y = y;
        tpos.z = z;
        return tpos;
    }
    private Vector2 tempv;
    /// <summary>
    /// Same pattern for Vector2.
    /// </summary>
    private Vector2 TempV(float x, float y) {
        tempv.x = x;
        tempv.y = y;
        return tempv;
    }

    // Use this for initialization
    void Start () {
        // Takes the first Turok in the scene; everything later reads it without a null check.
        turok = FindObjectOfType<Turok>();
        levelnum = Global.levelnum;
        // Item icons start hidden unless their unlock flag is set; Refresh turns them on once the
        // flag appears.
        if(!Global.firstplant) {
            healplant.gameObject.SetActive(false);
        } else if(Global.healingplant) {
            healplant.GetComponent<SpriteRenderer>().color = NColor(1, 1, 1, 0.5f);
        }
        if(!Global.foundflint) {
            flint.gameObject.SetActive(false);
        }
        // Berry icon and counter stay hidden until Global.beatlevel3findpoison is set.
        if(!Global.beatlevel3findpoison) {
            poisonberry.gameObject.SetActive(false);
            berrycount.gameObject.SetActive(false);
        } else if(Global.numberries <= 0) {
            healplant.GetComponent<SpriteRenderer>().color = NColor(1, 1, 1, 0.5f);
        }

        bossname.gameObject.SetActive(false);

        // Hides the chapter title card when this level's flag shows it was already started, or on
        // level 1 when the tutorial is beaten.
        if(levelnum == 1) {
            if(Global.beatlevel1tutorial) {
                cht.gameObject.SetActive(false);
            }
        } else if(levelnum == 2) {
            if(Global.startedlevel2) {
                cht.gameObject.SetActive(false);
            }
        } else if(levelnum == 3) {
            if(Global.startedlevel3) {
                cht.gameObject.SetActive(false);
            }
        } else if(levelnum == 4) {
            if(Global.startedlevel4) {
                cht.gameObject.SetActive(false);
            }
        } else if(levelnum == 5) {
            if(Global.startedlevel5) {
                cht.gameObject.SetActive(false);
            }
        } else if(levelnum == 6) {
            if(Global.startedlevel6) {
                cht.gameObject.SetActive(false);
            }
        }


        // Zeroing both trackers makes the first FixedUpdate see turok.hp differ; since currenthp
        // is then below hp, the else branch there snaps the yellow bar straight to the player's hp
        // with no drain.
        currenthp = 0;
        currentslowhp = 0;
        // All boss bars start hidden; the second-boss objects are null checked because only some
        // levels assign them.
        newbosshp.gameObject.SetActive(false);
        bosshealth.gameObject.SetActive(false);
        bosshealthyellow.gameObject.SetActive(false);
        bosshealthred.gameObject.SetActive(false);
        if(bosshealth2 != null) {
            bosshealth2.gameObject.SetActive(false);
        }

        if(newbosshp2 != null) {
            newbosshp2.gameObject.SetActive(false);
        }
        if(newbosshp3 != null) {
            newbosshp3.gameObject.SetActive(false);
        }
        if(bosshealthyellow2 != null) {
            bosshealthyellow2.gameObject.SetActive(false);
        }
        if(bosshealthred2 != null) {
            bosshealthred2.gameObject.SetActive(false);
        }

        // If hudstuff is inactive now, SetFrame skips its images, which is why FixedUpdate
        // refreshes again the first tick the HUD is active.
        Refresh();
    }

    public void HideHUD() {
        hudstuff.gameObject.SetActive(false);
    }
    /// <summary>
    /// Redraws after reactivating, since counters may have changed while hidden and SetFrame
    /// ignores inactive images.
    /// </summary>
    public void ShowHUD() {
        hudstuff.gameObject.SetActive(true);
        Refresh();
    }


    /// <summary>
    /// Restores the arrow icons to opaque white and redraws them.
    /// </summary>
    public void ShowBow() {
        arrowtype.GetComponent<SpriteRenderer>().color = Color.white;
        arrowcount.GetComponent<SpriteRenderer>().color = Color.white;
        Refresh();
    }

    public void NoBow() {
        // Global.invisible is used as the hidden tint; the objects stay active, so Refresh keeps
        // updating their frames.
        arrowtype.GetComponent<SpriteRenderer>().color = Global.invisible;
        arrowcount.GetComponent<SpriteRenderer>().color = Global.invisible;
    }

    public void EndChapter() {
    }

    /// <summary>
    /// Ends the second boss fight: clearing inboss2 stops its bar routine in FixedUpdate, and both
    /// bar sets are hidden, including the first boss's bar objects that StartBoss2 reuses.
    /// </summary>
    public void boss2Finish() {
        inboss2 = false;
        newbosshp2.gameObject.SetActive(false);
        bossname2.gameObject.SetActive(false);
        if(newbosshp3 != null) {
            newbosshp3.gameObject.SetActive(false);
        }
        bosshealthyellow.gameObject.SetActive(false);
        bosshealthred.gameObject.SetActive(false);
        if(bosshealthyellow2 != null) {
            bosshealthyellow2.gameObject.SetActive(false);
        }
        if(bosshealthred2 != null) {
            bosshealthred2.gameObject.SetActive(false);
        }
        bosshealth.gameObject.SetActive(false);
        if(bosshealth2 != null) {
            bosshealth2.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets up the first boss bar for levelnum; levels 3 and 6 use half the width (1.2 instead of
    /// 2.4) and Setup(10) instead of 20. bosshudhp is seeded with the boss's maxhp so the yellow
    /// trail starts full and a boss at full hp skips the trail logic on its first tick.
    /// </summary>
    public void StartBoss() {
        newbosshp.gameObject.SetActive(true);
        bosshealth.gameObject.SetActive(true);
        bosshealthyellow.gameObject.SetActive(true);
        bosshealthred.gameObject.SetActive(true);

        if(levelnum == 1) {
           bossbarlength = 2.3999999f;
           newbosshp.Setup(20);
           bosshealth.transform.localScale = TPos(2.3999999f, 1.2f, 1);
           bosshealthyellow.transform.localScale = TPos(2.3999999f, 1.2f, 1);
           bosshealthred.transform.localScale = TPos(2.3999999f, 1.2f, 1);
           bosshudhp = threehorn.maxhp;
        } else if(levelnum == 2) {
           bossbarlength = 2.3999999f;
           newbosshp.Setup(20);
           bosshealth.transform.localScale = TPos(2.3999999f, 1.2f, 1);
           bosshealthyellow.transform.localScale = TPos(2.3999999f, 1.2f, 1);
           bosshealthred.transform.localScale = TPos(2.3999999f, 1.2f, 1);
           bosshudhp = longneck.maxhp;

        } else if(levelnum == 3) {
           bossbarlength = 1.1999999f;
           newbosshp.Setup(10);
           bosshealth.transform.localScale = TPos(1.1999999f, 1.2f, 1);
           bosshealthyellow.transform.localScale = TPos(1.1999999f, 1.2f, 1);
           bosshealthred.transform.localScale = TPos(1.1999999f, 1.2f, 1);
           bosshudhp = killerhonker.maxhp;

        } else if(levelnum == 4) {
           bossbarlength = 2.3999999f;
           newbosshp.Setup(20);
           bosshealth.transform.localScale = TPos(2.3999999f, 1.2f, 1);
           bosshealthyellow.transform.localScale = TPos(2.3999999f, 1.2f, 1);
           bosshealthred.transform.localScale = TPos(2.3999999f, 1.2f, 1);
           bosshudhp = giantflying.maxhp;

        } else if(levelnum == 5) {
           bossbarlength = 2.3999999f;
           newbosshp.Setup(20);
           bosshealth.transform.localScale = TPos(2.3999999f, 1.2f, 1);
           bosshealthyellow.transform.localScale = TPos(2.3999999f, 1.2f, 1);
           bosshealthred.transform.localScale = TPos(2.3999999f, 1.2f, 1);
           bosshudhp = spider.maxhp;

        } else if(levelnum == 6) {
           bossbarlength = 1.1999999f;
           newbosshp.Setup(10);
           bosshealth.transform.localScale = TPos(1.1999999f, 1.2f, 1);
           bosshealthyellow.transform.localScale = TPos(1.1999999f, 1.2f, 1);
           bosshealthred.transform.localScale = TPos(1.1999999f, 1.2f, 1);
           bosshudhp = deathless.maxhp;

        }

        // inboss is what FixedUpdate checks, so it is set last, after the bar size and bosshudhp
        // are ready.
        bossname.gameObject.SetActive(true);
        inboss = true;
    }

    /// <summary>
    /// Hides the first boss's name, its three bar objects and its BossHP display.
    /// </summary>
    public void bossFinish()
    {
        bossname.gameObject.SetActive(false);
        bosshealthyellow.gameObject.SetActive(false);
        bosshealth.gameObject.SetActive(false);
        bosshealthred.gameObject.SetActive(false);
        newbosshp.gameObject.SetActive(false);
    }

    /// <summary>
    /// The second boss reuses the first boss's bar objects; only level 6 also turns on the second
    /// set for its paired boss. On other levels bossbarlength keeps whatever was last set.
    /// </summary>
    public void StartBoss2()
    {
        newbosshp2.gameObject.SetActive(true);
        bosshealth.gameObject.SetActive(true);
        bosshealthyellow.gameObject.SetActive(true);
        bosshealthred.gameObject.SetActive(true);

        if(levelnum == 1) {
            bossbarlength = 1.1999999f;
            newbosshp2.Setup(10);
            bosshealth.transform.localScale = TPos(1.1999999f, 1.2f, 1);
            bosshealthyellow.transform.localScale = TPos(1.1999999f, 1.2f, 1);
            bosshealthred.transform.localScale = TPos(1.1999999f, 1.2f, 1);
        } else if(levelnum == 5) {
            bossbarlength = 1.1999999f;
            newbosshp2.Setup(10);
            bosshealth.transform.localScale = TPos(1.1999999f, 1.2f, 1);
            bosshealthyellow.transform.localScale = TPos(1.1999999f, 1.2f, 1);
            bosshealthred.transform.localScale = TPos(1.1999999f, 1.2f, 1);
        } else if(levelnum == 6) {
            bossbarlength = 1.1999999f;
            newbosshp3.gameObject.SetActive(true);
            newbosshp2.Setup(10);
            bosshealth.transform.localScale = TPos(1.1999999f, 1.2f, 1);
            newbosshp3.Setup(10);
            bosshealth2.gameObject.SetActive(true);
            bosshealthred2.gameObject.SetActive(true);
            bosshealthyellow2.gameObject.SetActive(true);
            bosshealth2.transform.localScale = TPos(1.1999999f, 1.2f, 1);
            bosshealthyellow.transform.localScale = TPos(1.1999999f, 1.2f, 1);
            bosshealthred.transform.localScale = TPos(1.1999999f, 1.2f, 1);
            bosshealthyellow2.transform.localScale = TPos(1.1999999f, 1.2f, 1);
            bosshealthred2.transform.localScale = TPos(1.1999999f, 1.2f, 1);
        }

        bossname2.gameObject.SetActive(true);
        inboss2 = true;
    }
    /// <summary>
    /// Only stops the per-tick bar routine; unlike boss2Finish it hides nothing.
    /// </summary>
    public void StopBoss2()
    {
        inboss2 = false;
    }

    /// <summary>
    /// Bar logic shared in form by every boss routine below. The main bar follows hp at once and is
    /// hidden at 0. The yellow trail waits 30 ticks after the last hp change, then drops 4 per
    /// tick, clamped at hp; if hp is above it, it snaps up. Example: maxhp 100, length 2.4, hp 100
    /// to 80: main bar goes to 0.8 * 2.4 = 1.92 at once, and after 30 ticks the trail takes 5 ticks
    /// to reach 80.
    /// </summary>
    private void ThreeHornHP() {

        if(threehorn.hp > 0) {
            // Both operands are cast to float so the fraction is not integer division.
            bosshealth.transform.localScale = TPos(((float)threehorn.hp / (float)threehorn.maxhp) * bossbarlength, 1.2f, 1);
        } else {
            bosshealth.gameObject.SetActive(false);
        }
        // The wait is reset only when hp differs from the last value seen, so a steady gap keeps
        // counting down instead of restarting.
        if(threehorn.hp != bosshudhp) {
            if(bosscurrentslowhp != threehorn.hp) {
                bossyellowwaittime = 30;
            }
            bosscurrentslowhp = threehorn.hp;
            if(bossyellowwaittime > 0) {
                bossyellowwaittime--;
            } else if(bosshudhp > threehorn.hp) {
                bosshudhp -= 4;
                if(bosshudhp <= threehorn.hp) {
                    bosshudhp = threehorn.hp;
                }
                bosshealthyellow.transform.localScale = TPos((bosshudhp / threehorn.maxhp) * bossbarlength, 1.2f, 1);
            } else {
                bosshudhp = threehorn.hp;
                bosshealthyellow.transform.localScale = TPos((bosshudhp / threehorn.maxhp) * bossbarlength, 1.2f, 1);
            }
        }
    }

    /// <summary>
    /// Same logic as ThreeHornHP, for the level 1 second boss.
    /// </summary>
    private void BearHP() {
        if(bear.hp > 0) {
            bosshealth.transform.localScale = TPos(((float)bear.hp / (float)bear.maxhp) * bossbarlength, 1.2f, 1);
        } else {
            bosshealth.gameObject.SetActive(false);
        }
        if(bear.hp != bosshudhp) {
            if(bosscurrentslowhp != bear.hp) {
                bossyellowwaittime = 30;
            }
            bosscurrentslowhp = bear.hp;
            if(bossyellowwaittime > 0) {
                bossyellowwaittime--;
            } else if(bosshudhp > bear.hp) {
                bosshudhp -= 4;
                if(bosshudhp <= bear.hp) {
                    bosshudhp = bear.hp;
                }
                bosshealthyellow.transform.localScale = TPos((bosshudhp / bear.maxhp) * bossbarlength, 1.2f, 1);
            } else {
                bosshudhp = bear.hp;
                bosshealthyellow.transform.localScale = TPos((bosshudhp / bear.maxhp) * bossbarlength, 1.2f, 1);
            }
        }
    }

    /// <summary>
    /// Same logic, for the level 2 boss.
    /// </summary>
    private void LongNeckHP() {

        if(longneck.hp > 0) {
            bosshealth.transform.localScale = TPos(((float)longneck.hp / (float)longneck.maxhp) * bossbarlength, 1.2f, 1);
        } else {
            bosshealth.gameObject.SetActive(false);
        }
        if(longneck.hp != bosshudhp) {
            if(bosscurrentslowhp != longneck.hp) {
                bossyellowwaittime = 30;
            }
            bosscurrentslowhp = longneck.hp;
            if(bossyellowwaittime > 0) {
                bossyellowwaittime--;
            } else if(bosshudhp > longneck.hp) {
                bosshudhp -= 4;
                if(bosshudhp <= longneck.hp) {
                    bosshudhp = longneck.hp;
                }
                bosshealthyellow.transform.localScale = TPos((bosshudhp / longneck.maxhp) * bossbarlength, 1.2f, 1);
            } else {
                bosshudhp = longneck.hp;
                bosshealthyellow.transform.localScale = TPos((bosshudhp / longneck.maxhp) * bossbarlength, 1.2f, 1);
            }
        }
    }
    /// <summary>
    /// Same logic, for the level 3 boss.
    /// </summary>
    private void KillerHP() {
        if(killerhonker.hp > 0) {
            bosshealth.transform.localScale = TPos(((float)killerhonker.hp / (float)killerhonker.maxhp) * bossbarlength, 1.2f, 1);
        } else {
            bosshealth.gameObject.SetActive(false);
        }
        if(killerhonker.hp != bosshudhp) {
            if(bosscurrentslowhp != killerhonker.hp) {
                bossyellowwaittime = 30;
            }
            bosscurrentslowhp = killerhonker.hp;
            if(bossyellowwaittime > 0) {
                bossyellowwaittime--;
            } else if(bosshudhp > killerhonker.hp) {
                bosshudhp -= 4;
                if(bosshudhp <= killerhonker.hp) {
                    bosshudhp = killerhonker.hp;
                }
                bosshealthyellow.transform.localScale = TPos((bosshudhp / killerhonker.maxhp) * bossbarlength, 1.2f, 1);
            } else {
                bosshudhp = killerhonker.hp;
                bosshealthyellow.transform.localScale = TPos((bosshudhp / killerhonker.maxhp) * bossbarlength, 1.2f, 1);
            }
        }
    }

    /// <summary>
    /// Same logic, for the level 5 first boss.
    /// </summary>
    private void SpiderHP() {
        if(spider.hp > 0) {
            bosshealth.transform.localScale = TPos(((float)spider.hp / (float)spider.maxhp) * bossbarlength, 1.2f, 1);
        } else {
            bosshealth.gameObject.SetActive(false);
        }
        if(spider.hp != bosshudhp) {
            if(bosscurrentslowhp != spider.hp) {
                bossyellowwaittime = 30;
            }
            bosscurrentslowhp = spider.hp;
            if(bossyellowwaittime > 0) {
                bossyellowwaittime--;
            } else if(bosshudhp > spider.hp) {
                bosshudhp -= 4;
                if(bosshudhp <= spider.hp) {
                    bosshudhp = spider.hp;
                }
                bosshealthyellow.transform.localScale = TPos((bosshudhp / spider.maxhp) * bossbarlength, 1.2f, 1);
            } else {
                bosshudhp = spider.hp;
                bosshealthyellow.transform.localScale = TPos((bosshudhp / spider.maxhp) * bossbarlength, 1.2f, 1);
            }
        }
    }

    /// <summary>
    /// Same logic, for the level 5 second boss.
    /// </summary>
    private void MoonLizardHP() {
        if(moonlizard.hp > 0) {
            bosshealth.transform.localScale = TPos(((float)moonlizard.hp / (float)moonlizard.maxhp) * bossbarlength, 1.2f, 1);
        } else {
            bosshealth.gameObject.SetActive(false);
        }
        if(moonlizard.hp != bosshudhp) {
            if(bosscurrentslowhp != moonlizard.hp) {
                bossyellowwaittime = 30;
            }
            bosscurrentslowhp = moonlizard.hp;
            if(bossyellowwaittime > 0) {
                bossyellowwaittime--;
            } else if(bosshudhp > moonlizard.hp) {
                bosshudhp -= 4;
                if(bosshudhp <= moonlizard.hp) {
                    bosshudhp = moonlizard.hp;
                }
                bosshealthyellow.transform.localScale = TPos((bosshudhp / moonlizard.maxhp) * bossbarlength, 1.2f, 1);
            } else {
                bosshudhp = moonlizard.hp;
                bosshealthyellow.transform.localScale = TPos((bosshudhp / moonlizard.maxhp) * bossbarlength, 1.2f, 1);
            }
        }
    }


    /// <summary>
    /// Same logic, for the level 4 boss.
    /// </summary>
    private void GiantFlyingHP() {
        if(giantflying.hp > 0) {
            bosshealth.transform.localScale = TPos(((float)giantflying.hp / (float)giantflying.maxhp) * bossbarlength, 1.2f, 1);
        } else {
            bosshealth.gameObject.SetActive(false);
        }
        if(giantflying.hp != bosshudhp) {
            if(bosscurrentslowhp != giantflying.hp) {
                bossyellowwaittime = 30;
            }
            bosscurrentslowhp = giantflying.hp;
            if(bossyellowwaittime > 0) {
                bossyellowwaittime--;
            } else if(bosshudhp > giantflying.hp) {
                bosshudhp -= 4;
                if(bosshudhp <= giantflying.hp) {
                    bosshudhp = giantflying.hp;
                }
                bosshealthyellow.transform.localScale = TPos((bosshudhp / giantflying.maxhp) * bossbarlength, 1.2f, 1);
            } else {
                bosshudhp = giantflying.hp;
                bosshealthyellow.transform.localScale = TPos((bosshudhp / giantflying.maxhp) * bossbarlength, 1.2f, 1);
            }
        }
    }

    /// <summary>
    /// Same logic, for the level 6 first boss.
    /// </summary>
    private void DeathlessHP() {
        if(deathless.hp > 0) {
            bosshealth.transform.localScale = TPos(((float)deathless.hp / (float)deathless.maxhp) * bossbarlength, 1.2f, 1);
        } else {
            bosshealth.gameObject.SetActive(false);
        }
        if(deathless.hp != bosshudhp) {
            if(bosscurrentslowhp != deathless.hp) {
                bossyellowwaittime = 30;
            }
            bosscurrentslowhp = deathless.hp;
            if(bossyellowwaittime > 0) {
                bossyellowwaittime--;
            } else if(bosshudhp > deathless.hp) {
                bosshudhp -= 4;
                if(bosshudhp <= deathless.hp) {
                    bosshudhp = deathless.hp;
                }
                bosshealthyellow.transform.localScale = TPos((bosshudhp / deathless.maxhp) * bossbarlength, 1.2f, 1);
            } else {
                bosshudhp = deathless.hp;
                bosshealthyellow.transform.localScale = TPos((bosshudhp / deathless.maxhp) * bossbarlength, 1.2f, 1);
            }
        }
    }
    /// <summary>
    /// Level 6 second fight with two bosses; each has its own main bar, trail value, wait counter
    /// and yellow bar, both scaled by the same bossbarlength.
    /// </summary>
    private void VanishingHP() {
        if(vanishing1.hp > 0) {
            bosshealth.transform.localScale = TPos(((float)vanishing1.hp / (float)vanishing1.maxhp) * bossbarlength, 1.2f, 1);
        } else {
            bosshealth.gameObject.SetActive(false);
        }
        if(vanishing1.hp != bosshudhp) {
            if(bosscurrentslowhp != vanishing1.hp) {
                bossyellowwaittime = 30;
            }
            bosscurrentslowhp = vanishing1.hp;
            if(bossyellowwaittime > 0) {
                bossyellowwaittime--;
            } else if(bosshudhp > vanishing1.hp) {
                bosshudhp -= 4;
                if(bosshudhp <= vanishing1.hp) {
                    bosshudhp = vanishing1.hp;
                }
                bosshealthyellow.transform.localScale = TPos((bosshudhp / vanishing1.maxhp) * bossbarlength, 1.2f, 1);
            } else {
                bosshudhp = vanishing1.hp;
                bosshealthyellow.transform.localScale = TPos((bosshudhp / vanishing1.maxhp) * bossbarlength, 1.2f, 1);
            }
        }

        // The second set uses the ...2 fields so the two trails drain independently.
        if(vanishing2.hp > 0) {
            bosshealth2.transform.localScale = TPos(((float)vanishing2.hp / (float)vanishing2.maxhp) * bossbarlength, 1.2f, 1);
        } else {
            bosshealth2.gameObject.SetActive(false);
        }
        if(vanishing2.hp != bosshudhp2) {
            if(bosscurrentslowhp2 != vanishing2.hp) {
                bossyellowwaittime2 = 30;
            }
            bosscurrentslowhp2 = vanishing2.hp;
            if(bossyellowwaittime2 > 0) {
                bossyellowwaittime2--;
            } else if(bosshudhp2 > vanishing2.hp) {
                bosshudhp2 -= 4;
                if(bosshudhp2 <= vanishing2.hp) {
                    bosshudhp2 = vanishing2.hp;
                }
                bosshealthyellow2.transform.localScale = TPos((bosshudhp2 / vanishing2.maxhp) * bossbarlength, 1.2f, 1);
            } else {
                bosshudhp2 = vanishing2.hp;
                bosshealthyellow2.transform.localScale = TPos((bosshudhp2 / vanishing2.maxhp) * bossbarlength, 1.2f, 1);
            }
        }
    }

    /// <summary>
    /// Runs on the fixed timestep, so every wait and drain below counts physics ticks, not rendered
    /// frames.
    /// </summary>
    void FixedUpdate() {

        if(!firstrefresh && hudstuff.gameObject.activeSelf) {
            firstrefresh = true;
            Refresh();
        }
        // Each level has one first boss, so levelnum picks which routine reads its hp.
        if(inboss == true) {
            if(levelnum == 3) {
                KillerHP();
            } else if(levelnum == 1) {
                ThreeHornHP();
            } else if(levelnum == 2) {
                LongNeckHP();
            } else if(levelnum == 4) {
                GiantFlyingHP();
            } else if(levelnum == 5) {
                SpiderHP();
            } else if(levelnum == 6) {
                DeathlessHP();
            }
        }

        // Only these levels have a second boss; once boss2done is set, none of these checks run.
        if(levelnum == 1 || levelnum == 5 || levelnum == 6) {
            if(bossname2 != null && !boss2done) {
                if(levelnum == 1) {
                    if(inboss2 == true) {
                        // boss2count is held at 100 while the fight runs and falls by one each
                        // tick otherwise.
                        boss2count = 100;
                        BearHP();
                    } else {
                        boss2count--;
                    }
                } else if(levelnum == 5) {
                    if(inboss2 == true) {
                        boss2count = 100;
                        MoonLizardHP();
                    } else {
                        boss2count--;
                    }
                } else if(levelnum == 6) {
                    if(inboss2 == true) {
                        VanishingHP();
                    }
                }
            }
        }


        // Player bar, only touched while the trail differs from hp.
        if(turok.hp != currenthp) {
            if(turok.beararmor || turok.bonearmor) {
                // Armor widens the red backing to 1.4 times its normal width.
                turokredhp.transform.localScale = TPos(14f / 10f, 1, 1);
            } else {
                turokredhp.transform.localScale = TPos(1, 1, 1);
            }

            if(currentslowhp != turok.hp) {
             yellowwaittime = 30;
            }
            currentslowhp = turok.hp;
            // hp is an integer type, so hp / 10 truncates: hp 47 gives 4 * 0.1 = 0.4, the same
            // width as hp 40.
            turokhp.transform.localScale = TPos((turok.hp / 10) * 0.1f, 1, 1);

            // After the wait the trail drops 1 hp per tick at 0.01 scale per hp. Example: hp 100
            // to 70: turokhp goes to 0.7 at once; 30 ticks later the yellow bar steps down from
            // 1.0 and reaches 0.7 after 30 more ticks.
            if(yellowwaittime > 0) {
                yellowwaittime--;
            } else if(currenthp > turok.hp) {
                currenthp--;
                if(currenthp < 0) {
                    currenthp = 0;
                }
                turokyellowhp.transform.localScale = TPos(currenthp * 0.01f, 1, 1);
                // On arrival the trail is set to the same stepped width as turokhp so the two bars
                // line up.
                if(currenthp <= turok.hp) {
                    currenthp = turok.hp;
                    turokyellowhp.transform.localScale = TPos((turok.hp / 10) * 0.1f, 1, 1);
                }
            } else {
                // hp rose or the trail is already below it: snap up with no animation.
                currenthp = turok.hp;
                turokyellowhp.transform.localScale = TPos((turok.hp / 10) * 0.1f, 1, 1);
            }
        }

        // Turok raises godark as a one-shot request; clearing it here means each request starts
        // one fade.
        if(turok.godark) {
            turok.godark = false;
            godark = true;
            darktime = 30;
        }
        if(godark) {
            // Fade in at 0.01 per tick, or 0.05 while Global.camprest is set, about 100 or 20
            // ticks to full black. camprest is cleared at full black, so the fade back runs at the
            // slow rate unless it is set again.
            if(darktime > 0 && darkalpha < 1) {
                if(Global.camprest) {
                    darkalpha += 0.04f;
                }
                darkalpha += 0.01f;
                if(darkalpha >= 1) {
                    darkalpha = 1;
                    Global.camprest = false;
                }
            } else {
                // At full black, darktime counts down its 30 ticks, then alpha falls at the same
                // rates; at 0 the fade ends and godark clears.
                if(darktime > 0) {
                    darktime--;
                }
                if(darktime <= 0 && darkalpha > 0) {
                    if(Global.camprest) {
                        darkalpha -= 0.04f;
                    }
                    darkalpha -= 0.01f;
                    if(darkalpha <= 0) {
                        Global.camprest = false;
                        darkalpha = 0;
                        godark = false;
                    }
                }
            }

            // Above 0.98 the overlay is drawn fully opaque, which covers float steps that land
            // just under 1.
            if(darkalpha >= 0.98f) {
                black.GetComponent<SpriteRenderer>().color = NColor(0, 0, 0, 1);
            } else {
                black.GetComponent<SpriteRenderer>().color = NColor(0, 0, 0, darkalpha);
            }
        }
    }

    /// <summary>
    /// Redraws counters and item icons from turok and Global. SetFrame gets value + 1, so arrow
    /// type 0 to 2 maps to frames 1 to 3 and any other type shows frame 1.
    /// </summary>
    public void Refresh() {
        if(arrowtype.gameObject.activeSelf) {
            if(turok.arrowtype == 0) {
                arrowtype.SetFrame(0 + 1);
            } else if(turok.arrowtype == 1) {
                arrowtype.SetFrame(1 + 1);
            } else if(turok.arrowtype == 2) {
                arrowtype.SetFrame(2 + 1);
            } else {
                arrowtype.SetFrame(0 + 1);
            }
        }

        // Counter frame is ammo + 1; when armornum is 2 the counter is left untouched.
        if(arrowcount.gameObject.activeSelf && Global.armornum != 2) {
            arrowcount.SetFrame(turok.arrowammo + 1);
            if(turok.arrowammo == turok.maxarrowammo) {
                arrowcount.GetComponent<SpriteRenderer>().color = ammofull;
            } else {
                arrowcount.GetComponent<SpriteRenderer>().color = Color.white;
            }
        }

        if(Global.foundflint && !flint.gameObject.activeSelf) {
            flint.gameObject.SetActive(true);
        }
        if(Global.beatlevel3findpoison) {
            if(!berrycount.gameObject.activeSelf) {
                berrycount.gameObject.SetActive(true);
            }
            if(!poisonberry.gameObject.activeSelf) {
                poisonberry.gameObject.SetActive(true);
            }
            // A negative berry count is clamped to 0 in Global itself before drawing.
            if(Global.numberries <= 0) {
                Global.numberries = 0;
                poisonberry.GetComponent<SpriteRenderer>().color = NColor(1, 1, 1, 0.5f);
            } else {
                poisonberry.GetComponent<SpriteRenderer>().color = Color.white;
            }
            if(berrycount.gameObject.activeSelf) {
                berrycount.SetFrame(Global.numberries + 1);
            }
        }

        // Heal plant icon is opaque only while Global.healingplant is set, half transparent
        // otherwise.
        if(Global.firstplant) {
            if(!healplant.gameObject.activeSelf) {
                healplant.gameObject.SetActive(true);
            }
            if(Global.healingplant) {
                healplant.GetComponent<SpriteRenderer>().color = Color.white;
            } else {
                healplant.GetComponent<SpriteRenderer>().color = NColor(1, 1, 1, 0.5f);
            }
        }

        // armornum 1 or 3 swaps in the alternate health bar, any other value shows the normal one;
        // each object is toggled only when its state differs.
        if(Global.armornum == 1 || Global.armornum == 3) {
            if(!healthbarbear.gameObject.activeSelf) {
                healthbarbear.gameObject.SetActive(true);
            }
            if(healthbar.gameObject.activeSelf) {
                healthbar.gameObject.SetActive(false);
            }
        } else {
            if(healthbarbear.gameObject.activeSelf) {
                healthbarbear.gameObject.SetActive(false);
            }
            if(!healthbar.gameObject.activeSelf) {
                healthbar.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Starts the same fade as a turok.godark request, but callable directly.
    /// </summary>
    public void GoBlack() {
        godark = true;
        darktime = 30;
    }
}
