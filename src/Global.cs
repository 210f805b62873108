/*
 * Runs a single persistent controller whose FixedUpdate drives a scene state machine (logo
 * sequence, title screen, credits, gameplay, and the additive unload and load phases between
 * them), along with music, controller rumble and saving. Its public static fields work as one-shot
 * requests such as playsong, stopsong, newsave, gotolevel and gotomainmenu: they are set from
 * outside, and FixedUpdate acts on them and clears them on a later fixed step. Game progress also
 * lives in static fields, which Putdatainsave and Getdatafromload copy to and from a SaveData
 * object that Save and Load write and read with BinaryFormatter. Split songs are clip arrays whose
 * next index is chosen each time the current clip finishes. Steam stats and achievements are
 * touched only while SteamManager reports it is initialized.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using XInputDotNetPure;
using Steamworks;
using System;

public class Global : MonoBehaviour {

	/// <summary>
	/// Option levels are applied as multipliers: rumble and sfx are scaled by 0.1 and music by
	/// 0.05, so a rumblesetting of 10 gives the full requested strength and an sfxsetting of 5
	/// halves clip volume.
	/// </summary>
	public static int rumblesetting = 10;
	public static int bgmsetting = 5;
	public static int sfxsetting = 5;
	public static int shakesetting = 5;
	public static bool gamepaused;
	public static bool rumble;
	public static float rumblestrength = .3f;
	/// <summary>
	/// Fixed steps left in the current vibration. Rumble compares new requests against it, and
	/// FixedUpdate counts it down and stops the motors when it reaches zero.
	/// </summary>
	private static int rumbletime;
	public static int rumblelength = 15;
	public static bool rumbleon;
	/// <summary>
	/// Scene index used in four places in FixedUpdate: 1 to 5 map to newforest, newwater,
	/// newjungle, Snow and cave, and any other value, including 0, maps to volcano.
	/// </summary>
	public static int levelnum=1;
	public static int difficultylevel=1;
	public static int armornum=1;
	/// <summary>
	/// Progress state. Putdatainsave, Getdatafromload and NewGame each handle these fields one by
	/// one, so a new progress field has to be added to each of them, and to SaveData, before it is
	/// saved, loaded or reset.
	/// </summary>
	public static bool foundflint = true;
	public static bool bone1 = true;
	public static bool bone2 = true;
	public static bool bone3 = true;
	public static bool bone4 = true;
	public static bool bone5 = true;
	public static bool bone6 = true;
	public static bool camprest;
	public static bool gamepad= true;
	public static bool firstclimb;
	public static bool beatlevel1tutorial = true;
	public static bool beatlevel1singlecaveman;
	public static bool beatlevel1bear;
	public static bool beatlevel1cavemen;
	public static bool beatlevel1hallofsmall;
	public static bool level1setupcampsite = true;
	public static int level1campsite = 1;
	public static bool level1clearedclimb = true;
	public static bool level1startedbear;
	public static bool level1beatthreehorn;
	public static bool beatlevel2findtomahawk;
	public static bool beatlevel2beforeboss;
	public static bool beatlevel2crabs;
	public static bool startedlevel2 = true;
	public static bool level2startedturtlepeople;
	public static bool level2setupcamp2 = true;
	public static int level2campsite = 2;
	public static bool level2starteddolphins=true;
	public static bool beatlevel2turtlepeople = true;
	public static bool beatlongneck;
	public static bool beatlevel3findpoison = true;
	public static bool beatlevel3monkeymen=true;
	public static bool beatlevel3chase;
	public static bool beatlevel3spidermen = true;
	public static bool level3andarcaptured = true;
	public static bool level3beatkillerhonker;
	public static bool level3setupcampsite = true;
	public static int level3campsite=2;
	public static bool startedlevel3 = true;
	public static bool startedlevel3spidermen = true;
	public static bool andargone;
	public static bool startedlevel4 = true;
	public static bool beatlevel4boomerangmen;
	public static bool beatlevel4snowmen;
	public static bool level4setupcampsite;
	public static int level4campsite = 1;
	public static bool level4andarclimb;
	public static bool level4snowmenstart;
	public static bool level4tracks;
	public static bool beatlevel4giantflying;
	public static bool startedgiantflying;
	public static bool starteddeepsnow;
	public static bool startedlevel5=true;
	public static int level5campsite = 2;
	public static bool level5setupcampsite = true;
	public static bool level5beatmoonlizard;
	public static bool level5beatfirstlizardmen;
	public static bool level5beatspider;
	public static bool gotflintstones = true;
	public static bool firstdark;
	public static bool firstplant = true;
	public static bool level5gotskin;
	public static bool gotlizardarmor;
	public static bool startedlevel6 = true;
	public static bool level6mist = true;
	public static bool beatlevel6misthidden = true;
	public static int level6campsite = 1;
	public static bool level6beatvanishing = true;
	public static bool level6setupcamp;
	public static bool level6seedeathless;
	public static bool gotbonearmor;
	public static bool beatlevel6deathless;
	public static bool level6startedlava;
	/// <summary>
	/// Chooses the music on the next playsong. The values 12 and -1 through -9 start a split song
	/// from testsong, SongTurok, BM1 to BM7 or ChapterIntro; any other value indexes the songs
	/// array directly.
	/// </summary>
	public static int songnum=7;
	public static bool playingsong;
	/// <summary>
	/// One-shot music requests. FixedUpdate clears each one as it handles it.
	/// </summary>
	public static bool playsong;
	public static bool stopsong;
	public static bool voting;
	public static bool loopsong;
	public static bool noloopsong;
	public static bool inpause;
	public static bool inversus;
	public static Color invisible;
	private bool ppause=true;
	private bool pabutton=true;
	public static bool NoLoadGame = true;
	public bool playinglevel;
	/// <summary>
	/// Level requested from inside a level, where 0 means no request. The unloading phase copies it
	/// into levelnum and then clears it.
	/// </summary>
	public static int gotolevel;
	public static bool gotomainmenu;
	public static int pauseselect;
	private Scene levelscene;
	/// <summary>
	/// Scene operations in flight. The unloading and loading phases poll isDone on these, so each
	/// one must be assigned before its phase flag is set.
	/// </summary>
	private AsyncOperation asynccheckunload;
	private AsyncOperation asynccheckload;
	private AsyncOperation asyncchecksave;
	/// <summary>
	/// Phase flags for FixedUpdate. Its branches are chained with else-if, so on each step only the
	/// first set flag is served, in the order mainmenu, incredits, playinglevel, inlogos,
	/// unloading, loading.
	/// </summary>
	private bool unloading;
	private bool loading;
	private bool mainmenu;
	private bool firstload = true;
	private MainMenu titlescreen;
	public static bool gotocredits;
	public static bool gamecredits;
	private bool incredits;
	private Credits credits;
	private HUD hud;
	private Turok turok;
	private LevelSelect levelselect;
	/// <summary>
	/// Fixed steps since hp dropped to 0 while the game was unpaused. It is reset only when the
	/// level scene starts unloading after a death.
	/// </summary>
	private int deadwait;
	public GameObject loadingscreen;
	private AudioSource source;
	public AudioClip[] songs;
	private bool startedload;
	public static bool newsave;
	private SaveData savedata;
	public AudioClip[] testsong;
	public AudioClip[] SongTurok;
	public AudioClip[] BM1;
	public AudioClip[] BM2;
	public AudioClip[] BM3;
	public AudioClip[] BM4;
	public AudioClip[] BM5;
	public AudioClip[] BM6;
	public AudioClip[] BM7;
	public AudioClip[] ChapterIntro;
	public static bool endsong;
	/// <summary>
	/// When set, BM2Song moves from its first cycle (parts 1 to 3) to its second cycle (parts 4 to
	/// 6) once the current clip ends.
	/// </summary>
	public static bool secondhalfsong;
	private bool playingsplitsong;
	/// <summary>
	/// Index into the active split-song array, and the number of times that index has replayed in a
	/// row. Both are reset to 0 on every playsong.
	/// </summary>
	private int songpart;
	private int repeatcount;
	/// <summary>
	/// Lets BM4Song advance by one part. BM4Song clears it after use.
	/// </summary>
	public static bool songstep;

	public static bool healingplant = true;
	public static int numberries = 10;

	public static float SongVolumeMultiplier = 1f;

	public GameObject logos;
	public GameObject ppglogo;
	public GameObject unilogo;
	public GameObject legallines;
	private bool inlogos=true;
	/// <summary>
	/// Fixed steps counted during the logo sequence. Logos change at 180 and 360, and the title
	/// screen loads at 540.
	/// </summary>
	private int logoscounter;

	private static bool nosteam;  //whether steam didn't initialize or user doesn't have steam
	protected Steamworks.Callback<UserStatsReceived_t> m_userstats;
	/// <summary>
	/// The user-stats callback is created only when the Steam API initialized, so
	/// OnUserStatsReceived is never hooked up otherwise.
	/// </summary>
	private void OnEnable() {
		if (SteamManager.Initialized)
		{
			m_userstats = Steamworks.Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
		}
	}

    // Use this for initialization
    void Awake () {
		
		// Created here so that Putdatainsave has an object to fill even when Load finds no save
		// file.
		savedata = new SaveData ();
		invisible = new Color(0, 0, 0, 0);
	}
	void Start () {
		// Every music call in this class plays through this one AudioSource.
		source = GetComponent<AudioSource> ();
		firstload = false;
		inlogos = false;

		firstload = true;
		playinglevel = false;
		inlogos = true;
		nosteam = false;
		// inlogos is left set here, so the logos object is shown and FixedUpdate starts in its
		// logo phase.
		if (inlogos) {
			if(!logos.gameObject.activeSelf){
				logos.gameObject.SetActive(true);
			}
		} else if (firstload) {
			gotomainmenu = true;
			levelscene = SceneManager.GetSceneByName ("TitleScreen");
			if (!levelscene.isLoaded) {
				asynccheckload = SceneManager.LoadSceneAsync ("TitleScreen", LoadSceneMode.Additive);
				unloading = false;
				loading = true;
				playinglevel = false;
			}
			Load ();
		} else {
			hud = FindObjectOfType<HUD>();
			turok=FindObjectOfType<Turok>();
		}

	}
	/// <summary>
	/// Coroutine that starts an additive load of the named scene, sets startedload, and then yields
	/// once per frame until the operation reports done.
	/// </summary>
	IEnumerator LoadBack(string ss){
		asynccheckload = SceneManager.LoadSceneAsync (ss, LoadSceneMode.Additive);
		startedload = true;
		while (!asynccheckload.isDone) {
			yield return null;
		}
	}
	/// <summary>
	/// The loading screen is shown when an unload starts and hidden by the loading phase once the
	/// next scene has finished loading.
	/// </summary>
	void HideLoading(){
		loadingscreen.gameObject.SetActive (false);
	}
	void ShowLoading(){
		loadingscreen.gameObject.SetActive (true);
	}
	/// <summary>
	/// Scales strength by rumblesetting × 0.1, so strength 0.5 at setting 10 gives 0.5 and at
	/// setting 5 gives 0.25. While a rumble is still running, a new request replaces it only if its
	/// scaled strength is at least the current one; weaker requests are dropped. FixedUpdate
	/// applies the request on its next step.
	/// </summary>
	public static void Rumble(float strength, int length){
		if (rumbletime <= 0) {
			rumblestrength = strength * rumblesetting * .1f;
			rumblelength = length;
			rumble = true;
		} else if(rumblestrength<=strength*rumblesetting*.1f){
			rumblestrength = strength * rumblesetting * .1f;
			rumblelength = length;
			rumble = true;
		}
	}
	/// <summary>
	/// Scales the clip volume by sfxsetting × 0.1. For example, volume 0.8 at sfxsetting 5 plays at
	/// 0.4.
	/// </summary>
	public static void PlaySound(AudioSource source,AudioClip clip,float volume){
		source.PlayOneShot (clip,volume*sfxsetting*.1f);
	}
	/// <summary>
	/// Reapplies bgmsetting at 0.05 per level, so 10 gives 0.5. Unlike FixedUpdate, it does not use
	/// the lower 0.02 factor for songs[3].
	/// </summary>
	public void RefreshVolume(){
		source.volume = bgmsetting * .05f;
	}

	/// <summary>
	/// Runs on every fixed step while this split song is active, but acts only after the current
	/// clip has stopped, since noloopsong turns looping off. It then chooses the next index and
	/// plays it. With endsong set it plays index 4 and clears playingsplitsong, so that clip plays
	/// once and nothing follows. The other split-song methods below work the same way.
	/// </summary>
	void TurokSong(){
		if (!source.isPlaying) {
			if (endsong) {
				playingsplitsong = false;
				source.clip = SongTurok [4];
				source.Play ();
			} else {
				// Index 0 is started by FixedUpdate and leads to 1. From 1, Random.Range(0, 100)
				// returns 0 to 99 and only 81 to 99 pass "> 80", so there is a 19 in 100 chance of
				// moving to 2; otherwise 1 plays again.
				if (songpart == 0) {
					songpart = 1;
				} else if (songpart == 2) {
					songpart = 3;
				} else if (songpart == 3) {
					// Part 2 always leads to part 3, with repeatcount already 0. Part 3 then
					// replays, raising repeatcount by 1 each time; once repeatcount reaches 4, the
					// next clip end forces a return to 2. So part 3 plays at most five times in a
					// row, and it can also drop back to 2 earlier on the 19 in 100 roll.
					if (repeatcount > 3 || UnityEngine.Random.Range (0, 100) > 80) {
						songpart = 2;
						repeatcount = 0;
					} else {
						songpart = 3;
						repeatcount++;
					}
				} else if (UnityEngine.Random.Range (0, 100) > 80) {
					songpart = 2;
				} else {
					songpart = 1;
				}
				source.clip = SongTurok [songpart];
				source.Play ();
			}
		}
	}
	/// <summary>
	/// Has no randomness. Each of parts 1 to 4 plays five times (repeatcount runs from 0 up to 4),
	/// then the next part starts, wrapping from 4 back to 1. With endsong set, index 5 plays.
	/// </summary>
	void BM1Song(){
		if (!source.isPlaying) {
			if (endsong) {
				playingsplitsong = false;
				songpart = 5;
			} else {
				if (songpart == 0) {
					songpart = 1;
				} else {
					if (repeatcount > 3) {
						songpart++;
						if (songpart == 5) {
							songpart = 1;
						}
						repeatcount = 0;
					} else {
						repeatcount++;
					}
				}
			}
			source.clip = BM1 [songpart];
			source.Play ();
		}
	}

	/// <summary>
	/// Has two cycles of three parts each, with index 7 played once under endsong. Clearing
	/// secondhalfsong there means the next run of this song starts in the first cycle again.
	/// </summary>
	void BM2Song(){
		if (!source.isPlaying) {
			if (endsong) {
				playingsplitsong = false;
				songpart = 7;
				secondhalfsong = false;
			} else {
				// Once secondhalfsong is set, any part below 4, including 0, jumps straight to 4
				// at the next clip end.
				if (secondhalfsong) {
					if (songpart < 4) {
						songpart = 4;
					} else if (songpart == 4) {
						if (repeatcount > 3 || UnityEngine.Random.Range (0, 100) > 80) {
							songpart = 5;
							repeatcount = 0;
						} else {
							// From part 4, a 29 in 100 roll (71 to 99) skips ahead to 6 without
							// resetting repeatcount, so the count carried into part 6 can already
							// be above 2.
							if (UnityEngine.Random.Range (0, 100) > 70) {
								songpart = 6;
							}
							repeatcount++;
						}
					} else if (songpart == 5) {
						if (repeatcount > 3 || UnityEngine.Random.Range (0, 100) > 80) {
							songpart = 6;
							repeatcount = 0;
						} else {
							songpart = 5;
							repeatcount++;
						}
					} else if (songpart == 6) {
						if (repeatcount > 2 || UnityEngine.Random.Range (0, 100) > 70) {
							songpart = 4;
							repeatcount = 0;
						} else {
							songpart = 6;
							repeatcount++;
						}
					}
				} else {
					// The first cycle mirrors the second: 1 can move on to 2 or skip to 3, 2
					// repeats and then moves to 3, and 3 repeats up to four times (repeatcount 0
					// to 3) before returning to 1.
					if (songpart == 0) {
						songpart = 1;
					} else if (songpart == 1) {
						if (repeatcount > 3 || UnityEngine.Random.Range (0, 100) > 80) {
							songpart = 2;
							repeatcount = 0;
						} else {
							if (UnityEngine.Random.Range (0, 100) > 70) {
								songpart = 3;
							}
							repeatcount++;
						}
					} else if (songpart == 2) {
						if (repeatcount > 3 || UnityEngine.Random.Range (0, 100) > 80) {
							songpart = 3;
							repeatcount = 0;
						} else {
							songpart = 2;
							repeatcount++;
						}
					} else if (songpart == 3) {
						if (repeatcount > 2 || UnityEngine.Random.Range (0, 100) > 70) {
							songpart = 1;
							repeatcount = 0;
						} else {
							songpart = 3;
							repeatcount++;
						}
					}
				}
			}
			source.clip = BM2 [songpart];
			source.Play ();
		}
	}
	/// <summary>
	/// Order: 1 repeats (up to five plays, or shorter on a 19 in 100 roll), then 2, 3 and 4 each
	/// play once, then 5 repeats by the same rule, then 6 plays and the song returns to 1. Index 7
	/// plays under endsong.
	/// </summary>
	void BM3Song(){
		if (!source.isPlaying) {
			if (endsong) {
				playingsplitsong = false;
				songpart = 7;
			} else {
				if (songpart == 0) {
					songpart = 1;
				} else if (songpart == 1) {
					if (repeatcount > 3||UnityEngine.Random.Range(0,100)>80) {
						songpart++;
						repeatcount = 0;
					} else {
						repeatcount++;
					}
				} else if (songpart == 2) {
					songpart = 3;
				} else if (songpart == 3) {
					songpart = 4;
				} else if (songpart == 4) {
					songpart = 5;
				} else if (songpart == 5) {
					if (repeatcount > 3||UnityEngine.Random.Range(0,100)>80) {
						songpart++;
						repeatcount = 0;
					} else {
						repeatcount++;
					}
				} else if (songpart == 6) {
					songpart = 1;
				} else {
					if (repeatcount > 3) {
						songpart++;
						if (songpart == 5) {
							songpart = 1;
						}
						repeatcount = 0;
					} else {
						repeatcount++;
					}
				}
			}
			source.clip = BM3 [songpart];
			source.Play ();
		}
	}
	/// <summary>
	/// Advances only when songstep is set, cycling 1, 2, 3, 1. Without songstep the current index
	/// simply replays, which includes index 0 at the start. Index 4 plays under endsong.
	/// </summary>
	void BM4Song(){
		if (!source.isPlaying) {
			if (endsong) {
				playingsplitsong = false;
				songpart = 4;
			} else {
				if (songstep) {
					if (songpart < 3) {
						songpart++;
					} else {
						songpart = 1;
					}
					songstep = false;
				}
			}
			source.clip = BM4 [songpart];
			source.Play ();
		}
	}
	/// <summary>
	/// Order: 1 and 3 repeat up to five times each (or fewer on a 19 in 100 roll), while 2, 4, 5
	/// and 6 play once each, and the song then wraps back to 1. Index 8 plays under endsong.
	/// </summary>
	void BM5Song(){
		if (!source.isPlaying) {
			if (endsong) {
				playingsplitsong = false;
				songpart = 8;
			} else {
				if (songpart == 0) {
					songpart = 1;
				} else if (songpart == 1 || songpart == 3) {
					if (repeatcount > 3||UnityEngine.Random.Range(0,100)>80) {
						songpart++;
						if (songpart == 7) {
							songpart = 1;
						}
						repeatcount = 0;
					} else {
						repeatcount++;
					}
				} else {
					songpart++;
					if (songpart == 7) {
						songpart = 1;
					}
				}
			}
			source.clip = BM5 [songpart];
			source.Play ();
		}
	}
	/// <summary>
	/// Parts 1 to 6 play once each in order, then 7 repeats. After 7 comes 8, which returns to 7
	/// with repeatcount 1 on a 49 in 100 roll (51 to 99) and otherwise goes to 1. With repeatcount
	/// starting at 1, part 7 plays at most three times; when it is reached from 6 with repeatcount
	/// 0, it plays up to four times. Index 9 plays under endsong.
	/// </summary>
	void BM6Song(){
		if (!source.isPlaying) {
			if (endsong) {
				playingsplitsong = false;
				songpart = 9;
			} else {
				if (songpart == 0) {
					songpart = 1;
				} else if (songpart == 7) {
					if (repeatcount > 2||UnityEngine.Random.Range(0,100)>80) {
						songpart++;
						repeatcount = 0;
					} else {
						repeatcount++;
					}
				} else if (songpart == 8) {
					if (UnityEngine.Random.Range (0, 100) > 50) {
						repeatcount = 1;
						songpart = 7;
					} else {
						songpart = 1;
					}
				} else {
					songpart++;
				}
			}
			source.clip = BM6 [songpart];
			source.Play ();
		}
	}
	/// <summary>
	/// Cycles through 1, 2, 3 and 4, then back to 1. Index 5 plays under endsong.
	/// </summary>
	void BM7Song(){
		if (!source.isPlaying) {
			if (endsong) {
				playingsplitsong = false;
				songpart = 5;
			} else {
				if (songpart < 4) {
					songpart++;
				} else {
					songpart = 1;
				}
			}
			source.clip = BM7 [songpart];
			source.Play ();
		}
	}
	/// <summary>
	/// Replays index 0 until endsong is set, then plays index 1 once.
	/// </summary>
	void IntroSong(){
		if (!source.isPlaying) {
			if (endsong) {
				playingsplitsong = false;
				songpart = 1;
			} else {
				songpart = 0;
			}
			source.clip = ChapterIntro [songpart];
			source.Play ();
		}
	}	
	void TestSong(){
		if (!source.isPlaying) {
			// This handler is also the fallback in FixedUpdate's dispatch, so for any songnum
			// other than 12 it goes straight to endsong: index 4 plays once and the split song
			// stops.
			if (songnum != 12) {
				endsong = true;
			}
			if (endsong) {
				playingsplitsong = false;
				songpart = 4;
			} else {
				if (songpart == 0) {
					songpart = 1;
				} else if (songpart == 1 || songpart == 2) {
					if (repeatcount > 3||UnityEngine.Random.Range(0,100)>80) {
						songpart++;
						repeatcount = 0;
					} else {
						repeatcount++;
					}
				} else if (songpart == 3) {
					songpart = 1;
				}
			}
			source.clip = testsong [songpart];
			source.Play ();
		}
	}
    
	/// <summary>
	/// Each step runs these in order: rumble, loop flags, song start, split-song advance, song
	/// stop, save, and then exactly one phase of the scene state machine. Because the order is
	/// fixed, a flag set by a later section is not seen by an earlier one until the next step.
	/// </summary>
	void FixedUpdate () {
		// A pending Rumble request starts the vibration and its countdown. rumbletime then falls
		// by 1 per fixed step, and the motors stop when it reaches 0.
		if (rumble) {
			rumble = false;
			rumbletime = rumblelength;
			GamePad.SetVibration (PlayerIndex.One, rumblestrength, rumblestrength);
		}
		if (rumbletime > 0) {
			rumbletime--;
			if (rumbletime <= 0) {
				GamePad.SetVibration (PlayerIndex.One, 0, 0);
			}
		}
		// These flags are checked before playsong, so the noloopsong raised below takes effect on
		// the following step.
		if (loopsong) {
			loopsong = false;
			source.loop = true;
		}
		if (noloopsong) {
			noloopsong = false;
			source.loop = false;
		}

		if (playsong) {
			// Every new song starts from a clean split-song state, so the first call to the
			// handler after index 0 finishes behaves as it does at the start of the song.
			songpart = 0;
			songstep = false;
			repeatcount = 0;
			playsong = false;
			if (source.isPlaying) {
				source.Stop ();
			}
			// Split songs always open with index 0 of their array and clear endsong. The handlers
			// then choose each following clip.
			if (songnum == 12) {
				source.clip = testsong [0];
				source.volume = bgmsetting * .05f;
				source.Play ();
				playingsplitsong = true;
				endsong = false;
			} else if (songnum == -1) {
				source.clip = SongTurok [0];
				source.volume = bgmsetting * .05f;
				source.Play ();
				playingsplitsong = true;
				endsong = false;
			} else if (songnum == -2) {
				source.clip = BM1 [0];
				source.volume = bgmsetting * .05f;
				source.Play ();
				playingsplitsong = true;
				endsong = false;
				secondhalfsong = false;
			} else if (songnum == -3) {
				source.clip = BM2 [0];
				source.volume = bgmsetting * .05f;
				source.Play ();
				playingsplitsong = true;
				endsong = false;
				secondhalfsong = false;
			} else if (songnum == -4) {
				source.clip = BM3 [0];
				source.volume = bgmsetting * .05f;
				source.Play ();
				playingsplitsong = true;
				endsong = false;
			} else if (songnum == -5) {
				source.clip = BM4 [0];
				source.volume = bgmsetting * .05f;
				source.Play ();
				playingsplitsong = true;
				endsong = false;
			} else if (songnum == -6) {
				source.clip = BM5 [0];
				source.volume = bgmsetting * .05f;
				source.Play ();
				playingsplitsong = true;
				endsong = false;
			} else if (songnum == -7) {
				source.clip = BM6 [0];
				source.volume = bgmsetting * .05f;
				source.Play ();
				playingsplitsong = true;
				endsong = false;
			} else if (songnum == -8) {
				source.clip = BM7 [0];
				source.volume = bgmsetting * .05f;
				source.Play ();
				playingsplitsong = true;
				endsong = false;
			} else if (songnum == -9) {
				source.clip = ChapterIntro [0];
				source.volume = bgmsetting * .05f;
				source.Play ();
				playingsplitsong = true;
				endsong = false;
			} else {
				playingsplitsong = false;
				source.clip = songs [songnum];
				// songs[3] gets 0.02 per volume level instead of 0.05. At bgmsetting 5 that is 0.1
				// rather than 0.25.
				if (songnum == 3) {
					source.volume = bgmsetting * .02f;
				} else {
					source.volume = bgmsetting * .05f;
				}
				source.Play ();
			}
			// Split-song clips must not loop, or the handlers, which wait for the clip to stop,
			// would never advance.
			if (playingsplitsong) {
				noloopsong = true;
			}
		}
		// Runs on every step while a split song is active, including the step that started it.
		// Each handler returns at once while its clip is still playing.
		if (playingsplitsong) {
			if (songnum == -1) {
				TurokSong ();
			} else if (songnum == -2) {
				BM1Song ();
			} else if (songnum == -3) {
				BM2Song ();
			} else if (songnum == -4) {
				BM3Song ();
			} else if (songnum == -5) {
				BM4Song ();
			} else if (songnum == -6) {
				BM5Song ();
			} else if (songnum == -7) {
				BM6Song ();
			} else if (songnum == -8) {
				BM7Song ();
			} else if (songnum == -9) {
				IntroSong ();
			} else {
				TestSong ();
			}
		}
		if (stopsong) {
			stopsong = false;
			if (source.isPlaying) {
				source.Stop ();
			}
		}
		// A save is written on the step after SavePoint was called, because that call happens
		// further down this method.
		if (newsave) {
			Save ();
		}
		if(mainmenu){
			// If several choices are set at once, credits take priority over a new game, which
			// takes priority over continue. After NewGame, gotolevel is 1; on continue it stays 0,
			// so the unloading phase loads the levelnum that Load restored.
			if (titlescreen.startnewgame || titlescreen.continuegame||titlescreen.gotocredits) {
				if (titlescreen.gotocredits) {
					gotocredits = true;
				} else if (titlescreen.startnewgame) {
					NewGame ();
				} else if (titlescreen.continuegame) {
					Continue ();
				}
				stopsong = true;
				gamepaused = false;
				titlescreen.gotocredits = false;
				levelscene = SceneManager.GetSceneByName ("TitleScreen");
				if (levelscene.isLoaded) {
					asynccheckunload = SceneManager.UnloadSceneAsync (levelscene);
					playinglevel = false;
					unloading = true;
				}
				mainmenu = false;
				ShowLoading ();
			}
		}else if(incredits){
			// When the credits finish, the Credits scene is unloaded, and gotomainmenu steers the
			// unloading phase back to the title screen.
			if (credits.done) {
				stopsong = true;
				gamepaused = false;
				levelscene = SceneManager.GetSceneByName ("Credits");
				if (levelscene.isLoaded) {
					asynccheckunload = SceneManager.UnloadSceneAsync (levelscene);
					playinglevel = false;
					unloading = true;
					ShowLoading ();
				}
				gotomainmenu = true;
				incredits = false;
			}
		}else if(playinglevel){
			if (gamepaused) {
				if (Time.timeScale != 1) {
					Time.timeScale = 1;
				}
			}
			// Death sequence. On the first step endsong is set, so any split song moves to its
			// ending clip. After 90 steps the HUD fades to black each step, and once darkalpha
			// reaches 1 the level scene is unloaded.
			if (turok.hp <= 0 && !gamepaused) {
				deadwait++;
				if (deadwait == 1) {
					endsong = true;
				}
				if (deadwait > 90) {
					hud.GoBlack ();
					voting = false;
					if (hud.darkalpha >= 1) {
						Time.timeScale = 1;
						camprest = false;
						string levelname;
						if (levelnum == 1) {
							levelname = "newforest";
						} else if (levelnum == 2) {
							levelname = "newwater";
						} else if (levelnum == 3) {
							levelname = "newjungle";
						} else if (levelnum == 4) {
							levelname = "Snow";
						} else if (levelnum == 5) {
							levelname = "cave";
						} else {
							levelname = "volcano";
						}
						// No destination flag is set on this path, so the unloading phase reloads
						// the same levelnum, which restarts the level.
						levelscene = SceneManager.GetSceneByName (levelname);
						if (levelscene.isLoaded) {
							asynccheckunload = SceneManager.UnloadSceneAsync (levelscene);
							playinglevel = false;
							deadwait = 0;
							unloading = true;
							ShowLoading ();
						}
					}
				}
			}
			if (playinglevel) {
				// Leaving a level for the menu, another level or the credits saves progress first,
				// through a deferred SavePoint, and then unloads the current level scene.
				if (gotomainmenu || gotolevel != 0 || gotocredits) {
					Time.timeScale = 1;
					SavePoint ();
					string levelname;
					if (levelnum == 1) {
						levelname = "newforest";
					} else if (levelnum == 2) {
						levelname = "newwater";
					} else if (levelnum == 3) {
						levelname = "newjungle";
					} else if (levelnum == 4) {
						levelname = "Snow";
					} else if (levelnum == 5) {
						levelname = "cave";
					} else {
						levelname = "volcano";
					}
					levelscene = SceneManager.GetSceneByName (levelname);
					if (levelscene.isLoaded) {
						asynccheckunload = SceneManager.UnloadSceneAsync (levelscene);
						playinglevel = false;
						unloading = true;
						ShowLoading ();
					}
				}
			}
		}else if(inlogos){
			// The logo sequence counts fixed steps. At 180 the legal lines are swapped for one
			// logo, at 360 a second logo is shown, and at 540 the title screen starts loading.
			logoscounter++;
			if(logoscounter==180){
				if(legallines.gameObject.activeSelf){
					legallines.gameObject.SetActive(false);
				}
				if(!unilogo.gameObject.activeSelf){
					unilogo.gameObject.SetActive(true);
				}
			}else if(logoscounter==360){
				if(!ppglogo.gameObject.activeSelf){
					ppglogo.gameObject.SetActive(true);
				}
			}else if(logoscounter==540){
				// RequestCurrentStats makes the user-stats callback fire later, and
				// OnUserStatsReceived only logs it.
				if(!nosteam){
					if (SteamManager.Initialized) { 
						string name = SteamFriends.GetPersonaName();
						Debug.Log(name);
					}
					if (SteamManager.Initialized) {
						SteamUserStats.RequestCurrentStats();
					}
				}
				inlogos = false;
				gotomainmenu = true;
				levelscene = SceneManager.GetSceneByName ("TitleScreen");
				if (!levelscene.isLoaded) {
					asynccheckload = SceneManager.LoadSceneAsync ("TitleScreen", LoadSceneMode.Additive);
					unloading = false;
					loading = true;
					playinglevel = false;
				}
				// The save file is read while the title scene loads, so restored progress and
				// option settings are in place before the menu appears.
				Load ();
			}
		}else if(unloading){
			// Once the unload finishes, the next scene is chosen in priority order: title screen,
			// then credits, then a level. A pending gotolevel replaces levelnum before the level's
			// scene name is worked out.
			if (asynccheckunload.isDone) {
				if (gotomainmenu) {
					levelscene = SceneManager.GetSceneByName ("TitleScreen");
					if (!levelscene.isLoaded) {
						asynccheckload = SceneManager.LoadSceneAsync ("TitleScreen", LoadSceneMode.Additive);
						unloading = false;
						loading = true;
					}
				} else if (gotocredits) {
					levelscene = SceneManager.GetSceneByName ("Credits");
					if (!levelscene.isLoaded) {
						asynccheckload = SceneManager.LoadSceneAsync ("Credits", LoadSceneMode.Additive);
						unloading = false;
						loading = true;
					}
				} else {
					if (gotolevel != 0) {
						levelnum = gotolevel;
						gotolevel = 0;
					}
					string levelname;
					if (levelnum == 1) {
						levelname = "newforest";
					} else if (levelnum == 2) {
						levelname = "newwater";
					} else if (levelnum == 3) {
						levelname = "newjungle";
					}
					else if (levelnum == 4) {
						levelname = "Snow";
					}
					else if (levelnum == 5) {
						levelname = "cave";
					}
					else {
						levelname = "volcano";
					}
					levelscene = SceneManager.GetSceneByName (levelname);
					if (!levelscene.isLoaded) {
						asynccheckload = SceneManager.LoadSceneAsync (levelname, LoadSceneMode.Additive);
						unloading = false;
						loading = true;
					}
				}
			}
		}else if(loading){
			// Each load target shares the same finish step: hide the loading screen, make the new
			// scene active, clear loading, and fetch the objects the next phase polls.
			if (gotomainmenu) {
				if (asynccheckload.isDone) {
					HideLoading ();
					if (logos.gameObject.activeSelf) {
						logos.gameObject.SetActive (false);
					}
					SceneManager.SetActiveScene (SceneManager.GetSceneByName ("TitleScreen"));
					loading = false;
					Cursor.visible = true;
					mainmenu = true;
					gotomainmenu = false;
					titlescreen = FindObjectOfType<MainMenu> ();
					// Both the title screen and the credits request songs[2] through the normal
					// playsong path.
					songnum = 2;
					playsong = true;
				}
			} else if (gotocredits) {
				if (asynccheckload.isDone) {
					HideLoading ();
					SceneManager.SetActiveScene (SceneManager.GetSceneByName ("Credits"));
					loading = false;
					Cursor.visible = false;
					incredits = true;
					gotocredits = false;
					credits = FindObjectOfType<Credits> ();
					songnum = 2;
					playsong = true;
				}
			} else {
				string levelname;
				if (levelnum == 1) {
					levelname = "newforest";
				} else if (levelnum == 2) {
					levelname = "newwater";
				} else if (levelnum == 3) {
					levelname = "newjungle";
				} else if (levelnum == 4) {
					levelname = "Snow";
				} else if (levelnum == 5) {
					levelname = "cave";
				} else {
					levelname = "volcano";
				}
				if (asynccheckload.isDone) {
					HideLoading ();
					SceneManager.SetActiveScene (SceneManager.GetSceneByName (levelname));
					loading = false;
					Cursor.visible = false;
					playinglevel = true;
					// These objects are found again after every level load because the previous
					// instances went away with the unloaded scene, and the playing phase reads
					// their hp and darkalpha.
					turok = FindObjectOfType<Turok> ();
					hud = FindObjectOfType<HUD> ();
				}
			}
		}


	}
	void OnApplicationQuit(){
		// Stops the motors so a rumble still counting down does not keep going after the game
		// exits.
		GamePad.SetVibration(PlayerIndex.One,0,0);
	}
	/// <summary>
	/// Resets every progress flag and campsite to its starting value (campsites to 1, armor to 0,
	/// berries to 0) and requests level 1 through gotolevel. Option settings, difficultylevel and
	/// levelnum are not touched here; levelnum changes when the unloading phase applies gotolevel.
	/// </summary>
	void NewGame(){
		armornum = 0;
		foundflint = false;
		bone1 = false;
		bone2 = false;
		bone3 = false;
		bone4 = false;
		bone5 = false;
		bone6 = false;
		camprest = false;
		firstclimb = false;
		beatlevel1tutorial = false;
		beatlevel1singlecaveman = false;
		beatlevel1bear = false;
		beatlevel1cavemen = false;
		beatlevel1hallofsmall = false;
		level1setupcampsite = false;
		level1campsite = 1;
		level1clearedclimb = false;
		level1startedbear = false;
		level1beatthreehorn = false;
		startedlevel2 = false;
		beatlevel2findtomahawk = false;
		beatlevel2beforeboss = false;
		beatlevel2crabs = false;
		level2setupcamp2 = false;
		level2campsite = 1;
		level2startedturtlepeople = false;
		level2starteddolphins = false;
		beatlevel2turtlepeople = false;
		beatlongneck = false;
		beatlevel3findpoison = false;
		beatlevel3monkeymen = false;
		beatlevel3chase = false;
		beatlevel3spidermen = false;
		level3andarcaptured = false;
		level3setupcampsite = false;
		level3beatkillerhonker = false;
		level3campsite = 1;
		startedlevel3 = false;
		startedlevel3spidermen = false;
		andargone = false;
		startedlevel4 = false;
		beatlevel4boomerangmen = false;
		beatlevel4snowmen = false;
		level4setupcampsite = false;
		level4andarclimb = false;
		level4snowmenstart = false;
		level4campsite = 1;
		level4tracks = false;
		beatlevel4giantflying = false;
		startedgiantflying = false;
		starteddeepsnow = false;
		startedlevel5 = false;
		level5campsite = 1;
		level5setupcampsite = false;
		level5beatmoonlizard = false;
		level5beatfirstlizardmen = false;
		level5beatspider = false;
		gotflintstones = false;
		firstdark = false;
		firstplant = false;
		level5gotskin = false;
		gotlizardarmor = false;
		startedlevel6 = false;
		level6mist = false;
		beatlevel6misthidden = false;
		level6campsite = 1;
		level6beatvanishing = false;
		level6setupcamp = false;
		level6seedeathless = false;
		beatlevel6deathless = false;
		level6startedlava = false;
		gotbonearmor = false;
		gotolevel = 1;
		healingplant = false;
		numberries = 0;
	}
	void Continue(){
		
	}
	/// <summary>
	/// Progress flags are stored as 0 or 1 in SaveData.
	/// </summary>
	int BoolToInt(bool b){
		if (b) {
			return 1;
		}else {
			return 0;
		}
	}
	/// <summary>
	/// Copies each saved static into savedata field by field. Save calls it right before
	/// serializing, so a save always reflects the statics as they were on that step.
	/// </summary>
	void Putdatainsave(){
		savedata.levelnum = levelnum;
		savedata.difficultylevel = difficultylevel;
		savedata.armornum = armornum;
		savedata.rumblesetting = rumblesetting;
		savedata.bgmsetting = bgmsetting;
		savedata.sfxsetting = sfxsetting;
		savedata.shakesetting = shakesetting;
		savedata.foundflint = BoolToInt(foundflint);
		savedata.bone1 = BoolToInt(bone1);
		savedata.bone2 = BoolToInt(bone2);
		savedata.bone3 = BoolToInt(bone3);
		savedata.bone4 = BoolToInt(bone4);
		savedata.bone5 = BoolToInt(bone5);
		savedata.bone6 = BoolToInt(bone6);
		savedata.camprest = BoolToInt(camprest);
		savedata.firstclimb = BoolToInt(firstclimb);
		savedata.beatlevel1tutorial = BoolToInt(beatlevel1tutorial);
		savedata.beatlevel1singlecaveman = BoolToInt(beatlevel1singlecaveman);
		savedata.beatlevel1bear = BoolToInt(beatlevel1bear);
		savedata.beatlevel1cavemen = BoolToInt(beatlevel1cavemen);
		savedata.beatlevel1hallofsmall = BoolToInt(beatlevel1hallofsmall);
		savedata.level1setupcampsite = BoolToInt(level1setupcampsite);
		savedata.level1campsite = level1campsite;
		savedata.level1clearedclimb = BoolToInt(level1clearedclimb);
		savedata.level1startedbear = BoolToInt(level1startedbear);
		savedata.level1beatthreehorn = BoolToInt(level1beatthreehorn);
		savedata.startedlevel2 = BoolToInt(startedlevel2);
		savedata.beatlevel2findtomahawk = BoolToInt(beatlevel2findtomahawk);
		savedata.beatlevel2beforeboss = BoolToInt(beatlevel2beforeboss);
		savedata.beatlevel2crabs = BoolToInt(beatlevel2crabs);
		savedata.level2setupcamp2 = BoolToInt(level2setupcamp2);
		savedata.level2campsite = level2campsite;
		savedata.level2startedturtlepeople = BoolToInt(level2startedturtlepeople);
		savedata.level2starteddolphins = BoolToInt(level2starteddolphins);
		savedata.beatlevel2turtlepeople = BoolToInt(beatlevel2turtlepeople);
		savedata.beatlongneck = BoolToInt(beatlongneck);
		savedata.beatlevel3findpoison = BoolToInt(beatlevel3findpoison);
		savedata.beatlevel3monkeymen = BoolToInt(beatlevel3monkeymen);
		savedata.beatlevel3chase = BoolToInt(beatlevel3chase);
		savedata.beatlevel3spidermen = BoolToInt(beatlevel3spidermen);
		savedata.level3andarcaptured = BoolToInt(level3andarcaptured);
		savedata.level3setupcampsite = BoolToInt(level3setupcampsite);
		savedata.level3beatkillerhonker = BoolToInt(level3beatkillerhonker);
		savedata.level3campsite = level3campsite;
		savedata.startedlevel3 = BoolToInt(startedlevel3);
		savedata.startedlevel3spidermen = BoolToInt(startedlevel3spidermen);
		savedata.andargone = BoolToInt(andargone);
		savedata.startedlevel4 = BoolToInt(startedlevel4);
		savedata.beatlevel4boomerangmen = BoolToInt(beatlevel4boomerangmen);
		savedata.beatlevel4snowmen = BoolToInt(beatlevel4snowmen);
		savedata.level4setupcampsite = BoolToInt(level4setupcampsite);
		savedata.level4andarclimb = BoolToInt(level4andarclimb);
		savedata.level4snowmenstart = BoolToInt(level4snowmenstart);
		savedata.level4campsite = level4campsite;
		savedata.level4tracks = BoolToInt(level4tracks);
		savedata.beatlevel4giantflying = BoolToInt(beatlevel4giantflying);
		savedata.startedgiantflying = BoolToInt(startedgiantflying);
		savedata.starteddeepsnow = BoolToInt(starteddeepsnow);
		savedata.startedlevel5 = BoolToInt(startedlevel5);
		savedata.level5campsite = level5campsite;
		savedata.level5setupcampsite = BoolToInt(level5setupcampsite);
		savedata.level5beatmoonlizard = BoolToInt(level5beatmoonlizard);
		savedata.level5beatfirstlizardmen = BoolToInt(level5beatfirstlizardmen);
		savedata.level5beatspider = BoolToInt(level5beatspider);
		savedata.gotflintstones = BoolToInt(gotflintstones);
		savedata.firstdark = BoolToInt(firstdark);
		savedata.firstplant = BoolToInt(firstplant);
		savedata.level5gotskin = BoolToInt(level5gotskin);
		savedata.gotlizardarmor = BoolToInt(gotlizardarmor);
		savedata.startedlevel6 = BoolToInt(startedlevel6);
		savedata.level6mist = BoolToInt(level6mist);
		savedata.beatlevel6misthidden = BoolToInt(beatlevel6misthidden);
		savedata.level6campsite = level6campsite;
		savedata.level6beatvanishing = BoolToInt(level6beatvanishing);
		savedata.level6setupcamp = BoolToInt(level6setupcamp);
		savedata.level6seedeathless = BoolToInt(level6seedeathless);
		savedata.beatlevel6deathless = BoolToInt(beatlevel6deathless);
		savedata.level6startedlava = BoolToInt(level6startedlava);
		savedata.gotbonearmor = BoolToInt(gotbonearmor);
		savedata.healingplant = BoolToInt(healingplant);
		savedata.numberries = numberries;
	}
	/// <summary>
	/// Only raises a flag. The file itself is written by Save on a later FixedUpdate, which keeps
	/// file IO inside the update loop.
	/// </summary>
	public static void SavePoint(){
		newsave = true;
	}
	/// <summary>
	/// Serializes savedata to a copy file first and then overwrites the main file with it. If
	/// serialization throws, the main file from the previous save is left unchanged.
	/// </summary>
	void Save(){
		Putdatainsave();
		newsave = false;
		// Clears the request so the file is written once per SavePoint.
		NoLoadGame = false;
		string rootPath = Path.Combine (Application.persistentDataPath, "TurokSave");
		if (!Directory.Exists (rootPath)) {
			Directory.CreateDirectory (rootPath);
		}
		string tempPath = Path.Combine (rootPath, "TurokSaveDataCopy.dat");
		string finalPath = Path.Combine (rootPath, "TurokSaveData.dat");

		BinaryFormatter bf = new BinaryFormatter ();
		using (FileStream file = File.Open (tempPath, FileMode.Create)) {
			bf.Serialize (file, savedata);
		}
		File.Copy (tempPath, finalPath, true);
	}
	/// <summary>
	/// Any nonzero value reads as true, not just 1.
	/// </summary>
	bool InttoBool(int i){
		if (i == 0) {
			return false;
		} else {
			return true;
		}
	}
	/// <summary>
	/// Mirror of Putdatainsave. It overwrites every saved static, including the option settings,
	/// with the values from savedata.
	/// </summary>
	void Getdatafromload(){
		levelnum = savedata.levelnum;
		difficultylevel = savedata.difficultylevel;
		armornum = savedata.armornum;
		rumblesetting = savedata.rumblesetting;
		bgmsetting = savedata.bgmsetting;
		sfxsetting = savedata.sfxsetting;
		shakesetting = savedata.shakesetting;
		foundflint = InttoBool(savedata.foundflint);
		bone1 = InttoBool(savedata.bone1);
		bone2 = InttoBool(savedata.bone2);
		bone3 = InttoBool(savedata.bone3);
		bone4 = InttoBool(savedata.bone4);
		bone5 = InttoBool(savedata.bone5);
		bone6 = InttoBool(savedata.bone6);
		camprest = InttoBool(savedata.camprest);
		firstclimb = InttoBool(savedata.firstclimb);
		beatlevel1tutorial = InttoBool(savedata.beatlevel1tutorial);
		beatlevel1singlecaveman = InttoBool(savedata.beatlevel1singlecaveman);
		beatlevel1bear = InttoBool(savedata.beatlevel1bear);
		beatlevel1cavemen = InttoBool(savedata.beatlevel1cavemen);
		beatlevel1hallofsmall = InttoBool(savedata.beatlevel1hallofsmall);
		level1setupcampsite = InttoBool(savedata.level1setupcampsite);
		level1campsite = savedata.level1campsite;
		level1clearedclimb = InttoBool(savedata.level1clearedclimb);
		level1startedbear = InttoBool(savedata.level1startedbear);
		level1beatthreehorn = InttoBool(savedata.level1beatthreehorn);
		startedlevel2 = InttoBool(savedata.startedlevel2);
		beatlevel2findtomahawk = InttoBool(savedata.beatlevel2findtomahawk);
		beatlevel2beforeboss = InttoBool(savedata.beatlevel2beforeboss);
		beatlevel2crabs = InttoBool(savedata.beatlevel2crabs);
		level2setupcamp2 = InttoBool(savedata.level2setupcamp2);
		level2campsite = savedata.level2campsite;
		level2startedturtlepeople = InttoBool(savedata.level2startedturtlepeople);
		level2starteddolphins = InttoBool(savedata.level2starteddolphins);
		beatlevel2turtlepeople = InttoBool(savedata.beatlevel2turtlepeople);
		beatlongneck = InttoBool(savedata.beatlongneck);
		beatlevel3findpoison = InttoBool(savedata.beatlevel3findpoison);
		beatlevel3monkeymen = InttoBool(savedata.beatlevel3monkeymen);
		beatlevel3chase = InttoBool(savedata.beatlevel3chase);
		beatlevel3spidermen = InttoBool(savedata.beatlevel3spidermen);
		level3andarcaptured = InttoBool(savedata.level3andarcaptured);
		level3setupcampsite = InttoBool(savedata.level3setupcampsite);
		level3beatkillerhonker = InttoBool(savedata.level3beatkillerhonker);
		level3campsite = savedata.level3campsite;
		startedlevel3 = InttoBool(savedata.startedlevel3);
		startedlevel3spidermen = InttoBool(savedata.startedlevel3spidermen);
		andargone = InttoBool(savedata.andargone);
		startedlevel4 = InttoBool(savedata.startedlevel4);
		beatlevel4boomerangmen = InttoBool(savedata.beatlevel4boomerangmen);
		beatlevel4snowmen = InttoBool(savedata.beatlevel4snowmen);
		level4setupcampsite = InttoBool(savedata.level4setupcampsite);
		level4andarclimb = InttoBool(savedata.level4andarclimb);
		level4snowmenstart = InttoBool(savedata.level4snowmenstart);
		level4campsite = savedata.level4campsite;
		level4tracks = InttoBool(savedata.level4tracks);
		beatlevel4giantflying = InttoBool(savedata.beatlevel4giantflying);
		startedgiantflying = InttoBool(savedata.startedgiantflying);
		starteddeepsnow = InttoBool(savedata.starteddeepsnow);
		startedlevel5 = InttoBool(savedata.startedlevel5);
		level5campsite = savedata.level5campsite;
		level5setupcampsite = InttoBool(savedata.level5setupcampsite);
		level5beatmoonlizard = InttoBool(savedata.level5beatmoonlizard);
		level5beatfirstlizardmen = InttoBool(savedata.level5beatfirstlizardmen);
		level5beatspider = InttoBool(savedata.level5beatspider);
		gotflintstones = InttoBool(savedata.gotflintstones);
		firstdark = InttoBool(savedata.firstdark);
		firstplant = InttoBool(savedata.firstplant);
		level5gotskin = InttoBool(savedata.level5gotskin);
		gotlizardarmor = InttoBool(savedata.gotlizardarmor);
		startedlevel6 = InttoBool(savedata.startedlevel6);
		level6mist = InttoBool(savedata.level6mist);
		beatlevel6misthidden = InttoBool(savedata.beatlevel6misthidden);
		level6campsite = savedata.level6campsite;
		level6beatvanishing = InttoBool(savedata.level6beatvanishing);
		level6setupcamp = InttoBool(savedata.level6setupcamp);
		level6seedeathless = InttoBool(savedata.level6seedeathless);
		beatlevel6deathless = InttoBool(savedata.beatlevel6deathless);
		level6startedlava = InttoBool(savedata.level6startedlava);
		gotbonearmor = InttoBool(savedata.gotbonearmor);
		healingplant = InttoBool(savedata.healingplant);
		numberries = savedata.numberries;
	}
	/// <summary>
	/// If the folder or the file is missing, nothing changes, and the statics keep whatever values
	/// they already had.
	/// </summary>
	void Load(){
		try {
			string rootPath = Path.Combine (Application.persistentDataPath, "TurokSave");
			if (Directory.Exists (rootPath)) {
				// The search pattern is the exact file name, so at most one path comes back, and
				// only the main file is read, never the copy.
				string[] filepaths = Directory.GetFiles (rootPath, "TurokSaveData.dat");
				if (filepaths.Length > 0) {
					NoLoadGame = false;
					BinaryFormatter bf = new BinaryFormatter ();
					bf.Binder = new SaveDataBinder ();
					using (FileStream file = File.Open (filepaths [0], FileMode.Open)) {
						savedata = (SaveData)bf.Deserialize (file);
					}
					Getdatafromload ();
				}
			}
		} catch {
			// Any failure while reading, such as a damaged file or a type the binder rejects,
			// resets all progress to new-game values. The save file is left as it is until the next
			// save point.
			NewGame ();
		}
	}

	// only the SaveData type may come out of a save file
	sealed class SaveDataBinder : SerializationBinder {
		/// <summary>
		/// Only the type's full name is checked; the assembly name is ignored. Any other type name
		/// throws, and the exception ends up in Load's catch.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName){
			if (typeName != typeof(SaveData).FullName) {
				throw new SerializationException ("Unexpected type in save file: " + typeName);
			}
			return typeof(SaveData);
		}
	}
	
	/// <summary>
	/// Maps 0 to 12 to Steam achievement API names; any other number does nothing. Nothing happens
	/// at all unless the Steam API is initialized.
	/// </summary>
	public static void Achievement(int achievementnum){
		if (!nosteam && SteamManager.Initialized) {
			string s;
			if (achievementnum == 0) {
				s = "ACHIEV_FOREST";
			} else if (achievementnum == 1) {
				s = "ACHIEV_WATER";
			} else if (achievementnum == 2) {
				s = "ACHIEV_JUNGLE";
			} else if (achievementnum == 3) {
				s = "ACHIEV_CAVE";
			} else if (achievementnum == 4) {
				s = "ACHIEV_SNOW";
			} else if (achievementnum == 5) {
				s = "ACHIEV_GAME";
			} else if (achievementnum == 6) {
				s = "ACHIEV_HARD";
			} else if (achievementnum == 7) {
				s = "ACHIEV_BEAR";
			} else if (achievementnum == 8) {
				s = "ACHIEV_LIZARD";
			} else if (achievementnum == 9) {
				s = "ACHIEV_BONE";
			} else if (achievementnum == 10) {
				s = "ACHIEV_POISON";
			} else if (achievementnum == 11) {
				s = "ACHIEV_HEAL";
			} else if (achievementnum == 12) {
				s = "ACHIEV_FLINT";
			} else {
				s = "NULL";
			}
			if (s != "NULL") {
				bool b = false;
				b = SteamUserStats.SetAchievement(s);
				Debug.Log("checking: " + s);
				if (b) {
					Debug.Log ("gotachievement");
				} else {
					Debug.Log ("achievenowork");
				}
				// StoreStats is called after every SetAchievement, even when it returns false, so
				// each unlock is committed right away.
				SteamUserStats.StoreStats();
			}
		}
	}
	/// <summary>
	/// Only logs the game id, result code and user id from the callback. No state in this class is
	/// changed.
	/// </summary>
	private void OnUserStatsReceived(UserStatsReceived_t pCallback)
	{
		Debug.Log("[" + 1101 + " - UserStatsReceived] - " + pCallback.m_nGameID + " -- " + pCallback.m_eResult + " -- " + pCallback.m_steamIDUser);
	}

}
