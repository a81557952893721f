// Stand-in of the Unity 4 engine (UnityEngine): cameras, colliders and ray casts, plain render/audio/particle values,
// input fed by the host, screen, application, PlayerPrefs in a file, and WWW as a real HTTP POST.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f;
		/// <summary>
		/// Returns the first object tagged MainCamera that has a camera, without checking whether
		/// that camera is enabled, whereas Unity returns only an enabled camera.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject g in GameObject.FindGameObjectsWithTag("MainCamera")) if (g.camera) return g.camera;
				return null;
			}
		}
		float tan { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }
		float aspect { get { return (float)Screen.width / Screen.height; } }
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 d = new Vector3((2 * p.x / Screen.width - 1) * tan * aspect, (2 * p.y / Screen.height - 1) * tan, 1);
			return new Ray(transform.position, transform.rotation * d);
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			if (Math.Abs(l.z) < 1e-6f) l.z = 1e-6f;
			return new Vector3((l.x / (l.z * tan * aspect) + 1) / 2, (l.y / (l.z * tan) + 1) / 2, l.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 l = new Vector3((2 * v.x - 1) * tan * aspect * v.z, (2 * v.y - 1) * tan * v.z, v.z);
			return transform.position + transform.rotation * l;
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Material() { }
		public Material(Material m) { color = m.color; name = m.name; }
	}
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
		public Material sharedMaterial { get { return material; } set { material = value; } }
		internal override void cloned() { material = new Material(material); }
	}
	public class TrailRenderer : Renderer { public float startWidth, endWidth, time; }
	public class TextMesh : Component { public string text = ""; }
	public class TextAsset : Object
	{
		public string text;
		public TextAsset(string text) { this.text = text; }
	}
	public class GUITexture : Behaviour
	{
		public Rect pixelInset;
		public Color color = Color.white;
		public bool HitTest(Vector3 p)
		{
			Vector3 o = transform.position;
			return new Rect(pixelInset.x + o.x * Screen.width, pixelInset.y + o.y * Screen.height, pixelInset.width, pixelInset.height).Contains(p);
		}
	}

	public class AudioClip : Object { }
	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public AudioClip clip;
		public bool isPlaying;
		/// <summary>
		/// Only sets isPlaying, so no sound plays and nothing clears the flag when a clip would
		/// have ended; in Unity, isPlaying turns false once playback stops.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		/// <summary>
		/// Does nothing here, while Unity plays the clip through a temporary audio source placed at
		/// the given position.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}
	public static class AudioListener { public static float volume = 1; }

	public class ParticleEmitter : Component
	{
		public bool enabled = true, emit;
		public float minEmission, maxEmission, minEnergy, maxEnergy;
		public int emitted;
		/// <summary>
		/// Only counts calls in emitted and makes no particles, unlike Unity, which emits them.
		/// </summary>
		public void Emit() { emitted++; }
	}
	public class ParticleAnimator : Component { public bool autodestruct; }
	public class Rigidbody : Component
	{
		public float drag;
		public bool useGravity, isKinematic;
		public Vector3 velocity;
		/// <summary>
		/// Adds the force straight to velocity, ignoring mass and the fixed time step, whereas
		/// Unity's default force mode scales the change by both.
		/// </summary>
		public void AddForce(Vector3 f) { velocity += f; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		internal bool live { get { return enabled && !destroyed && gameObject.activeInHierarchy && !gameObject.asset; } }
		internal virtual float hit(Vector3 o, Vector3 d) { return -1; }
		internal virtual bool holds(Vector3 p) { return false; }
	}
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal Vector3 world_center { get { return transform.TransformPoint(center); } }
		internal float world_radius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
		internal override bool holds(Vector3 p) { return (p - world_center).magnitude < world_radius; }
		internal override float hit(Vector3 o, Vector3 d)
		{
			Vector3 m = o - world_center;
			float b = Vector3.Dot(m, d), c = Vector3.Dot(m, m) - world_radius * world_radius, disc = b * b - c;
			if (disc < 0) return -1;
			float t = -b - (float)Math.Sqrt(disc);
			return t >= 0 ? t : -1;
		}
	}
	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override bool holds(Vector3 p)
		{
			Vector3 l = transform.InverseTransformPoint(p) - center;
			return Math.Abs(l.x) < size.x / 2 && Math.Abs(l.y) < size.y / 2 && Math.Abs(l.z) < size.z / 2;
		}
		internal override float hit(Vector3 o, Vector3 d)
		{
			Vector3 lo = transform.InverseTransformPoint(o) - center, ld = transform.InverseTransformPoint(o + d) - center - lo;
			float near = float.MinValue, far = float.MaxValue;
			float[] po = { lo.x, lo.y, lo.z }, pd = { ld.x, ld.y, ld.z }, h = { size.x / 2, size.y / 2, size.z / 2 };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(pd[i]) < 1e-9f) { if (Math.Abs(po[i]) > h[i]) return -1; continue; }
				float t1 = (-h[i] - po[i]) / pd[i], t2 = (h[i] - po[i]) / pd[i];
				near = Math.Max(near, Math.Min(t1, t2)); far = Math.Min(far, Math.Max(t1, t2));
			}
			return near <= far && near >= 0 ? near : -1;
		}
		internal Vector3 closest(Vector3 p)
		{
			Vector3 l = transform.InverseTransformPoint(p) - center;
			l = new Vector3(Mathf.Clamp(l.x, -size.x / 2, size.x / 2), Mathf.Clamp(l.y, -size.y / 2, size.y / 2), Mathf.Clamp(l.z, -size.z / 2, size.z / 2));
			return transform.TransformPoint(l + center);
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform { get { return collider ? collider.transform : null; } }
	}
	public class Collision
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		static List<Collider> colliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject g in Engine.objects.ToList()) foreach (Component c in g.components) if (c is Collider k && k.live) list.Add(k);
			return list;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance)
		{
			hit = new RaycastHit();
			Vector3 d = direction.normalized;
			float best = distance;
			foreach (Collider c in colliders())
			{
				if (c.holds(origin)) continue;
				float t = c.hit(origin, d);
				if (t >= 0 && t <= best) { best = t; hit.collider = c; hit.distance = t; hit.point = origin + d * t; }
			}
			return hit.collider != null;
		}
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray.origin, ray.direction, out hit, distance); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit h; return Raycast(origin, direction, out h, distance); }

		// OnCollisionStay while a sphere touches another collider
		internal static void collisions()
		{
			List<Collider> all = colliders();
			foreach (SphereCollider s in all.OfType<SphereCollider>().ToList())
				foreach (Collider o in all)
				{
					if (o == s || o.transform.root == s.transform.root) continue;
					bool touch = o is SphereCollider os
						? (os.world_center - s.world_center).magnitude < os.world_radius + s.world_radius
						: o is BoxCollider b && (b.closest(s.world_center) - s.world_center).magnitude < s.world_radius;
					if (!touch) continue;
					s.gameObject.SendMessage("OnCollisionStay", new Collision { collider = o });
					o.gameObject.SendMessage("OnCollisionStay", new Collision { collider = s });
				}
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}
	public enum KeyCode
	{
		None, Space, Escape, UpArrow, DownArrow, LeftArrow, RightArrow,
		JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7
	}

	public static class Input
	{
		static HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
		static List<Touch> touch_list = new List<Touch>();
		static int next_finger;
		public static Vector3 mousePosition;

		static string key_name(KeyCode k)
		{
			string n = k.ToString();
			if (n.StartsWith("JoystickButton")) return "joystick button " + n.Substring(14);
			if (n.EndsWith("Arrow")) return n.Substring(0, n.Length - 5).ToLower();
			return n.ToLower();
		}
		public static bool GetKey(string k) { return held.Contains(k); }
		public static bool GetKeyDown(string k) { return down.Contains(k); }
		public static bool GetKeyUp(string k) { return up.Contains(k); }
		public static bool GetKey(KeyCode k) { return GetKey(key_name(k)); }
		public static bool GetKeyDown(KeyCode k) { return GetKeyDown(key_name(k)); }
		public static bool GetKeyUp(KeyCode k) { return GetKeyUp(key_name(k)); }
		public static bool GetMouseButton(int b) { return GetKey("mouse " + b); }
		public static bool GetMouseButtonDown(int b) { return GetKeyDown("mouse " + b); }
		public static bool GetMouseButtonUp(int b) { return GetKeyUp("mouse " + b); }
		public static bool anyKey { get { return held.Any(k => !k.StartsWith("mouse")); } }
		/// <summary>
		/// Returns exactly -1, 0 or 1 at once from the held keys, with no smoothing, and 0 for any
		/// other axis name; Unity eases the value over several frames and throws for an axis that
		/// is not set up.
		/// </summary>
		public static float GetAxis(string axis)
		{
			if (axis == "Horizontal") return (GetKey("right") || GetKey("d") ? 1 : 0) - (GetKey("left") || GetKey("a") ? 1 : 0);
			if (axis == "Vertical") return (GetKey("up") || GetKey("w") ? 1 : 0) - (GetKey("down") || GetKey("s") ? 1 : 0);
			return 0;
		}
		public static Touch[] touches { get { return touch_list.ToArray(); } }
		public static int touchCount { get { return touch_list.Count; } }

		// fed by the host (and tests): a key, "mouse 0", a touch
		public static void press(string key) { if (held.Add(key)) down.Add(key); }
		public static void release(string key) { if (held.Remove(key)) up.Add(key); }
		public static void touch(Vector2 p, TouchPhase phase)
		{
			mousePosition = p;
			if (phase == TouchPhase.Began) press("mouse 0"); else if (phase >= TouchPhase.Ended) release("mouse 0");
			if (phase == TouchPhase.Began) { touch_list.Add(new Touch { fingerId = next_finger++, position = p, phase = phase }); return; }
			if (touch_list.Count == 0) return;
			int i = Enumerable.Range(0, touch_list.Count).OrderBy(j => (touch_list[j].position - p).magnitude).First();
			Touch t = touch_list[i];
			t.deltaPosition = p - t.position; t.position = p; t.phase = phase;
			touch_list[i] = t;
		}
		internal static void end_frame()
		{
			down.Clear(); up.Clear();
			touch_list.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < touch_list.Count; i++) { Touch t = touch_list[i]; t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; touch_list[i] = t; }
		}
		internal static void clear() { held.Clear(); end_frame(); touch_list.Clear(); }
	}

	public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }
	public static class Screen
	{
		/// <summary>
		/// A fixed 960 by 640 size that the Camera and GUITexture math reads, whereas Unity reports
		/// the real window size through read-only properties.
		/// </summary>
		public static int width = 960, height = 640, sleepTimeout;
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string loadedLevelName = "";
		public static bool quit;
		public static void LoadLevel(string name) { Engine.request_level(name); }
		public static void Quit() { quit = true; }
	}

	public static class PlayerPrefs
	{
		// the file that keeps the prefs between runs; tests point it elsewhere
		public static string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")
			?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".plane_battle_prefs");
		static Dictionary<string, string> prefs;
		static string loaded_from;
		static Dictionary<string, string> all()
		{
			if (prefs == null || loaded_from != path)
			{
				loaded_from = path;
				prefs = File.Exists(path) ? File.ReadAllLines(path).Where(l => l.Contains('=')).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1)) : new Dictionary<string, string>();
			}
			return prefs;
		}
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int value) { string s; return all().TryGetValue(key, out s) && int.TryParse(s, out int v) ? v : value; }
		/// <summary>
		/// Rewrites the whole file on every call, while Unity keeps changes in memory until Save is
		/// called or the application quits.
		/// </summary>
		public static void SetInt(string key, int value) { all()[key] = value.ToString(); Save(); }
		public static void DeleteAll() { all().Clear(); Save(); }
		public static void Save() { File.WriteAllLines(path, all().Select(p => p.Key + "=" + p.Value)); }
	}

	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value ?? "")); }
		public void AddField(string name, int value) { AddField(name, value.ToString()); }
	}
	public class WWW
	{
		static HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		Task task;
		string text_ = "", error_;
		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			task = Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage r = form == null ? await http.GetAsync(url) : await http.PostAsync(url, new FormUrlEncodedContent(form.fields));
					text_ = await r.Content.ReadAsStringAsync();
					if (!r.IsSuccessStatusCode) error_ = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				catch (Exception e) { error_ = e.Message; }
			});
		}
		/// <summary>
		/// Blocks until the request finishes unless Engine.realtime is set, whereas Unity's isDone
		/// never blocks.
		/// </summary>
		public bool isDone { get { if (!Engine.realtime) task.Wait(); return task.IsCompleted; } }
		public string text { get { task.Wait(); return text_; } }
		public string error { get { task.Wait(); return error_; } }
	}

	public struct NetworkPlayer { public string ipAddress; }
	/// <summary>
	/// Always gives the loopback address, unlike Unity, which reports this machine's own address.
	/// </summary>
	public static class Network { public static NetworkPlayer player { get { return new NetworkPlayer { ipAddress = "127.0.0.1" }; } } }
}
