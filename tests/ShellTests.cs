/*
 * Boots the game's Global object in a host and checks the shell around play: the binary save file,
 * music parts and volume, rumble and sound scaling, Steam achievements, the title menu, level
 * select, credits and the pause screen. Tests set Global's static fields directly, step frames,
 * then read back statics, renderer colors, animator times, audio one-shots and gamepad motors.
 * Save tests share the SaveFile path under dataPath, and menu tests drive input with Host.Press or
 * with held buttons and axes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using XInputDotNetPure;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Jobs 2–9: save/load, music, rumble and sound, achievements, title menu, level select, credits, pause screen.</summary>
public class ShellTests : HostTest
{
	/// <summary>
	/// Path of the save file Global writes, under the host's dataPath.
	/// </summary>
	string SaveFile { get { return Path.Combine(dataPath, "TurokSave", "TurokSaveData.dat"); } }

	/// <summary>Boots and runs to logo tick 540, where Global loads the save.</summary>
	static Global BootAndLoad()
	{
		Global g = Host.Boot();
		Host.Until(() => Object.FindObjectOfType<MainMenu>() != null, "the title screen");
		return g;
	}

	// ---- job 2: save and load ---------------------------------------------------------------

	[Fact]
	public void SaveWrittenAtASavePointReadsBackEveryField()
	{
		// Each SaveData field is looked up by name on Global, so every one needs a static Global
		// field of that name; numeric fields get 20 + i, so no two share a value, and a bool is
		// judged against the SaveData field read as an int.
		FieldInfo[] fields = typeof(SaveData).GetFields();
		SaveData blank = new SaveData();
		Dictionary<string, object> saved = new Dictionary<string, object>();
		for (int i = 0; i < fields.Length; i++)
		{
			FieldInfo s = typeof(Global).GetField(fields[i].Name);
			// a value unlike the file's default, so a field left out of the save shows
			saved[s.Name] = s.FieldType == typeof(bool) ? (object)((int)fields[i].GetValue(blank) == 0) : 20 + i;
			s.SetValue(null, saved[s.Name]);
		}
		Host.Boot();
		// SavePoint plus one step must write the file and leave NoLoadGame and newsave false.
		Global.SavePoint();
		Engine.Step(1);
		Assert.True(File.Exists(SaveFile));
		Assert.False(Global.NoLoadGame || Global.newsave);

		Host.Reset(dataPath);
		foreach (string name in saved.Keys)
		{
			// unlike the saved value, so a field left out of the load shows
			FieldInfo s = typeof(Global).GetField(name);
			s.SetValue(null, s.FieldType == typeof(bool) ? (object)!(bool)saved[name] : -1);
		}
		// NoLoadGame is set before booting and must come back false, showing the file was read;
		// then every field is compared by name with what was saved.
		Global.NoLoadGame = true;
		BootAndLoad();
		Assert.False(Global.NoLoadGame);
		foreach (string name in saved.Keys) Assert.True(saved[name].Equals(typeof(Global).GetField(name).GetValue(null)), name);
	}

	[Fact]
	public void DamagedSaveResetsToANewGameAndIsNotSavedOver()
	{
		// Six bytes that do not form a save: loading falls back to a new game, with the level 1
		// flags false and gotolevel 1 even though levelnum was 4, and the step after leaves the
		// file byte for byte as it was.
		Directory.CreateDirectory(Path.GetDirectoryName(SaveFile));
		File.WriteAllBytes(SaveFile, new byte[] { 0, 1, 2, 3, 4, 5 });
		Global.levelnum = 4;
		BootAndLoad();
		Assert.False(Global.beatlevel1tutorial || Global.level1clearedclimb);
		Assert.Equal(1, Global.gotolevel);
		Engine.Step(1);
		Assert.Equal(new byte[] { 0, 1, 2, 3, 4, 5 }, File.ReadAllBytes(SaveFile));
	}

	/// <summary>
	/// A serializable type other than SaveData; its deserializing constructor sets built, so a load
	/// that constructs it shows, and it writes a levelnum entry of 6.
	/// </summary>
	[Serializable]
	public class Gadget : ISerializable
	{
		public static bool built;
		public Gadget() { }
		protected Gadget(SerializationInfo info, StreamingContext context) { built = true; }
		public void GetObjectData(SerializationInfo info, StreamingContext context) { info.AddValue("levelnum", 6); }
	}

	[Fact]
	public void BinderRefusesAnyTypeButSaveDataAndTheGameResets()
	{
		Gadget.built = false;
		Directory.CreateDirectory(Path.GetDirectoryName(SaveFile));
		// BinaryFormatter writes a well-formed file holding a Gadget; the load must not construct
		// it, must leave a new game and must not overwrite the file.
		using (FileStream f = File.Create(SaveFile)) new BinaryFormatter().Serialize(f, new Gadget());
		byte[] kept = File.ReadAllBytes(SaveFile);
		BootAndLoad();
		Assert.False(Gadget.built);
		Assert.False(Global.beatlevel1tutorial);
		Engine.Step(1);
		Assert.Equal(kept, File.ReadAllBytes(SaveFile));
	}

	// ---- job 3: music -----------------------------------------------------------------------

	/// <summary>Steps until count parts have started (or limit frames) and gives the index in song of each.</summary>
	static List<int> Parts(AudioSource src, AudioClip[] song, int count, int limit = 200)
	{
		// A part counts as started when the source is playing and its clip changed, its time went
		// backward as the same clip restarted, or it was not playing the step before; each start
		// adds the clip's index in song, or -1 if the clip is not in it.
		List<int> parts = new List<int>();
		AudioClip clip = src.clip;
		float time = src.isPlaying ? src.time : -1;
		for (int i = 0; i < limit && parts.Count < count; i++)
		{
			Engine.Step(1);
			if (src.isPlaying && (src.clip != clip || src.time < time || time < 0)) parts.Add(Array.IndexOf(song, src.clip));
			clip = src.clip;
			time = src.isPlaying ? src.time : -1;
		}
		return parts;
	}

	[Fact]
	public void SongPartsChainWhenAClipEndsAndEndsongPlaysTheEnding()
	{
		Global g = Host.Boot();
		AudioSource src = g.GetComponent<AudioSource>();
		foreach (AudioClip c in g.BM1) c.length = .1f;
		// Clips shortened to 0.1 end within a few steps; with songnum -2 the parts run 0, then 1
		// five times, 2 five times, then 3, without the source looping.
		Global.songnum = -2;
		Global.playsong = true;
		Assert.Equal(new[] { 0, 1, 1, 1, 1, 1, 2, 2, 2, 2, 2, 3 }, Parts(src, g.BM1, 12));
		Assert.False(src.loop);
		// endsong makes part 5 the only start within 30 steps.
		Global.endsong = true;
		Assert.Equal(new[] { 5 }, Parts(src, g.BM1, 2, 30));

		// A plain song started while a part song plays is not chained when it ends.
		Global.songnum = -2;
		Global.playsong = true;
		Engine.Step(2);
		g.songs[2].length = .1f;
		Global.songnum = 2;
		Global.playsong = true;
		Engine.Step(30);
		Assert.Same(g.songs[2], src.clip);
	}

	[Fact]
	public void SongstepAndSecondhalfsongSteerTheParts()
	{
		Global g = Host.Boot();
		AudioSource src = g.GetComponent<AudioSource>();
		// With songnum -5, BM4 repeats part 0 until songstep moves it to part 1, which then
		// repeats.
		foreach (AudioClip c in g.BM4.Concat(g.BM2)) c.length = .1f;
		Global.songnum = -5;
		Global.playsong = true;
		Assert.Equal(new[] { 0, 0, 0 }, Parts(src, g.BM4, 3));
		Global.songstep = true;
		Assert.Equal(new[] { 1, 1, 1 }, Parts(src, g.BM4, 3));

		// With songnum -3, BM2 plays 0 then 1; secondhalfsong makes the next start part 4, and
		// endsong plays part 7 and clears secondhalfsong.
		Global.songnum = -3;
		Global.playsong = true;
		Assert.Equal(new[] { 0, 1 }, Parts(src, g.BM2, 2));
		Global.secondhalfsong = true;
		Assert.Equal(4, Parts(src, g.BM2, 1).Single());
		Global.endsong = true;
		Assert.Equal(new[] { 7 }, Parts(src, g.BM2, 2, 30));
		Assert.False(Global.secondhalfsong);
	}

	[Fact]
	public void MusicVolumeFollowsBgmsetting()
	{
		Global g = Host.Boot();
		AudioSource src = g.GetComponent<AudioSource>();
		// bgmsetting 8 gives volume 0.4 for songs[2] and 0.16 for songs[3], and 0.1 after
		// bgmsetting drops to 2 and RefreshVolume; stopsong halts playback within a step.
		Global.bgmsetting = 8;
		Global.songnum = 2;
		Global.playsong = true;
		Engine.Step(1);
		Assert.Same(g.songs[2], src.clip);
		Assert.Equal(.4f, src.volume, 4);
		Global.songnum = 3;
		Global.playsong = true;
		Engine.Step(1);
		Assert.Equal(.16f, src.volume, 4);
		Global.bgmsetting = 2;
		g.RefreshVolume();
		Assert.Equal(.1f, src.volume, 4);
		Global.stopsong = true;
		Engine.Step(1);
		Assert.False(src.isPlaying);
	}

	// ---- job 4: rumble and sound ------------------------------------------------------------

	[Fact]
	public void RumbleIsScaledByRumblesettingAndStopsAfterItsLength()
	{
		Global g = Host.Boot();
		// rumblesetting 6 scales a 0.5 rumble to 0.5 × 6 / 10 = 0.3 on both motors; it holds
		// through step 9 and stops on step 10, its length.
		Global.rumblesetting = 6;
		Global.Rumble(.5f, 10);
		Engine.Step(1);
		Assert.Equal(.3f, GamePad.LeftMotor(PlayerIndex.One), 4);
		Assert.Equal(.3f, GamePad.RightMotor(PlayerIndex.One), 4);
		Engine.Step(8);
		Assert.Equal(.3f, GamePad.LeftMotor(PlayerIndex.One), 4);
		Engine.Step(1);
		Assert.Equal(0f, GamePad.LeftMotor(PlayerIndex.One));

		AudioSource src = g.GetComponent<AudioSource>();
		AudioClip clip = new AudioClip();
		// sfxsetting 3 scales a 0.5 sound to 0.5 × 3 / 10 = 0.15, passed as the one-shot volume.
		Global.sfxsetting = 3;
		Global.PlaySound(src, clip, .5f);
		Assert.Equal(clip, src.oneShots.Single().Key);
		Assert.Equal(.15f, src.oneShots.Single().Value, 4);
	}

	[Fact]
	public void ARunningRumbleGivesWayOnlyToOneAsStrong()
	{
		Host.Boot();
		// While a 0.8 rumble runs, a 0.4 one is ignored; a 0.9 one of length 5 takes over and ends
		// 5 steps later, and with rumblesetting 0 nothing reaches the motors.
		Global.Rumble(.8f, 20);
		Engine.Step(1);
		Global.Rumble(.4f, 50);
		Engine.Step(1);
		Assert.Equal(.8f, GamePad.LeftMotor(PlayerIndex.One), 4);
		Global.Rumble(.9f, 5);
		Engine.Step(5);
		Assert.Equal(0f, GamePad.LeftMotor(PlayerIndex.One));
		Global.rumblesetting = 0;
		Global.Rumble(1f, 5);
		Engine.Step(1);
		Assert.Equal(0f, GamePad.LeftMotor(PlayerIndex.One));
	}

	// ---- job 5: achievements ----------------------------------------------------------------

	[Fact]
	public void AchievementsZeroToTwelveSetTheirNamesAndOthersNothing()
	{
		// Indices outside 0 to 12 set nothing; 0 to 12 each set one name, in order, and each is
		// stored.
		Global.Achievement(-1);
		Global.Achievement(13);
		Assert.Empty(SteamClient.Achievements);
		for (int i = 0; i <= 12; i++) Global.Achievement(i);
		string[] names = { "FOREST", "WATER", "JUNGLE", "CAVE", "SNOW", "GAME", "HARD", "BEAR", "LIZARD", "BONE", "POISON", "HEAL", "FLINT" };
		Assert.Equal(names.Select(n => "ACHIEV_" + n), SteamClient.Achievements);
		Assert.Equal(SteamClient.Achievements, SteamClient.StoredAchievements);
	}

	[Fact]
	public void NoAchievementWithoutSteamAndStatsAnsweredAfterTheLogos()
	{
		// With Steam not running no achievement is set; booting with it running must log the
		// UserStatsReceived callback by the time the title screen appears.
		SteamManager.SetRunning(false);
		Global.Achievement(3);
		Assert.Empty(SteamClient.Achievements);
		SteamManager.SetRunning(true);
		BootAndLoad();
		Assert.Contains(Debug.lines, l => l.StartsWith("[1101 - UserStatsReceived] - 480"));
	}

	// ---- job 6: title menu ------------------------------------------------------------------

	static MainMenu Title()
	{
		// Loads the title scene additively and gives it two steps to start.
		SceneManager.LoadSceneAsync("TitleScreen", LoadSceneMode.Additive);
		Engine.Step(2);
		return Object.FindObjectOfType<MainMenu>();
	}

	/// <summary>The entry shown lit (frame 2, the blink's bright half), or -1.</summary>
	static int Lit(HUDIMAGE[] entries)
	{
		// For example, numframes 3 and normalizedTime 0.5 give 0.5 × 4 = 2, the lit frame;
		// inactive entries are skipped.
		for (int i = 0; i < entries.Length; i++)
		{
			Animator a = entries[i].GetComponent<Animator>();
			if (entries[i].gameObject.activeSelf && Math.Abs(a.normalizedTime * (entries[i].numframes + 1) - 2) < 1e-4) return i;
		}
		return -1;
	}

	[Fact]
	public void TitleMenuMovesAndStartsANewGameAtTheChosenDifficulty()
	{
		MainMenu m = Title();
		// Entry 0 starts hidden here; down lights entry 2 with a 0.5 one-shot, and two ups stop on
		// entry 1.
		Assert.False(m.maintext[0].gameObject.activeSelf);
		Host.Press("p1pd");
		Assert.Equal(2, Lit(m.maintext));
		Assert.Equal(.5f, m.GetComponent<AudioSource>().oneShots.Last().Value, 4);
		Host.Press("p1pu");
		Host.Press("p1pu");
		Assert.Equal(1, Lit(m.maintext));
		// Jump on entry 1 opens the difficulty page; the stick is held three steps and released
		// before two downs light entry 2, whose confirm starts a new game at difficultylevel 3
		// with gamepad left false.
		Host.Press("p1jump");
		Assert.True(m.difficulty.activeSelf && !m.main.activeSelf);
		Input.SetAxis("p1lsv", 1);
		Engine.Step(3);
		Input.SetAxis("p1lsv", 0);
		Engine.Step(1);
		Host.Press("p1pd");
		Host.Press("p1pd");
		Assert.Equal(2, Lit(m.difficultytext));
		Host.Press("p1jump");
		Assert.True(m.startnewgame);
		Assert.Equal(3, Global.difficultylevel);
		Assert.False(Global.gamepad);
	}

	[Fact]
	public void WithASaveContinueIsOfferedFirstAndHeldButtonsWaitForRelease()
	{
		// A save is available and a pad connected, but p1jump is already held when the menu opens:
		// for 20 steps nothing continues and up still leaves entry 0 lit, until the button is
		// released and pressed again, which continues and sets gamepad.
		Global.NoLoadGame = false;
		Global.gamepad = false;
		GamePad.SetConnected(PlayerIndex.One, true);
		Input.SetButton("p1jump", true);
		MainMenu m = Title();
		Engine.Step(20);
		Assert.False(m.continuegame);
		Assert.Equal(0, Lit(m.maintext));
		Host.Press("p1pu");
		Assert.Equal(0, Lit(m.maintext));
		Input.SetButton("p1jump", false);
		Engine.Step(1);
		Host.Press("p1jump");
		Assert.True(m.continuegame && !m.startnewgame);
		Assert.True(Global.gamepad);
	}

	[Fact]
	public void DifficultyAndLegalPagesCloseBackToTheMainMenu()
	{
		MainMenu m = Title();
		// Roll backs out of the difficulty page; two downs and jump open the legal page, which
		// another jump leaves open and Cancel closes; one more down and jump quits the
		// application.
		Host.Press("p1jump");
		Host.Press("p1roll");
		Assert.True(m.main.activeSelf && !m.difficulty.activeSelf);
		Host.Press("p1pd");
		Host.Press("p1pd");
		Host.Press("p1jump");
		Assert.True(m.legal.activeSelf && m.legalback.activeSelf && !m.main.activeSelf);
		Host.Press("p1jump");
		Assert.True(m.legal.activeSelf);
		Host.Press("Cancel");
		Assert.True(m.main.activeSelf && !m.legal.activeSelf && !m.legalback.activeSelf);
		Host.Press("p1pd");
		Host.Press("p1jump");
		Assert.True(Application.quitting);
	}

	[Fact]
	public void MouseHoverSelectsAndAClickConfirmsOnlyOverAnEntry()
	{
		MainMenu m = Title();
		// The pointer at (0, 0) hovers movers[2] and lights entry 2; a click at (0, 5), over no
		// entry, does not confirm, and the same click back over entry 2 opens the credits.
		Engine.mouseWorld = new Vector2(0, 0);
		Engine.Step(2);
		Assert.True(m.movers[2].over);
		Assert.Equal(2, Lit(m.maintext));
		Engine.mouseWorld = new Vector2(0, 5);
		Engine.Step(2);
		Input.SetMouseButton(0, true);
		Host.Press("p1jump");
		Assert.False(m.gotocredits);
		Engine.mouseWorld = new Vector2(0, 0);
		Engine.Step(2);
		Host.Press("p1jump");
		Assert.True(m.gotocredits);
	}

	// ---- job 7: level select ----------------------------------------------------------------

	[Fact]
	public void LevelSelectShowsTheTitleThenMovesWithinThreeAndChooses()
	{
		LevelSelect s = Host.Make<LevelSelect>("LevelSelect", 0, 0, l =>
		{
			l.title = Host.Thing("title");
			l.chapterselect = Host.Make<HUDIMAGE>("chapterselect");
		});
		s.chapterselect.GetComponent<SpriteRenderer>().color = Global.invisible;
		// The title stays white for 250 steps and is hidden two steps later with the chapter
		// select shown; jump held through it chooses nothing.
		Input.SetButton("p1jump", true);
		Engine.Step(250);
		Assert.Equal(Color.white, s.title.GetComponent<SpriteRenderer>().color);
		Engine.Step(2);
		Assert.Equal(Global.invisible, s.title.GetComponent<SpriteRenderer>().color);
		Assert.Equal(Color.white, s.chapterselect.GetComponent<SpriteRenderer>().color);
		Assert.False(s.done);
		Input.SetButton("p1jump", false);
		// A stick held right for five steps moves only one place, to 1; two rights stop at 2, and
		// a left returns to 1, which the chapter select animator shows at normalizedTime 1.
		Input.SetAxis("p1lsh", 1);
		Engine.Step(5);
		Assert.Equal(1, s.selected);
		Input.SetAxis("p1lsh", 0);
		Engine.Step(1);
		Host.Press("p1pr");
		Host.Press("p1pr");
		Assert.Equal(2, s.selected);
		Host.Press("p1pl");
		Assert.Equal(1, s.selected);
		Assert.Equal(1f, s.chapterselect.GetComponent<Animator>().normalizedTime);
		Assert.False(s.done);
		Host.Press("p1jump");
		Assert.True(s.done);
	}

	// ---- job 8: credits ---------------------------------------------------------------------

	[Fact]
	public void CreditsWaitScrollRequestTheSongThenEndAndReportDone()
	{
		// With gamecredits set, held Cancel and jump do not skip; the roll waits 101 steps at y
		// -100, then moves 0.4 a step with jump held and 0.05 once it is released.
		Global.gamecredits = true;
		Credits c = Host.Make<Credits>("Credits", 0, -100);
		Input.SetButton("Cancel", true);
		Input.SetButton("p1jump", true);
		Engine.Step(101);
		Assert.Equal(-100f, c.transform.position.y);
		Engine.Step(1);
		Assert.Equal(-99.6f, c.transform.position.y, 3);
		Input.SetButton("p1jump", false);
		Engine.Step(1);
		Assert.Equal(-99.55f, c.transform.position.y, 3);
		// Holding interact, the credits request song -8 within 1200 steps, reach endsong at y 380
		// or higher, and report done 250 steps later, clearing gamecredits.
		Input.SetButton("p1interact", true);
		Engine.StepUntil(() => Global.playsong, 1200);
		Assert.Equal(-8, Global.songnum);
		Host.Until(() => Global.endsong, "the song's end at the top");
		Assert.True(c.transform.position.y >= 380);
		Engine.Step(249);
		Assert.False(c.done);
		Engine.Step(1);
		Assert.True(c.done);
		Assert.False(Global.gamecredits);
	}

	[Fact]
	public void CreditsSkipOnCancelOrStartOnlyWhenNotReachedByTheEnding()
	{
		// Without gamecredits a single start or Cancel ends the credits at once; with it, neither
		// does.
		Credits c = Host.Make<Credits>("Credits", 0, -100);
		Host.Press("p1start");
		Assert.True(c.done);
		c = Host.Make<Credits>("Credits", 0, -100);
		Host.Press("Cancel");
		Assert.True(c.done);
		Global.gamecredits = true;
		c = Host.Make<Credits>("Credits", 0, -100);
		Host.Press("Cancel");
		Host.Press("p1start");
		Assert.False(c.done);
	}

	// ---- job 9: pause screen ----------------------------------------------------------------

	PauseScreen Pause()
	{
		// Boots Global, adds Turok with a camera and a pause screen whose screen, five settings
		// objects, four volume bars and control pages are built here, then steps twice.
		Host.Boot();
		Turok t = Host.Make<Turok>("Turok", 0, 0);
		Host.Make<CameraControl>("CameraControl", 0, 0, c => c.turok = t);
		PauseScreen p = Host.Make<PauseScreen>("PauseScreen", 0, 0, s =>
		{
			s.screen = Host.Thing("screen");
			s.volumebars = Host.Many<HUDIMAGE>(4, "volumebar");
			s.settings = Enumerable.Range(0, 5).Select(i => Host.Thing("setting" + i)).ToArray();
			s.gamepadcontrols = Host.Thing("gamepadcontrols", 0, 0, false);
			s.keyboardcontrols = Host.Thing("keyboardcontrols", 0, 0, false);
			s.tips = Host.Thing("tips", 0, 0, false);
		});
		Engine.Step(2);
		return p;
	}

	[Fact]
	public void StartOpensAndClosesThePauseAndClosingSaves()
	{
		PauseScreen p = Pause();
		Assert.False(p.screen.activeSelf);
		// Start held for five steps opens the pause once, playing sounds[0] a single time; newsave
		// is still false after release.
		Input.SetButton("p1start", true);
		Engine.Step(5);
		Assert.True(Global.gamepaused && Global.inpause && p.screen.activeSelf);
		Assert.Same(p.sounds[0], p.GetComponent<AudioSource>().oneShots.Single().Key);
		Input.SetButton("p1start", false);
		Engine.Step(1);
		Assert.False(Global.newsave);
		// Closing with start writes the save file; roll closes the pause too.
		Host.Press("p1start");
		Assert.False(Global.gamepaused || Global.inpause || p.screen.activeSelf);
		Assert.True(File.Exists(SaveFile));
		Host.Press("p1start");
		Host.Press("p1roll");
		Assert.False(Global.gamepaused || Global.inpause);
	}

	[Fact]
	public void SettingsStayWithinZeroToTenAndPreviewLive()
	{
		PauseScreen p = Pause();
		Global g = Object.FindObjectOfType<Global>();
		Global.bgmsetting = 9;
		Global.sfxsetting = 0;
		Global.rumblesetting = 10;
		Global.shakesetting = 0;
		Host.Press("p1start");
		// Down and jump open settings page 1; two rights take bgm from 9 to 10 and no further,
		// giving volume 0.5 and the first volume bar's animator time 11.
		Host.Press("p1pd");
		Host.Press("p1jump");
		Assert.True(p.settings[1].activeSelf && !p.settings[2].activeSelf);
		Host.Press("p1pr");
		Host.Press("p1pr");
		Assert.Equal(10, Global.bgmsetting);
		Assert.Equal(.5f, g.GetComponent<AudioSource>().volume, 4);
		Assert.Equal(11f, p.volumebars[0].GetComponent<Animator>().normalizedTime);
		Host.Press("p1pd");
		// Left at sfx 0 stays 0; right at rumble 10 stays 10 with the motor at 0, while left to 9
		// sets the motor to 0.81.
		Host.Press("p1pl");
		Assert.Equal(0, Global.sfxsetting);
		Host.Press("p1pd");
		Host.Press("p1pr");
		Assert.Equal(10, Global.rumblesetting);
		Assert.Equal(0f, GamePad.LeftMotor(PlayerIndex.One));
		Host.Press("p1pl");
		Assert.Equal(9, Global.rumblesetting);
		Assert.Equal(.81f, GamePad.LeftMotor(PlayerIndex.One), 4);
		// Shake at 0 does not go below it; the next down keeps page 1 open and the up returns to
		// the shake row, where right makes it 1; roll closes every settings page but leaves the
		// pause open.
		Host.Press("p1pd");
		Host.Press("p1pl");
		Assert.Equal(0, Global.shakesetting);
		Host.Press("p1pd");
		Assert.True(p.settings[1].activeSelf);
		Host.Press("p1pu");
		Host.Press("p1pr");
		Assert.Equal(1, Global.shakesetting);
		Host.Press("p1roll");
		Assert.DoesNotContain(p.settings.Skip(1), s => s.activeSelf);
		Assert.True(Global.inpause);
	}

	[Fact]
	public void EscapeShowsKeyboardControlsAndNoPauseInTheCampMenu()
	{
		PauseScreen p = Pause();
		// While the camp menu is open, start does not pause.
		p.campmenu.inmenu = true;
		Host.Press("p1start");
		Assert.False(Global.inpause);
		p.campmenu.inmenu = false;
		// Start with Escape held opens the pause with gamepad false; up shows the keyboard
		// controls and tips rather than the pad ones, and down hides them.
		Input.SetKey(KeyCode.Escape, true);
		Host.Press("p1start");
		Input.SetKey(KeyCode.Escape, false);
		Assert.True(Global.inpause);
		Assert.False(Global.gamepad);
		Host.Press("p1pu");
		Assert.True(p.keyboardcontrols.activeSelf && p.tips.activeSelf && !p.gamepadcontrols.activeSelf);
		Host.Press("p1pd");
		Assert.False(p.keyboardcontrols.activeSelf || p.tips.activeSelf);
		// In versus mode start pauses the game without opening the pause screen.
		Global.inversus = true;
		Host.Press("p1start");
		Assert.True(Global.gamepaused && !Global.inpause);
	}
}
