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
					s.bgf = Make<BossGiantFlying>("BossGiantFlying", 0, 200, b => b.vsscreen = Off<VersusScreen>("vsscreen"));
					s.throwers = Many<Snowthrower>(2, "snowthrower", 0, 210);
					s.camp2 = Thing("camp2", 0, 60);
					s.camp2bed = Thing("camp2bed", 2, 60);
					Hold(s);
				});
				break;
			case 5:
				Make<BossMoonLizard>("BossMoonLizard", 0, 200, b =>
				{
					b.lizardmen = new LizardMen[0];
					b.vsscreen = Off<VersusScreen>("vsscreen");
				});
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
