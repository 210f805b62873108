/*
 * Runs the camp rest menu. A two-entry top menu leads either to a grid map of unlocked camps or to
 * a row of owned armors, and FixedUpdate drives it from button presses that count only on the step
 * they start. PopUp rebuilds the menu from Global progress flags each time it opens, and the
 * Refresh and Remove methods show or hide the HUD images for the current select, mapselect and
 * armorselect. A confirm or cancel sets done, which starts a gamestate sequence: it asks Turok to
 * fade out, waits for the HUD darkness, then writes the chosen level and armor to Global. Rising
 * jump presses also set checkenter, which trigger objects read to open the menu.
 */
using UnityEngine;

public class CampMenu : MonoBehaviour
{
	Turok turok;
	/// <summary>
	/// Set to true by a camp trigger when the player opens a camp. While it is true and no exit has
	/// started, FixedUpdate reads input and drives the menu.
	/// </summary>
	public bool inmenu;




	bool pinteract;
	/// <summary>
	/// Each last* flag holds the previous step's button state, so only a change from false to true
	/// counts as a press. Starting at true means a button already held when reading begins is not
	/// taken as a new press.
	/// </summary>
	bool lastpinteract = true;
	int controldevice;

	bool lastpjump = true;
	bool pjump;
	bool pdodge;
	bool lastpdodge = true;
	public CampText camptextprefab;

	/// <summary>
	/// select is the top menu entry: 0 is the map and 1 is armor. mapselect indexes targets and
	/// camps, and armorselect indexes havearmor and armors; -1 means nothing is highlighted.
	/// </summary>
	int select;
	int mapselect;
	int armorselect;

	/// <summary>
	/// Exit sequence state. It stays at 'wait' until done is set, then moves through 'leave',
	/// 'waitfordark' and 'done'; only the middle two states have a case in the switch.
	/// </summary>
	string gamestate = "wait";
	/// <summary>
	/// True while the map or armor submenu is open; inmap or inarmor says which one.
	/// </summary>
	bool secondmenu;


	bool inmap;
	bool inarmor;

	bool pdown;
	bool lastpdown = true;
	bool pup;
	bool lastpup = true;
	bool pright;
	bool lastpright = true;
	bool pleft;
	bool lastpleft = true;
	/// <summary>
	/// done marks a confirmed choice or a cancel. startleave then stops menu input, so the exit
	/// sequence starts only once.
	/// </summary>
	bool done;
	bool startleave;

	int newlevelnum;
	int newarmornum;

	int count;


	HUD hud;
	public GameObject background;

	/// <summary>
	/// Four flags, one per armor slot, filled by CheckArmor; slot 0 is always owned.
	/// </summary>
	bool[] havearmor;

	public HUDIMAGE[] targets;

	public HUDIMAGE menuop;
	public GameObject[] maps;
	public HUDIMAGE[] armors;

	public AudioClip[] sounds;
	AudioSource source;
	int targetcount;
	public GameObject[] camps;

	/// <summary>
	/// Local scales for the highlighted armor icon and for the other icons, set in Start.
	/// </summary>
	Vector2 bigarmor;
	Vector2 smallarmor;

	/// <summary>
	/// Number of unlocked camp entries on the map (1 to 12), set by CheckCamps. A grid move to
	/// entry k needs numcamps to be at least k+1.
	/// </summary>
	int numcamps = 1;


	void Start()
    {
		bigarmor.x = .5f;
		bigarmor.y = .5f;

		smallarmor.x = .46f;
		smallarmor.y = .46f;

		source = GetComponent<AudioSource>();


		CheckCamps();
		// Allocated before CheckArmor runs, because CheckArmor writes into it.
		havearmor = new bool[4];
		CheckArmor();
		turok = FindObjectOfType<Turok>();
		hud = FindObjectOfType<HUD>();

	}



	/// <summary>
	/// Frame (1 or 2) shared by the blinking map targets; UpdateTargets flips it.
	/// </summary>
	float targetframe = 1;
	/// <summary>
	/// Turns stick axes and the four direction buttons into held flags for each direction, plus
	/// jump and dodge. A direction counts as held when its stick axis passes 0.2 or its button is
	/// down. pdown means a positive lsv value, so the 'pu' button pushes y negative.
	/// </summary>
	void GetInput()
    {
			float horizontal = Input.GetAxis(Jstring("lsh"));
			float vertical = Input.GetAxis(Jstring("lsv"));
		Vector2 secondvec;
		secondvec = new Vector2();
		if (Input.GetButton(Jstring("pu")))
		{
			secondvec.y--;

		}
		if (Input.GetButton(Jstring("pd")))
		{
			secondvec.y++;
		}
		if (Input.GetButton(Jstring("pr")))
		{
			secondvec.x++;
		}
		if (Input.GetButton(Jstring("pl")))
		{
			secondvec.x--;
		}
		if (secondvec.x != 0 || secondvec.y != 0)
		{
			horizontal = secondvec.x;
			vertical = secondvec.y;
		}
		if (Mathf.Abs(horizontal) < .2 && Mathf.Abs(vertical) < .2)
		{
			horizontal = 0;
			vertical = 0;
		}

		// Each flag reads the raw axis again against the 0.2 threshold, or checks the button
		// vector. For example, lsv 0.5 or the 'pd' button sets pdown.
		if (Input.GetAxis(Jstring("lsv")) > .2 || secondvec.y > 0)
		{
			pdown = true;
		}
		else
		{
			pdown = false;
		}
		if (Input.GetAxis(Jstring("lsv")) < -.2 || secondvec.y < 0)
		{
			pup = true;
		}
		else
		{
			pup = false;
		}
		if (Input.GetAxis(Jstring("lsh")) < -.2 || secondvec.x < 0)
		{
			pleft = true;
		}
		else
		{
			pleft = false;
		}
		if (Input.GetAxis(Jstring("lsh")) > .2 || secondvec.x > 0)
		{
			pright = true;
		}
		else
		{
			pright = false;
		}
		if (Input.GetButton(Jstring("jump")))
		{
			pjump = true;
		}
		else
		{
			pjump = false;
		}
		if (Input.GetButton(Jstring("roll")))
		{
			pdodge = true;
		}
		else
		{
			pdodge = false;
		}
		
		
	}
	/// <summary>
	/// All menu logic runs once per physics step, in this order: read the flags, let the active
	/// level (top menu, map or armor) react to presses, store the last* flags, and only then turn
	/// done into the exit sequence.
	/// </summary>
	void FixedUpdate()
    {
		//Check for Interaction
		if (Input.GetButton(Jstring("jump")))
		{
			pinteract = true;
		}
		else
		{
			pinteract = false;
		}
		// checkenter is the rising edge of jump and keeps its previous value while the game is
		// paused. lastpinteract still follows the button, so unpausing with jump held produces no
		// edge.
		if (Global.gamepaused == false)
		{
			if (pinteract == true && lastpinteract == false)
			{
				checkenter = true;
			}
			else
			{
				checkenter = false;
			}
		}
		lastpinteract = pinteract;

		if (inmenu == true && startleave == false)
		{
			GetInput();

			if (secondmenu == true)
			{
				if (inmap == true)
				{
					UpdateTargets();


					// Each map entry lists its neighbours by hand, one per direction. A move
					// happens only if the target entry is unlocked, so at entry 3 pressing down
					// reaches 4 only when numcamps >= 5. From entries 0 and 1, left leaves the map
					// for the top menu.
					if (mapselect == 0)
					{
						if (pleft == true && lastpleft == false)
						{
							secondmenu = false;
							inmap = false;
							mapselect = -1;
							RefreshTargets();
						}
						else if (pup == true && lastpup == false)
						{
							if (numcamps >= 2)
							{
								mapselect = 1;
								RefreshTargets();
							}
						}
						else if (pright == true && lastpright == false)
						{
							if (numcamps >= 4)
							{
								mapselect = 3;
								RefreshTargets();
							}
						}
					}
					else if (mapselect == 1)
					{
						if (pleft == true && lastpleft == false)
						{
							secondmenu = false;
							inmap = false;
							mapselect = -1;
							RefreshTargets();
						}
						else if (pdown == true && lastpdown == false)
						{
							mapselect = 0;
							RefreshTargets();
						}
						else if (pright == true && lastpright == false)
						{
							if (numcamps >= 3)
							{
								mapselect = 2;
								RefreshTargets();
							}
						}
					}
					else if (mapselect == 2)
					{
						if (pleft == true && lastpleft == false)
						{

							mapselect = 1;
							RefreshTargets();
						}
						else if (pdown == true && lastpdown == false)
						{
							if (numcamps >= 4)
							{
								mapselect = 3;
								RefreshTargets();
							}
						}
					}
					else if (mapselect == 3)
					{
						if (pleft == true && lastpleft == false)
						{
							mapselect = 0;
							RefreshTargets();
						}
						else if (pup == true && lastpup == false)
						{
							mapselect = 2;
							RefreshTargets();
						}
						else if (pdown == true && lastpdown == false)
						{
							if (numcamps >= 5)
							{
								mapselect = 4;
								RefreshTargets();
							}
						}
						else if (pright == true && lastpright == false)
						{
							if (numcamps >= 9)
							{
								mapselect = 8;
								RefreshTargets();
							}
						}
					}
					else if (mapselect == 4)
					{
						if (pup == true && lastpup == false)
						{
							mapselect = 3;
							RefreshTargets();
						}
						else if (pdown == true && lastpdown == false)
						{
							if (numcamps >= 6)
							{
								mapselect = 5;
								RefreshTargets();
							}
						}
						else if (pright == true && lastpright == false)
						{
							if (numcamps >= 8)
							{
								mapselect = 7;
								RefreshTargets();
							}
						}
					}
					else if (mapselect == 5)
					{
						if (pup == true && lastpup == false)
						{
							mapselect = 4;
							RefreshTargets();
						}
						else if (pright == true && lastpright == false)
						{
							if (numcamps >= 7)
							{
								mapselect = 6;
								RefreshTargets();
							}
						}
					}
					else if (mapselect == 6)
					{
						if (pleft == true && lastpleft == false)
						{
							mapselect = 5;
							RefreshTargets();
						}
						else if (pup == true && lastpup == false)
						{
							if (numcamps >= 8)
							{
								mapselect = 7;
								RefreshTargets();
							}
						}
					}
					else if (mapselect == 7)
					{

						if (pleft == true && lastpleft == false)
						{
							mapselect = 4;
							RefreshTargets();
						}
						else if (pdown == true && lastpdown == false)
						{
							mapselect = 6;
							RefreshTargets();
						}
						else if (pup == true && lastpup == false)
						{
							if (numcamps >= 9)
							{
								mapselect = 8;
								RefreshTargets();
							}
						}
						else if (pright == true && lastpright == false)
						{
							if (numcamps >= 11)
							{
								mapselect = 10;
								RefreshTargets();
							}
						}
					}

					else if (mapselect == 8)
					{
						if (pleft == true && lastpleft == false)
						{
							mapselect = 3;
							RefreshTargets();
						}
						else if (pdown == true && lastpdown == false)
						{
							mapselect = 7;
							RefreshTargets();
						}
						else if (pright == true && lastpright == false)
						{
							if (numcamps >= 10)
							{
								mapselect = 9;
								RefreshTargets();
							}
						}
					}
					else if (mapselect == 9)
					{
						if (pleft == true && lastpleft == false)
						{
							mapselect = 8;
							RefreshTargets();
						}

						else if (pdown == true && lastpdown == false)
						{
							if (numcamps >= 11)
							{
								mapselect = 10;
								RefreshTargets();
							}
						}
					}
					else if (mapselect == 10)
					{
						if (pleft == true && lastpleft == false)
						{
							mapselect = 7;
							RefreshTargets();
						}
						else if (pup == true && lastpup == false)
						{
							mapselect = 9;
							RefreshTargets();
						}
						else if (pright == true && lastpright == false)
						{
							if (numcamps >= 12)
							{
								mapselect = 11;
								RefreshTargets();
							}
						}
					}
					else if (mapselect == 11)
					{
						if (pleft == true && lastpleft == false)
						{
							mapselect = 10;
							RefreshTargets();
						}
					}
					// Checked again because a left press above may have just closed the map in
					// this step. A jump in that same step must not confirm.
					if (secondmenu == true)
					{



						if (pjump == true && lastpjump == false)
						{
							Global.PlaySound(source, sounds[1], 1);
							done = true;
							// Entries come in pairs per level, and the odd entry is that level's
							// second camp. mapselect 4 gives level 3, campsite 1; mapselect 5
							// gives level 3, campsite 2. Armor stays as it is.
							newlevelnum = 1+(mapselect / 2);
							newarmornum = Global.armornum;
							if (mapselect%2 == 1)
							{
								// Pair 6-7 leads to level 5 and pair 8-9 to level 4, matching the
								// unlock order in CheckCamps. For example, mapselect 7 gives 1+7/2
								// = 4, so level5campsite becomes 2 and newlevelnum becomes 5.
								if (newlevelnum == 1)
								{
									Global.level1campsite = 2;
								}
								else if (newlevelnum == 2)
								{
									Global.level2campsite = 2;
								}
								else if (newlevelnum == 3)
								{
									Global.level3campsite = 2;
								}
								else if (newlevelnum == 4)
								{
									Global.level5campsite = 2;
									newlevelnum = 5;
								}
								else if (newlevelnum == 5)
								{
									Global.level4campsite = 2;
									newlevelnum = 4;
								}
								else if (newlevelnum == 6)
								{
									Global.level6campsite = 2;
								}
							}
							else
							{
								if (newlevelnum == 1)
								{
									Global.level1campsite = 1;
								}
								else if (newlevelnum == 2)
								{
									Global.level2campsite = 1;
								}
								else if (newlevelnum == 3)
								{
									Global.level3campsite = 1;
								}
								else if (newlevelnum == 4)
								{
									Global.level5campsite = 1;
									newlevelnum = 5;
								}
								else if (newlevelnum == 5)
								{
									Global.level4campsite = 1;
									newlevelnum = 4;
								}
								else if (newlevelnum == 6)
								{
									Global.level6campsite = 1;
								}
							}


						}
						else if (pdodge == true && lastpdodge == false)
						{
							// Dodge backs out of the map to the top menu without leaving the camp.
							Global.PlaySound(source, sounds[0], 1);
							secondmenu = false;
							inmap = false;
							mapselect = -1;
							RefreshTargets();
						}
					}

				}
				else if (inarmor == true)
				{

					//0-3

					if (pright == true && lastpright == false)
					{
						// Moving right scans at most three slots ahead for the next owned armor;
						// setting i to 4 ends the loop. With armorselect 0 and havearmor
						// {T,F,T,F}, it skips slot 1 and lands on slot 2. If nothing owned lies
						// ahead, the selection stays put but the sound still plays.
						if (armorselect < 3)
						{
							Global.PlaySound(source, sounds[2], 1);

							int checknum = armorselect;
							for (int i= 0; i < 3; i++)
							{
								
								checknum ++;
								if (checknum > 3)
								{
									i = 4;
								}
								else if (havearmor[checknum] == true)
								{

									i = 4;
									armorselect = checknum;

								}
							}
							


							RefreshArmor();
						}

					}
					else if (pleft == true && lastpleft == false)
					{
						// The left scan always finds a slot, because slot 0 is always owned. Left
						// at slot 0 closes the armor submenu instead.
						if (armorselect > 0)
						{
							Global.PlaySound(source, sounds[2], 1);
							int checknum = armorselect;
							for (int i = 0; i < 3; i++)
							{

								checknum--;
								if (checknum < 0)
								{
									i = 4;
								}
								else if (havearmor[checknum] == true)
								{

									i = 4;
									armorselect = checknum;

								}
							}
							
							RefreshArmor();
						}
						else
						{

							
							Global.PlaySound(source, sounds[0], 1);
							secondmenu = false;
							inarmor = false;
							armorselect = -1;


							RefreshArmor();
						}

					}



					// Checked again because a left press at slot 0 may have just closed the
					// submenu in this step.
					if (secondmenu == true)
					{
						if (pjump == true && lastpjump == false)
						{
							done = true;
							Global.PlaySound(source, sounds[1], 1);
							// Choosing an armor keeps the current level and changes only the
							// armor.
							newlevelnum = Global.levelnum;
							newarmornum = armorselect;
						}
						else if (pdodge == true && lastpdodge == false)
						{
							Global.PlaySound(source, sounds[0], 1);
							secondmenu = false;
							inarmor = false;
							armorselect = -1;


							RefreshArmor();
						}
					}
				}
			}
			else
			{
				// In the top menu, down moves to armor (hiding the map and showing the armor
				// icons) and up returns to the map. select stays between 0 and 1.
				if (pdown == true && lastpdown == false)
				{
					if (select < 1)
					{
						select++;
						Global.PlaySound(source, sounds[2], 1);
						RefreshMenu();
						RemoveMap();
						RefreshArmor();
					}

				}
				else if (pup == true && lastpup == false)
				{
					if (select > 0)
					{
						select--;
						Global.PlaySound(source, sounds[2], 1);
						RefreshMap();
						RemoveArmor();
						RefreshMenu();
					}

				}
				// Jump or right opens the highlighted submenu at its first entry: map entry 0, or
				// armor slot 0, which is always owned.
				if ((pjump == true && lastpjump == false) || (pright == true && lastpright == false))
				{
					if (select == 0)
					{
						Global.PlaySound(source, sounds[1], 1);
						secondmenu = true;
						inmap = true;
						mapselect = 0;
						RefreshTargets();

					}
					else if (select == 1)
					{
						Global.PlaySound(source, sounds[1], 1);
						secondmenu = true;
						inarmor = true;
						armorselect = 0;
						RefreshArmor();

					}
				}
				else if(pdodge == true && lastpdodge == false)
				{
					
					
					// Dodge at the top level leaves with the current level and armor, so the same
					// fade-out runs with nothing changed.
					Global.PlaySound(source, sounds[0], 1);
					newlevelnum = Global.levelnum;
					done = true;
					newarmornum = Global.armornum;

				}
			}





			// Stored after all branches so every check in this step compares against the previous
			// step.
			lastpdodge = pdodge;
			lastpjump = pjump;
			lastpup = pup;
			lastpdown = pdown;
			lastpright = pright;
			lastpleft = pleft;

			if (done == true && startleave == false)
			{
				startleave = true;
				gamestate = "leave";
			}
		} // END OF MAIN MENU

		// Runs every step, outside the inmenu check, so the exit sequence keeps advancing on its
		// own.
		switch (gamestate)
		{
			case "leave":

				// Asks Turok to fade out once; the following steps wait for the fade.
				gamestate = "waitfordark";
				Global.camprest = true;
				turok.godark = true;

				break;

			case "waitfordark":

				// Moves on when the HUD darkness reaches 0.99 or after more than 100 steps,
				// whichever comes first, so the level change cannot hang on the fade.
				count++;
				if (hud.darkalpha >= .99f || count > 100)
				{
					// The chosen level and armor are written to Global only once the screen is
					// dark.
					Global.gotolevel = newlevelnum;
					Global.armornum = newarmornum;
					gamestate = "done";
				}

				break;
		}
	}

	/// <summary>
	/// Slot 0 is always available; slots 1 to 3 copy Global progress flags.
	/// </summary>
	void CheckArmor()
	{
		havearmor[0] = true;
		if (Global.beatlevel1bear == true)
		{
			havearmor[1] = true;
		}
		else
		{
			havearmor[1] = false;
		}
		if (Global.gotlizardarmor == true)
		{
			havearmor[2] = true;
		}
		else
		{
			havearmor[2] = false;
		}
		if (Global.gotbonearmor == true)
		{
			havearmor[3] = true;
		}
		else
		{
			havearmor[3] = false;
		}

	}
	/// <summary>
	/// Sets numcamps from the furthest level started, checked in the order 6, 4, 5, 3, 2, then
	/// level 1's flag. Each level adds two entries, and the second counts only once its extra camp
	/// is set up. For example, startedlevel4 true with level4setupcampsite false gives 9.
	/// </summary>
	void CheckCamps()
	{
		if (Global.startedlevel6 == true)
		{
			if (Global.level6setupcamp == true)
			{
				numcamps = 12;
			}
			else
			{
				numcamps = 11;
			}
		}
		else if (Global.startedlevel4 == true)
		{
			if (Global.level4setupcampsite == true)
			{
				numcamps = 10;
			}
			else
			{
				numcamps = 9;
			}
		}
		else if (Global.startedlevel5 == true)
		{
			if (Global.level5setupcampsite == true)
			{
				numcamps = 8;
			}
			else
			{
				numcamps = 7;
			}
		}
		else if (Global.startedlevel3 == true)
		{
			if (Global.level3setupcampsite == true)
			{
				numcamps = 6;
			}
			else
			{
				numcamps = 5;
			}
		}
		else if (Global.startedlevel2 == true)
		{
			if (Global.level2setupcamp2 == true)
			{
				numcamps = 4;
			}
			else
			{
				numcamps = 3;
			}
		}
		else if (Global.level1setupcampsite == true)
		{
			numcamps = 2;
		}
		else
		{
			numcamps = 1;
		}
	}

	/// <summary>
	/// Rising-edge jump flag that CampTrigger reads to open the menu.
	/// </summary>
	public bool checkenter;
	void OnTriggerStay2D(Collider2D collision)
    {
		
    }

	void OpenMap()
    {
		
    }
	/// <summary>
	/// Called when a camp opens the menu. It re-reads the progress flags first so the Refresh calls
	/// see the current numcamps and havearmor. The top menu then starts on the map entry, with no
	/// map target or armor highlighted.
	/// </summary>
	public void PopUp()
    {
		CheckArmor();
		CheckCamps();
		background.gameObject.SetActive(true);
		secondmenu = false;

		select = 0;
		RefreshMenu();

		mapselect = -1;
		armorselect = -1;

		// RefreshArmor, with armorselect at -1, resets every owned icon to its small frame and
		// scale. RemoveArmor then hides them all, because the map entry is selected.
		RefreshArmor();
		RemoveArmor();
		RefreshMap();
		RefreshTargets();

	}
	void RefreshMenu()
    {
		// Frame 1 highlights the map entry and frame 2 the armor entry.
		menuop.SetFrame(select + 1);

	}
	/// <summary>
	/// Shows only the map image for the current unlock count; for example, numcamps 5 shows
	/// maps[4].
	/// </summary>
	void RefreshMap()
    {
		for (int i = 0; i < maps.Length; i++)
		{
			if (i == (numcamps-1))
			{
				if (maps[i].gameObject.activeSelf == false)
				{
					maps[i].gameObject.SetActive(true);
				}
			}
			else
			{
				if (maps[i].gameObject.activeSelf == true)
				{
					maps[i].gameObject.SetActive(false);
				}
			}
		}

	}
	void RemoveMap()
    {
		for (int i = 0; i < maps.Length; i++)
		{				
			if (maps[i].gameObject.activeSelf == true)
			{
				maps[i].gameObject.SetActive(false);
			}			
		}

	}
	/// <summary>
	/// Plays the move sound, then shows targets[i] and camps[i] only where i equals mapselect;
	/// mapselect -1 hides them all. camps needs at least as many entries as targets.
	/// </summary>
	void RefreshTargets()
    {
		Global.PlaySound(source, sounds[2], 1);
		for (int i = 0; i < targets.Length; i++)
		{
			if (i == mapselect)
			{
				if (targets[i].gameObject.activeSelf == false)
				{
					targets[i].gameObject.SetActive(true);
				}
				if (camps[i].gameObject.activeSelf == false)
				{
					camps[i].gameObject.SetActive(true);
				}

			}
			else
			{
				if (targets[i].gameObject.activeSelf == true)
				{
					targets[i].gameObject.SetActive(false);
				}
				if (camps[i].gameObject.activeSelf == true)
				{
					camps[i].gameObject.SetActive(false);
				}
			}
		}

	}
	/// <summary>
	/// Blinks the active target between frames 1 and 2. targetcount rises once per active target
	/// per step and flips the frame on every 11th rise, so a single active target changes frame
	/// every 11 steps.
	/// </summary>
	void UpdateTargets()
    {
		for (int i = 0; i < targets.Length; i++)
		{
			if (targets[i].gameObject.activeSelf == true)
			{

				targetcount ++;
				if (targetcount > 10)
				{
					targetcount = 0;
					targetframe++;
					if (targetframe > 2)
					{
						targetframe = 1;

					}
					targets[i].SetFrame((int)targetframe);
				}
			}
		
		}
	}

	/// <summary>
	/// Shows each owned armor and hides the rest. The highlighted slot uses the larger scale and a
	/// frame four above its normal one: slot 0 uses 7 instead of 3, slot 1 uses 5 instead of 1. The
	/// loop covers four slots, so armors needs at least four entries.
	/// </summary>
	void RefreshArmor()
    {
		for (int i = 0; i < 4; i++)
		{
			if (havearmor[i] == true)
			{
				if (armors[i].gameObject.activeSelf == false)
				{
					armors[i].gameObject.SetActive(true);
				}

				if (i == armorselect)
				{
					if (i == 0)
					{
						armors[i].SetFrame(7);
						armors[i].transform.localScale = bigarmor;
					}
					else if (i == 1)
					{
						armors[i].SetFrame(5);
						armors[i].transform.localScale = bigarmor;
					}
					else if (i == 2)
					{
						armors[i].SetFrame(6);
						armors[i].transform.localScale = bigarmor;
					}
					else if (i == 3)
					{
						armors[i].SetFrame(8);
						armors[i].transform.localScale = bigarmor;
					}
				}
				else
				{
					if (i == 0)
					{
						armors[i].SetFrame(3);
						armors[i].transform.localScale = smallarmor;
					}
					else if (i == 1)
					{
						armors[i].SetFrame(1);
						armors[i].transform.localScale = smallarmor;
					}
					else if (i == 2)
					{
						armors[i].SetFrame(2);
						armors[i].transform.localScale = smallarmor;
					}
					else if (i == 3)
					{
						armors[i].SetFrame(4);
						armors[i].transform.localScale = smallarmor;
					}
					

				}
			}
			else
			{
				if (armors[i].gameObject.activeSelf == true)
				{
					armors[i].gameObject.SetActive(false);
				}
			}

		}
	}
	void RemoveArmor()
    {
		
		for (int i = 0; i < armors.Length; i++)
		{
			

				if (armors[i].gameObject.activeSelf == true)
				{
					
					armors[i].gameObject.SetActive(false);
				}
			
		}
	}
	void Close()
    {
		background.gameObject.SetActive(false);
    }
	/// <summary>
	/// Builds the input name for this player; with controldevice 0, 'jump' becomes 'p1jump'.
	/// </summary>
	string Jstring(string type)
	{
		return "p" + (controldevice + 1) + type;
	}
}
