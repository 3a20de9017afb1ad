// Stand-in for the game engine's runtime (UnityEngine): the player loop, scene loading, object
// copies and destruction, and the console that stands for the screen. The host drives it through
// this class; the game's scripts never call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Animation> animations = new List<Animation>();
		internal static readonly List<Component> texts = new List<Component>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<MonoBehaviour> heldBack = new List<MonoBehaviour>();
		static readonly Dictionary<Component, string> printed = new Dictionary<Component, string>(new RefComparer());
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static bool loading;
		internal static string pendingLoad;
		internal static string loadedLevel = "";
		internal static bool mouseHeld, escapeNext, escapeNow;
		internal static Vector3 mousePos;
		static TextWriter output = Console.Out;
		static readonly object printLock = new object();

		// Every printed line goes here.
		public static TextWriter Out { get { return output; } set { output = value ?? Console.Out; } }

		// Backs Debug.isDebugBuild.
		public static bool DebugBuild { get; set; }

		// The file PlayerPrefs lives in; setting it loads the file if it exists. Null keeps them in memory.
		public static string PrefsFile { get { return PlayerPrefs.file; } set { PlayerPrefs.Open(value); } }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static void SetMouse(bool held, Vector3 pixelPosition) { mouseHeld = held; mousePos = pixelPosition; }

		// GetKeyDown(KeyCode.Escape) is true during the next Frame() only.
		public static void PressEscape() { escapeNext = true; }

		internal static void Print(string line)
		{
			lock (printLock) {
				output.WriteLine(line);
				output.Flush();
			}
		}

		// Destroys the last scene's objects (except those kept by DontDestroyOnLoad) and builds the named one.
		public static void LoadScene(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build)) throw new ArgumentException("No scene registered as " + name);
			pendingLoad = null;
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform.parentT == null && !g.keep) Destroy(g);
			loadedLevel = name;
			loading = true;
			try {
				build();
			} finally {
				loading = false;
			}
			MonoBehaviour[] held = heldBack.ToArray();
			heldBack.Clear();
			foreach (MonoBehaviour b in held) {
				b.held = false;
				Refresh(b);
			}
		}

		// One frame of 1/50 s of game time.
		public static void Frame()
		{
			Time.frameCount++;
			Time.deltaTime = Time.fixedDeltaTime;
			Time.time = (float)(Time.frameCount * 0.02);
			escapeNow = escapeNext;
			escapeNext = false;

			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (b.destroyed || !b.awoken || b.started || !Live(b)) continue;
				b.started = true;
				var e = Call(b, "Start") as IEnumerator;
				if (e != null && !b.destroyed) StartCoroutine(b, e);
			}
			// FixedUpdate runs exactly once per Frame, with the same fixed step as Update; Unity
			// may run it zero or several times in one frame.
			CallAll("FixedUpdate");
			CallAll("Update");
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.done || c.startFrame == Time.frameCount) continue;
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
				// Only an unfinished yielded Coroutine or WWW holds a coroutine back; any other
				// yielded value that is not an IEnumerator lets it resume on the next frame, while
				// Unity waits out a yield instruction such as WaitForSeconds.
				var w = c.wait;
				if (w is Coroutine && !((Coroutine)w).done) continue;
				if (w is WWW && !((WWW)w).isDone) continue;
				Step(c);
			}
			coroutines.RemoveAll(c => c.done);
			CallAll("LateUpdate");
			foreach (Animation a in animations.ToArray())
				if (!a.destroyed && a.enabled && a.go.activeInHierarchy) a.Advance(Time.deltaTime);
			PrintTexts();
			escapeNow = false;
			if (pendingLoad != null) LoadScene(pendingLoad);
		}

		// Calls OnApplicationQuit on every live script.
		public static void Quit()
		{
			// Only OnApplicationQuit is sent and nothing is destroyed afterwards, so scripts get
			// no OnDisable or OnDestroy at quit, unlike Unity, which tears down every object when
			// the application quits.
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed) Call(b, "OnApplicationQuit");
			// Requests sent at quit, such as an analytics session end, get a few seconds to go out.
			var wait = System.Diagnostics.Stopwatch.StartNew();
			while (WWW.inFlight > 0 && wait.ElapsedMilliseconds < 5000) System.Threading.Thread.Sleep(10);
		}

		static bool Live(MonoBehaviour b) { return b.enabled && b.go.activeInHierarchy; }

		static void CallAll(string method)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.started && Live(b)) Call(b, method);
		}

		static void PrintTexts()
		{
			foreach (Component c in texts) {
				var gt = c as GUIText;
				var mr = c.go.GetComponent<MeshRenderer>();
				// A hidden text is forgotten, so it is printed again when it shows.
				if (c.destroyed || !c.go.activeInHierarchy || (gt != null ? !gt.enabled : mr != null && !mr.enabled)) {
					printed.Remove(c);
					continue;
				}
				string text = (gt != null ? gt.text : ((TextMesh)c).text) ?? "";
				string last;
				if ((printed.TryGetValue(c, out last) ? last : "") == text) continue;
				printed[c] = text;
				Print(c.name + ": " + text.Replace("\r", "").Replace("\n", "\\n"));
			}
		}

		// Script methods by name, private or public, declared on the script's class or a base below MonoBehaviour.
		internal static object Call(MonoBehaviour b, string method, params object[] args)
		{
			Type type = b.GetType();
			string key = type.AssemblyQualifiedName + ":" + method;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m)) {
				for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == method && mi.GetParameters().Length == args.Length) { m = mi; break; }
				methods[key] = m;
			}
			if (m == null) return null;
			try {
				return m.Invoke(b, args);
			} catch (TargetInvocationException e) {
				Console.Error.WriteLine("Exception in " + type.Name + "." + method + ": " + e.InnerException);
				return null;
			}
		}

		internal static void Register(Component c)
		{
			if (c is GUIText || c is TextMesh) texts.Add(c);
			if (c is Animation) animations.Add((Animation)c);
			var b = c as MonoBehaviour;
			if (b != null) {
				behaviours.Add(b);
				Refresh(b);
			}
		}

		// Brings a script's Awake/OnEnable/OnDisable up to date with its enabled flag and its object's state.
		internal static void Refresh(MonoBehaviour b)
		{
			if (b.destroyed) return;
			if (!b.awoken) {
				if (!b.go.activeInHierarchy) return;
				if (loading) {
					if (!b.held) { b.held = true; heldBack.Add(b); }
					return;
				}
				b.awoken = true;
				Call(b, "Awake");
				if (b.destroyed) return;
			}
			bool want = Live(b);
			if (want && !b.enableCalled) {
				b.enableCalled = true;
				Call(b, "OnEnable");
			} else if (!want && b.enableCalled) {
				b.enableCalled = false;
				Call(b, "OnDisable");
			}
		}

		internal static void RefreshTree(GameObject g)
		{
			foreach (MonoBehaviour b in g.GetComponentsInChildren<MonoBehaviour>())
				Refresh(b);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, startFrame = Time.frameCount };
			c.stack.Push(routine);
			Step(c);
			if (!c.done) coroutines.Add(c);
			return c;
		}

		// Runs to the next yield; a yielded IEnumerator runs nested, at once.
		static void Step(Coroutine c)
		{
			c.wait = null;
			while (c.stack.Count > 0) {
				IEnumerator top = c.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Console.Error.WriteLine("Exception in coroutine of " + c.owner.GetType().Name + ": " + e);
					break;
				}
				if (!more) { c.stack.Pop(); continue; }
				if (top.Current is IEnumerator) { c.stack.Push((IEnumerator)top.Current); continue; }
				c.wait = top.Current;
				return;
			}
			c.done = true;
		}

		internal static void Destroy(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			var g = o as GameObject;
			if (g != null) {
				DestroyTree(g);
				Transform p = g.transform.parentT;
				if (p != null) p.children.Remove(g.transform);
				g.transform.parentT = null;
				return;
			}
			var c = o as Component;
			// A Transform given to Destroy is only marked destroyed and stays on its object, so it
			// compares equal to null from then on; Unity refuses to destroy a Transform and leaves
			// it as it was.
			if (c == null || c is Transform) { o.destroyed = true; return; }
			DestroyComponent(c);
			c.go.components.Remove(c);
		}

		static void DestroyTree(GameObject g)
		{
			foreach (Transform t in g.transform.children.ToArray()) DestroyTree(t.go);
			foreach (Component c in g.components.ToArray()) DestroyComponent(c);
			g.destroyed = true;
			objects.Remove(g);
		}

		static void DestroyComponent(Component c)
		{
			var b = c as MonoBehaviour;
			if (b != null) {
				if (b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable"); }
				if (b.awoken) Call(b, "OnDestroy");
				behaviours.Remove(b);
			}
			c.destroyed = true;
			if (c is Animation) animations.Remove((Animation)c);
			if (c is GUIText || c is TextMesh) { texts.Remove(c); printed.Remove(c); }
		}

		// Copies an object with its children and components. Script fields that point at objects or
		// components inside the copied hierarchy (directly, or in arrays and lists) are pointed at the
		// copies; every other field is a plain memberwise copy.
		internal static Object Instantiate(Object original)
		{
			GameObject src = original as GameObject ?? ((Component)original).go;
			var map = new Dictionary<Object, Object>(new RefComparer());
			var made = new List<Component>();
			GameObject copy = CopyTree(src, null, map, made);
			copy.name = src.name + "(Clone)";
			copy.transform.localPosition = src.transform.position;
			copy.transform.localRotation = src.transform.rotation;
			foreach (Component c in made)
				if (c is MonoBehaviour) Remap(c, map);
			foreach (Component c in made) Register(c);
			return map[original];
		}

		static GameObject CopyTree(GameObject s, Transform parent, Dictionary<Object, Object> map, List<Component> made)
		{
			var g = new GameObject(s.name);
			g.active = s.active;
			map[s] = g;
			map[s.transform] = g.transform;
			g.transform.localPosition = s.transform.localPosition;
			g.transform.localRotation = s.transform.localRotation;
			g.transform.localScale = s.transform.localScale;
			if (parent != null) {
				g.transform.parentT = parent;
				parent.children.Add(g.transform);
			}
			foreach (Component c in s.components) {
				if (c is Transform) continue;
				// The memberwise copy keeps every field, private and non-serialized ones included,
				// and shares any nested object, array or collection with the original until Remap
				// replaces it; Unity copies by serialization, which deep-copies serialized fields
				// and leaves the rest at their initial values.
				var k = (Component)c.ShallowCopy();
				k.go = g;
				k.AfterCopy();
				g.components.Add(k);
				map[c] = k;
				made.Add(k);
			}
			foreach (Transform child in s.transform.children) CopyTree(child.go, g.transform, map, made);
			return g;
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object v = f.GetValue(c);
					Object n;
					if (v is Object) {
						if (map.TryGetValue((Object)v, out n)) f.SetValue(c, n);
					} else if (v is Array && typeof(Object).IsAssignableFrom(v.GetType().GetElementType())) {
						var a = (Array)((Array)v).Clone();
						bool changed = false;
						for (int i = 0; i < a.Length; i++)
							if (a.GetValue(i) != null && map.TryGetValue((Object)a.GetValue(i), out n)) { a.SetValue(n, i); changed = true; }
						if (changed) f.SetValue(c, a);
					} else if (v is IList && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)
						&& typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0])) {
						var l = (IList)Activator.CreateInstance(v.GetType());
						foreach (object e in (IList)v)
							l.Add(e != null && map.TryGetValue((Object)e, out n) ? n : e);
						f.SetValue(c, l);
					}
				}
			}
		}

		class RefComparer : IEqualityComparer<Object>, IEqualityComparer<Component>
		{
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return RuntimeHelpers.GetHashCode(o); }
			public bool Equals(Component a, Component b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Component o) { return RuntimeHelpers.GetHashCode(o); }
		}
	}
}
