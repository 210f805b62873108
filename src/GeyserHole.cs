/*
 * Drives a geyser hole's bubbling, eruption animation and water burst. While idle, it bubbles at
 * random intervals. Once startwater is set, it counts steps, bubbling every 25 steps and then
 * every 5 steps from step 200; after step 460 it moves through frames 1 to 5, and then
 * WaterExplosion plays the burst. A Deathless close to explodetrigger can cut the wait short or
 * lose its cover.
 */
using UnityEngine;

public class GeyserHole : MonoBehaviour {
	public fx waterfxprefab;
	fx waterfx;
	public fx bubprefab;
	public GameObject steamprefab;
	GameObject steam;
	fx[] bubfx; int count;

	float framenum = 1;
	public bool startwater;
	int watercount;
	int depth;

	Animator anim;
	Deathless deathless;

	int bubcount;
	AudioSource source;
	public AudioClip[] sounds;

	public GameObject explodetrigger;
	bool deathlessexplode;

	Vector3 tpos;
	Vector3 TPos(float x, float y, float z) {
		tpos.x = x; tpos.y = y; tpos.z = z;
		return tpos;
	}

	void Awake() {
		waterfx = Instantiate(waterfxprefab);
		waterfx.gameObject.SetActive(false);
		steam = Instantiate(steamprefab);
		bubfx = new fx[10];
		for (int i = 0; i < bubfx.Length; i++) {
			bubfx[i] = Instantiate(bubprefab);
			bubfx[i].gameObject.SetActive(false);
		}
	}

	void Start () {
		source = GetComponent<AudioSource>();
		steam.transform.position = TPos( transform.position.x + .2f, transform.position.y + .1f, transform.position.z);
		// Sorting uses -60 per world unit; for example, y = 2 gives depth -120, so the hole sorts
		// at -780 and the steam at -100.
		depth = (int)(transform.position.y*-60f);
		GetComponent<SpriteRenderer>().sortingOrder = depth - 660;
		steam.GetComponent<SpriteRenderer>().sortingOrder = depth + 20;
		steam.GetComponent<Animator>().speed = .3f + Random.Range(0f, .4f);
		anim = GetComponent<Animator>();
		// Speed 0 freezes the Animator, and frames are picked by Play with a normalized time
		// instead.
		anim.speed = 0;
		deathless = FindObjectOfType<Deathless>();
	}

	void OnDestroy() {
		if (waterfx != null) {
			Destroy(waterfx.gameObject);
		}
		if (steam != null) {
			Destroy(steam);
		}
		for (int i = 0; i < bubfx.Length; i++) {
			if (bubfx[i] != null) {
				Destroy(bubfx[i].gameObject);
			}
		}
	}

	void Bubble() {
		for (int i = 0; i < bubfx.Length; i++) {
			if (!bubfx[i].gameObject.activeSelf) {
				bubfx[i].gameObject.SetActive(true);
				bubfx[i].Reset();
				bubfx[i].SetPos(transform.position.x + Random.Range(-.3f, .3f), transform.position.y + Random.Range(-.3f, .2f), depth - 500);
				// Pushing i past the end stops the loop after one bubble; if all ten are active,
				// no bubble is shown.
				i = bubfx.Length;
			}
		}
		// Gives 0 to 99, so the sound plays on 81 to 99, about 19 times in 100; sounds needs at
		// least two entries.
		if (Random.Range(0, 100) > 80) {
			Global.PlaySound(source, sounds[1], .1f);
		}
	}

	void WaterExplosion() {
		waterfx.gameObject.SetActive(true);
		waterfx.Reset();
		waterfx.SetPos(transform.position.x, transform.position.y, depth + 40);
		Global.PlaySound(source, sounds[0], .9f);

		if (explodetrigger != null && deathless.covered) {
			// Uses the sum of the x and y distances; within 2.5 units, the burst removes the
			// cover.
			if (Mathf.Abs(deathless.transform.position.x - explodetrigger.transform.position.x) + Mathf.Abs(deathless.transform.position.y - explodetrigger.transform.position.y) < 2.5f) {
				deathless.covered = false;
				deathless.removecover = true;
				deathless.justcleaned = true;
			}
		}
	}

	void FixedUpdate () {
		if (!Global.gamepaused) {
			if (startwater) {
				watercount++;

				if (watercount >= 200 && watercount <= 460 && explodetrigger != null) {
					// Within 1 unit, the count jumps to 461, so the next branch erupts at once.
					if (Mathf.Abs(deathless.transform.position.x - explodetrigger.transform.position.x) + Mathf.Abs(deathless.transform.position.y - explodetrigger.transform.position.y) < 1f) {
						watercount = 461;
						deathlessexplode = true;
					}
				}
				
				if (watercount < 200) {
					if (watercount % 25 == 0) {
						Bubble();
					}
				}
				else if (watercount < 450) {
					if (watercount % 5 == 0) {
						Bubble();
					}
				}
				else if (watercount > 460) {
					if (deathlessexplode) {
						framenum = 1;
						WaterExplosion();
						startwater = false;
						watercount = 0;
						count = 0;
						deathlessexplode = false;
					}
					else {
						// added for deathless explosion while exploding
						if (framenum < 4 && explodetrigger != null) {
							if (Mathf.Abs(deathless.transform.position.x - explodetrigger.transform.position.x) + Mathf.Abs(deathless.transform.position.y - explodetrigger.transform.position.y) < 1f) {
								deathlessexplode = true;
								count = 0;
								framenum = 1;
							}
						}

						count++;
						// Moves forward one frame every 5 steps; starting from frame 1, it takes
						// five moves, about 25 steps, to pass frame 5 and erupt.
						if (count > 4) {
							count = 0;
							framenum++;
							if (framenum > 5) {
								framenum = 1;
								WaterExplosion();
								startwater = false;
								watercount = 0;
							}
						}
					}
				}

				// Frames 1 to 5 divided by 6 give normalized times of about 0.17 to 0.83.
				anim.Play("geyserhole", 0, (framenum/6f));
			}
			else {
				bubcount++;
				if (bubcount > 100) {
					// Restarting from 0 to 59 puts the next idle bubble 42 to 101 steps away.
					bubcount = Random.Range(0, 60);
					Bubble();
				}
			}
		}
	}
}
