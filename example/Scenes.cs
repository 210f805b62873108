// The host's part for the scenes Global loads by name: in the engine a scene file says what each
// holds; here each name is registered with the code that creates its objects (the project's own
// scripts that the scene's scripts look up, with blanks for art).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Host
{
	/// <summary>The level scene of each levelnum, as Global names them.</summary>
	public static readonly string[] LevelScenes = { null, "newforest", "newwater", "newjungle", "Snow", "cave", "volcano" };

	/// <summary>Extra objects a test or the example wants in a level when it loads.</summary>
	public static Action<int> LevelExtras;

	static void RegisterScenes()
	{
		LevelExtras = null;
		Engine.RegisterScene("TitleScreen", TitleScreen);
		Engine.RegisterScene("Credits", () => Make<Credits>("Credits", 0, -10));
		for (int n = 1; n <= 6; n++)
		{
			int levelnum = n;
			Engine.RegisterScene(LevelScenes[n], () => Level(levelnum));
		}
	}

	/// <summary>The title screen: the menu with its five entries, three difficulties and the legal page.</summary>
	static void TitleScreen()
	{
		Make<MainMenu>("MainMenu", 0, 0, m =>
		{
			m.maintext = Many<HUDIMAGE>(5, "maintext", -2, 0);
			m.difficultytext = Many<HUDIMAGE>(3, "difficultytext", -2, -2);
			m.movers = Many<MouseOver>(5, "mover", -2, 0);
			m.main = Thing("main");
			m.difficulty = Thing("difficulty", 0, 0, false);
			m.legal = Thing("legal", 0, 0, false);
			m.legalback = Thing("legalback", 0, 0, false);
		});
	}

	/// <summary>
	/// A level: the effects pool, the player, the camera and its control, the
	/// companion, the HUD, the versus sounds, the bone pile, then the level's own script with the
	/// scene objects that it and what its Start looks up need. Where the scene's place for an object
	/// matters (the tutorial's ground, the raft, the maze, a second camp away from the first, the
	/// bosses out of the way) it is given; the rest stand in a row (see Hold).
	/// </summary>
	static void Level(int levelnum)
	{
		row = 0;
		Make<FXPOOL>("FXPOOL", 0, 0);
		// Snow prints are left only where the snow level's prefab is set.
		Turok turok = Make<Turok>("Turok", 0, 0, t => t.snowprintprefab = levelnum == 4 ? t.snowprintprefab : null);
		Make<Camera>("Main Camera", 0, 0);
		CameraControl camerac = Make<CameraControl>("CameraControl", 0, 0, c => c.turok = turok);
		Make<Andar>("Andar", -1, 0, a => a.snowprintprefab = levelnum == 4 ? a.snowprintprefab : null);
		HUD hud = Make<HUD>("HUD", 0, 0);
		Make<VSsounds>("VSsounds", 0, 0);
		Make<BonePile>("BonePile", 0, -20);
		switch (levelnum)
		{
			case 1:
				Make<ClimbBlocker>("ClimbBlocker", 30, 10, b =>
				{
					b.climbtrigger = Make<ClimbTrigger>("ClimbTrigger", 30, 9);
					b.wall = Thing("climbwall", 30, 10);
					b.wall.AddComponent<PolygonCollider2D>();
				});
				Make<NewTutorial>("NewTutorial", 0, 0, t =>
				{
					// The training ground: the walk mark; three dummies of strength 0, 1 and 2 in a
					// row; three more for the combo around Turok's mark at (16, -5), one along each
					// of the facings 2, 0 and 6; the bow mark at (24.6, -3.7) with a target along
					// each of the eight facings, the first 8.6 to the right, the one up-right far
					// beyond where the moving target crosses; three logs on a row below.
					Vector2[] dummies = { new Vector2(5, -5), new Vector2(8, -5), new Vector2(11, -5), new Vector2(14.9f, -5.6f), new Vector2(17.4f, -5.9f), new Vector2(17.4f, -4.1f) };
					Vector2[] targets = { new Vector2(8.6f, -0.3f), new Vector2(13.5f, 8.1f), new Vector2(5, -3), new Vector2(0, 3), new Vector2(0, -3), new Vector2(-5, -3), new Vector2(-5, 0), new Vector2(-5, 3) };
					t.walktrigger = Make<Trigger>("walktrigger", 2, -3);
					t.dummies = dummies.Select((d, i) => Make<trainingdummy>("dummy" + i, d.x, d.y, m => m.strength = i % 3)).ToArray();
					t.bowtargets = targets.Select((d, i) => Make<trainingdummy>("bowtarget" + i, 24.6f + d.x, -3.7f + d.y, m =>
					{
						m.type = 1;
						m.strength = i % 6;
					})).ToArray();
					t.logtriggers = Enumerable.Range(0, 3).Select(i => Make<Trigger>("log" + i, 26.6f + 6 * i, -10.7f)).ToArray();
					t.hud = hud;
					Hold(t);
				});
				Make<Level1>("Level1", 0, 0, l =>
				{
					l.beattutorialwall = Thing("beattutorialwall", 0, -30);
					l.beattutorialwall.AddComponent<PolygonCollider2D>();
					Hold(l);
				});
				break;
			case 2:
				Raft raft = Make<Raft>("Raft", -20, 0, r =>
				{
					r.tag = "Raft";
					r.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
					r.walls = Enumerable.Range(0, 3).Select(i => Thing("raftwall" + i, -20, 0)).ToArray();
					foreach (GameObject w in r.walls)
					{
						w.AddComponent<PolygonCollider2D>();
						w.transform.SetParent(r.transform, true);
					}
				});
				Make<WaterLevel>("WaterLevel", 0, 0, w =>
				{
					Engine.FillBlanks(w.turtlepersonprefab.rockprefab);
					w.raft = raft;
					w.hud = hud;
					w.camerac = camerac;
					w.crabarea1 = Make<CrabArea>("CrabArea", 0, 40, c =>
					{
						c.crabprefab.printprefabs = Enumerable.Range(0, 3).Select(i => Engine.Prefab<FootPrint>("print" + i)).ToArray();
						c.door = Wall("crabdoor", -8, 40);
						Hold(c);
					});
					w.oceaneffects = Make<OceanEffects>("OceanEffects", 0, 0, o => Hold(o));
					w.vsscreentp = Off<VersusScreen>("vsscreentp");
					w.vsscreenwh = Off<VersusScreen>("vsscreenwh");
					w.vsscreenln = Off<VersusScreen>("vsscreenln");
					w.blockturtle = Off<BlockTurtle>("BlockTurtle");
					Hold(w);
				});
				break;
			case 3:
				Make<JungleLevel>("JungleLevel", 0, 0, j =>
				{
					j.hud = hud;
					j.berrybush = Make<BackgroundObject>("berrybush", 0, 200);
					j.mazestart = Thing("mazestart", 0, 200);
					j.camp2 = Thing("camp2", 0, 60);
					j.camp2bed = Thing("camp2bed", 2, 60);
					Hold(j);
				});
				break;
			case 4:
				Make<SnowLevel>("SnowLevel", 0, 0, s =>
				{
					s.bgf = GiantFlyerArena(0, 200, hud);
					s.throwers = Many<Snowthrower>(2, "snowthrower", 0, 210);
					s.camp2 = Thing("camp2", 0, 60);
					s.camp2bed = Thing("camp2bed", 2, 60);
					Hold(s);
				});
				break;
			case 5:
				MoonLizardDen(0, 200, new LizardMen[0]);
				Make<CaveLevel>("CaveLevel", 0, 0, c => Hold(c));
				break;
			default:
				Make<LavaLevel>("LavaLevel", 0, 0, l =>
				{
					l.ppv = l.GetComponent<UnityEngine.Rendering.PostProcessing.PostProcessVolume>();
					l.ppv.profile = new UnityEngine.Rendering.PostProcessing.PostProcessProfile();
					l.ppv.profile.AddSettings<UnityEngine.Rendering.PostProcessing.Bloom>();
					Hold(l);
				});
				break;
		}
		LevelExtras?.Invoke(levelnum);
	}

	/// <summary>
	/// The moon lizard's den around the lizard's place (x, y): the lizard with a body for each of its
	/// facings, its sight triggers and its bite; the den's trigger 13.6 to its right; its two doors;
	/// the spots of the talk and the walk to camp; and the lizard men it calls in.
	/// </summary>
	public static BossMoonLizard MoonLizardDen(float x, float y, LizardMen[] lizardmen)
	{
		MoonLizard ml = Make<MoonLizard>("MoonLizard", x, y, m =>
		{
			for (int i = 0; i < 3; i++) m.gameObject.AddComponent<PolygonCollider2D>().isTrigger = true;
			m.seetriggers = Many<Trigger>(4, "see", x, y);
			m.attacktrigger = Make<Trigger>("attacktrigger", x, y);
		});
		return Make<BossMoonLizard>("BossMoonLizard", x + 13.6f, y + 0.1f, b =>
		{
			b.moonlizard = ml;
			b.door = Wall("door", x, y - 15);
			b.door2 = Wall("door2", x + 30, y - 15);
			b.lizardmen = lizardmen;
			b.afterfightspot = Thing("afterfight", x + 10, y);
			b.runtocamp = Thing("runtocamp", x + 10, y - 3);
			b.camp2 = Thing("camp2", x + 8, y - 6);
			b.andartrapped = Thing("andartrapped", x + 20, y + 8);
			b.andarpole = Thing("andarpole", x + 20, y + 8);
			b.talkpos = Thing("talkpos", x + 20, y + 8);
			b.invisiblewalls = Many<InvisibleWall>(2, "wall", x - 5, y + 5);
			b.vsscreen = Off<VersusScreen>("vsscreen");
		});
	}

	/// <summary>
	/// The giant flyer's arena around its trigger at (x, y): the entrance below and the exit above,
	/// the middle where Turok walks in and the flyer lands, the lookout, and the flyer waiting off
	/// to the side with its landing wind and its four pass winds; the HUD's boss bar follows it.
	/// </summary>
	public static BossGiantFlying GiantFlyerArena(float x, float y, HUD hud)
	{
		hud.giantflying = Make<GiantFlyingHonker>("GiantFlyingHonker", x + 28, y + 21, g =>
		{
			g.bossmiddle = Thing("bossmiddle", x, y + 4);
			g.windtrigger = Make<Trigger>("windtrigger", x + 28, y + 21, t => t.transform.localScale = new Vector3(10, 10, 1));
			g.windtrigger.transform.parent = g.transform;
			g.wtrigs = Many<Trigger>(4, "wtrig", x + 28, y + 21);
		});
		return Make<BossGiantFlying>("BossGiantFlying", x, y, b =>
		{
			b.entrance = Wall("entrance", x, y - 16);
			b.exit = Wall("exit", x, y + 24);
			b.intropos = Thing("intropos", x, y + 4);
			b.lookoutspot = Thing("lookout", x + 5, y + 34);
			b.invisiblewalls = Many<InvisibleWall>(2, "wall", x - 5, y + 9);
			b.vsscreen = Off<VersusScreen>("vsscreen");
		});
	}

	/// <summary>A door, gate or wall: a marker with the solid outline that its script makes passable.</summary>
	public static GameObject Wall(string name, float x, float y)
	{
		GameObject g = Thing(name, x, y);
		g.AddComponent<PolygonCollider2D>();
		return g;
	}

	static int row;

	/// <summary>
	/// The scene's own objects for a script's reference fields still blank: a live marker for each
	/// GameObject, then for each slot of a GameObject array, in a row 5 apart from (5, 0); a live
	/// trigger for each Trigger, in a row above at y = 30, so that walks between markers cross none.
	/// Prefab fields (named ...prefab) stay blanks.
	/// </summary>
	static void Hold(Component script)
	{
		FieldInfo[] fields = script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => !f.Name.ToLower().Contains("prefab")).ToArray();
		foreach (FieldInfo f in fields)
		{
			if (f.FieldType == typeof(GameObject) && Blank(f.GetValue(script) as GameObject))
			{
				f.SetValue(script, Thing(f.Name, 5 * ++row, 0));
			}
			else if (f.FieldType == typeof(Trigger) && Blank((f.GetValue(script) as Trigger)?.gameObject))
			{
				f.SetValue(script, Make<Trigger>(f.Name, 5 * ++row, 30));
			}
		}
		foreach (FieldInfo f in fields.Where(f => f.FieldType == typeof(GameObject[])))
		{
			GameObject[] spots = (GameObject[])f.GetValue(script);
			for (int i = 0; i < spots.Length; i++)
			{
				if (Blank(spots[i])) spots[i] = Thing(f.Name + i, 5 * ++row, 0);
			}
		}
	}

	static bool Blank(GameObject g)
	{
		return g == null || !g.scene.IsValid();
	}

	/// <summary>A scene object held switched off: its script wakes when a level switches it on.</summary>
	static T Off<T>(string name) where T : Component
	{
		GameObject g = Thing(name, 0, 0, false);
		g.AddComponent<AudioSource>();
		T t = g.AddComponent<T>();
		Engine.FillBlanks(t);
		return t;
	}
}
