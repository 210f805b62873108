/*
 * Runs the in-game pause menu. The start button toggles Global.gamepaused and Global.inpause and
 * shows or hides the screen. While paused, edge-detected input moves through four options: resume,
 * settings, main menu and controls. Settings mode adjusts four 0-10 globals (music, effects,
 * rumble, shake) and redraws their bars. Each press is a current flag compared with its last*
 * copy, which is stored at the end of every paused step. PopUP sets all last* copies to true so a
 * button held while opening is not read as a press, and Close saves through Global.SavePoint.
 */
using UnityEngine;

public class PauseScreen : MonoBehaviour {

	/// <summary>
	/// Zero-based device index; Jstring builds input names as "p" plus this value plus one.
	/// </summary>
	int controldevice;

	public GameObject screen;
	public HUDIMAGE pauseop;
	public HUDIMAGE[] volumebars;
	public GameObject[] settings;

	int select;
	/// <summary>
	/// Starting true means a button already held is not read as a fresh press.
	/// </summary>
	bool lastpdown = true;
	bool pdown;
	bool lastpup = true;
	bool pup;
	bool lastpright = true;
	bool pright;
	bool lastpleft = true;
	bool pleft;
	bool lastpenter = true;
	bool penter;
	bool lastpback = true;
	bool pback;
	/// <summary>
	/// Start-button state from the previous step, so holding start toggles the pause only once.
	/// </summary>
	bool ppause;

	Turok turok;
	CameraControl cam;

	/// <summary>
	/// In settings mode, rows 1-4; RefreshSettings shows settings[settingselect] and hides the
	/// others.
	/// </summary>
	int settingselect = -1;
	bool insettings = false;

	public CampMenu campmenu;

	public GameObject gamepadcontrols;
	public GameObject keyboardcontrols;
	public GameObject tips;
	/// <summary>
	/// Blink timer: RefreshOp shows the highlighted frame once this is above 10. In settings it
	/// cycles 0-20, refreshing at 11 and on wrap.
	/// </summary>
	int flashcount = 0;

	Global g;

	//SOUND
	AudioSource source;
	public AudioClip[] sounds;
	Vector2 tempv;

	void Start () {
		source = GetComponent<AudioSource> ();

		g = FindObjectOfType<Global> ();
		if (screen.gameObject.activeSelf)
			screen.gameObject.SetActive (false);
		turok = FindObjectOfType<Turok> ();
		cam = FindObjectOfType<CameraControl> ();

		Global.inpause = false;

	}

	void GetInput() {
		float hor = Input.GetAxis(Jstring("lsh"));
		float ver = Input.GetAxis(Jstring("lsv"));


		// D-pad buttons override the stick when any is held. Up subtracts from y, so positive y
		// means down, matching the stick test below.
		tempv.x = 0; tempv.y = 0;
		if (Input.GetButton (Jstring ("pu")))
			tempv.y -= 1;
		if (Input.GetButton (Jstring ("pd")))
			tempv.y += 1;
		if (Input.GetButton (Jstring ("pr")))
			tempv.x += 1;
		if (Input.GetButton (Jstring ("pl")))
			tempv.x -= 1;
		if (tempv.x != 0 || tempv.y != 0) {
			hor = tempv.x;
			ver = tempv.y;
		}

		if (Mathf.Abs (hor) < 0.2f && Mathf.Abs (ver) < 0.2f) {
			hor = 0;
			ver = 0;
		}

		// Each direction becomes a boolean with a 0.2 dead zone on the stick.
		if (Input.GetAxis (Jstring ("lsv")) > 0.2f || tempv.y > 0)
			pdown = true;
		else
			pdown = false;

		if (Input.GetAxis (Jstring ("lsv")) < -0.2f || tempv.y < 0)
			pup = true;
		else 
			pup = false;

		if (Input.GetAxis (Jstring ("lsh")) < -0.2f || tempv.x < 0)
			pleft = true;
		else
			pleft = false;

		if (Input.GetAxis (Jstring ("lsh")) > 0.2f || tempv.x > 0)
			pright = true;
		else
			pright = false;

		// Any of jump, interact or normal confirms; roll goes back.
		if (Input.GetButton (Jstring ("jump")) || Input.GetButton (Jstring ("interact")) || Input.GetButton (Jstring ("normal")))
			penter = true;
		else 
			penter = false;

		if (Input.GetButton (Jstring ("roll")))
			pback = true;
		else
			pback = false;

	}

	void FixedUpdate () {
		// Escape held with start marks keyboard use, which ShowControls reads to choose which
		// controls image to show.
		if (Input.GetButton ("p1start")) {
			if (Input.GetKey (KeyCode.Escape))
				Global.gamepad = false;
			else
				Global.gamepad = true;
			
			// Toggles only on the press edge and not while the camp menu is open; in versus mode
			// closing leaves Global.gamepaused set.
			if (!ppause && !campmenu.inmenu) {
				if (Global.gamepaused && Global.inpause) {
						
					if (!Global.inversus)
						Global.gamepaused = false;
					Close ();
					Global.inpause = false;
					Global.PlaySound(source, sounds[1], 1.0F);
				} else {
					Global.gamepaused = true;
					PopUP ();
					Global.inpause = true;
					Global.PlaySound(source, sounds[0], 1.0F);
				}

			}
			ppause = true;
		} else
			ppause = false;

		if (Global.inpause) {
			GetInput ();
			//PAUSE SCREEN control
			if (insettings) {
				flashcount++;
				if (flashcount == 11) {
					RefreshOp ();
				} else if (flashcount > 20) {
					flashcount = 0;
					RefreshOp ();
				}
					

				// Rows wrap: up from 1 goes to 4, and down from 4 goes to 1.
				if (pup && ! lastpup) {
					settingselect--;
					if (settingselect < 1)
						settingselect = 4;
					RefreshSettings ();
					Global.PlaySound(source, sounds[2], 1.0F);
				} else if (pdown && !lastpdown) {
					settingselect++;
					if (settingselect > 4)
						settingselect = 1;
					RefreshSettings ();
					Global.PlaySound(source, sounds[2], 1.0F);
				} else if (pright && !lastpright) {
					// Right raises the selected value up to 10. Music refreshes the volume, and
					// rumble and shake play a sample rumble or camera shake.
					if (settingselect == 1) {
						if (Global.bgmsetting < 10) {
							Global.bgmsetting++;
							g.RefreshVolume ();
						}
					} else if (settingselect == 2) {
						if (Global.sfxsetting < 10)
							Global.sfxsetting++;
					} else if (settingselect == 3) {
						
						if (Global.rumblesetting < 10) {
							Global.rumblesetting++;
							Global.Rumble (0.9F, 17);
						}
					} else if (settingselect == 4) {
						
						if (Global.shakesetting < 10) {
							Global.shakesetting++;
							cam.Shake (15);
						}
					}

					RefreshSettings ();
				} else if (pleft && !lastpleft) {
					if (settingselect == 1) {
						if (Global.bgmsetting > 0) {
							Global.bgmsetting--;
							g.RefreshVolume ();
						}

					} else if (settingselect == 2) {
						if (Global.sfxsetting > 0)
							Global.sfxsetting--;
					} else if (settingselect == 3) {
						
						if (Global.rumblesetting > 0) {
							Global.rumblesetting--;
							Global.Rumble (0.9F, 17);
						}
					} else if (settingselect == 4) {
						if (Global.shakesetting > 0) {
							Global.shakesetting--;
							cam.Shake (15);
						}
					}
					RefreshSettings ();
				} else if (pback && !lastpback) {
					insettings = false;
					settingselect = 0;
					RefreshSettings ();
					flashcount = 0;
					RefreshOp ();
				}
			} else {
				// Outside settings the blink is held at 0, so the option shows its plain frame.
				flashcount = 0;
				if (pdown && !lastpdown) {
					select++;
					flashcount = 0;
					Global.PlaySound(source, sounds[2], 1.0F);
					if (select > 3)
						select = 0;
					RefreshOp ();
					// Highlighting row 1 previews the settings bars, and row 3 shows the controls.
					if (select == 1) {
						RefreshSettings ();
					} else
						HideSettings ();
					if (select == 3)
						ShowControls ();
					else
						HideControls ();
				} else if (pup && !lastpup) {
					select--;
					flashcount = 0;
					Global.PlaySound(source, sounds[2], 1.0F);
					if (select < 0)
						select = 3;
					RefreshOp ();
					if (select == 1)
						RefreshSettings ();
					else
						HideSettings ();
					if (select == 3)
						ShowControls ();
					else
						HideControls ();
				}
				// Confirm or right activates the option: 0 resumes and clears the Turok's input, 1
				// enters settings at row 1, 2 sets Global.gotomainmenu, and 3 has no action.
				if ((penter && !lastpenter) || (pright && !lastpright)) {
					if (select == 0) {
						if (!Global.inversus)
							Global.gamepaused = false;
						Close ();
						Global.inpause = false;

						turok.NoInput ();
					} else if (select == 1) {
						insettings = true;
						settingselect = 1;
						flashcount = 0;
						RefreshOp ();
						RefreshSettings ();
					} else if (select == 2) {
						Global.gotomainmenu = true;
					}
				} else if (pback && !lastpback) {
					if (!Global.inversus)
						Global.gamepaused = false;
					Close ();
					turok.NoInput ();
					Global.inpause = false;
				}
			}
			//PAUSE SCREEN control
			lastpenter = penter;
			lastpback = pback;
			lastpup = pup;
			lastpdown = pdown;
			lastpright = pright;
			lastpleft = pleft;
		}
	}

	void ShowControls() {
		if (Global.gamepad) {
			
			if (!gamepadcontrols.gameObject.activeSelf)
				gamepadcontrols.gameObject.SetActive (true);
			if (keyboardcontrols.gameObject.activeSelf)
				keyboardcontrols.gameObject.SetActive (false);
		} else {
			if (!keyboardcontrols.gameObject.activeSelf)
				keyboardcontrols.gameObject.SetActive (true);
			if (gamepadcontrols.gameObject.activeSelf)
				gamepadcontrols.gameObject.SetActive (false);
		}
		if (!tips.gameObject.activeSelf)
			tips.gameObject.SetActive (true);
	}

	void HideControls() {
		if (gamepadcontrols.gameObject.activeSelf)
			gamepadcontrols.gameObject.SetActive (false);
		if (keyboardcontrols.gameObject.activeSelf)
			keyboardcontrols.gameObject.SetActive (false);
		if (tips.gameObject.activeSelf)
			tips.gameObject.SetActive (false);
	}

	/// <summary>
	/// Frames are 1-based: option select uses frame select+1, and its highlighted variant is 4
	/// later, so settings (select 1) shows frame 2 or 6.
	/// </summary>
	void RefreshOp() {
		if (flashcount > 10)
			pauseop.SetFrame (select+1+4);
		else
			pauseop.SetFrame (select+1);
	}
	void HideSettings() {
		for (int i = 0; i < settings.Length; i++) {
			if (settings [i].gameObject.activeSelf)
				settings [i].gameObject.SetActive (false);
		}
		for (int i = 0; i < volumebars.Length; i++) {
			if (volumebars [i].gameObject.activeSelf)
				volumebars [i].gameObject.SetActive (false);
		}
	}
	/// <summary>
	/// Indexes volumebars 0-3, so at least four are required; a setting of 0-10 maps to frames
	/// 1-11.
	/// </summary>
	void RefreshSettings() {
		//Only active options
		for (int i = 0; i < settings.Length; i++) {
			if (settingselect == i) {
				if (!settings [i].activeSelf)
					settings [i].gameObject.SetActive (true);
			} else {
				if (settings [i].activeSelf)
					settings [i].gameObject.SetActive (false);
			}
		}

		//Volume
		for (int i = 0; i < volumebars.Length; i++) {
			if (!volumebars[i].gameObject.activeSelf)
				volumebars [i].gameObject.SetActive (true);
		}
		volumebars [0].SetFrame (Global.bgmsetting + 1);
		volumebars [1].SetFrame (Global.sfxsetting + 1);
		volumebars [2].SetFrame (Global.rumblesetting + 1);
		volumebars [3].SetFrame (Global.shakesetting + 1);
	}

	/// <summary>
	/// Saving happens on every close, whether through resume, back or the start button.
	/// </summary>
	void Close() {
		screen.gameObject.SetActive (false);
		insettings = false;

		Global.SavePoint ();
		
	}
	/// <summary>
	/// Every opening starts on option 0 with settings and controls hidden.
	/// </summary>
	void PopUP() {
		screen.gameObject.SetActive (true);
		insettings = false;
		select = 0;
		settingselect = 0;

		RefreshOp ();
		HideSettings ();
		HideControls ();

		lastpdown = true;
		lastpup = true;
		lastpright = true;
		lastpleft = true;
		lastpenter = true;
		lastpback = true;
	}

	/// <summary>
	/// Device 0 with "jump" gives "p1jump".
	/// </summary>
	string Jstring(string type) {
		return "p" + (controldevice + 1) + type;
	}

}
