// The host's part of the start, shared by the example run and the tests: it resets the stand-in
// engine and the game's static state, tells the engine which parts each script's object carries,
// creates objects as a scene would hold them (blanks for art), and registers what each scene name
// that Global loads holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Host
{
	/// <summary>The parts beside a script that its own code asks for with GetComponent.</summary>
	public static readonly Dictionary<Type, Type[]> Parts = new Dictionary<Type, Type[]>
	{
		{ typeof(Andar), new[] { typeof(PolygonCollider2D) } },
		{ typeof(Bear), new[] { typeof(PolygonCollider2D) } },
		{ typeof(BoomerangMen), new[] { typeof(PolygonCollider2D) } },
		{ typeof(Caveman), new[] { typeof(BoxCollider2D) } },
		{ typeof(CavemanGroup), new[] { typeof(PolygonCollider2D) } },
		{ typeof(ClimbBlocker), new[] { typeof(PolygonCollider2D) } },
		{ typeof(Crab), new[] { typeof(BoxCollider2D), typeof(PolygonCollider2D) } },
		{ typeof(Deathless), new[] { typeof(PolygonCollider2D) } },
		{ typeof(FlyingHonker), new[] { typeof(PolygonCollider2D) } },
		{ typeof(GiantFlyingHonker), new[] { typeof(PolygonCollider2D) } },
		{ typeof(JumpableWall), new[] { typeof(CompositeCollider2D) } },
		{ typeof(LizardMen), new[] { typeof(PolygonCollider2D) } },
		{ typeof(Log), new[] { typeof(PolygonCollider2D) } },
		{ typeof(MistHiddenMen), new[] { typeof(PolygonCollider2D) } },
		{ typeof(MonkeyMen), new[] { typeof(PolygonCollider2D) } },
		{ typeof(MoonLizard), new[] { typeof(PolygonCollider2D) } },
		{ typeof(NewKillerHonker), new[] { typeof(PolygonCollider2D) } },
		{ typeof(OldDeathless), new[] { typeof(PolygonCollider2D) } },
		{ typeof(Rock), new[] { typeof(PolygonCollider2D) } },
		{ typeof(SawTooth), new[] { typeof(PolygonCollider2D) } },
		{ typeof(Sfeh), new[] { typeof(BoxCollider2D) } },
		{ typeof(Snowman), new[] { typeof(PolygonCollider2D) } },
		{ typeof(Spider), new[] { typeof(PolygonCollider2D) } },
		{ typeof(Spidermen), new[] { typeof(PolygonCollider2D) } },
		{ typeof(ThreeHorn), new[] { typeof(PolygonCollider2D) } },
		{ typeof(Trigger), new[] { typeof(BoxCollider2D), typeof(PolygonCollider2D) } },
		{ typeof(Turok), new[] { typeof(CircleCollider2D) } },
		{ typeof(TurokAttack), new[] { typeof(BoxCollider2D) } },
		{ typeof(DinoAttack), new[] { typeof(BoxCollider2D) } },
		{ typeof(VanishingHonker), new[] { typeof(PolygonCollider2D) } },
		{ typeof(LavaLevel), new[] { typeof(UnityEngine.Rendering.PostProcessing.PostProcessVolume) } },
	};

	/// <summary>The tags that the scripts test, on the objects that carry them.</summary>
	public static readonly Dictionary<Type, string> Tags = new Dictionary<Type, string>
	{
		{ typeof(Turok), "Turok" },
		{ typeof(Andar), "Andar" },
		{ typeof(TurokAttack), "TurokAttack" },
		{ typeof(DinoAttack), "DinoAttack" },
		{ typeof(Arrow), "Arrow" },
		{ typeof(Rock), "Rock" },
		{ typeof(Raft), "Raft" },
		{ typeof(Log), "Log" },
		{ typeof(JumpDown), "JumpDown" },
		{ typeof(Web), "Web" },
		{ typeof(Caveman), "Enemy" }, { typeof(Sfeh), "Enemy" }, { typeof(Bear), "Enemy" },
		{ typeof(ThreeHorn), "Enemy" }, { typeof(TurtlePerson), "Enemy" }, { typeof(SawTooth), "Enemy" },
		{ typeof(MonkeyMen), "Enemy" }, { typeof(Spidermen), "Enemy" }, { typeof(NewKillerHonker), "Enemy" },
		{ typeof(KillerHonker), "Enemy" }, { typeof(GrassHonker), "Enemy" }, { typeof(FlyingHonker), "Enemy" },
		{ typeof(Snowman), "Enemy" }, { typeof(LizardMen), "Enemy" },
		{ typeof(MoonLizard), "Enemy" }, { typeof(Spider), "Enemy" }, { typeof(MistHiddenMen), "Enemy" },
		{ typeof(VanishingHonker), "Enemy" }, { typeof(Deathless), "Enemy" }, { typeof(OldDeathless), "Enemy" },
	};

	/// <summary>The scripts a scene holds as parts of their owner: menu entries, bars, titles, walls.</summary>
	public static readonly HashSet<Type> ScenePartTypes = new HashSet<Type>
	{
		typeof(HUDIMAGE), typeof(BossHP), typeof(ChapterTitle), typeof(MouseOver), typeof(InvisibleWall), typeof(CampText),
	};

	static Dictionary<FieldInfo, object> firstStatics;

	/// <summary>
	/// Starts from a clean engine and a new campaign: every static of the game back to its first
	/// value, no input, a Steam client and no pad, and saves under dataPath (else the environment's
	/// GAME_DATA, else a folder of this process under the system's temp folder).
	/// </summary>
	public static void Reset(string dataPath = null)
	{
		Engine.Reset();
		Engine.PartsOf = t => Parts.TryGetValue(t, out Type[] p) ? p : new Type[0];
		Engine.TagOf = t => Tags.TryGetValue(t, out string tag) ? tag : null;
		Engine.IsScenePart = t => ScenePartTypes.Contains(t);
		Engine.IsPrefab = t => t == typeof(fx) || t == typeof(Font);
		// The player's body is solid; the swing's and the enemies' hitboxes are triggers.
		Engine.TriggerOf = t => t == typeof(Turok) ? false : t == typeof(TurokAttack) || t == typeof(DinoAttack) ? true : (bool?)null;
		// A type initializer cannot be run again on .NET 10, so the first values are kept once and put back.
		if (firstStatics == null)
		{
			firstStatics = new Dictionary<FieldInfo, object>();
			foreach (Type t in typeof(Global).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
			{
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsLiteral && !f.IsInitOnly)) firstStatics[f] = f.GetValue(null);
			}
		}
		foreach (KeyValuePair<FieldInfo, object> s in firstStatics) s.Key.SetValue(null, s.Value is Array a ? a.Clone() : s.Value);
		Steamworks.SteamClient.Reset();
		XInputDotNetPure.GamePad.Reset();
		Debug.quiet = true;
		Debug.lines.Clear();
		UnityEngine.Random.InitState(1);
		Application.persistentDataPath = dataPath ?? Environment.GetEnvironmentVariable("GAME_DATA")
			?? Path.Combine(Path.GetTempPath(), "game-run-" + Environment.ProcessId);
		RegisterScenes();
	}

	/// <summary>An object with its parts and script, blanks filled, the scene's references set by setup, then activated.</summary>
	public static T Make<T>(string name, float x = 0, float y = 0, Action<T> setup = null) where T : Component
	{
		return Engine.Create(name, x, y, setup);
	}

	/// <summary>n scene objects holding the script, in a row from (x, y).</summary>
	public static T[] Many<T>(int n, string name, float x = 0, float y = 0) where T : Component
	{
		return Enumerable.Range(0, n).Select(i => Make<T>(name + i, x + i, y)).ToArray();
	}

	/// <summary>A plain scene object, for the markers and panels that scripts switch on and off.</summary>
	public static GameObject Thing(string name, float x = 0, float y = 0, bool active = true)
	{
		GameObject g = new GameObject(name);
		g.transform.position = new Vector3(x, y, 0);
		g.AddComponent<SpriteRenderer>();
		g.AddComponent<Animator>();
		g.SetActive(active);
		return g;
	}

	/// <summary>
	/// The boot scene: the object with Global, its AudioSource, the logos (inactive, as Start
	/// switches them on), the legal lines and the loading screen; the songs get blank clips.
	/// </summary>
	public static Global Boot()
	{
		return Make<Global>("Global", 0, 0, g =>
		{
			g.logos = Thing("logos", 0, 0, false);
			g.ppglogo = Thing("ppglogo", 0, 0, false);
			g.unilogo = Thing("unilogo", 0, 0, false);
			g.legallines = Thing("legallines");
			g.loadingscreen = Thing("loadingscreen", 0, 0, false);
		});
	}

	/// <summary>Runs frames until the condition holds; throws with the reason if it never does.</summary>
	public static void Until(Func<bool> condition, string what, int limit = 5000)
	{
		if (!Engine.StepUntil(condition, limit)) throw new TimeoutException("never: " + what);
	}

	/// <summary>Holds or lets go of a button for the given frames.</summary>
	public static void Press(string button, int frames = 1)
	{
		Input.SetButton(button, true);
		Engine.Step(frames);
		Input.SetButton(button, false);
		Engine.Step(1);
	}
}
