// Stand-in of the Unity 4 engine (UnityEngine): the frame loop, script messages, coroutines, scene loading.
// Engine is this stand-in's own entry point: the host registers scene builders and steps the loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		static List<GameObject> assets = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal class invoke { public MonoBehaviour owner; public string method; public float next, rate; }
		internal static List<invoke> invokes = new List<invoke>();
		static List<KeyValuePair<Object, float>> destroy_queue = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static List<MonoBehaviour> pending_awake = new List<MonoBehaviour>();
		static string pending_level;
		static bool loading;
		// false (tests): a WWW is waited for in the frame that asks for it, so fixed steps stay repeatable
		public static bool realtime;
		// called at the start of every frame (uLink pumps its messages here)
		public static event Action on_frame;

		public static void Register(string scene, Action builder) { scenes[scene] = builder; }

		public static GameObject Prefab(GameObject go)
		{
			foreach (GameObject g in tree(go)) { g.asset = true; objects.Remove(g); assets.Add(g); }
			prefabs[go.name] = go;
			return go;
		}

		// forgets every object, kept ones too, and the clock
		public static void Reset()
		{
			foreach (GameObject g in objects.Concat(assets).ToList()) g.destroyed = true;
			objects.Clear(); assets.Clear(); coroutines.Clear(); invokes.Clear(); destroy_queue.Clear();
			prefabs.Clear(); pending_awake.Clear(); pending_level = null;
			Time.time = Time.level_start = 0; Time.frameCount = 0;
			Input.clear();
		}

		public static void LoadLevel(string scene)
		{
			foreach (GameObject g in objects.ToList()) if (!g.transform.root.gameObject.keep) kill(g);
			foreach (GameObject g in assets.ToList()) kill(g);
			prefabs.Clear();
			Application.loadedLevelName = scene;
			Time.level_start = Time.time;
			Action build;
			if (!scenes.TryGetValue(scene, out build)) { Debug.Log("Level '" + scene + "' couldn't be loaded"); return; }
			loading = true;
			try { build(); } finally { loading = false; }
			List<MonoBehaviour> list = pending_awake.ToList();
			pending_awake.Clear();
			foreach (MonoBehaviour m in list) if (!m.gameObject.asset && m.gameObject.activeInHierarchy) awake(m);
		}
		internal static void request_level(string scene) { pending_level = scene; }

		public static void Step(float dt)
		{
			Time.deltaTime = dt;
			Time.time += dt;
			Time.frameCount++;
			if (on_frame != null) on_frame();
			run_starts();
			// Each step calls only Update and LateUpdate on scripts; FixedUpdate, which Unity
			// calls on its own fixed physics clock, is never called by this stub.
			foreach (MonoBehaviour m in behaviours()) if (m.started && live(m)) call(m, "Update");
			run_starts();
			foreach (invoke i in invokes.ToList())
			{
				if (!i.owner) { invokes.Remove(i); continue; }
				if (Time.time < i.next) continue;
				if (i.rate >= 0) i.next += Math.Max(i.rate, dt); else invokes.Remove(i);
				if (i.owner.gameObject.activeInHierarchy) call(i.owner, i.method);
			}
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.done) continue;
				if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				if (ready(c)) advance(c);
			}
			coroutines.RemoveAll(c => c.done);
			foreach (MonoBehaviour m in behaviours()) if (m.started && live(m)) call(m, "LateUpdate");
			Physics.collisions();
			Input.end_frame();
			foreach (var d in destroy_queue.ToList())
				if (d.Value <= Time.time) { destroy_queue.Remove(d); destroy_now(d.Key); }
			if (pending_level != null) { string l = pending_level; pending_level = null; LoadLevel(l); }
		}

		public static void Run(float seconds, float dt = 0.05f)
		{
			for (float t = 0; t < seconds - 1e-4f; t += dt) Step(dt);
		}

		public static void Broadcast(string method, params object[] args)
		{
			foreach (MonoBehaviour m in behaviours()) if (m.gameObject.activeInHierarchy) call(m, method, args);
		}

		static bool live(MonoBehaviour m) { return !m.destroyed && m.enabled && m.gameObject.activeInHierarchy; }
		static List<MonoBehaviour> behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in objects.ToList())
				if (!g.destroyed) foreach (Component c in g.components) if (c is MonoBehaviour m) list.Add(m);
			return list;
		}
		static void run_starts()
		{
			for (bool again = true; again;)
			{
				again = false;
				foreach (MonoBehaviour m in behaviours())
					if (m.awoken && !m.started && live(m)) { m.started = true; again = true; call(m, "Start"); }
			}
		}

		internal static IEnumerable<GameObject> tree(GameObject g)
		{
			yield return g;
			foreach (Transform c in g.transform.children.ToList()) foreach (GameObject x in tree(c.gameObject)) yield return x;
		}

		/// <summary>
		/// After Awake, Unity sends OnEnable to an enabled script; this stub never sends OnEnable,
		/// here or when an object is later activated.
		/// </summary>
		static void awake(MonoBehaviour m)
		{
			if (m.awoken) return;
			m.awoken = true;
			call(m, "Awake");
			call(m, "Main");
		}
		internal static void added(Component c)
		{
			MonoBehaviour m = c as MonoBehaviour;
			if (m == null || c.gameObject.asset) return;
			if (loading) pending_awake.Add(m);
			else if (c.gameObject.activeInHierarchy) awake(m);
		}
		internal static void activation_changed(GameObject go)
		{
			foreach (GameObject g in tree(go))
				foreach (Component c in g.components.ToList())
					if (c is MonoBehaviour m && !g.asset)
					{
						if (g.activeInHierarchy && !loading) awake(m);
						if (!g.activeInHierarchy) coroutines.ForEach(r => { if (r.owner == m) r.done = true; });
					}
		}

		static Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();
		// Unity's inspector defaults: public strings are "" and public arrays are empty
		internal static void serialized_defaults(Component c)
		{
			Type t = c.GetType();
			FieldInfo[] fields;
			if (!serialized.TryGetValue(t, out fields))
				serialized[t] = fields = t.GetFields(BindingFlags.Public | BindingFlags.Instance)
					.Where(f => f.DeclaringType.Assembly != typeof(Engine).Assembly && !f.IsNotSerialized
						&& (f.FieldType == typeof(string) || f.FieldType.IsArray)).ToArray();
			foreach (FieldInfo f in fields)
				if (f.GetValue(c) == null)
					f.SetValue(c, f.FieldType == typeof(string) ? (object)"" : Array.CreateInstance(f.FieldType.GetElementType(), 0));
		}

		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal static MethodInfo method(Type t, string name, int argc)
		{
			string key = t.FullName + ":" + name + ":" + argc;
			MethodInfo mi;
			if (methods.TryGetValue(key, out mi)) return mi;
			const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			for (Type b = t; b != null && mi == null; b = b.BaseType)
			{
				MethodInfo[] found = b.GetMethods(all | BindingFlags.DeclaredOnly).Where(x => x.Name == name).ToArray();
				mi = found.FirstOrDefault(x => x.GetParameters().Length == argc) ?? found.FirstOrDefault(x => x.GetParameters().Length == 0);
			}
			return methods[key] = mi;
		}
		// calls a script method by name (without the arguments it does not take); an IEnumerator result runs as a coroutine
		public static object call(MonoBehaviour m, string name, params object[] args)
		{
			object r = invoke_method(m, name, args);
			if (r is IEnumerator e) start_coroutine(m, e);
			return r;
		}
		internal static object invoke_method(MonoBehaviour m, string name, object[] args)
		{
			args = args ?? new object[0];
			MethodInfo mi = method(m.GetType(), name, args.Length);
			if (mi == null) return null;
			try { return mi.Invoke(m, mi.GetParameters().Length == 0 ? null : args); }
			catch (TargetInvocationException e) { report(m.GetType().Name + "." + name, e.InnerException); }
			catch (ArgumentException e) { report(m.GetType().Name + "." + name, e); }
			return null;
		}
		static void report(string where, Exception e) { Console.Error.WriteLine(e.GetType().Name + ": " + e.Message + " (in " + where + ")\n" + e.StackTrace); }

		internal static Coroutine start_coroutine(MonoBehaviour owner, IEnumerator e)
		{
			Coroutine c = new Coroutine { owner = owner };
			if (e == null) { c.done = true; return c; }
			c.stack.Push(e);
			coroutines.Add(c);
			advance(c);
			return c;
		}
		static void advance(Coroutine c)
		{
			while (c.stack.Count > 0)
			{
				IEnumerator top = c.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { report(c.owner.GetType().Name + " coroutine", e); c.done = true; return; }
				if (!moved) { c.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.waiting = y;
				c.frame = Time.frameCount;
				if (y is WaitForSeconds w) c.wake_time = Time.time + w.seconds;
				return;
			}
			c.done = true;
		}
		static bool ready(Coroutine c)
		{
			if (c.waiting is WWW www) return www.isDone;
			if (c.frame >= Time.frameCount) return false;
			if (c.waiting is WaitForSeconds) return Time.time >= c.wake_time - 1e-4f;
			if (c.waiting is Coroutine other) return other.done;
			return true;
		}

		internal static void destroy_later(Object o, float t) { destroy_queue.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }
		static void destroy_now(Object o)
		{
			if (!o) return;
			if (o is GameObject g) { kill(g); return; }
			Component c = o as Component;
			if (c != null) { c.destroyed = true; c.gameObject.components.Remove(c); }
			else o.destroyed = true;
		}
		/// <summary>
		/// Unity calls OnDisable and OnDestroy on the scripts of a destroyed object; here the
		/// object, its children and their components are only flagged as destroyed and unlisted,
		/// and no script message is called.
		/// </summary>
		static void kill(GameObject g)
		{
			if (g.transform.parent_ != null) g.transform.parent_.children.Remove(g.transform);
			g.transform.parent_ = null;
			foreach (GameObject x in tree(g).ToList())
			{
				x.destroyed = true;
				objects.Remove(x); assets.Remove(x);
				foreach (Component c in x.components) c.destroyed = true;
			}
		}

		internal static GameObject find(Func<GameObject, bool> p) { return objects.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && p(g)); }
		internal static GameObject[] find_all(Func<GameObject, bool> p) { return objects.Where(g => !g.destroyed && g.activeInHierarchy && p(g)).ToArray(); }
		public static IEnumerable<GameObject> scene { get { return objects.Where(g => !g.destroyed).ToList(); } }

		// Instantiate: a deep copy of the object with its children and components; references inside the copy point at the copy
		internal static Object instantiate(Object original, Vector3? pos, Quaternion? rot)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool was_loading = loading;
			loading = true;
			GameObject copy = clone(src, null, map);
			foreach (GameObject g in tree(copy)) foreach (Component c in g.components) remap(c, map);
			if (pos.HasValue) copy.transform.position = pos.Value;
			if (rot.HasValue) copy.transform.rotation = rot.Value;
			loading = was_loading;
			List<MonoBehaviour> list = pending_awake.Where(m => m.gameObject.transform.root == copy.transform).ToList();
			if (!loading)
			{
				pending_awake.RemoveAll(list.Contains);
				foreach (MonoBehaviour m in list) if (m.gameObject.activeInHierarchy) awake(m);
			}
			return original is GameObject ? copy : map[original];
		}
		static GameObject clone(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(parent == null ? src.name + "(Clone)" : src.name);
			map[src] = g; map[src.transform] = g.transform;
			g.tag = src.tag; g.layer = src.layer; g.active = src.active;
			Transform t = g.transform, s = src.transform;
			t.localPosition = s.localPosition; t.localRotation = s.localRotation; t.localScale = s.localScale;
			if (parent != null) { t.parent_ = parent; parent.children.Add(t); }
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component k = (Component)c.copy();
				k.gameObject = g;
				if (k is MonoBehaviour m) { m.awoken = m.started = false; }
				k.cloned();
				g.components.Add(k);
				map[c] = k;
				added(k);
			}
			foreach (Transform child in s.children.ToList()) clone(child.gameObject, t, map);
			return g;
		}
		static void remap(Component c, Dictionary<Object, Object> map)
		{
			if (c is Transform) return;
			for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					if (v is Object o && map.TryGetValue(o, out Object n)) f.SetValue(c, n);
					else if (v is Array a && f.FieldType.IsArray)
					{
						Array copy = (Array)a.Clone();
						for (int i = 0; i < copy.Length; i++)
							if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object ne)) copy.SetValue(ne, i);
						f.SetValue(c, copy);
					}
				}
		}
	}

	public static class Time
	{
		public static float time, deltaTime;
		internal static float level_start;
		public static int frameCount;
		public static float timeSinceLevelLoad { get { return time - level_start; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}
}
