// The encounters of the forest, water and jungle (jobs 33-47): each enemy and its orchestrator
// made as their scene holds them, with the real Turok, Andar, HUD, camera and effects pool.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public partial class EncounterTests : HostTest
{
	/// <summary>
	/// These are set by Cast and read by every helper and test, here and in EncounterRuleTests,
	/// which shares this partial class.
	/// </summary>
	Turok turok;
	Andar andar;
	HUD hud;

	/// <summary>The level's standing cast: Turok, Andar, the camera, the effects pool, the HUD and the VS sounds.</summary>
	void Cast(float x = 0, float y = 0, int difficulty = 2)
	{
		// Every test that calls Cast gets these two values, difficulty 2 unless another is passed,
		// before any object is made.
		Global.difficultylevel = difficulty;
		Global.armornum = 0;
		// The effects pool comes first: Turok's pooled arrows look it up as they are made.
		Host.Make<FXPOOL>("FXPOOL");
		// Turok and his knife and arrow prefabs get their tags in the setup callback.
		turok = Host.Make<Turok>("Turok", x, y, t =>
		{
			t.gameObject.tag = "Turok";
			// His hitbox prefab is a tagged trigger, so it reaches bodies that turn solid.
			t.attackprefab.gameObject.tag = "TurokAttack";
			t.attackprefab.GetComponent<Collider2D>().isTrigger = true;
			t.arrowprefab.gameObject.tag = "Arrow";
		});
		Host.Make<Camera>("Main Camera");
		// CameraControl is handed this Turok.
		Host.Make<CameraControl>("CameraControl", 0, 0, c => c.turok = turok);
		// Andar stands one unit left of Turok.
		andar = Host.Make<Andar>("Andar", x - 1, y, a => a.gameObject.tag = "Andar");
		// The HUD is given its three boss bars, which the boss tests read back through inboss and
		// inboss2.
		hud = Host.Make<HUD>("HUD", 0, 0, h =>
		{
			h.newbosshp = Host.Make<BossHP>("bosshp");
			h.newbosshp2 = Host.Make<BossHP>("bosshp2");
			h.newbosshp3 = Host.Make<BossHP>("bosshp3");
		});
		Host.Make<VSsounds>("VSsounds");
		turok.SkipWakup();
	}

	/// <summary>An enemy hitbox as its prefab holds it: tagged, with a trigger box of the given size (default 1).</summary>
	static T Armed<T>(T prefab, float w = 1, float h = 1) where T : Component
	{
		// The tag and trigger box make the hitbox the way the scene does; an existing
		// BoxCollider2D is reused, otherwise one is added.
		prefab.gameObject.tag = "DinoAttack";
		BoxCollider2D box = prefab.GetComponent<BoxCollider2D>() ?? prefab.gameObject.AddComponent<BoxCollider2D>();
		box.isTrigger = true;
		box.size = new Vector2(w, h);
		// Returning the prefab lets calls chain, as the Mosasaur test does when it sets damage on
		// the result.
		return prefab;
	}

	/// <summary>Gives every box and polygon of the object the same w by h rectangle.</summary>
	static T Sized<T>(T c, float w, float h) where T : Component
	{
		// Every box and polygon is centred on the object, so Sized(c, 6, 6) puts the corners at
		// plus and minus 3.
		foreach (BoxCollider2D b in c.GetComponents<BoxCollider2D>()) b.size = new Vector2(w, h);
		foreach (PolygonCollider2D p in c.GetComponents<PolygonCollider2D>())
		{
			// The corners go round the rectangle in order, so the polygon is the w by h box rather
			// than a crossed shape.
			p.points = new[] { new Vector2(-w / 2, -h / 2), new Vector2(w / 2, -h / 2), new Vector2(w / 2, h / 2), new Vector2(-w / 2, h / 2) };
		}
		return c;
	}

	/// <summary>A scene object switched off, as the scene keeps it until its orchestrator shows it.</summary>
	static T Off<T>(T c) where T : Component
	{
		// Off returns its argument so it can wrap a Make call, as Versus and the BlockTurtle test
		// do.
		c.gameObject.SetActive(false);
		return c;
	}

	/// <summary>n prefab assets holding the script, for the arrays of prefabs a scene fills.</summary>
	static T[] Prefabs<T>(int n) where T : Component
	{
		// Prefab names are the type name plus an index, so Prefabs<Trigger>(4) gives Trigger0 to
		// Trigger3.
		return Enumerable.Range(0, n).Select(i => Engine.Prefab<T>(typeof(T).Name + i)).ToArray();
	}

	/// <summary>
	/// The VS card starts switched off, for the orchestrator to show.
	/// </summary>
	static VersusScreen Versus() { return Off(Host.Make<VersusScreen>("VS")); }

	/// <summary>Runs on until the VS card has come and gone.</summary>
	static void VersusGone()
	{
		// Waits for the card to pause the game, then for every VersusScreen to be gone, and
		// expects the pause to be lifted by then.
		Host.Until(() => Global.gamepaused, "the VS card pauses the game");
		Host.Until(() => UnityEngine.Object.FindObjectOfType<VersusScreen>() == null, "the VS card goes");
		Assert.False(Global.gamepaused);
	}

	/// <summary>
	/// A single wall is parked at (-50, -50), out of the fights, like the other parked pieces.
	/// </summary>
	static InvisibleWall[] Walls() { return new[] { Host.Make<InvisibleWall>("wall", -50, -50) }; }

	/// <summary>A wall the scene makes solid or passable through its PolygonCollider2D.</summary>
	static GameObject Door(string name, float x, float y)
	{
		// The tests read this PolygonCollider2D: isTrigger false means the door is solid, true
		// means it is passable.
		GameObject g = Host.Thing(name, x, y);
		g.AddComponent<PolygonCollider2D>();
		return g;
	}

	/// <summary>One blow of Turok's knife of the given charge (1 to 3) landing on (x, y), along d.</summary>
	TurokAttack Slash(float x, float y, int charge, int d = 7)
	{
		// Each blow is a fresh tagged trigger, so an earlier blow's hit flag never carries over to
		// it.
		TurokAttack a = Host.Make<TurokAttack>("slash", x, y, t =>
		{
			t.gameObject.tag = "TurokAttack";
			t.GetComponent<Collider2D>().isTrigger = true;
		});
		a.Reset();
		// SetCharge takes 0 to 2, so a charge of 1 to 3 is shifted down by one.
		a.SetCharge(charge - 1);
		a.SetPos(x, y, d);
		// Three steps let the blow land before returning, so callers can read hp at once, as the
		// tests that expect 57 do.
		Engine.Step(3);
		return a;
	}

	/// <summary>Blows of the given charge on the target until it holds, a few steps apart; the blows struck.</summary>
	int SlashUntil(Func<Vector2> at, int charge, Func<bool> done, int gap = 25, int limit = 60)
	{
		// done is checked before each blow, so a target that is already down gives 0; each blow
		// reads the target's place anew and is followed by gap steps.
		for (int n = 0; n < limit; n++)
		{
			if (done()) return n;
			Vector2 p = at();
			Slash(p.x, p.y, charge);
			Engine.Step(gap);
		}
		// If done is still false after limit blows, the test fails with this exception.
		throw new TimeoutException("never fell");
	}

	/// <summary>One of Turok's arrows of the given strength, shot along d from (x, y).</summary>
	Arrow Shoot(float x, float y, int d, int strength)
	{
		// Reset, Add and Direction start the arrow from (x, y); callers step the engine until it
		// arrives.
		Arrow a = Host.Make<Arrow>("arrow", x, y, t => t.gameObject.tag = "Arrow");
		a.Reset();
		a.Add();
		a.Direction(x, y, d, 50, strength);
		return a;
	}

	/// <summary>
	/// Reads a field by name, public or not, such as hitwall, flyheight, gamestate or dead; a
	/// misspelt name makes GetField return null and the call throw.
	/// </summary>
	static object Get(object o, string f) { return o.GetType().GetField(f, System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance).GetValue(o); }
	/// <summary>
	/// Drops z, so positions compare as 2D points.
	/// </summary>
	static Vector2 At(Component c) { return c.transform.position; }

	/// <summary>
	/// WatchHp takes a snapshot and Hurt is true only once hp falls below it; used with Host.Until,
	/// it waits for the first hit after that moment.
	/// </summary>
	int hpBefore;
	void WatchHp() { hpBefore = turok.hp; }
	bool Hurt() { return turok.hp < hpBefore; }

	// ---- 33. Cavemen -----------------------------------------------------------------------

	[Fact]
	public void SingleCavemanFightsFleesAndSaves()
	{
		// The won flag starts false, and the test ends by seeing it set.
		Global.beatlevel1singlecaveman = false;
		Cast(0, 0);
		// The caveman comes from cavemanprefab, so its hitbox and four triggers are set on the
		// prefab before the orchestrator makes it.
		Host.Make<SingleCaveman>("SingleCaveman", 5, 0, s =>
		{
			Armed(s.cavemanprefab.attackprefab);
			s.cavemanprefab.triggerprefabs = Prefabs<Trigger>(4);
			s.entrance = Door("entrance", 3, 0);
			s.exit = Door("exit", 20, 0);
			s.invisiblewalls = Walls();
			s.vsscreen = Versus();
		});
		// Single throws unless exactly one caveman was made.
		Caveman cm = UnityEngine.Object.FindObjectsOfType<Caveman>().Single();
		turok.transform.position = new Vector3(5, 0, 0);
		Host.Until(() => Global.playsong, "the fight starts");
		// Song 12 is the one the cavemen, vine village and spider men fights all start.
		Assert.Equal(12, Global.songnum);
		Assert.False(cm.pause);
		VersusGone();
		WatchHp();
		Host.Until(Hurt, "the caveman hits Turok", 3000);
		// Full-charge blows, 25 steps apart, fell the caveman in exactly 4.
		Assert.Equal(4, SlashUntil(() => new Vector2(cm.X, cm.Y), 3, () => cm.dead));
		// Beating it also asks for a save and ends the song.
		Host.Until(() => Global.beatlevel1singlecaveman, "the caveman runs and the talk ends", 3000);
		Assert.True(Global.newsave);
		Assert.True(Global.endsong);
	}

	[Fact]
	public void CavemanGroupFightsAllFourThenTalksAndSaves()
	{
		Global.beatlevel1cavemen = false;
		Cast(0, 0);
		// The exit door is made apart so the test can check it is solid during the fight and
		// passable after it.
		GameObject exit = Door("exitdoor", 30, 0);
		Host.Make<CavemanGroup>("CavemanGroup", 2, 0, g =>
		{
			Armed(g.cavemanprefab.attackprefab);
			g.cavemanprefab.triggerprefabs = Prefabs<Trigger>(4);
			g.turokspot = Host.Thing("turokspot", 3, 0);
			g.turokspot2 = Host.Thing("turokspot2", 6, 2);
			g.andarspot = Host.Thing("andarspot", 2, 1);
			g.exitdoor = exit;
			g.invisiblewalls = Walls();
			g.vsscreen = Versus();
		});
		// The group makes four cavemen at once from its prefab.
		Caveman[] cavemen = UnityEngine.Object.FindObjectsOfType<Caveman>();
		Assert.Equal(4, cavemen.Length);
		turok.transform.position = new Vector3(2, 0, 0);
		Host.Until(() => Global.playsong, "the group's fight starts");
		Assert.Equal(12, Global.songnum);
		Assert.False(exit.GetComponent<PolygonCollider2D>().isTrigger);
		// Each caveman is struck in turn until dead; SlashUntil fails the test if any one outlasts
		// 60 blows.
		foreach (Caveman cm in cavemen) SlashUntil(() => new Vector2(cm.X, cm.Y), 3, () => cm.dead);
		Host.Until(() => Global.beatlevel1cavemen, "the cavemen talk", 3000);
		Assert.True(Global.newsave);
		Assert.True(exit.GetComponent<PolygonCollider2D>().isTrigger);
	}

	// ---- 34. Small honkers -----------------------------------------------------------------

	[Fact]
	public void HallOfSmallSendsTheGroupAndEndsItsSong()
	{
		Global.beatlevel1hallofsmall = false;
		// Turok starts at (0, 3), off the hall, and the group trigger waits at (0, -6).
		Cast(0, 3);
		Trigger group = Host.Make<Trigger>("grouptrigger", 0, -6);
		Host.Make<HallofSmall>("HallofSmall", 0, 0, h =>
		{
			Armed(h.sfehprefab.attackprefab);
			h.grouptrigger = group;
		});
		Engine.Step(5);
		// Five steps with Turok away bring no honker.
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<Sfeh>());
		turok.transform.position = new Vector3(0, 0, 0);
		WatchHp();
		Host.Until(() => UnityEngine.Object.FindObjectsOfType<Sfeh>().Length == 1, "the first honker comes");
		Sfeh first = UnityEngine.Object.FindObjectOfType<Sfeh>();
		Host.Until(Hurt, "the honker bites", 3000);
		// Charge 2 blows fall until the first honker is dead.
		SlashUntil(() => At(first), 2, () => first.dead);
		turok.transform.position = new Vector3(0, -6, 0);
		// Stepping on the group trigger plays song -9 and already marks the hall as won.
		Host.Until(() => Global.playsong, "the group comes");
		Assert.Equal(-9, Global.songnum);
		Assert.True(Global.beatlevel1hallofsmall);
		// FindObjectsOfType is taken once, so every honker present at that moment is struck down
		// before the song ends.
		foreach (Sfeh s in UnityEngine.Object.FindObjectsOfType<Sfeh>()) SlashUntil(() => At(s), 2, () => s.dead);
		Host.Until(() => Global.endsong, "the song ends");
	}

	// ---- 35. Bear cave ---------------------------------------------------------------------

	Bear bear;
	/// <summary>
	/// Set by Cave, and read by the bear tests here and in EncounterRuleTests.
	/// </summary>
	Trigger bearexit;

	/// <summary>The bear with its effects and its attack, which are children of it in the scene.</summary>
	static Bear Bear(float x, float y)
	{
		// The ten effects and the 4 by 3 bite box are parked at (-50, -50), and the bear starts
		// paused.
		return Host.Make<Bear>("Bear", x, y, b =>
		{
			b.effects = Host.Many<fx>(10, "beareffect", -50, -50);
			b.attackprefab = Armed(Host.Make<DinoAttack>("bearattack", -50, -50), 4, 3);
			b.paused = true;
		});
	}

	/// <summary>The bear's cave with its armor maker; the cast comes first.</summary>
	BearCave Cave()
	{
		// The armor maker and its speech bubble sit at (40, 40), out of the fight.
		Host.Make<ArmorMaker>("ArmorMaker", 40, 40, a => a.sb = Host.Make<SpeechBubble>("sb", 40, 40));
		bear = Bear(0, 0);
		bearexit = Host.Make<Trigger>("exittrigger", 0, 12);
		// The cave stands at (0, 2), where the tests put Turok to start the fight; the exit
		// trigger is at (0, 12).
		return Host.Make<BearCave>("BearCave", 0, 2, c =>
		{
			c.bear = bear;
			c.exittrigger = bearexit;
			c.walkpos = Host.Thing("walkpos", 1, 3);
			c.telespot = Host.Thing("telespot", 10, 10);
			c.door = Door("door", 0, 8);
			c.vsscreen = Versus();
		});
	}

	[Fact]
	public void BearCaveFightWinsTheBearArmor()
	{
		Global.beatlevel1bear = false;
		Cast(0, 5);
		Cave();
		turok.transform.position = new Vector3(0, 2, 0);
		Host.Until(() => Global.playsong, "the bear fight starts", 3000);
		Assert.Equal(-2, Global.songnum);
		Host.Until(() => hud.inboss2, "the boss bar shows");
		Assert.True(Global.level1startedbear);
		// Turok is moved beside the bear and waits there to be hit.
		turok.transform.position = new Vector3(2.9f, 0.4f, 0);
		WatchHp();
		Host.Until(Hurt, "the bear hits Turok", 3000);
		int shots = 0;
		// Arrows of strength 6 go one every 10 steps from a unit left of the bear; 10 of them, 10
		// times 6, take all of its 60 hp.
		while (bear.hp > 0 && shots < 40)
		{
			Shoot(At(bear).x - 1, At(bear).y, 7, 6);
			shots++;
			Engine.Step(10);
		}
		Assert.Equal(10, shots);
		Host.Until(() => Global.beatlevel1bear, "the bear falls and the armor is made", 3000);
		// The win gives the first armor, the bear armor, and raises Turok to 140 hp.
		Assert.Equal(1, Global.armornum);
		Assert.True(turok.beararmor);
		Assert.Equal(140, turok.hp);
		Assert.True(Global.newsave);
		Assert.Contains("ACHIEV_BEAR", Steamworks.SteamClient.Achievements);
	}

	// ---- 36. Three-horn boss ---------------------------------------------------------------

	/// <summary>The three-horn's arena, its trigger at (x, 0): the boss comes from its prefab when Turok enters.</summary>
	static BossThreeHorned ThreeHornArena(float x)
	{
		return Host.Make<BossThreeHorned>("BossThreeHorned", x, 0, b =>
		{
			// Five 3 by 2 attack hitboxes and four triggers are all set on the prefab the arena
			// makes the boss from.
			b.threehornprefab.attackprefab = Prefabs<DinoAttack>(5).Select(a => Armed(a, 3, 2)).ToArray();
			b.threehornprefab.triggersprefab = Prefabs<Trigger>(4);
			// One body shape for each of the four run directions.
			for (int i = 0; i < 3; i++) b.threehornprefab.gameObject.AddComponent<PolygonCollider2D>().isTrigger = true;
			// door stands 10 units right of the arena trigger and door2 20 units left of it.
			b.door = Door("door", x + 10, 0);
			b.door2 = Door("door2", x - 20, 0);
			b.invisiblewalls = Walls();
			b.vsscreen = Versus();
		});
	}

	[Fact]
	public void ThreeHornBossFallsAndSendsTurokToTheWater()
	{
		Global.level1beatthreehorn = false;
		Cast(20, 5);
		ThreeHornArena(20);
		turok.transform.position = new Vector3(20, 0, 0);
		Host.Until(() => Global.playsong, "the three-horn fight starts", 3000);
		Assert.Equal(-2, Global.songnum);
		ThreeHorn th = UnityEngine.Object.FindObjectOfType<ThreeHorn>();
		WatchHp();
		// The boss has run Turok down once before the loop begins.
		Host.Until(Hurt, "the three-horn runs Turok down", 3000);
		// The loop runs up to 5000 steps, and a full-charge blow goes in only on steps where
		// hitwall is set, since outside a crash a blow takes just 1.
		for (int i = 0; i < 5000 && !th.dead; i++)
		{
			Engine.Step(1);
			// Turok is kept alive through the long fights.
			turok.hp = 100;
			if ((bool)Get(th, "hitwall")) Slash(th.X, th.Y, 3);
		}
		// By the time the boss dies, the song has reached its second half.
		Assert.True(Global.secondhalfsong);
		Host.Until(() => Global.level1beatthreehorn, "the boss falls and the talk ends", 3000);
		// Winning sends Turok to level 2.
		Assert.Equal(2, Global.gotolevel);
		Assert.True(Global.newsave);
		Assert.Contains("ACHIEV_FOREST", Steamworks.SteamClient.Achievements);
	}

	// ---- 37. Crabs and rocks ---------------------------------------------------------------

	/// <summary>Turok lifts the rock with Y/Q, the aim is put on the cell under the point at (the stick's part), and Y/Q throws it.</summary>
	void ThrowRock(Rock r, Vector2 at, Vector2 grid)
	{
		// Turok stands 0.3 units right of the rock.
		turok.transform.position = r.transform.position + new Vector3(0.3f, 0, 0);
		// Out of a knockback, inside the immunity after it, so no nip drops the rock.
		Host.Until(() => turok.hittime <= 24, "Turok stands");
		Engine.Step(2);
		// The first press lifts the rock and arms the aim; the second throws it.
		Host.Press("p1interact");
		Assert.True(r.throwtarget);
		// The grid of CrabArea: x = gx + 1.25 (cx + cy), y = gy + 0.7475 (cx - cy).
		float s = (at.x - grid.x) / 1.25f, d = (at.y - grid.y) / (1.25f * 0.598f);
		// Rounding picks the cell nearest the point.
		r.throwx = Mathf.RoundToInt((s + d) / 2);
		r.throwy = Mathf.RoundToInt((s - d) / 2);
		Host.Press("p1interact");
		Assert.True(r.thrown);
		// Thirty steps let the rock land.
		Engine.Step(30);
	}

	/// <summary>The crab area with its start trigger at (x, 0) and its grid from (x + 2, 0).</summary>
	static CrabArea CrabField(float x)
	{
		// The area stands at x + 5, between its start trigger at x and its door at x + 20.
		return Host.Make<CrabArea>("CrabArea", x + 5, 0, a =>
		{
			Armed(a.crabprefab.attackprefab);
			a.crabprefab.printprefabs = Prefabs<FootPrint>(3);
			a.rockprefab.gameObject.tag = "Rock";
			a.starttrigger = Host.Make<Trigger>("starttrigger", x, 0);
			a.gridpos = Host.Thing("gridpos", x + 2, 0);
			a.door = Door("door", x + 20, 0);
		});
	}

	[Fact]
	public void CrabsBounceTheKnifeAndDieUnderThrownRocks()
	{
		Global.beatlevel2crabs = false;
		Cast(0, 0);
		GameObject grid = CrabField(0).gridpos;
		// Four crabs and three rocks come with the area.
		Crab[] crabs = UnityEngine.Object.FindObjectsOfType<Crab>();
		Rock[] rocks = UnityEngine.Object.FindObjectsOfType<Rock>();
		Assert.Equal(4, crabs.Length);
		Assert.Equal(3, rocks.Length);
		Engine.Step(5);
		// Five steps in, no crab stands.
		Assert.All(crabs, c => Assert.False(c.stand));
		Crab first = crabs[0];
		// Turok stays one unit left of the first crab until it nips him; a full-charge blow then
		// only bounces off.
		turok.transform.position = first.transform.position + new Vector3(-1, 0, 0);
		WatchHp();
		Host.Until(Hurt, "a crab nips Turok", 3000);
		Slash(At(first).x, At(first).y, 3);
		Assert.True(turok.attackbounce);
		Assert.False(first.dead);
		foreach (Crab c in crabs)
		{
			// Each crab gets up to 10 throws, each with a rock that is neither lifted nor flagged
			// thrown; First throws if no such rock is left.
			for (int n = 0; n < 10 && !c.dead; n++) ThrowRock(rocks.First(r => !r.thrown && !r.throwtarget), At(c), grid.transform.position);
			Assert.True(c.dead);
		}
		// Within 10 steps of the last kill the area marks the crabs beaten.
		Host.Until(() => Global.beatlevel2crabs, "the area sees every crab dead", 10);
	}

	// ---- 38. Turtle people -----------------------------------------------------------------

	Raft raft;

	/// <summary>Turok and Andar on the raft, as the water level holds them.</summary>
	void OnRaft(int difficulty = 2)
	{
		// Cast puts Turok at the origin and Andar one unit left of him, both on the raft.
		Cast(0, 0, difficulty);
		raft = Host.Make<Raft>("Raft", 0, 0, r =>
		{
			r.gameObject.tag = "Raft";
			// The raft gets its tag and a 4 by 3 box.
			r.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(4, 3);
		});
	}

	[Fact]
	public void TurtlePersonSurfacesThrowsAtTheRaftAndSinks()
	{
		OnRaft();
		TurtlePerson tp = Pooled<TurtlePerson>(p => { }, e => e.gameObject.SetActive(false));
		// The Turtle is looked up rather than made, so it comes with the turtle person.
		Turtle turtle = UnityEngine.Object.FindObjectOfType<Turtle>();
		tp.gameObject.SetActive(true);
		// The turtle person surfaces 6 units left of the raft and 2.5 above it.
		tp.SetPos(raft.X - 6, raft.Y + 2.5f, 1);
		WatchHp();
		Host.Until(Hurt, "a sling stone hits Turok on the raft", 3000);
		// A sling stone takes 10.
		Assert.Equal(hpBefore - 10, turok.hp);
		Assert.False(turtle.dive);
		Slash(At(tp).x, At(tp).y, 3);
		Host.Until(() => !tp.gameObject.activeSelf, "the turtle person sinks");
		// Sinking sends its turtle diving and switches the turtle off.
		Assert.True(turtle.dive);
		Assert.False(turtle.gameObject.activeSelf);
	}

	// ---- 39. Water honkers -----------------------------------------------------------------

	/// <summary>A pooled enemy as the water level keeps it: instantiated from its prefab, then removed until a wave adds it.</summary>
	static T Pooled<T>(Action<T> prefab, Action<T> remove) where T : Component
	{
		// The prefab is set up before Instantiate so the copy carries the changes; remove then
		// puts the copy in its pooled state.
		T p = Engine.Prefab<T>(typeof(T).Name);
		prefab(p);
		T e = UnityEngine.Object.Instantiate(p);
		remove(e);
		return e;
	}

	[Fact]
	public void SawToothLungesAtTheRaftAndDiesToOneArrow()
	{
		OnRaft();
		// The sawtooth is added 30 units right of the raft.
		SawTooth st = Pooled<SawTooth>(p => Armed(p.attackprefab, 2, 2), e => e.Remove());
		st.Add();
		st.Setpos(raft.X + 30, raft.Y);
		WatchHp();
		Host.Until(Hurt, "the sawtooth bites on the raft", 3000);
		Assert.False(st.dead);
		// The arrow waits until the sawtooth is more than 3 units from Turok along x; a strength 1
		// arrow then kills it within 20 steps.
		Host.Until(() => Mathf.Abs(At(st).x - turok.X) > 3, "the sawtooth swims off");
		Shoot(At(st).x - 1, At(st).y, 7, 1);
		Host.Until(() => st.dead, "the arrow kills it", 20);
	}

	// ---- 40. Mosasaur ----------------------------------------------------------------------

	[Fact]
	public void MosasaurSurfacesBitesTheRaftAndDiesToOneBlow()
	{
		OnRaft();
		// Its code never sets the bite's damage: the prefab carries it.
		Mosasaur m = Host.Make<Mosasaur>("Mosasaur", 0, -20, s => Armed(s.attackprefab, 4, 3).damage = 2);
		WatchHp();
		Host.Until(Hurt, "the mosasaur bites on the raft", 3000);
		Assert.False(m.dead);
		// One blow of charge 1 kills it.
		Slash(At(m).x, At(m).y, 1);
		Assert.True(m.dead);
	}

	// ---- 41. Long-neck boss ----------------------------------------------------------------

	[Fact]
	public void LongneckStrikesTheRaftAndFallsToBlowsOnItsNeck()
	{
		OnRaft();
		Longneck prefab = Engine.Prefab<Longneck>("longneck");
		// The neck reaches over the raft.
		Sized(prefab.a1prefab, 6, 6);
		Longneck ln = UnityEngine.Object.Instantiate(prefab);
		// SetPos takes two points: the first 10 right of and 10 above the raft, the second 1.3
		// right of and 2.8 above it.
		ln.SetPos(raft.X + 10, raft.Y + 10, raft.X + 1.3f, raft.Y + 2.8f);
		Assert.Equal(80, ln.maxhp);
		WatchHp();
		Host.Until(Hurt, "the long neck strikes Turok", 3000);
		int blows = 0;
		// Turok's hp is restored before every blow; blows land just left of and above the neck's
		// origin every 8 steps, the 5 here plus the 3 inside Slash, up to 200 of them.
		while (!ln.dead && blows < 200)
		{
			turok.hp = 100;
			Slash(ln.transform.position.x - 0.2f, ln.transform.position.y + 0.2f, 3);
			Engine.Step(5);
			blows++;
		}
		Assert.True(ln.dead);
		Assert.Equal(0, ln.hp);
	}

	// ---- 42. Vine village ------------------------------------------------------------------

	[Fact]
	public void VineVillageTrapsAndarThenFallsWaveByWaveAndOpensTheBridge()
	{
		Global.level3andarcaptured = false;
		Global.andargone = false;
		Global.beatlevel3monkeymen = false;
		Cast(0, 0);
		// Ten monkey men stand in two rows of five, man i at (4 + i % 5, 3 + i / 5), so man 7
		// stands at (6, 4).
		MonkeyMen[] men = Enumerable.Range(0, 10).Select(i => Host.Make<MonkeyMen>("monkeyman" + i, 4 + i % 5, 3 + i / 5, m => Armed(m.attackprefab))).ToArray();
		GameObject bridge = Door("bridge", 20, 0);
		Host.Make<VineVillage>("VineVillage", 0, 0, v =>
		{
			v.monkeymen = men;
			// Wave 2 is empty.
			v.monkeymenwave2 = new MonkeyMen[0];
			v.twalkpos = Host.Thing("twalkpos", 2, 0);
			v.awalkpos = Host.Thing("awalkpos", andar.X, andar.Y);
			v.andartrappos = Host.Thing("andartrappos", 0, 6);
			v.door = Door("door", -5, 0);
			v.bridge = bridge;
			v.vinetrap = Host.Thing("vinetrap", 0, 20);
			v.rocks = Host.Thing("rocks", 20, 2);
			v.invisiblewall = Host.Make<InvisibleWall>("wall", -50, -50);
			v.vsscreen = Versus();
		});
		// Turok is not moved: the trap springs and Andar is caught with Turok still at the origin.
		Host.Until(() => Global.playsong, "the trap springs and the fight starts", 3000);
		Assert.Equal(12, Global.songnum);
		Assert.True(Global.level3andarcaptured);
		Assert.True(Global.andargone);
		Assert.True(andar.vinetrap);
		VersusGone();
		WatchHp();
		// Each listed man must join the fight before Turok is set one unit to its left and strikes
		// it.
		foreach (int i in new[] { 0, 1, 2, 3, 4, 5, 6, 9 })
		{
			Host.Until(() => men[i].fight, "monkey man " + i + " joins", 3000);
			turok.transform.position = men[i].transform.position + new Vector3(-1, 0, 0);
			SlashUntil(() => At(men[i]), 3, () => men[i].dead, 40);
		}
		// hpBefore was taken before the fight, so this checks that Turok was hurt at some point
		// during it.
		Assert.True(Hurt());
		Host.Until(() => Global.beatlevel3monkeymen, "the leader talks", 3000);
		Assert.True(Global.newsave);
		// Winning leaves the bridge passable.
		Assert.True(bridge.GetComponent<PolygonCollider2D>().isTrigger);
	}

	// ---- 43. Spider men --------------------------------------------------------------------

	static SpidermenArea SpiderPit(float x, Spidermen[] wave1, Spidermen[] wave2, Spidermen[] wave3)
	{
		return Host.Make<SpidermenArea>("SpidermenArea", x, 0, a =>
		{
			a.spidermens = wave1;
			a.spidermenwave2 = wave2;
			a.spidermenwave3 = wave3;
			// door1 stands 4 units left of x and door2 12 right; Turok's walk spot is 1 right.
			a.door1 = Door("door1", x - 4, 0);
			a.door2 = Door("door2", x + 12, 0);
			a.twalkpos = Host.Thing("twalkpos", x + 1, 0);
			a.invisiblewalls = Walls();
			a.vsscreen = Versus();
		});
	}

	static Spidermen Spiderman(int i, bool thrower = false)
	{
		// Man i stands at (3 + i, 2 - i % 2): even ones at y 2 and odd ones at y 1, so man 3 is at
		// (6, 1).
		return Host.Make<Spidermen>("spiderman" + i, 3 + i, 2 - i % 2, m =>
		{
			Armed(m.attackprefab);
			// The scene has them dig up out of the ground (nothing in code sets digup).
			m.digup = true;
			m.throwtype = thrower;
		});
	}

	[Fact]
	public void SpidermenAreaRunsThreeWavesThenSaves()
	{
		Global.startedlevel3spidermen = false;
		Global.beatlevel3spidermen = false;
		Cast(0, 0);
		// The waves hold two, one and two men, with a thrower in the first and in the last.
		Spidermen[] wave1 = { Spiderman(0, true), Spiderman(1) }, wave2 = { Spiderman(2) }, wave3 = { Spiderman(3), Spiderman(4, true) };
		SpidermenArea area = SpiderPit(0, wave1, wave2, wave3);
		GameObject door1 = area.door1, door2 = area.door2;
		Host.Until(() => Global.playsong, "the spider men talk and the fight starts", 3000);
		Assert.Equal(12, Global.songnum);
		Assert.True(Global.startedlevel3spidermen);
		// door1 is solid once the fight starts, and door2 is passable after the win.
		Assert.False(door1.GetComponent<PolygonCollider2D>().isTrigger);
		VersusGone();
		WatchHp();
		Host.Until(Hurt, "a spider man hurts Turok", 3000);
		foreach (Spidermen m in wave1.Concat(wave2).Concat(wave3))
		{
			// Each man must join before it is struck; later waves may take up to 5000 steps to
			// arrive.
			Host.Until(() => m.fight, m.name + " comes", 5000);
			SlashUntil(() => At(m), 3, () => m.dead, 40);
		}
		Host.Until(() => Global.beatlevel3spidermen, "the area is won", 20);
		Assert.True(Global.newsave);
		Assert.True(Global.endsong);
		Assert.True(door2.GetComponent<PolygonCollider2D>().isTrigger);
	}

	// ---- 44. The killer-honker chase -------------------------------------------------------

	[Fact]
	public void KillerHonkerChaseCatchesTurokThenEndsAtTheRock()
	{
		Global.beatlevel3chase = false;
		Cast(0, 0);
		KillerHonker kh = Host.Make<KillerHonker>("KillerHonker", 20, 0, k =>
		{
			Armed(k.attackprefab);
			k.animations = new RuntimeAnimatorController[22];
			k.attacktrigger = Host.Make<Trigger>("attacktrigger", 20, 0);
			// The body boxes are children of the boss.
			k.collisionbox = Sized(Host.Make<Trigger>("collisionbox", 20, 0), 3, 2);
			k.collisionbox2 = Sized(Host.Make<Trigger>("collisionbox2", 20, 1), 2, 2);
			// Parenting keeps both boxes on the boss as it moves; the final blow aims at
			// collisionbox.
			k.collisionbox.transform.SetParent(k.transform);
			k.collisionbox2.transform.SetParent(k.transform);
		});
		Trigger reached = Sized(Host.Make<Trigger>("turoktrigger", 24, -2.5f), 6, 3);
		BossKillerHonker boss = Host.Make<BossKillerHonker>("BossKillerHonker", 0, 0, b =>
		{
			b.killerhonker = kh;
			b.chasestartpos = Host.Thing("chasestartpos", 2, 0);
			b.rock = Host.Make<BackgroundObject>("rock", 18, 4);
			b.cameratarget = Host.Thing("cameratarget", 18, 0);
			b.monkeymen = Host.Many<MonkeyMen>(3, "monkeyman", 22, 4);
			b.andarpos = Host.Thing("andarpos", 18, 6);
			b.turoktrigger = reached;
			b.jmpdn = Host.Make<JumpDown>("jumpdown", 25, 2.5f);
		});
		Host.Until(() => kh.chasing, "Andar jumps down and Turok walks in", 3000);
		// The chase leaves Turok at exactly 1 hp.
		Host.Until(() => turok.hp == 1, "the honker runs Turok down");
		Host.Until(() => Global.beatlevel3chase, "the chase ends at the rock", 3000);
		// gamestate is private and read through reflection; battle is the state that follows the
		// monkey men's talk.
		Host.Until(() => (string)Get(boss, "gamestate") == "battle", "the monkey men talk", 3000);
		// Arrows do a fifth of their strength; the last blow lands once it has fallen.
		Host.Until(() =>
		{
			turok.hp = 100;
			if (kh.hp > 0) Shoot(At(kh).x - 1, At(kh).y, 7, 11);
			else Slash(At(kh.collisionbox).x, At(kh.collisionbox).y, 3);
			return kh.dead;
		}, "the honker falls", 5000);
		// Within 800 steps of the honker's fall the game heads to the main menu.
		Host.Until(() => Global.gotomainmenu, "the chapter ends", 800);
	}

	// ---- 45. Jungle boss -------------------------------------------------------------------

	[Fact]
	public void JungleBossStepsTheSongFreesAndarAndSendsTurokToTheCave()
	{
		Global.level3beatkillerhonker = false;
		// Andar starts caught in the vine trap, as the vine village leaves him.
		Global.andargone = true;
		Cast(0, 0);
		andar.vinetrap = true;
		NewKillerHonker kh = Host.Make<NewKillerHonker>("NewKillerHonker", 8, 0, k => Armed(k.attackprefab, 3, 2));
		GameObject door = Door("doorwall", -3, 0), exit = Door("exitwall", 20, 0);
		Host.Make<NewJungleBoss>("NewJungleBoss", 0, 0, b =>
		{
			b.twalkpos = Host.Thing("twalkpos", 2, 0);
			b.doorwall = door;
			b.exitwall = exit;
			b.invisiblewalls = Walls();
			b.monkeymen = Host.Many<MonkeyMen>(4, "monkeyman", 4, 8);
			b.vsscreen = Versus();
		});
		Host.Until(() => Global.playsong, "Turok walks in and the fight starts", 3000);
		// Song -5 starts and the door wall turns solid.
		Assert.Equal(-5, Global.songnum);
		Assert.False(door.GetComponent<PolygonCollider2D>().isTrigger);
		VersusGone();
		Engine.Step(2);
		// The boss bar shows through inboss, and the boss has 120 hp.
		Assert.True(hud.inboss);
		Assert.Equal(120, kh.maxhp);
		turok.transform.position = new Vector3(8, 0, 0);
		WatchHp();
		Host.Until(Hurt, "the honker hurts Turok", 3000);
		int steps = 0, songsteps = 0;
		Host.Until(() =>
		{
			turok.hp = 100;
			// Each song step is counted and its flag cleared so none is counted twice, and an
			// arrow of strength 6 goes every sixth check; a fifth of 120 is 24, so the four steps
			// match 96, 72, 48 and 24.
			if (Global.songstep) songsteps++;
			Global.songstep = false;
			if (++steps % 6 == 0) Shoot(At(kh).x - 1, At(kh).y, 7, 6);
			return kh.gamestate == "dead";
		}, "the honker falls to arrows", 5000);
		// One step of the song at each fifth of its health lost.
		Assert.Equal(4, songsteps);
		Assert.True(Global.endsong);
		Host.Until(() => Global.level3beatkillerhonker, "the monkey men and Andar talk", 3000);
		// Winning frees Andar and clears andargone.
		Assert.False(andar.vinetrap);
		Assert.False(Global.andargone);
		Assert.True(Global.newsave);
		// Turok heads to level 5 within 1000 steps, and the exit wall is then passable.
		Host.Until(() => Global.gotolevel == 5, "Turok heads for the cave", 1000);
		Assert.Contains("ACHIEV_JUNGLE", Steamworks.SteamClient.Achievements);
		Assert.True(exit.GetComponent<PolygonCollider2D>().isTrigger);
	}

	// ---- 46. Grass honkers -----------------------------------------------------------------

	[Fact]
	public void GrassHonkersWakeWhenTurokEntersLeapAtHimAndFall()
	{
		Cast(0, 6);
		// The honker waits at (6, 0) while Turok stands at (0, 6).
		GrassHonker gh = Host.Make<GrassHonker>("GrassHonker", 6, 0);
		Host.Make<GrassHonkerArea>("GrassHonkerArea", 0, 0, a => a.grasshonkers = new[] { gh });
		Engine.Step(100);
		// A hundred steps with Turok outside leave it unmoved.
		Assert.Equal(new Vector2(6, 0), At(gh));
		turok.transform.position = Vector3.zero;
		Host.Until(() => turok.hittime > 0, "the honker leaps into Turok", 3000);
		// Blows come 2 steps apart; done tests gh == null first, since a destroyed Unity object
		// compares equal to null, then the private dead field; 34 blows are needed.
		Assert.Equal(34, SlashUntil(() => At(gh), 3, () => gh == null || (bool)Get(gh, "dead"), 2, 60));
		// The dead honker is removed within 30 steps.
		Host.Until(() => gh == null, "the dead honker is removed", 30);
	}

	// ---- 47. Flying honkers ----------------------------------------------------------------

	[Fact]
	public void FlyingHonkerDivesAtTurokAndDiesToOneBlowOnTheGround()
	{
		Cast(0, 0);
		FlyingHonker fh = Host.Make<FlyingHonker>("FlyingHonker", 10, 5);
		WatchHp();
		Host.Until(Hurt, "the honker dives into Turok", 3000);
		// The dive takes 10.
		Assert.Equal(hpBefore - 10, turok.hp);
		// Each check restores Turok and strikes with charge 1; only a blow that comes while the
		// honker is low kills it.
		Host.Until(() =>
		{
			turok.hp = 100;
			Slash(At(fh).x, At(fh).y, 1);
			return fh.dead;
		}, "a blow lands while it is low", 3000);
		// Once dead, it is switched off after falling.
		Host.Until(() => !fh.gameObject.activeSelf, "the dead honker falls away");
	}

	[Fact]
	public void FlyingHonkerAreaSendsTheBirdsBackToTheirPerches()
	{
		Cast(0, 0);
		FlyingHonker fh = Host.Make<FlyingHonker>("FlyingHonker", 10, 5);
		// The area stands at (-40, 0), far from the perch at (10, 5).
		Host.Make<FlyingHonkerArea>("FlyingHonkerArea", -40, 0);
		// Distances here add the x and y gaps, and a sum over 1 means the honker has left its
		// perch.
		Host.Until(() => Mathf.Abs(At(fh).x - 10) + Mathf.Abs(At(fh).y - 5) > 1, "the honker takes off");
		turok.transform.position = new Vector3(-40, 0, 0);
		Engine.Step(2);
		// Two steps after Turok enters the area, the honker is sent back.
		Assert.True(fh.gobacktostart);
		Host.Until(() => Mathf.Abs(At(fh).x - 10) + Mathf.Abs(At(fh).y - 5) < 0.5f, "the honker is back on its perch", 3000);
		Assert.False(fh.gobacktostart);
		Vector2 perch = At(fh);
		// Back on its perch, it stays put for 100 steps.
		Engine.Step(100);
		Assert.Equal(perch, At(fh));
	}
}
