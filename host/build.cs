// The host's scene-building helpers (the host does Unity's part): objects, blank placeholders for art,
// buttons with a BoxCollider in front of a camera, and placeholders for inspector values left unset.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class build
{
	// the camera new buttons are laid out in front of
	public static Camera cam;
	static int slot;

	public static GameObject obj(string name, Transform parent, params Type[] types)
	{
		GameObject go = new GameObject(name, types);
		if (parent != null)
		{
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
		}
		return go;
	}
	public static GameObject art(string name, Transform parent = null) { return obj(name, parent, typeof(Renderer)); }
	public static TextMesh text(string name, Transform parent = null) { return obj(name, parent, typeof(Renderer), typeof(TextMesh)).GetComponent<TextMesh>(); }
	public static T add<T>(string name) where T : Component { return obj(name, null).AddComponent<T>(); }

	public static Camera camera(string name, Vector3 position, bool main)
	{
		Camera c = obj(name, null, typeof(Camera), typeof(AudioSource)).GetComponent<Camera>();
		c.transform.position = position;
		if (main) c.tag = "MainCamera";
		slot = 0;
		return cam = c;
	}

	public static GameObject button(string name)
	{
		float x = 0.08f + slot % 9 * 0.105f, y = 0.92f - slot / 9 % 9 * 0.105f;
		slot++;
		GameObject go = art(name);
		go.transform.position = cam.ViewportToWorldPoint(new Vector3(x, y, 5));
		go.transform.rotation = cam.transform.rotation;
		go.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.1f);
		return go;
	}

	// inspector values left unset: GameObjects (buttons when so named) and TextMeshes named after their fields,
	// sounds, the layout camera, and the scene's component of the field's type
	public static T fill<T>(T c) where T : Component
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.DeclaringType.Assembly == typeof(Object).Assembly || f.IsNotSerialized) continue;
			object v = f.GetValue(c);
			if (v != null && !(v is Object o && !o)) continue;
			Type t = f.FieldType;
			object made = null;
			if (t == typeof(GameObject)) made = f.Name.Contains("button") ? button(f.Name) : art(f.Name, c.transform);
			else if (t == typeof(TextMesh)) made = text(f.Name, c.transform);
			else if (t == typeof(AudioClip)) made = new AudioClip { name = f.Name };
			else if (t == typeof(Camera)) made = cam;
			else if (typeof(Component).IsAssignableFrom(t)) made = Object.FindObjectOfType(t);
			if (made != null) f.SetValue(c, made);
		}
		return c;
	}

	// a data file that ships with the main code, copied next to the program
	public static TextAsset data(string file) { return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, file))); }

	// a gun: a parent whose children fire (particles) and flash (an effect renderer)
	public static GameObject guns(string name, Transform parent, int count)
	{
		GameObject g = obj(name, parent);
		for (int i = 0; i < count; i++)
		{
			GameObject fire = obj("fire" + i, g.transform, typeof(ParticleEmitter));
			fire.transform.localPosition = new Vector3(i - (count - 1) / 2f, 0, 0);
			art("effect", fire.transform);
		}
		return g;
	}

	// the explosion manager (tagged "explo") with its effect templates as children
	public static explosion_manager explosions()
	{
		explosion_manager em = add<explosion_manager>("explosion_manager");
		em.tag = "explo";
		em.explosion_big = art("explosion_big", em.transform);
		em.explosion_mid = art("explosion_mid", em.transform);
		em.explosion_small = art("explosion_small", em.transform);
		em.smoke_big = art("smoke_big", em.transform);
		em.spark = art("spark", em.transform);
		em.smoke_trail = obj("smoke_trail", em.transform, typeof(Rigidbody), typeof(TrailRenderer));
		smork_trail trail = em.smoke_trail.AddComponent<smork_trail>();
		trail.force = 30;
		trail.trailRenderer = em.smoke_trail.GetComponent<TrailRenderer>();
		return em;
	}

	public static mask_effect mask() { return art("mask").AddComponent<mask_effect>(); }
}
