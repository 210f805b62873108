/*
 * Lays out a 6 by 9 grid of skewed positions starting at gridpos and places four crabs and three
 * rocks on random free cells, giving each one the shared spots and taken arrays through SetGrid.
 * Each physics tick, FixedUpdate releases the crabs from standing once the start trigger reports
 * Turok, and marks the area done and sets Global.beatlevel2crabs when every crab is dead. If that
 * flag was already set when Awake runs, the crabs are removed at once and the door collider
 * becomes a trigger. OnDestroy destroys every crab and rock that still exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrabArea : MonoBehaviour
{
    public Crab crabprefab;
    public Rock rockprefab;

    List<Crab> crabs;
    public bool done, secondarea;


    public Trigger starttrigger;
    public GameObject gridpos;
    Vector2[] spots;
    /// <summary>
    /// Occupancy per grid cell, indexed like spots; a value above zero means the cell holds a crab
    /// or rock.
    /// </summary>
    int[] taken;

    public GameObject door;

    List<Rock> rocks;


    private void Awake()
    {
        crabs = new List<Crab>();
        rocks = new List<Rock>();
        float xx = gridpos.transform.position.x;
        float yy = gridpos.transform.position.y;

        int gsizex = 6;
        int gsizey = 9;
        float bsize = 1.25f;
        float adjyz = 0.598f;

        spots = new Vector2[gsizex * gsizey];
        taken = new int[gsizex * gsizey];
        for (int i = 0; i < gsizex * gsizey; i++)
        {
            // Cell index runs along x first, so index 7 is x 1, y 1.
            int x = i % gsizex;
            int y = i / gsizex;
            // Each x step moves right and up, and each y step moves right and down. Cell 7 gives
            // xx + 2.5 and yy + 0, because the two 0.7475 vertical offsets cancel.
            spots[i].x = xx + bsize * x + bsize * y;
            spots[i].y = yy + bsize * adjyz * x - bsize * adjyz * y;
        }

        for (int i = 0; i < 4; i++)
        {
            Crab c = Instantiate(crabprefab);
            int ran = Random.Range(0, taken.Length);
            // Probes forward from a random cell, wrapping to 0, for at most 20 cells until a free
            // one is found.
            for (int ii = 0; ii < 20; ii++)
            {
                if (taken[ran] > 0)
                {

                    ran++;
                    if (ran >= taken.Length)
                    {
                        ran = 0;
                    }

                }
                else
                {
                    taken[ran] = 1;
                    c.SetGrid(spots, gsizex, gsizey, taken, ran % gsizex, ran / gsizex);

                    // Setting ii past the limit ends the probe loop after a placement.
                    ii = 21;

                }
            }
            crabs.Add(c);
        }

        for (int i = 0; i < 3; i++)
        {
            Rock r = Instantiate(rockprefab);
            int ran = Random.Range(0, taken.Length);
            for (int ii = 0; ii < 20; ii++)
            {
                if (taken[ran] > 0)
                {

                    ran++;
                    if (ran >= taken.Length)
                    {
                        ran = 0;
                    }

                }
                else
                {
                    taken[ran] = 1;
                    r.SetGrid(spots, gsizex, gsizey, taken, ran % gsizex, ran / gsizex);
                    ii = 21;

                }
            }
            rocks.Add(r);
        }

        // Crabs were beaten earlier, so this area starts finished.
        if (Global.beatlevel2crabs)
        {
            //kill crabs
            done = true;
            for (int i = 0; i < crabs.Count; i++)
            {
                crabs[i].Remove();
            }
            // A trigger collider no longer physically blocks, so the door can be passed.
            door.GetComponent<PolygonCollider2D>().isTrigger = true;
        }
    }

    private void OnDestroy()
    {
        for (int i = 0; i < crabs.Count; i++)
        {
            // Unity objects that were already destroyed compare equal to null, so they are
            // skipped.
            if(crabs[i] != null)
            {
                Destroy(crabs[i].gameObject);
            }
        }
        for(int i=0; i<rocks.Count; i++)
        {
            if (rocks[i] != null)
            {
                Destroy(rocks[i].gameObject);
            }
        }
    }

    private void FixedUpdate()
    {
        if (!done)
        {
            if (starttrigger.turokhit)
            {
                for (int i = 0; i < crabs.Count; i++)
                {
                    crabs[i].stand = false;
                }
            }

            // The area counts as finished only when no crab in the list is still alive.
            bool fin = true;
            for (int i = 0; i < crabs.Count; i++)
            {
                if (!crabs[i].dead)
                {
                    fin = false;
                }
            }
            if (fin)
            {
                done = true;
                Global.beatlevel2crabs = true;
            }
        }
    }

}
