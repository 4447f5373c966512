// Stand-in for the engine, not the engine: the objects and components that the scripts use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		// A destroyed or never-set object tests false and equals null.
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { return a ? ReferenceEquals(a, b) : !b; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object o)
		{
			var go = o as GameObject;
			if (go)
				foreach (var c in go.components)
					c.destroyed = true;
			o.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object o)
		{
			var c = o as Component;
			(c ? c.gameObject : (GameObject)o).persistent = true;
		}

		// Clones a GameObject with new components of the same types; public fields are copied, but not
		// objects of plain classes, so a clone shares no such data with its original.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var source = (GameObject)original;
			var go = new GameObject(source.name);
			go.SetActive(false);
			foreach (var c in source.components.Where(c => !(c is Transform)))
			{
				var copy = go.Add(c.GetType());
				foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
					if (f.FieldType.IsValueType || f.FieldType == typeof(string) || typeof(Object).IsAssignableFrom(f.FieldType))
						f.SetValue(copy, f.GetValue(c));
			}
			go.transform.position = position;
			go.transform.rotation = rotation;
			go.SetActive(true);
			return go;
		}
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, prefab, persistent;
		public readonly Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			all.Add(this);
			transform = AddComponent<Transform>();
		}

		// Takes part in frames and messages.
		internal bool live { get { return !destroyed && active && !prefab; } }
		public bool activeSelf { get { return active; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public static GameObject Find(string name)
		{
			return all.FirstOrDefault(g => g.live && g.name == name);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)Add(typeof(T));
		}

		internal Component Add(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (live)
				Engine.Awake(c);
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)components.FirstOrDefault(c => c is T);
		}

		// An object's components awake when it is first active.
		public void SetActive(bool value)
		{
			active = value;
			if (live)
				foreach (var c in components.ToArray())
					Engine.Awake(c);
		}
	}

	public class Component : Object
	{
		internal bool awake, started;
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
	}

	public class Behaviour : Component { }
	public class MonoBehaviour : Behaviour { }
	public class Camera : Behaviour { }

	public class GUIText : Behaviour
	{
		public string text = "";
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;

		// Moves along the object's own axes.
		public void Translate(float x, float y, float z)
		{
			position = position + rotation * new Vector3(x, y, z);
		}
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public class Material
	{
		public Texture mainTexture;
	}

	public class Texture : Object { }

	public struct WebCamDevice
	{
		public string name;
		public bool isFrontFacing;
	}

	public class WebCamTexture : Texture
	{
		public static WebCamDevice[] devices = new WebCamDevice[0];	// The device's cameras, set by the start
		public string deviceName;
		public bool isPlaying;

		public WebCamTexture(string deviceName) { this.deviceName = deviceName; }
		public void Play() { isPlaying = true; }
	}
}
