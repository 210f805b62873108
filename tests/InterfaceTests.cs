/*
 * Drives the game's interface objects frame by frame and checks their state: the HUD bars and
 * fades, the boss bar, chapter titles, versus cards, speech bubbles and their letters, the camp
 * menu and camp text, the armour maker, and the camera. Each test builds its objects through Host,
 * advances the engine a counted number of steps, and asserts on fields, scales, alphas and
 * animator times. Stage supplies the common player-plus-HUD setup, and the constructor resets the
 * campaign statics after HostTest has reset the host. Because every test reads and writes the
 * shared Global statics, the assembly attribute keeps them from running in parallel.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>What a level scene holds around the player: the effects pool, Turok (tagged, with his hitbox and arrow prefabs tagged, standing up) and the HUD he looks up.</summary>
public static class Stage
{
	/// <summary>
	/// Global.armornum is set before Turok and the HUD are made, so anything that reads it as they
	/// start sees the requested armour. The optional hud callback lets a test wire extra fields
	/// into the HUD, such as a boss bar, a chapter title or frame counts. SkipWakup leaves Turok
	/// standing and ready for input.
	/// </summary>
	public static Turok Player(float x = 0, float y = 0, int armor = 0, System.Action<HUD> hud = null)
	{
		Global.armornum = armor;
		Host.Make<FXPOOL>("FXPOOL");
		Turok t = Host.Make<Turok>("Turok", x, y, p =>
		{
			p.tag = "Turok";
			p.attackprefab.tag = "TurokAttack";
			p.arrowprefab.tag = "Arrow";
		});
		Host.Make<HUD>("HUD", 0, 0, hud);
		t.SkipWakup();
		return t;
	}

	/// <summary>The campaign as New Game leaves it (the statics start with a developer's flags set), nothing queued.</summary>
	public static void NewCampaign()
	{
		// NewGame is a non-public instance method, so it is reached by reflection on a throwaway
		// Global. Zeroing gotolevel afterwards lets tests detect a level load by watching it turn
		// non-zero.
		typeof(Global).GetMethod("NewGame", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(new Global(), null);
		Global.gotolevel = 0;
	}

	public static float Alpha(Component c) { return Alpha(c.gameObject); }
	public static float Alpha(GameObject g) { return g.GetComponent<SpriteRenderer>().color.a; }
	/// <summary>
	/// Returns the animator's normalizedTime, which the tests compare with a frame index divided by
	/// the clip's frame count.
	/// </summary>
	public static float Frame(Component c) { return c.GetComponent<Animator>().normalizedTime; }
}

public class InterfaceTests : HostTest
{
	public InterfaceTests()
	{
		// Runs after the HostTest constructor, so the campaign is reset on an already fresh host.
		Stage.NewCampaign();
	}

	[Fact]
	public void HudTrailsTheHpBarAndFadesToBlackOnRequest()
	{
		Turok turok = Stage.Player();
		HUD hud = Object.FindObjectOfType<HUD>();
		// The 40 steps let the HUD settle at full health before hp drops.
		Engine.Step(40);
		turok.hp = 57;
		Engine.Step(30);
		// Thirty steps after the drop, the red bar has reached half width while the yellow trail
		// still shows full. The trail then catches up within the next 45 steps.
		Assert.Equal(0.5f, hud.turokhp.transform.localScale.x, 3);
		Assert.Equal(1f, hud.turokyellowhp.transform.localScale.x, 3);
		Engine.Step(45);
		Assert.Equal(0.5f, hud.turokyellowhp.transform.localScale.x, 3);

		turok.godark = true;
		Host.Until(() => hud.darkalpha >= .99f, "full dark", 120);
		// godark is consumed once the screen is fully dark, and the HUD then fades back to clear
		// without being asked.
		Assert.False(turok.godark);
		Assert.Equal(1f, Stage.Alpha(hud.black));
		Host.Until(() => hud.darkalpha == 0, "the fade back", 200);
	}

	[Fact]
	public void BossBarShowsTheLevelsBossAndItsTrailCatchesUp()
	{
		// Level 1 makes the HUD track the threehorn as its boss.
		Global.levelnum = 1;
		Stage.Player(0, 0, 0, h => h.newbosshp = Host.Make<BossHP>("bosshp", 5, 5));
		HUD hud = Object.FindObjectOfType<HUD>();
		hud.threehorn.maxhp = hud.threehorn.hp = 60;
		Engine.Step(2);
		hud.StartBoss();
		Assert.True(hud.bossname.gameObject.activeSelf);
		Assert.Equal(10, hud.newbosshp.transform.childCount);
		hud.threehorn.hp = 40;
		Engine.Step(30);
		// The full bar is 2.4 wide, so 40 of 60 hp gives 2.4 × 40/60 = 1.6. The yellow trail still
		// shows the old 2.4 and reaches 1.6 within six more steps.
		Assert.Equal(1.6f, hud.bosshealth.transform.localScale.x, 3);
		Assert.Equal(2.4f, hud.bosshealthyellow.transform.localScale.x, 3);
		Engine.Step(6);
		Assert.Equal(1.6f, hud.bosshealthyellow.transform.localScale.x, 3);
		hud.threehorn.hp = 0;
		Engine.Step(1);
		// At zero hp the red bar is hidden within one step, and bossFinish then hides both the
		// name and the segmented bar.
		Assert.False(hud.bosshealth.activeSelf);
		hud.bossFinish();
		Assert.False(hud.bossname.gameObject.activeSelf || hud.newbosshp.gameObject.activeSelf);
	}

	[Fact]
	public void RefreshShowsArrowTypeAmmoItemsAndTheArmourBar()
	{
		Global.firstplant = true;
		Global.healingplant = false;
		// Armour 3 selects the bear health bar. Both clips are given 19 frames so their times
		// divide by 20.
		Turok turok = Stage.Player(0, 0, 3, h => h.arrowcount.numframes = h.arrowtype.numframes = 19);
		HUD hud = Object.FindObjectOfType<HUD>();
		Engine.Step(2);
		Assert.Equal(11 / 20f, Stage.Frame(hud.arrowcount), 4);
		Assert.NotEqual(Color.white, hud.arrowcount.GetComponent<SpriteRenderer>().color);
		turok.arrowammo = 3;
		turok.arrowtype = 2;
		hud.Refresh();
		// Frames are the value plus one over 20: 3 arrows give 4/20, and arrow type 2 gives 3/20.
		// With ammo present, the count is drawn white.
		Assert.Equal(4 / 20f, Stage.Frame(hud.arrowcount), 4);
		Assert.Equal(Color.white, hud.arrowcount.GetComponent<SpriteRenderer>().color);
		Assert.Equal(3 / 20f, Stage.Frame(hud.arrowtype), 4);
		Assert.True(hud.healplant.activeSelf);
		// The first plant was found but healing is not yet known, so the plant icon shows at half
		// alpha.
		Assert.Equal(0.5f, Stage.Alpha(hud.healplant));
		Assert.True(hud.healthbarbear.activeSelf);
		Assert.False(hud.healthbar.activeSelf);
	}

	[Fact]
	public void CampRestFadeIsFiveTimesFasterAndEndsTheRest()
	{
		Stage.Player();
		HUD hud = Object.FindObjectOfType<HUD>();
		Global.camprest = true;
		// With camprest set, the fade reaches full dark within 20 steps and clears camprest
		// itself.
		hud.GoBlack();
		Engine.Step(20);
		Assert.True(hud.darkalpha >= .99f);
		Assert.False(Global.camprest);
	}

	[Fact]
	public void ChapterTitleFadesInHoldsThenFadesOutAndHides()
	{
		ChapterTitle title = Host.Make<ChapterTitle>("title", 0, 0, c => c.staytime = 150);
		Engine.Step(50);
		// Fading in at about 0.01 per step gives half alpha at step 50 and full alpha by step 150.
		// At step 210 the title is still shown but already fading, and it hides within 60 more
		// steps.
		Assert.Equal(0.5f, Stage.Alpha(title), 2);
		Engine.Step(100);
		Assert.Equal(1f, Stage.Alpha(title), 2);
		Engine.Step(60);
		Assert.True(title.gameObject.activeSelf);
		Assert.True(Stage.Alpha(title) < 0.6f);
		Host.Until(() => !title.gameObject.activeSelf, "the title hidden", 60);
	}

	[Fact]
	public void HudHidesTheChapterTitleOnceTheLevelIsStarted()
	{
		Global.levelnum = 2;
		Global.startedlevel2 = true;
		// On level 2, once startedlevel2 is set, the HUD hides the title within one step.
		Stage.Player(0, 0, 0, h => h.cht = Host.Make<ChapterTitle>("title"));
		Engine.Step(1);
		Assert.False(Object.FindObjectOfType<HUD>().cht.gameObject.activeSelf);
	}

	static VersusScreen Card(bool skippable)
	{
		Host.Make<VSsounds>("VSsounds");
		// The card is kept inactive across one engine step and then activated, so the test's step
		// count starts from its activation.
		VersusScreen vs = Host.Make<VersusScreen>("VS", 0, 0, v => v.skippable = skippable);
		vs.gameObject.SetActive(false);
		Engine.Step(1);
		vs.gameObject.SetActive(true);
		return vs;
	}

	[Fact]
	public void VersusCardPausesTheGameForItsRunThenHides()
	{
		VersusScreen vs = Card(false);
		Engine.Step(15);
		Assert.True(Global.gamepaused && Global.inversus);
		Host.Press("p1jump");
		// The counter starts at 16, counting the 15 steps already taken plus one for the press. A
		// card that is not skippable ignores the jump and runs to about 265 steps, playing four
		// one-shots and ending at y 9.5.
		int steps = 16;
		while (vs.gameObject.activeSelf && steps < 400) { Engine.Step(1); steps++; }
		Assert.InRange(steps, 263, 267);
		Assert.False(Global.gamepaused || Global.inversus);
		Assert.Equal(4, Object.FindObjectOfType<VSsounds>().source.oneShots.Count);
		Assert.Equal(9.5f, vs.transform.position.y, 3);
	}

	[Fact]
	public void SkippableCardEndsOnAFreshJumpPressNotAHeldOne()
	{
		// The jump is already held when the card appears, and holding it does not skip the card.
		// Only a release followed by a new press ends it within four steps.
		Input.SetButton("p1jump", true);
		VersusScreen vs = Card(true);
		Engine.Step(100);
		Assert.True(Global.inversus);
		Input.SetButton("p1jump", false);
		Engine.Step(1);
		Host.Press("p1jump");
		Engine.Step(4);
		Assert.False(vs.gameObject.activeSelf || Global.gamepaused);
	}

	[Fact]
	public void PauseScreenHoldsTheVersusCard()
	{
		VersusScreen vs = Card(false);
		Global.inpause = true;
		// While inpause is set the card does not advance, even over 400 steps, well past its
		// normal run of about 265.
		Engine.Step(400);
		Assert.True(vs.gameObject.activeSelf);
		Global.inpause = false;
		Host.Until(() => !vs.gameObject.activeSelf, "the card done", 300);
	}

	static Font[] Letters() { return Object.FindObjectsOfType<Font>(); }

	[Fact]
	public void BubbleRevealsLettersOneByOneFollowingTheSpeaker()
	{
		GameObject person = Host.Thing("person", 4, 1);
		SpeechBubble sb = Host.Make<SpeechBubble>("bubble");
		sb.Add();
		sb.SetPerson(person);
		// Of "ab/c d", only a, b, c and d become letters, appearing about one every six steps. The
		// slash moves c to a second row 0.3 lower, and the space leaves a gap before d.
		sb.NewActualText("ab/c d");
		Engine.Step(1);
		Assert.Single(Letters());
		Engine.Step(6);
		Assert.Equal(2, Letters().Length);
		Engine.Step(12);
		Font[] all = Letters().OrderBy(f => f.transform.position.x).ThenByDescending(f => f.transform.position.y).ToArray();
		Assert.Equal(4, all.Length);
		Assert.Equal(new Vector3(-0.9f, 4.4f, 0), all[0].transform.position);
		Assert.Equal(new Vector3(-0.9f, 4.1f, 0), all[1].transform.position);
		Assert.Equal(new Vector3(-0.45f, 4.1f, 0), all.Last().transform.position);
		person.transform.position = new Vector3(10, 1, 0);
		Engine.Step(1);
		// The bubble tracks the speaker at an offset of (-2, +3), so a person at (10, 1) puts it
		// at (8, 4). It plays four one-shots in all, matching the four letters.
		Assert.Equal(new Vector3(8, 4, 0), sb.transform.position);
		Assert.False(sb.done);
		Host.Until(() => sb.done, "the text read", 100);
		Assert.Equal(4, sb.GetComponent<AudioSource>().oneShots.Count);
	}

	[Fact]
	public void InteractShowsTheWholeTextThenASecondPressEndsIt()
	{
		// Interact held from the start does not hurry the text. After release, a fresh press
		// reveals all 15 non-space letters of "a long line of text" at once.
		Input.SetButton("p1interact", true);
		SpeechBubble sb = Host.Make<SpeechBubble>("bubble");
		sb.Add();
		sb.SetPerson(Host.Thing("person"));
		sb.NewActualText("a long line of text");
		Engine.Step(20);
		Assert.Equal(4, Letters().Length);
		Input.SetButton("p1interact", false);
		Engine.Step(1);
		Host.Press("p1interact");
		Assert.Equal(15, Letters().Length);
		Engine.Step(200);
		// The fully shown text stays open until a second press, and then closes within 12 steps.
		Assert.False(sb.done);
		Host.Press("p1interact");
		Host.Until(() => sb.done, "the bubble closed", 12);
	}

	[Fact]
	public void FontMapsCharactersToFramesOfItsFiftyEightFrameClip()
	{
		Font f = Host.Make<Font>("letter");
		// Each expected frame is the character's index over 58: a–z are 1–26, A–Z are 27–52, the
		// four marks are 53–56, and space is 57.
		foreach (var c in new[] { ('a', 1), ('z', 26), ('A', 27), ('Z', 52), ('.', 53), ('?', 54), ('!', 55), ('#', 56), (' ', 57) })
		{
			f.SetChar(c.Item1);
			Assert.Equal(c.Item2 / 58f, Stage.Frame(f), 5);
		}
		Assert.Equal("newtext", f.GetComponent<Animator>().playing);
	}

	/// <summary>Turok standing in a level-1 camp whose trigger records camp 2; he has moved, and the tutorial is beaten.</summary>
	static CampMenu Camp(bool moved = true)
	{
		// The trigger records camp 2 of level 1. When moved is true, the stick is held at 0.3 for
		// two steps so Turok has moved before the menu is tried.
		Global.levelnum = 1;
		Global.beatlevel1tutorial = true;
		Stage.Player();
		CampMenu cm = Host.Make<CampMenu>("CampMenu", 0, 0, m =>
		{
			m.targets = Host.Many<HUDIMAGE>(12, "target");
			m.armors = Host.Many<HUDIMAGE>(4, "armor");
		});
		Host.Make<CampTrigger>("camp", 0, 0, c => { c.cm = cm; c.campnum = 2; c.levelnum = 1; });
		Engine.Step(2);
		if (moved)
		{
			Input.SetAxis("p1lsh", 0.3f);
			Engine.Step(2);
			Input.SetAxis("p1lsh", 0);
		}
		return cm;
	}

	static void Tap(params string[] buttons)
	{
		// Each button is pressed and released in turn through Host.Press.
		foreach (string b in buttons) Host.Press(b);
	}

	[Fact]
	public void CampOpensOnJumpAndAChosenCampReloadsTheLevelAfterTheFade()
	{
		CampMenu cm = Camp();
		Turok turok = Object.FindObjectOfType<Turok>();
		Tap("p1jump");
		// Opening the menu takes control from Turok, zeroes his jump height and records camp 2 as
		// the level 1 campsite. The next two jumps pick camp 1, but gotolevel only changes once
		// the HUD has faded fully dark.
		Assert.True(cm.inmenu && turok.cantcontrol);
		Assert.Equal(0f, turok.Jumpheight());
		Assert.Equal(2, Global.level1campsite);
		Assert.True(cm.background.activeSelf);
		Tap("p1jump", "p1jump");
		Assert.Equal(1, Global.level1campsite);
		Assert.Equal(0, Global.gotolevel);
		Host.Until(() => Global.gotolevel == 1, "the level reloaded", 40);
		Assert.True(Object.FindObjectOfType<HUD>().darkalpha >= .99f);
		Assert.Equal(0, Global.armornum);
	}

	[Fact]
	public void CampOpensOnlyAfterTheTutorialAndOnceTurokHasMoved()
	{
		CampMenu cm = Camp(false);
		Turok turok = Object.FindObjectOfType<Turok>();
		// With canjump off and no movement yet, the jump does not open the menu. After moving, it
		// still stays shut while the level 1 tutorial is unbeaten.
		turok.canjump = false;
		Tap("p1jump");
		Assert.False(cm.inmenu);
		Input.SetAxis("p1lsh", 0.3f);
		Engine.Step(2);
		Input.SetAxis("p1lsh", 0);
		Global.beatlevel1tutorial = false;
		Engine.Step(40);
		Tap("p1jump");
		Assert.False(cm.inmenu);
		Engine.Step(40);
		Global.beatlevel1tutorial = true;
		Tap("p1jump");
		Assert.True(cm.inmenu);
	}

	[Fact]
	public void MapSlotsFourAndFiveAreSwappedSoTheFourthPairIsTheCave()
	{
		Global.startedlevel5 = true;
		Camp();
		// The sequence opens the menu, enters the map and steps right, down, down, right before
		// choosing. The result is level 5 at camp 1, the pair the test name calls the cave.
		Tap("p1jump", "p1jump", "p1pr", "p1pd", "p1pd", "p1pr", "p1jump");
		Host.Until(() => Global.gotolevel != 0, "a level chosen", 120);
		Assert.Equal(5, Global.gotolevel);
		Assert.Equal(1, Global.level5campsite);
	}

	[Fact]
	public void ArmourChoiceSkipsArmourNotOwnedAndReloadsWearingIt()
	{
		Global.gotbonearmor = true;
		CampMenu cm = Camp();
		Tap("p1jump", "p1pd", "p1jump");
		// Only the first and fourth armours are owned, so a right press goes straight from slot 0
		// to slot 3, and the unowned slots are hidden. The selected slot shows frame 7 or 8.
		Assert.Equal(7 / 1f, Stage.Frame(cm.armors[0]));
		Tap("p1pr");
		Assert.Equal(8 / 1f, Stage.Frame(cm.armors[3]));
		Assert.False(cm.armors[1].gameObject.activeSelf || cm.armors[2].gameObject.activeSelf);
		Tap("p1jump");
		Host.Until(() => Global.gotolevel != 0, "the level reloaded", 120);
		Assert.Equal(1, Global.gotolevel);
		Assert.Equal(3, Global.armornum);
	}

	[Fact]
	public void RollOnTheTopMenuStillReloadsTheLevelAsItWas()
	{
		Global.level1setupcampsite = true;
		Camp();
		// Rolling out of the top menu still reloads level 1, keeping camp 2 and no armour.
		Tap("p1jump", "p1roll");
		Host.Until(() => Global.gotolevel != 0, "the level reloaded", 120);
		Assert.Equal(1, Global.gotolevel);
		Assert.Equal(2, Global.level1campsite);
		Assert.Equal(0, Global.armornum);
	}

	[Fact]
	public void CampTextStartsHiddenAndLaysOutSizedColouredLetters()
	{
		// The text starts inactive until Visible is called. Letters start 0.2 right of x 1 and sit
		// 0.6 apart at scale 0.6 and y 2.3, and colour 1 gives red. Invisible removes every
		// letter.
		CampText text = Host.Make<CampText>("text", 1, 2);
		Assert.False(text.gameObject.activeSelf);
		text.Visible();
		text.SetColor(1);
		text.TextToFont("abc");
		Font[] letters = Object.FindObjectsOfType<Font>().OrderBy(f => f.transform.position.x).ToArray();
		Assert.Equal(new[] { 1.2f, 1.8f, 2.4f }, letters.Select(f => (float)System.Math.Round(f.transform.position.x, 3)));
		Assert.All(letters, f => Assert.Equal((2.3f, 0.6f, Color.red), ((float)System.Math.Round(f.transform.position.y, 3), f.transform.localScale.x, f.GetComponent<SpriteRenderer>().color)));
		text.Invisible();
		Assert.Empty(Object.FindObjectsOfType<Font>());
	}

	static ArmorMaker Maker(int level, int armor)
	{
		Global.levelnum = level;
		Stage.Player(0, 0, armor);
		SpeechBubble sb = Host.Make<SpeechBubble>("bubble");
		// The level is set both globally and on the maker, and the maker is given a bubble to
		// speak through.
		return Host.Make<ArmorMaker>("ArmorMaker", 2, 1, a => { a.levelnum = level; a.sb = sb; });
	}

	[Fact]
	public void LizardSkinIsMadeIntoLizardArmour()
	{
		Global.level5gotskin = true;
		Maker(5, 1);
		Turok turok = Object.FindObjectOfType<Turok>();
		Engine.Step(5);
		// The maker takes control from Turok within five steps. The trade then grants armour 2,
		// lizard armour without the bow, 100 hp, a hidden arrow-type icon, the achievement and a
		// save.
		Assert.True(turok.cantcontrol);
		Host.Until(() => Global.gotlizardarmor, "the trade", 1500);
		Assert.Equal(2, Global.armornum);
		Assert.True(turok.lizardarmor && !turok.beararmor && !turok.canbow && !turok.cantcontrol);
		Assert.Equal(100, turok.hp);
		Assert.Equal(0f, Stage.Alpha(Object.FindObjectOfType<HUD>().arrowtype));
		Assert.Contains("ACHIEV_LIZARD", Steamworks.SteamClient.Achievements);
		Assert.True(Global.newsave);
	}

	[Fact]
	public void BoneArmourIsMadeOnlyOnceAllSixBonesAreFound()
	{
		Global.bone1 = Global.bone2 = Global.bone3 = Global.bone4 = Global.bone5 = true;
		ArmorMaker maker = Maker(6, 2);
		Turok turok = Object.FindObjectOfType<Turok>();
		// With five bones, 300 steps pass with no trade. The sixth bone starts it, ending at
		// armour 3 with the bow, 140 hp and the bear health bar.
		Engine.Step(300);
		Assert.False(turok.cantcontrol);
		Assert.Equal(2, Global.armornum);
		Global.bone6 = true;
		Host.Until(() => Global.gotbonearmor, "the trade", 1500);
		Assert.Equal(3, Global.armornum);
		Assert.True(turok.bonearmor && !turok.lizardarmor && turok.canbow);
		Assert.Equal(140, turok.hp);
		Assert.True(maker.healthbarbear.gameObject.activeSelf && !maker.healthbar.gameObject.activeSelf);
		Assert.Contains("ACHIEV_BONE", Steamworks.SteamClient.Achievements);
	}

	[Fact]
	public void CameraEasesAfterTurokOnceHeLeavesItsDeadZone()
	{
		Turok turok = Stage.Player();
		CameraControl cam = Host.Make<CameraControl>("CameraControl", 0, 0, c => c.turok = turok);
		turok.SetPosAndDir(0.8f, -0.8f, 7);
		Engine.Step(50);
		// An offset of 0.8 stays inside the dead zone, so the camera does not move.
		Assert.Equal(Vector3.zero, cam.transform.position);
		turok.SetPosAndDir(6, 3, 7);
		Engine.Step(1);
		// The camera settles one unit short of Turok on each axis, at (5, 2). Its first step
		// covers 0.05 of the 5-unit gap, which is 0.25.
		Assert.Equal(0.25f, cam.transform.position.x, 3);
		Engine.Step(200);
		Assert.True((new Vector3(5, 2, 0) - cam.transform.position).magnitude < 0.001f);
		Assert.Equal(120, Application.targetFrameRate);
		cam.slowcam = true;
		turok.SetPosAndDir(12, 2, 7);
		Engine.Step(1);
		// With slowcam the gap from 5 to 11 is 6, and one step moves 0.018 × 6 = 0.108.
		Assert.Equal(5.108f, cam.transform.position.x, 3);
	}

	[Fact]
	public void ShakeLastsItsTicksAndScalesWithTheShakeSetting()
	{
		Turok turok = Stage.Player();
		CameraControl cam = Host.Make<CameraControl>("CameraControl", 0, 0, c => c.turok = turok);
		// At shake setting 0 the camera does not move. At 10 it moves between 0.3 and 10 units
		// during the shake, shaketime is back at 1, and the camera returns near the origin
		// afterwards.
		Global.shakesetting = 0;
		cam.Shake(30);
		Engine.Step(30);
		Assert.Equal(Vector3.zero, cam.transform.position);
		Global.shakesetting = 10;
		cam.Shake(30);
		float most = 0;
		for (int i = 0; i < 29; i++)
		{
			Engine.Step(1);
			most = Mathf.Max(most, cam.transform.position.magnitude);
		}
		Assert.InRange(most, 0.3f, 10f);
		Assert.Equal(1f, cam.shaketime);
		Engine.Step(300);
		Assert.True(cam.transform.position.magnitude < 0.01f);
	}

	[Fact]
	public void NoFollowZoneHoldsTheCameraUnlessTurokIsWalkedByTheLevel()
	{
		Turok turok = Stage.Player(-5, 0);
		CameraControl cam = Host.Make<CameraControl>("CameraControl", 0, 0, c => c.turok = turok);
		Host.Make<CameraNoFollow>("zone", 0, 0);
		Engine.Step(2);
		turok.SetPosAndDir(0, 0, 7);
		Engine.Step(2);
		// Inside the zone the camera stops and drops Turok as its target, and it resumes once he
		// leaves. slowwalk keeps him targeted even inside the zone.
		Assert.True(cam.stop && !cam.targetturok);
		turok.SetPosAndDir(5, 0, 7);
		Engine.Step(2);
		Assert.True(!cam.stop && cam.targetturok);
		turok.slowwalk = true;
		turok.SetPosAndDir(0, 0, 7);
		Engine.Step(2);
		Assert.True(cam.targetturok);
	}

	[Fact]
	public void LevelLetterboxesOrPillarboxesTheViewToSixteenByNine()
	{
		try
		{
			Screen.width = 1024;
			Screen.height = 768;
			SceneManager.LoadSceneAsync("newforest", LoadSceneMode.Additive);
			Engine.Step(2);
			Rect r = Camera.main.rect;
			// At 4:3, a 16:9 view of 1024 width is 576 high, 0.75 of 768, which leaves bars of
			// 0.125 above and below.
			Assert.Equal((0f, 0.125f, 1f, 0.75f), (r.x, r.y, r.width, r.height));
			SceneManager.UnloadSceneAsync(SceneManager.GetSceneByName("newforest"));
			Screen.width = 2560;
			Screen.height = 1080;
			SceneManager.LoadSceneAsync("Snow", LoadSceneMode.Additive);
			Engine.Step(2);
			r = Camera.main.rect;
			// At 2560 × 1080, a 16:9 width is 1920, which is 0.75 of the screen and centred at x
			// 0.125.
			Assert.Equal((0.125f, 0f, 0.75f, 1f), (r.x, r.y, r.width, r.height));
		}
		finally
		{
			// The default 1920 × 1080 screen is restored even if an assertion fails, so later
			// tests see the usual size.
			Screen.width = 1920;
			Screen.height = 1080;
		}
	}
}
