using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The six levels, the tutorials, the pickups and the one-time dialogues, each reached through
/// Global (title screen, New Game, then the level asked for) with the real Turok, and played by
/// input where a player would act.
/// </summary>
public class LevelTests : HostTest
{
	/// <summary>Boots, picks New Game on the title screen, then sends Global to the level; flags are set before it loads.</summary>
	static Turok Enter(int level, Action flags = null)
	{
		Host.Boot();
		Host.Until(() => Object.FindObjectOfType<MainMenu>() != null, "the title screen");
		Object.FindObjectOfType<MainMenu>().startnewgame = true;
		Host.Until(() => Global.gotolevel == 1, "a new game");
		Global.gotolevel = level;
		flags?.Invoke();
		Host.Until(() => SceneManager.GetActiveScene().name == Host.LevelScenes[level] && Global.gotolevel == 0, "level " + level);
		return Object.FindObjectOfType<Turok>();
	}

	/// <summary>Runs frames until cond holds, pressing interact every fourth frame to skip speech.</summary>
	static void Talk(Func<bool> cond, string what, int limit = 5000)
	{
		Host.Until(() =>
		{
			Input.SetButton("p1interact", Time.frameCount % 4 == 0);
			return cond();
		}, what, limit);
		Input.SetButton("p1interact", false);
	}

	static void Put(Turok turok, GameObject at, float dx = 0, float dy = 0)
	{
		turok.SetPosAndDir(at.transform.position.x + dx, at.transform.position.y + dy, 0);
	}

	static bool Loaded(string scene)
	{
		return SceneManager.GetActiveScene().name == scene && Object.FindObjectOfType<Turok>() != null;
	}

	/// <summary>Pushes the stick toward the point (full on each axis farther than 0.2), or lets go.</summary>
	static void Steer(Turok turok, Vector2? at)
	{
		float dx = at == null ? 0 : at.Value.x - turok.X, dy = at == null ? 0 : at.Value.y - turok.Y;
		Input.SetAxis("p1lsh", Math.Abs(dx) > 0.2f ? Math.Sign(dx) : 0);
		Input.SetAxis("p1lsv", Math.Abs(dy) > 0.2f ? -Math.Sign(dy) : 0);
	}

	/// <summary>Holds the button, and the stick toward facing d (0 right-down ... 7 right; -1 none), for n frames.</summary>
	static void Hold(string button, int d, int n)
	{
		float[] h = { 1, 0, -1, -1, -1, 0, 1, 1 }, v = { 1, 1, 1, 0, -1, -1, -1, 0 };
		Input.SetButton(button, true);
		Input.SetAxis("p1lsh", d < 0 ? 0 : h[d]);
		Input.SetAxis("p1lsv", d < 0 ? 0 : v[d]);
		Engine.Step(n);
		Input.SetButton(button, false);
		Input.SetAxis("p1lsh", 0);
		Input.SetAxis("p1lsv", 0);
	}

	/// <summary>What the save file holds now.</summary>
	SaveData Saved()
	{
		Engine.Step(2);
		using (FileStream f = File.OpenRead(Path.Combine(dataPath, "TurokSave", "TurokSaveData.dat")))
		{
			return (SaveData)new BinaryFormatter().Deserialize(f);
		}
	}

	// ---- job 24 --------------------------------------------------------------------------------

	[Fact]
	public void Level1_OpensTheWall_HintsTheClimb_SetsUpCamp2_AndLeavesForLevel2()
	{
		Turok turok = Enter(1, () => Global.beatlevel1tutorial = true);
		Level1 level = Object.FindObjectOfType<Level1>();
		Engine.Step(2);
		Assert.True(level.beattutorialwall.GetComponent<PolygonCollider2D>().isTrigger);
		Assert.False(level.camp2bed.activeSelf);

		Put(turok, level.firstclimb.gameObject);
		Host.Until(() => Global.firstclimb, "the climb hint read");

		Put(turok, level.camp2bed, 3, 0);
		Talk(() => Global.level1campsite == 2, "camp 2");
		Assert.True(level.camp2bed.activeSelf && level.camp2top.activeSelf);
		Assert.Equal(level.camp2bed.transform.position.x + 2, turok.transform.position.x, 3);
		SaveData save = Saved();
		Assert.Equal(1, save.level1setupcampsite);
		Assert.Equal(2, save.level1campsite);

		Put(turok, level.endlevel.gameObject);
		Host.Until(() => Loaded("newwater"), "level 2");
		Assert.Equal(2, Global.levelnum);
		Assert.Equal(1, Global.level2campsite);
	}

	/// <summary>The rule the camps rest on: a first visit starts at the level's start, a restart after camp 2 at camp 2.</summary>
	[Fact]
	public void Level1_FirstVisitStartsAtTheStart_ADeathAfterCamp2RestartsAtCamp2()
	{
		Turok turok = Enter(1, () => Global.beatlevel1tutorial = true);
		Level1 level = Object.FindObjectOfType<Level1>();
		Engine.Step(2);
		Assert.False(level.camp2top.activeSelf);
		Assert.Equal(0f, turok.X);
		Put(turok, level.camp2bed, 3, 0);
		Talk(() => Global.level1campsite == 2, "camp 2");
		Put(turok, level.camp2bed, 20, 0);
		Engine.Step(5);

		turok.hp = 0;
		Host.Until(() => Object.FindObjectOfType<Turok>() != turok && Loaded("newforest"), "the restart");
		Engine.Step(2);
		turok = Object.FindObjectOfType<Turok>();
		level = Object.FindObjectOfType<Level1>();
		Assert.True(level.camp2top.activeSelf && level.camp2bed.activeSelf);
		Assert.Equal(level.camp2bed.transform.position.x + 2, turok.X, 3);
		Assert.Equal(level.camp2bed.transform.position.y - 1, turok.Y, 3);
		Assert.Equal(100, turok.hp);
	}

	// ---- job 25 --------------------------------------------------------------------------------

	[Fact]
	public void NewTutorial_EachLessonIsPassedByDoingIt_ThenTheWallOpens()
	{
		Turok turok = Enter(1);
		NewTutorial tut = Object.FindObjectOfType<NewTutorial>();
		Level1 level = Object.FindObjectOfType<Level1>();
		trainingdummy[] dummies = tut.dummies;

		// Walk to the training ground.
		Talk(() => !turok.wakeup && !turok.cantcontrol, "the walk lesson");
		Talk(() => { Steer(turok, tut.walktrigger.transform.position); return turok.cannormal; }, "the attack lesson");
		Steer(turok, null);
		Assert.Equal(3, Global.songnum);

		// A swing, then two charged blows for the two harder dummies.
		Hold("p1normal", -1, 2);
		foreach (int i in new[] { 1, 2 })
		{
			Talk(() => turok.X == dummies[i].transform.position.x - 1.1f, "at dummy " + i);
			Engine.Step(5);
			Hold("p1normal", -1, 15 + 15 * i);
			Talk(() => dummies[i].broken, "dummy " + i + " broken", 100);
		}

		// Three swings in one combo, turning to each dummy: each is one strength up.
		Talk(() => turok.X == dummies[3].transform.position.x + 1.1f, "at the combo");
		Engine.Step(5);
		foreach (int d in new[] { 2, 0, 6 })
		{
			Hold("p1normal", d, 2);
			Host.Until(() => turok.meleemode, "a swing", 10);
			Host.Until(() => !turok.meleemode, "the swing's end", 100);
		}
		Assert.True(dummies[3].broken && dummies[4].broken && dummies[5].broken);

		// A full draw at each of the eight targets.
		Talk(() => turok.canbow, "the bow lesson");
		foreach (int d in new[] { 7, 6, 0, 5, 1, 2, 3, 4 })
		{
			Hold("p1bow", d, 55);
			Engine.Step(40);
		}
		Assert.All(tut.bowtargets, t => Assert.True(t.hit));

		// The moving target: a full draw up-right, let go so the arrow (0.526 a step) meets the
		// target (0.073 a step) where its run crosses that line.
		Talk(() => Object.FindObjectOfType<TargetAndar>() != null, "the moving target");
		TargetAndar target = Object.FindObjectOfType<TargetAndar>();
		Vector2 from = new Vector2(turok.X, turok.Y), start = target.transform.position, last = start;
		Vector2 cross = from + new Vector2(5, 3) * (((start.x - from.x) * 3 + (start.y - from.y) * 5) / 30f);
		float lead = ((cross - from).magnitude / 0.526f + 1) * 0.0729f;
		int drawn = 0;
		Talk(() =>
		{
			Vector2 now = target.transform.position;
			float ahead = ((cross.x - now.x) * 5 - (cross.y - now.y) * 3) / 5.831f * Math.Sign((now.x - last.x) * 5 - (now.y - last.y) * 3);
			last = now;
			drawn = drawn > 52 && Math.Abs(ahead - lead) < 0.04f ? -30 : drawn + 1;
			Input.SetButton("p1bow", drawn > 0);
			Input.SetAxis("p1lsh", drawn > 0 ? 1 : 0);
			Input.SetAxis("p1lsv", drawn > 0 ? -1 : 0);
			return target.hit;
		}, "the moving target hit");
		Hold("p1bow", -1, 0);

		// Three of Andar's shots dodged by rolling as each comes near.
		Talk(() => turok.canroll, "the dodge lesson");
		int rolls = 0;
		Talk(() =>
		{
			bool near = Object.FindObjectsOfType<Arrow>().Any(a => a.andararrow && !a.hit && Math.Abs(a.transform.position.x - turok.X) + Math.Abs(a.transform.position.y - turok.Y) < 3.2f);
			rolls += near && !Input.GetButton("p1roll") ? 1 : 0;
			Input.SetButton("p1roll", near);
			Assert.Equal(100, turok.hp);
			return turok.canjump;
		}, "the jump lesson");
		Input.SetButton("p1roll", false);
		Assert.Equal(3, rolls);

		// A run along the logs, jumping at each.
		Vector2 run = tut.logtriggers[0].transform.position - new Vector3(3, 0, 0);
		Talk(() => { Steer(turok, run); return Math.Abs(turok.Y - run.y) < 0.2f && Math.Abs(turok.X - run.x) < 0.2f; }, "at the logs");
		Talk(() =>
		{
			Input.SetAxis("p1lsh", 1);
			Input.SetAxis("p1lsv", 0);
			Input.SetButton("p1jump", tut.logtriggers.Any(l => l.transform.position.x - turok.X > 1f && l.transform.position.x - turok.X < 2.5f) || turok.Jumpheight() > 0);
			return tut.done;
		}, "the tutorial done", 1500);
		Hold("p1jump", -1, 0);
		Assert.All(tut.logtriggers, l => Assert.True(l.turokjumphit));

		Assert.True(Global.beatlevel1tutorial);
		Assert.Equal(1, Saved().beatlevel1tutorial);
		Assert.True(level.beattutorialwall.GetComponent<PolygonCollider2D>().isTrigger);
	}

	/// <summary>The older tutorial, which no scene holds, set in the volcano: dodge, bow, stab and jump by input.</summary>
	[Fact]
	public void OldTutorial_TeachesDodgeBowStabAndJump_WithItsCaveman()
	{
		Host.LevelExtras = n => Host.Make<Tutorial>("Tutorial", 10, -20, t => t.cavemanprefab.triggerprefabs = Enumerable.Range(0, 4).Select(i => Engine.Prefab<Trigger>("trigger" + i)).ToArray());
		Turok turok = Enter(6, () => Global.startedlevel6 = true);
		Tutorial tut = Object.FindObjectOfType<Tutorial>();
		Engine.Step(5);
		turok.SetPosAndDir(10, -20, 0);
		Input.SetAxis("p1lsh", -1);
		Input.SetAxis("p1lsv", 1);
		Input.SetButton("p1roll", true);
		Talk(() => turok.invincible, "the dodge under the caveman's swing");
		Caveman caveman = Object.FindObjectOfType<Caveman>();
		Input.SetButton("p1roll", false);

		Input.SetAxis("p1lsh", 1);
		Input.SetAxis("p1lsv", -1);
		Input.SetButton("p1bow", true);
		Talk(() => turok.arrowammo < turok.maxarrowammo, "the shot");
		Hold("p1bow", -1, 0);

		float x = caveman.transform.position.x;
		Input.SetButton("p1normal", true);
		Talk(() => turok.meleemode, "the stab");
		Input.SetButton("p1normal", false);
		Talk(() => tut.done, "the tutorial done");
		Assert.True(Global.beatlevel1tutorial);
		Assert.True(caveman.transform.position.x > x + 8);
		Assert.False(turok.cantcontrol);
	}

	// ---- job 26 --------------------------------------------------------------------------------

	[Fact]
	public void Water_WalkInCamp_RaftRideWithTheTurtleTalk_Waves_IslandCamp()
	{
		Turok turok = Enter(2);
		WaterLevel water = Object.FindObjectOfType<WaterLevel>();
		Raft raft = water.raft;
		Assert.False(water.camp1.activeSelf);
		Assert.False(water.blockturtle.gameObject.activeSelf);

		// Walk-in, a camp, Andar's talk, then the crabs: their fight is job 37's, here they are beaten.
		Talk(() => Global.startedlevel2, "the first camp");
		Assert.True(water.camp1.activeSelf);
		Assert.Equal(1, Saved().startedlevel2);
		Talk(() => !turok.cantcontrol, "Andar's talk");
		water.crabarea1.done = true;

		// On board the raft sails; at 400 the turtle people talk, the turtle surfaces, then dives.
		Talk(() => raft.transform.position == water.raftstartspot.transform.position && !turok.cantcontrol, "the raft ready");
		turok.SetPosAndDir(raft.X, raft.Y, 2);
		Host.Until(() => raft.X < water.raftstartspot.transform.position.x - 1, "the raft sailing");
		Assert.True(turok.onraft);
		// The raft's walls would keep him aboard under the stones' knockback; the stand-in pushes
		// nothing, so he is put back on board and healed while the ride goes on.
		Func<Func<bool>, Func<bool>> aboard = cond => () =>
		{
			if (!turok.onraft) turok.SetPosAndDir(raft.X, raft.Y, 2);
			turok.hp = 100;
			return cond();
		};
		Talk(aboard(() => water.blockturtle.gameObject.activeSelf), "the block turtle");
		Assert.Equal(0f, raft.xvel);
		Assert.True(Global.level2startedturtlepeople);
		Talk(aboard(() => water.blockturtle.dive), "the turtle talk's end");
		Assert.True(water.vsscreentp.gameObject.activeSelf);
		Assert.Equal(9, Global.songnum);
		Host.Until(() => !water.blockturtle.gameObject.activeSelf, "the turtle dived", 300);

		// Past the turtle people, out to sea: the water honkers come in waves and the raft waits
		// until every one that came is beaten (their fight is job 39's).
		Talk(aboard(() => Object.FindObjectsOfType<SawTooth>().Length >= 5), "the third wave", 8000);
		Assert.True(water.oceaneffects.move);
		Assert.Equal(0f, raft.xvel);
		Engine.Step(50);
		Assert.Equal(0f, raft.xvel);
		foreach (SawTooth s in Object.FindObjectsOfType<SawTooth>()) s.dead = true;
		Host.Until(() => raft.xvel > 0, "the raft on to the island", 10);
		Assert.True(Global.endsong);

		Talk(aboard(() => Global.level2campsite == 2), "the island camp");
		Assert.True(water.camp2.activeSelf && !water.islandtree1.activeSelf);
		SaveData save = Saved();
		Assert.Equal(1, save.level2setupcamp2);
		Assert.Equal(1, save.beatlevel2beforeboss);
	}

	/// <summary>A return to the island camp with the crabs and the Longneck beaten sails on to the exit without the fight.</summary>
	[Fact]
	public void Water_AReturnToTheIslandCampWithTheBossBeaten_SailsToLevel3()
	{
		Turok turok = Enter(2, () =>
		{
			Global.startedlevel2 = Global.beatlevel2crabs = Global.level2setupcamp2 = Global.beatlongneck = true;
			Global.level2campsite = 2;
		});
		WaterLevel water = Object.FindObjectOfType<WaterLevel>();
		Engine.Step(2);
		Assert.True(water.crabarea1.done && water.crabarea1.door.GetComponent<PolygonCollider2D>().isTrigger);
		Assert.Equal(water.camp2pos.transform.position.x - 0.5f, turok.X, 3);
		Assert.True(water.camp2bed.activeSelf && !water.islandtree2.activeSelf);
		Engine.Step(50);
		Assert.Equal(0f, water.raft.xvel);
		turok.SetPosAndDir(water.raft.X, water.raft.Y, 2);
		Host.Until(() => Loaded("newjungle"), "level 3", 1000);
		Assert.Null(Object.FindObjectOfType<Longneck>());
	}

	// ---- job 27 --------------------------------------------------------------------------------

	[Fact]
	public void Jungle_IntroCamp_Berries_Camp2_AndTheExit_ThroughAThornMaze()
	{
		Turok turok = Enter(3);
		JungleLevel jungle = Object.FindObjectOfType<JungleLevel>();
		int[] layouts = { 475, 472, 376, 499 };
		Assert.Contains(Object.FindObjectsOfType<ThornBarrier>().Length, layouts);

		Talk(() => Global.startedlevel3, "the first camp");
		Assert.True(jungle.camp1.activeSelf);
		Assert.Equal(1, Saved().startedlevel3);
		Talk(() => !turok.cantcontrol, "exploring");

		// Berries picked at the bush with interact make poison.
		Put(turok, jungle.berrybush.gameObject, 1, 0);
		Hold("p1interact", -1, 2);
		Assert.True(turok.berrypickup);
		Talk(() => Global.beatlevel3findpoison, "the berries");
		Assert.Equal(10, Global.numberries);
		Assert.Contains("ACHIEV_POISON", Steamworks.SteamClient.Achievements);
		Talk(() => !turok.cantcontrol, "the berry talk");

		// A thorn knocks him back.
		ThornBarrier thorn = Object.FindObjectOfType<ThornBarrier>();
		Put(turok, thorn.gameObject);
		Engine.Step(2);
		Assert.True(turok.hittime > 0);

		Put(turok, jungle.camp2, 3, 0);
		Talk(() => Global.level3campsite == 2, "camp 2");
		Assert.Equal(2, Saved().level3campsite);
		// The exit leads to the cave's start, even after a rest at the cave's second camp.
		Global.level5campsite = 2;
		Put(turok, jungle.endlevel.gameObject);
		Host.Until(() => Loaded("cave"), "level 5");
		Assert.Equal(1, Global.level5campsite);
	}

	// ---- job 28 --------------------------------------------------------------------------------

	[Fact]
	public void Snow_IntroCamp_Camp2AfterTheSnowmen_AndTheExitToTheVolcano()
	{
		Turok turok = Enter(4);
		SnowLevel snow = Object.FindObjectOfType<SnowLevel>();
		Assert.False(snow.camp1.activeSelf || snow.shortcut.gameObject.activeSelf);
		Talk(() => Global.startedlevel4, "the first camp");
		Assert.True(snow.camp1.activeSelf && snow.camp1bed.activeSelf);
		Assert.Equal(1, Saved().startedlevel4);

		Put(turok, snow.camp2, 2, 0);
		Talk(() => Global.level4campsite == 2, "camp 2");
		Assert.True(Global.beatlevel4snowmen && snow.camp2.activeSelf);
		Assert.Equal(2, Saved().level4campsite);

		Put(turok, snow.endlevel.gameObject);
		Host.Until(() => Loaded("volcano"), "level 6");
	}

	/// <summary>Once the snowmen have started, the shortcut is open: the camera pans, then Turok and Andar stand at its exit.</summary>
	[Fact]
	public void Snow_TheShortcutOpensAfterTheSnowmen_AndCarriesBothToItsExit()
	{
		Turok turok = Enter(4, () => Global.startedlevel4 = Global.level4snowmenstart = true);
		SnowLevel snow = Object.FindObjectOfType<SnowLevel>();
		Engine.Step(2);
		Assert.All(snow.throwers, t => Assert.False(t.gameObject.activeSelf));
		Put(turok, snow.shortcut.gameObject);
		Engine.Step(2);
		Assert.True(turok.cantcontrol);
		Assert.False(Object.FindObjectOfType<CameraControl>().targetturok);
		Host.Until(() => !turok.cantcontrol, "the pan's end", 300);
		Engine.Step(1);
		Assert.Equal(snow.shortcutexit.transform.position.x, turok.X, 3);
		Assert.Equal(11, Object.FindObjectOfType<Andar>().andarposnum);
		Assert.True(snow.bigtree.activeSelf);
	}

	/// <summary>Walking into the snow scene's own arena shuts its doors, walks Turok in and starts the giant flyer's fight.</summary>
	[Fact]
	public void Snow_WalkingIntoTheArenaStartsTheGiantFlyersFight()
	{
		Turok turok = Enter(4, () => Global.startedlevel4 = true);
		BossGiantFlying arena = Object.FindObjectOfType<SnowLevel>().bgf;
		HUD hud = Object.FindObjectOfType<HUD>();
		Engine.Step(2);
		Put(turok, arena.gameObject);
		Engine.Step(2);
		Assert.True(turok.snowjumper && !arena.exit.GetComponent<PolygonCollider2D>().isTrigger);
		Host.Until(() => Global.playsong, "the fight's song");
		Assert.Equal(-3, Global.songnum);
		Assert.NotEqual("wait", hud.giantflying.gamestate);
		Host.Until(() => hud.inboss, "the boss bar after the versus card");
	}

	// ---- job 29 --------------------------------------------------------------------------------

	[Fact]
	public void Cave_WalkInLosesAndar_Camp2AfterTheBoss_AndTheExitToTheSnow()
	{
		Turok turok = Enter(5);
		CaveLevel cave = Object.FindObjectOfType<CaveLevel>();
		Talk(() => Global.startedlevel5, "the first camp");
		Assert.True(Global.andargone);
		SaveData save = Saved();
		Assert.Equal(1, save.startedlevel5);
		Assert.Equal(1, save.andargone);
		Talk(() => !turok.cantcontrol, "Turok's search");
		Assert.Equal(cave.andartrapspot.transform.position.y + 20, Object.FindObjectOfType<Andar>().Y, 3);

		// The moon lizard's fight is job 52's; its end lets the level set up camp 2.
		cave.bml.gamestate = "done";
		Talk(() => Global.level5campsite == 2, "camp 2");
		Assert.True(cave.camp2.activeSelf);
		Assert.Equal(2, Saved().level5campsite);

		// A death after the win reloads the cave at camp 2 with the den open and its lizard gone.
		Global.level5beatmoonlizard = true;
		turok.hp = 0;
		Host.Until(() => Object.FindObjectOfType<Turok>() != turok && Loaded("cave"), "the restart at camp 2");
		Engine.Step(2);
		turok = Object.FindObjectOfType<Turok>();
		cave = Object.FindObjectOfType<CaveLevel>();
		Assert.Equal(100, turok.hp);
		Assert.False(cave.bml.moonlizard.gameObject.activeSelf);
		Assert.True(cave.bml.door.GetComponent<PolygonCollider2D>().isTrigger);

		Put(turok, cave.endlevel.gameObject);
		Host.Until(() => Loaded("Snow"), "level 4");
	}

	// ---- job 30 --------------------------------------------------------------------------------

	[Fact]
	public void Volcano_WalkInCamp_AndTheBloomEasesOnTheLavaTriggers()
	{
		Turok turok = Enter(6);
		LavaLevel lava = Object.FindObjectOfType<LavaLevel>();
		var bloom = lava.ppv.profile.GetSetting<UnityEngine.Rendering.PostProcessing.Bloom>();
		float knee = bloom.softKnee.value;
		Assert.True(turok.lava);
		Talk(() => Global.startedlevel6, "the first camp");
		Assert.True(lava.camp1.activeSelf && lava.foodstring.activeSelf);
		Assert.Equal(1, Saved().startedlevel6);
		Assert.Equal(knee, bloom.softKnee.value);

		Put(turok, lava.lavatrigger1.gameObject);
		Engine.Step(20);
		Assert.InRange(bloom.softKnee.value, knee + 0.09f, knee + 0.1f);
		Engine.Step(200);
		Assert.Equal(1f, bloom.softKnee.value, 2);
		Put(turok, lava.nolavatrigger2.gameObject);
		Engine.Step(200);
		Assert.Equal(0.5f, bloom.softKnee.value, 2);
	}

	// ---- job 31 --------------------------------------------------------------------------------

	/// <summary>The four pickups in the cave: each stops Turok, sets its flag and saves; a taken bone pile stays gone.</summary>
	[Fact]
	public void Pickups_EachSetsItsFlagAndSaves_AndTakenBonesStayGone()
	{
		Host.LevelExtras = n =>
		{
			Host.Make<HealingPlant>("HealingPlant", -30, 10);
			Host.Make<FlintArea>("FlintArea", -30, 20, f => f.flintstone = Host.Thing("flintstone", -30, 20));
			Host.Make<LizardSkinArea>("LizardSkinArea", -30, 30, l => l.skin = Host.Thing("skin", -30, 30));
		};
		Turok turok = Enter(5, () => Global.startedlevel5 = true);
		Engine.Step(2);

		Put(turok, Object.FindObjectOfType<HealingPlant>().gameObject);
		Talk(() => Global.healingplant, "the healing plant");
		Assert.True(Global.firstplant);
		Assert.Contains("ACHIEV_HEAL", Steamworks.SteamClient.Achievements);
		Assert.Equal(1, Saved().healingplant);
		Talk(() => !turok.cantcontrol, "free");

		FlintArea flint = Object.FindObjectOfType<FlintArea>();
		Put(turok, flint.gameObject, 0.8f, 0);
		Talk(() => Global.gotflintstones, "the flint");
		Assert.True(Global.foundflint && !flint.flintstone.activeSelf && !turok.cantcontrol);
		Assert.Contains("ACHIEV_FLINT", Steamworks.SteamClient.Achievements);
		Assert.Equal(1, Saved().gotflintstones);

		LizardSkinArea skin = Object.FindObjectOfType<LizardSkinArea>();
		Put(turok, skin.gameObject, 0.8f, 0);
		Talk(() => Global.level5gotskin, "the lizard skin");
		Assert.False(skin.skin.activeSelf || turok.cantcontrol);
		Assert.Equal(1, Saved().level5gotskin);

		BonePile bones = Object.FindObjectOfType<BonePile>();
		Put(turok, bones.gameObject);
		Talk(() => Global.bone5, "the bones");
		Assert.False(bones.gameObject.activeSelf || turok.cantcontrol);
		Assert.Equal(1, Saved().bone5);

		Global.gotolevel = 5;
		Host.Until(() => Object.FindObjectOfType<Turok>() != turok && Loaded("cave"), "the cave again");
		Engine.Step(2);
		Assert.Null(Object.FindObjectOfType<BonePile>());
	}

	// ---- job 32 --------------------------------------------------------------------------------

	/// <summary>The four one-time dialogues, set in the snow: each holds Turok until it ends, once, and not on the next visit.</summary>
	[Fact]
	public void OneTimeDialogues_PlayOnceHoldingTurok_AndNotOnTheNextVisit()
	{
		Host.LevelExtras = n =>
		{
			Host.Make<DarkEntrance>("DarkEntrance", -30, 10);
			Host.Make<SeeMist>("SeeMist", -30, 20);
			Host.Make<Snowballthrowers>("Snowballthrowers", -30, 30);
			Host.Make<SnowmenTracks>("SnowmenTracks", -30, 40);
		};
		Turok turok = Enter(4, () => Global.startedlevel4 = true);
		Engine.Step(2);
		Func<bool>[] flags = { () => Global.firstdark, () => Global.level6mist, () => Global.starteddeepsnow, () => Global.level4tracks };
		for (int i = 0; i < 4; i++)
		{
			turok.SetPosAndDir(-30, 10 + 10 * i, 0);
			Engine.Step(3);
			Assert.True(turok.cantcontrol);
			Talk(() => !turok.cantcontrol, "dialogue " + i);
			Assert.True(flags[i]());
			Put(turok, turok.gameObject, 5, 0);
			Engine.Step(3);
			Put(turok, turok.gameObject, -5, 0);
			Engine.Step(3);
			Assert.False(turok.cantcontrol);
		}

		Global.gotolevel = 4;
		Host.Until(() => Object.FindObjectOfType<Turok>() != turok && Loaded("Snow"), "the snow again");
		turok = Object.FindObjectOfType<Turok>();
		Engine.Step(2);
		for (int i = 0; i < 4; i++)
		{
			turok.SetPosAndDir(-30, 10 + 10 * i, 0);
			Engine.Step(3);
			Assert.False(turok.cantcontrol);
		}
	}
}
