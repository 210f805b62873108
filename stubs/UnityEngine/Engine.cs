// Stand-in for the Unity engine's player loop: the host. It keeps the objects of the loaded
// scenes, calls the scripts' messages by name (Awake, OnEnable, Start, FixedUpdate, Update,
// OnDisable, OnDestroy, the trigger, collision, mouse and quit messages), runs fixed steps of
// 1/50 s scaled by Time.timeScale, compares collider shapes after each fixed step, destroys at the
// end of a step, loads scenes by name from what the host registered, and fills a script's unset
// serialized fields with blank placeholders where a scene would have filled them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Object> doomed = new List<Object>();
		static readonly List<GameObject> waking = new List<GameObject>();
		static readonly List<(Object, float)> later = new List<(Object, float)>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly List<SceneState> scenes = new List<SceneState>();
		static readonly List<Action> sceneOps = new List<Action>();
		static readonly HashSet<AudioSource> sounding = new HashSet<AudioSource>();
		static Dictionary<(Collider2D, Collider2D), bool> touching = new Dictionary<(Collider2D, Collider2D), bool>();
		static readonly HashSet<Collider2D> under = new HashSet<Collider2D>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static SceneState activeScene;
		static SceneState building;
		static float fixedDebt;
		static int handles;

		/// <summary>Where the host points the mouse, in world units (the stand-in has no camera ray).</summary>
		public static Vector2? mouseWorld;

		static Engine()
		{
			Reset();
		}

		/// <summary>Forgets every object, scene and input, and starts with one empty boot scene.</summary>
		public static void Reset()
		{
			objects.Clear();
			doomed.Clear();
			waking.Clear();
			later.Clear();
			scenes.Clear();
			sceneOps.Clear();
			sounding.Clear();
			touching.Clear();
			under.Clear();
			sceneBuilders.Clear();
			activeScene = new SceneState { name = "", handle = ++handles, loaded = true };
			scenes.Add(activeScene);
			building = null;
			fixedDebt = 0f;
			mouseWorld = null;
			Time.timeScale = 1f;
			Time.now = 0f;
			Time.frames = 0;
			Application.quitting = false;
			Input.Clear();
		}

		// ---- the host's part ------------------------------------------------------------------

		/// <summary>Tells what a scene holds: the code that creates its objects when it loads.</summary>
		public static void RegisterScene(string name, Action build)
		{
			sceneBuilders[name] = build;
		}

		/// <summary>Runs frames of 1/50 s: the fixed steps the time scale gives, then Update.</summary>
		public static void Step(int frames = 1)
		{
			for (int f = 0; f < frames; f++)
			{
				Frame();
			}
		}

		/// <summary>Runs frames until the condition holds or the limit passes; true if it held.</summary>
		public static bool StepUntil(Func<bool> condition, int limit = 5000)
		{
			for (int f = 0; f < limit; f++)
			{
				if (condition()) return true;
				Frame();
			}
			return condition();
		}

		static void Frame()
		{
			RunStarts();
			fixedDebt += Time.timeScale;
			while (fixedDebt >= 1f - 1e-4f)
			{
				fixedDebt -= 1f;
				FixedStep();
			}
			RunStarts();
			foreach (MonoBehaviour m in Live())
			{
				if (Alive(m)) Send(m, "Update");
			}
			// A running Steam client's answers reach their callbacks once a frame.
			Steamworks.SteamClient.RunCallbacks();
			foreach (MonoBehaviour m in Live())
			{
				if (Alive(m) && m.coroutines != null)
				{
					foreach (IEnumerator routine in m.coroutines.ToList())
					{
						if (!routine.MoveNext()) m.coroutines.Remove(routine);
					}
				}
			}
			Mouse();
			foreach (AudioSource s in sounding.ToList())
			{
				s.Advance(Time.fixedDeltaTime);
				if (s.destroyed || !s.isPlaying) sounding.Remove(s);
			}
			Time.frames++;
			EndOfStep();
		}

		static void FixedStep()
		{
			RunStarts();
			foreach (MonoBehaviour m in Live())
			{
				if (Alive(m)) Send(m, "FixedUpdate");
			}
			Time.now += Time.fixedDeltaTime;
			foreach (var due in later.Where(d => d.Item2 <= Time.now + 1e-4f).ToList())
			{
				later.Remove(due);
				Destroy(due.Item1);
			}
			Contacts();
			EndOfStep();
		}

		/// <summary>Runs what waits for the end of a step: destroys, then scene loads and unloads.</summary>
		public static void EndOfStep()
		{
			while (doomed.Count > 0 || sceneOps.Count > 0)
			{
				List<Object> now = doomed.ToList();
				doomed.Clear();
				foreach (Object o in now) DestroyNow(o);
				List<Action> ops = sceneOps.ToList();
				sceneOps.Clear();
				foreach (Action op in ops) op();
			}
		}

		/// <summary>Sends OnApplicationQuit to every live script, as Unity does on closing.</summary>
		public static void Quit()
		{
			foreach (MonoBehaviour m in Live()) Send(m, "OnApplicationQuit");
		}

		/// <summary>
		/// Fills a script's unset serialized fields (public or [SerializeField]) as a scene would with
		/// blank placeholders: a GameObject gets a blank prefab (an asset with a SpriteRenderer and an
		/// Animator); sprites, clips, controllers and materials get blank ones; arrays of these get
		/// arraySize blanks; a script-typed field gets a blank prefab holding that script, or a live
		/// object where IsScenePart says the scene holds it; arrays of scripts likewise where they are
		/// scene parts or prefabs. The scene's other objects that a field names are the host's to set.
		/// </summary>
		public static void FillBlanks(Component c, int arraySize = 16)
		{
			FillBlanks(c, arraySize, 2);
		}

		static void FillBlanks(Component c, int arraySize, int depth)
		{
			foreach (FieldInfo f in Serialized(c.GetType()))
			{
				Type t = f.FieldType;
				object v = f.GetValue(c);
				if (t.IsArray && IsArt(t.GetElementType()))
				{
					Array a = v as Array;
					if (a == null || a.Length == 0)
					{
						a = Array.CreateInstance(t.GetElementType(), arraySize);
					}
					for (int i = 0; i < a.Length; i++)
					{
						if (a.GetValue(i) as Object == null) a.SetValue(Blank(t.GetElementType(), f.Name + i), i);
					}
					f.SetValue(c, a);
				}
				else if (IsArt(t) && v as Object == null)
				{
					f.SetValue(c, Blank(t, f.Name));
				}
				else if (typeof(Component).IsAssignableFrom(t) && v as Object == null && depth > 0)
				{
					f.SetValue(c, Part(c, t, f.Name, arraySize, depth));
				}
				else if (t.IsArray && typeof(Component).IsAssignableFrom(t.GetElementType()) && (v == null || ((Array)v).Length == 0) && depth > 0
					&& (IsScenePart(t.GetElementType()) || IsPrefab(t.GetElementType()) || f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0))
				{
					Array a = Array.CreateInstance(t.GetElementType(), arraySize);
					for (int i = 0; i < a.Length; i++) a.SetValue(Part(c, t.GetElementType(), f.Name + i, arraySize, depth), i);
					f.SetValue(c, a);
				}
			}
		}

		/// <summary>The script types that a scene holds as parts of their owner (panels, bars, walls): filled live, not as prefabs.</summary>
		public static Func<Type, bool> IsScenePart = t => false;

		/// <summary>The script types that are always prefabs wherever a field names them (effects, fonts).</summary>
		public static Func<Type, bool> IsPrefab = t => false;

		static Component Part(Component owner, Type t, string name, int arraySize, int depth)
		{
			if (!IsScenePart(t)) return AddParts(new GameObject(name, true), t, arraySize, depth - 1);
			GameObject g = new GameObject(name);
			g.activeSelfFlag = false;
			g.transform.position = owner.transform.position;
			Component s = AddParts(g, t, arraySize, 2);
			g.SetActive(true);
			return s;
		}

		static bool IsArt(Type t)
		{
			return t == typeof(GameObject) || t == typeof(Sprite) || t == typeof(AudioClip) || t == typeof(RuntimeAnimatorController) || t == typeof(Material);
		}

		static Object Blank(Type t, string name)
		{
			if (t == typeof(GameObject)) return BlankPrefab(name);
			if (t == typeof(Material)) return new Material(null) { name = name };
			Object o = (Object)Activator.CreateInstance(t);
			o.name = name;
			return o;
		}

		/// <summary>The parts a scene or prefab gives an object holding a script, beside the script itself.</summary>
		public static Func<Type, Type[]> PartsOf = t => new Type[0];

		/// <summary>Whether a script's colliders are triggers, where the scene says otherwise than "if it answers triggers".</summary>
		public static Func<Type, bool?> TriggerOf = t => null;

		/// <summary>The tag a scene or prefab gives an object holding a script, if any.</summary>
		public static Func<Type, string> TagOf = t => null;

		/// <summary>
		/// Creates an object as a scene would hold it: a SpriteRenderer, an Animator, an AudioSource,
		/// the parts PartsOf gives for the script, a box if the script answers contacts and has no
		/// collider, all of them triggers if it answers triggers (or as TriggerOf says), the tag TagOf gives,
		/// the script with its blanks filled, then setup (the scene's own references), and only then
		/// activation, so that Awake sees a filled object. While a scene loads, its objects wake
		/// together once all of them exist, as a loaded scene's do.
		/// </summary>
		public static T Create<T>(string name, float x, float y, Action<T> setup = null) where T : Component
		{
			GameObject g = new GameObject(name);
			g.activeSelfFlag = false;
			g.transform.position = new Vector3(x, y, 0);
			T t = (T)AddParts(g, typeof(T));
			setup?.Invoke(t);
			if (building != null)
			{
				waking.Add(g);
			}
			else
			{
				g.SetActive(true);
			}
			return t;
		}

		static Component AddParts(GameObject g, Type script, int arraySize = 16, int depth = 2)
		{
			foreach (Type part in new[] { typeof(SpriteRenderer), typeof(Animator), typeof(AudioSource) }.Concat(PartsOf(script)))
			{
				if (g.GetComponent(part) == null) g.AddComponent(part);
			}
			bool triggers = Method(script, "OnTriggerEnter2D") != null || Method(script, "OnTriggerStay2D") != null || Method(script, "OnTriggerExit2D") != null;
			bool contacts = triggers || Method(script, "OnCollisionEnter2D") != null || Method(script, "OnCollisionStay2D") != null || Method(script, "OnMouseEnter") != null;
			if (contacts && g.GetComponent<Collider2D>() == null) g.AddComponent<BoxCollider2D>();
			if (TriggerOf(script) ?? triggers)
			{
				foreach (Collider2D c in g.GetComponents<Collider2D>()) c.isTrigger = true;
			}
			g.tag = TagOf(script) ?? g.tag;
			Component s = g.GetComponent(script) ?? g.AddComponent(script);
			if (s is MonoBehaviour) FillBlanks(s, arraySize, depth);
			return s;
		}

		/// <summary>An asset: it lives in no scene and gets no messages; only its clones do.</summary>
		public static GameObject BlankPrefab(string name)
		{
			GameObject g = new GameObject(name, true);
			g.AddComponent<SpriteRenderer>();
			g.AddComponent<Animator>();
			return g;
		}

		/// <summary>An asset holding the given scripts, for a prefab field the host fills itself.</summary>
		public static T Prefab<T>(string name) where T : Component
		{
			return (T)AddParts(new GameObject(name, true), typeof(T));
		}

		public static IEnumerable<GameObject> AllObjects()
		{
			return objects.Where(g => !g.destroyed).ToList();
		}

		public static IEnumerable<SpriteRenderer> Sprites() { return AllObjects().SelectMany(g => g.GetComponents<SpriteRenderer>()); }

		// ---- the object model's calls ----------------------------------------------------------

		internal static void Register(GameObject g)
		{
			g.sceneOf = new Scene { state = building ?? activeScene };
			objects.Add(g);
		}

		internal static IEnumerable<Object> FindAll(Type type)
		{
			foreach (GameObject g in objects.ToList())
			{
				if (g.destroyed || g.isAsset || !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g))
				{
					yield return g;
					continue;
				}
				foreach (Component c in g.components.ToList())
				{
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
				}
			}
		}

		static bool Live(Behaviour b)
		{
			return !b.destroyed && b.go != null && !b.go.isAsset && !b.go.destroyed && b.go.activeInHierarchy;
		}

		static bool Alive(MonoBehaviour m)
		{
			return Live(m) && m.enabledFlag && m.awoken;
		}

		static List<MonoBehaviour> Live()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in objects)
			{
				if (g.destroyed || g.isAsset || !g.activeInHierarchy) continue;
				foreach (Component c in g.components)
				{
					if (c is MonoBehaviour m && !m.destroyed && m.enabledFlag && m.awoken) list.Add(m);
				}
			}
			return list;
		}

		internal static List<Behaviour> LiveBehaviours(GameObject root)
		{
			List<Behaviour> list = new List<Behaviour>();
			foreach (GameObject g in Tree(root))
			{
				foreach (Component c in g.components)
				{
					if (c is MonoBehaviour m && !m.destroyed && m.enabledFlag && m.awoken) list.Add(m);
				}
			}
			return list;
		}

		static IEnumerable<GameObject> Tree(GameObject root)
		{
			yield return root;
			foreach (Transform child in root.transform.children.ToList())
			{
				foreach (GameObject g in Tree(child.gameObject)) yield return g;
			}
		}

		static void RunStarts()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (MonoBehaviour m in Live())
				{
					if (!m.started && Alive(m))
					{
						m.started = true;
						any = true;
						Send(m, "Start");
					}
				}
			}
		}

		internal static void Added(Component c)
		{
			if (c is MonoBehaviour m && !c.go.isAsset && c.go.activeInHierarchy)
			{
				Wake(m);
			}
		}

		static void Wake(MonoBehaviour m)
		{
			if (!m.awoken)
			{
				m.awoken = true;
				Send(m, "Awake");
			}
			if (m.enabledFlag && Live(m) && !m.destroyed)
			{
				Send(m, "OnEnable");
			}
		}

		internal static void Activated(GameObject root)
		{
			if (root.isAsset) return;
			foreach (GameObject g in Tree(root).ToList())
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToList())
				{
					if (c is MonoBehaviour m && !m.destroyed) Wake(m);
				}
			}
		}

		internal static void Deactivated(List<Behaviour> was)
		{
			foreach (Behaviour b in was)
			{
				Send(b, "OnDisable");
			}
		}

		internal static void EnabledChanged(Behaviour b, bool on)
		{
			if (!(b is MonoBehaviour m) || !Live(b) || b.go.isAsset) return;
			if (on)
			{
				Wake(m);
			}
			else if (m.awoken)
			{
				Send(m, "OnDisable");
			}
		}

		internal static void Playing(AudioSource s)
		{
			sounding.Add(s);
		}

		internal static void Destroy(Object o)
		{
			if (!ReferenceEquals(o, null) && !o.destroyed && !doomed.Contains(o)) doomed.Add(o);
		}

		/// <summary>Destroys once t seconds of game time have passed (at the end of that step).</summary>
		internal static void Destroy(Object o, float t)
		{
			if (t <= 0f) Destroy(o);
			else if (!ReferenceEquals(o, null)) later.Add((o, Time.now + t));
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject g)
			{
				List<GameObject> tree = Tree(g).ToList();
				foreach (GameObject t in tree)
				{
					bool live = t.activeInHierarchy && !t.isAsset;
					foreach (Component c in t.components.ToList())
					{
						if (c is MonoBehaviour m && m.awoken && !t.isAsset)
						{
							if (live && m.enabledFlag) Send(m, "OnDisable");
							Send(m, "OnDestroy");
						}
					}
				}
				foreach (GameObject t in tree)
				{
					foreach (Component c in t.components) c.destroyed = true;
					t.destroyed = true;
					objects.Remove(t);
				}
				g.transform.parent?.children.Remove(g.transform);
			}
			else if (o is Transform)
			{
				DestroyNow(((Transform)o).gameObject);
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour m && m.awoken && Live(m))
				{
					if (m.enabledFlag) Send(m, "OnDisable");
					Send(m, "OnDestroy");
				}
				c.destroyed = true;
				c.go?.components.Remove(c);
			}
			else
			{
				o.destroyed = true;
			}
		}

		// ---- messages -------------------------------------------------------------------------

		static MethodInfo Method(Type t, string name)
		{
			MethodInfo mi;
			if (methods.TryGetValue((t, name), out mi)) return mi;
			for (Type k = t; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
			{
				mi = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
				if (mi != null) break;
			}
			methods[(t, name)] = mi;
			return mi;
		}

		/// <summary>Calls the script's message by name, if it has one; an IEnumerator result runs as a coroutine.</summary>
		public static void Send(Behaviour b, string message, object arg = null)
		{
			if (!(b is MonoBehaviour m)) return;
			MethodInfo mi = Method(m.GetType(), message);
			if (mi == null) return;
			object[] args = mi.GetParameters().Length == 1 ? new[] { arg } : null;
			object result;
			try
			{
				result = mi.Invoke(m, args);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			if (result is IEnumerator routine) m.StartCoroutine(routine);
		}

		static void SendAll(GameObject g, string message, object arg)
		{
			if (g.destroyed || !g.activeInHierarchy || g.isAsset) return;
			foreach (Component c in g.components.ToList())
			{
				if (c is MonoBehaviour m && m.awoken && !m.destroyed) Send(m, message, arg);
			}
		}

		// ---- contacts -------------------------------------------------------------------------

		static void Contacts()
		{
			List<Collider2D> cols = new List<Collider2D>();
			foreach (GameObject g in objects)
			{
				if (g.destroyed || g.isAsset || !g.activeInHierarchy) continue;
				foreach (Component c in g.components)
				{
					if (c is Collider2D col && col.enabledFlag && !col.destroyed) cols.Add(col);
				}
			}
			Vector2[][] shapes = new Vector2[cols.Count][];
			Vector2[] mins = new Vector2[cols.Count], maxs = new Vector2[cols.Count];
			for (int i = 0; i < cols.Count; i++)
			{
				shapes[i] = cols[i].WorldShape();
				Physics2D.Bounds(shapes[i], out mins[i], out maxs[i]);
			}
			Dictionary<(Collider2D, Collider2D), bool> now = new Dictionary<(Collider2D, Collider2D), bool>();
			List<(Collider2D, Collider2D, string)> sends = new List<(Collider2D, Collider2D, string)>();
			for (int i = 0; i < cols.Count; i++)
			{
				for (int j = i + 1; j < cols.Count; j++)
				{
					if (cols[i].go == cols[j].go) continue;
					if (mins[i].x > maxs[j].x || mins[j].x > maxs[i].x || mins[i].y > maxs[j].y || mins[j].y > maxs[i].y) continue;
					if (!Physics2D.Overlap(shapes[i], shapes[j])) continue;
					var key = Key(cols[i], cols[j]);
					bool trigger = cols[i].isTrigger || cols[j].isTrigger;
					now[key] = trigger;
					sends.Add((key.Item1, key.Item2, touching.ContainsKey(key) ? "Stay2D" : "Enter2D"));
				}
			}
			foreach (var old in touching)
			{
				if (!now.ContainsKey(old.Key)) sends.Add((old.Key.Item1, old.Key.Item2, "Exit2D"));
			}
			Dictionary<(Collider2D, Collider2D), bool> before = touching;
			touching = now;
			foreach (var s in sends)
			{
				bool trigger = now.ContainsKey((s.Item1, s.Item2)) ? now[(s.Item1, s.Item2)] : before[(s.Item1, s.Item2)];
				Tell(s.Item1, s.Item2, s.Item3, trigger);
				Tell(s.Item2, s.Item1, s.Item3, trigger);
			}
		}

		static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b)
		{
			return a.GetHashCode() <= b.GetHashCode() ? (a, b) : (b, a);
		}

		static void Tell(Collider2D self, Collider2D other, string what, bool trigger)
		{
			if (self.go == null || self.destroyed) return;
			if (trigger)
			{
				SendAll(self.go, "OnTrigger" + what, other);
			}
			else
			{
				SendAll(self.go, "OnCollision" + what, new Collision2D { collider = other, otherCollider = self });
			}
		}

		static void Mouse()
		{
			foreach (GameObject g in objects.ToList())
			{
				if (g.destroyed || g.isAsset || !g.activeInHierarchy) continue;
				foreach (Collider2D c in g.GetComponents<Collider2D>())
				{
					bool over = mouseWorld.HasValue && c.enabledFlag && c.OverlapPoint(mouseWorld.Value);
					if (over && under.Add(c)) SendAll(g, "OnMouseEnter", null);
					else if (!over && under.Remove(c)) SendAll(g, "OnMouseExit", null);
				}
			}
		}

		// ---- cloning --------------------------------------------------------------------------

		internal static Object Clone(Object original, Transform parent)
		{
			GameObject root = original is GameObject g ? g : ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(root, map);
			foreach (var pair in map.ToList())
			{
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
			}
			if (parent != null)
			{
				copy.transform.SetParent(parent, false);
			}
			else
			{
				copy.transform.position = root.transform.position;
			}
			copy.transform.localRotation = root.transform.rotation;
			copy.transform.localScale = root.transform.lossyScale;
			if (copy.activeInHierarchy) Activated(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject from, Dictionary<Object, Object> map)
		{
			GameObject to = new GameObject(from.name.EndsWith("(Clone)") ? from.name : from.name + "(Clone)");
			to.tag = from.tag;
			to.layer = from.layer;
			to.activeSelfFlag = from.activeSelfFlag;
			to.transform.localPosition = from.transform.localPosition;
			to.transform.localScale = from.transform.localScale;
			to.transform.localRotation = from.transform.localRotation;
			map[from] = to;
			map[from.transform] = to.transform;
			foreach (Component c in from.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType());
				n.go = to;
				to.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in from.transform.children)
			{
				GameObject kid = CopyTree(child.gameObject, map);
				kid.transform.SetParent(to.transform, false);
			}
			return to;
		}

		static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();

		/// <summary>The fields a scene or a clone carries: a script's public or [SerializeField] ones, and an engine part's own state.</summary>
		static FieldInfo[] Serialized(Type t)
		{
			FieldInfo[] fs;
			if (serialized.TryGetValue(t, out fs)) return fs;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type k = t; k != null && k != typeof(Object); k = k.BaseType)
			{
				bool engine = k.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || f.Name.Contains("k__BackingField")) continue;
					if (engine)
					{
						if (k == typeof(Component) || k == typeof(MonoBehaviour) || f.Name == "played") continue;
						list.Add(f);
					}
					else if ((f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && Carried(f.FieldType))
					{
						list.Add(f);
					}
				}
			}
			serialized[t] = fs = list.ToArray();
			return fs;
		}

		static bool Carried(Type t)
		{
			if (t.IsArray) return Carried(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Carried(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) || t.IsSerializable;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Serialized(from.GetType()))
			{
				f.SetValue(to, CopyValue(f.GetValue(from), map));
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o)
			{
				Object m;
				return map.TryGetValue(o, out m) ? m : o;
			}
			if (v is Array a)
			{
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
				return n;
			}
			if (v is IList list && v.GetType().IsGenericType)
			{
				IList n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in list) n.Add(CopyValue(x, map));
				return n;
			}
			return v;
		}

		// ---- scenes ---------------------------------------------------------------------------

		internal static SceneState SceneNamed(string name)
		{
			return scenes.LastOrDefault(s => s.name == name);
		}

		internal static AsyncOperation LoadScene(string name, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			SceneState s = new SceneState { name = name, handle = ++handles };
			scenes.Add(s);
			sceneOps.Add(() =>
			{
				if (mode == LoadSceneMode.Single)
				{
					foreach (SceneState old in scenes.Where(x => x != s).ToList()) DropScene(old);
				}
				Action build;
				if (!sceneBuilders.TryGetValue(name, out build))
				{
					throw new InvalidOperationException("Scene '" + name + "' is not registered with the host");
				}
				SceneState outer = building;
				building = s;
				try
				{
					build();
					List<GameObject> made = waking.ToList();
					waking.Clear();
					foreach (GameObject g in made) g.SetActive(true);
				}
				finally
				{
					building = outer;
				}
				s.loaded = true;
				if (mode == LoadSceneMode.Single) activeScene = s;
				op.isDone = true;
			});
			return op;
		}

		internal static AsyncOperation UnloadScene(SceneState s)
		{
			AsyncOperation op = new AsyncOperation();
			if (s == null || !s.loaded) return null;
			sceneOps.Add(() =>
			{
				DropScene(s);
				op.isDone = true;
			});
			return op;
		}

		static void DropScene(SceneState s)
		{
			foreach (GameObject g in objects.Where(x => x.sceneOf.state == s && x.transform.parent == null).ToList())
			{
				DestroyNow(g);
			}
			s.loaded = false;
			scenes.Remove(s);
			if (activeScene == s) activeScene = scenes.FirstOrDefault();
		}
	}
}
