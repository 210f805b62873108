// The host's part for the scenes Global loads by name: in the engine a scene file says what each
// holds; here each name is registered with the code that creates its objects (the project's own
// scripts that the scene's scripts look up, with blanks for art).
using System;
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
	/// A level: the player, the companion, the camera and its control, the effects pool, the HUD,
	/// the bone pile, then the level's own script and what its Start looks up.
	/// </summary>
	static void Level(int levelnum)
	{
		Turok turok = Make<Turok>("Turok", 0, 0);
		Make<Camera>("Main Camera", 0, 0);
		Make<CameraControl>("CameraControl", 0, 0, c => c.turok = turok);
		Make<FXPOOL>("FXPOOL", 0, 0);
		Make<Andar>("Andar", -1, 0);
		Make<HUD>("HUD", 0, 0);
		Make<BonePile>("BonePile", 20, 20);
		switch (levelnum)
		{
			case 1:
				Make<ClimbBlocker>("ClimbBlocker", 30, 10, b =>
				{
					b.climbtrigger = Make<ClimbTrigger>("ClimbTrigger", 30, 9);
					b.wall = Thing("climbwall", 30, 10);
					b.wall.AddComponent<PolygonCollider2D>();
				});
				Make<NewTutorial>("NewTutorial", 10, 0);
				Make<Level1>("Level1");
				break;
			case 2:
				Make<WaterLevel>("WaterLevel");
				break;
			case 3:
				Make<JungleLevel>("JungleLevel");
				break;
			case 4:
				Make<SnowLevel>("SnowLevel");
				break;
			case 5:
				Make<BossMoonLizard>("BossMoonLizard", 40, 40);
				Make<CaveLevel>("CaveLevel");
				break;
			default:
				Make<LavaLevel>("LavaLevel", 0, 0, l =>
				{
					l.ppv = l.GetComponent<UnityEngine.Rendering.PostProcessing.PostProcessVolume>();
					l.ppv.profile = new UnityEngine.Rendering.PostProcessing.PostProcessProfile();
					l.ppv.profile.AddSettings<UnityEngine.Rendering.PostProcessing.Bloom>();
				});
				break;
		}
		LevelExtras?.Invoke(levelnum);
	}
}
