/*
 * Runs a locked-room fight for a set of lizard men. When Turok enters its trigger, it starts a
 * song, sets every lizard fighting, makes the doors solid and turns on the invisible walls. From
 * then on it checks on each physics step whether every lizard is dead; once they are, it ends the
 * song, opens the doors and turns the walls off, one time only. If Global.level5beatmoonlizard is
 * already set and stay is false, Start skips the fight by opening the doors and hiding the living
 * lizards.
 */
using System.Collections.Generic;
using UnityEngine;

public class LizardMenGroup : MonoBehaviour
{
    public LizardMen []lizardmen;
    private bool start;
    public GameObject door, door2;
    /// <summary>
    /// done makes the clear-up in FixedUpdate run once.
    /// </summary>
    private bool done;
    private PolygonCollider2D cdoor;
    private PolygonCollider2D cdoor2;
    public InvisibleWall [] invisiblewalls;
    public bool stay;

    public GameObject door3;
    private PolygonCollider2D cdoor3;
    // Start is called before the first frame update
    void Start()
    {
        cdoor = door.GetComponent<PolygonCollider2D>();
        cdoor2 = door2.GetComponent<PolygonCollider2D>();
        // door3 is optional; every use of cdoor3 checks door3 for null first.
        if (door3 != null)
            cdoor3 = door3.GetComponent<PolygonCollider2D>();

        if (Global.level5beatmoonlizard == true && stay == false)
        {
            Remove();
        }
        
    }

    public void Remove()
    {
        cdoor.isTrigger = true;
        cdoor2.isTrigger = true;
        if (door3 != null)
            cdoor3.isTrigger = true;
        // Setting start also stops the trigger from starting the fight.
        start = true;
        for (int i = 0; i < lizardmen.Length; i++)
        {
            // Only living lizards are hidden; dead ones are left as they are.
            if (lizardmen[i].dead == false)
                lizardmen[i].Remove();
        }
    }
    private void FixedUpdate()
    {
        if (start == true && done == false)
        {
            bool alldead = true;
            for (int i = 0; i < lizardmen.Length; i++)
            {
                if (lizardmen[i].dead == false)
                    alldead = false;
            }
            if (alldead == true)
            {
                Global.endsong = true;
                done = true;
                cdoor.isTrigger = true;
                cdoor2.isTrigger = true;
                if (door3 != null)
                    cdoor3.isTrigger = true;
                for (int i = 0; i < invisiblewalls.Length; i++)
                    invisiblewalls[i].active = false;
            }
        }
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (start == false)
        {
            if (collision.gameObject.tag == "Turok")
            {
                // Sets Global.songnum and playsong to request the fight track.
                Global.songnum = -8;
                Global.playsong = true;
                start = true;
                for (int i = 0; i < lizardmen.Length; i++)
                {
                    lizardmen[i].stand = false;
                    lizardmen[i].fight = true;
                }
                cdoor.isTrigger = false;
                cdoor2.isTrigger = false;
                if (door3 != null)
                    cdoor3.isTrigger = false;
                for (int i = 0; i < invisiblewalls.Length; i++)
                    invisiblewalls[i].active = true;
            }
        }
    }
}
