// Stand-in for the engine, not the engine: its player loop, for the start to load scenes and run
// frames. Messages are found by name, public or not, as the engine finds them.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		// A GameObject that takes no part in frames, only to be cloned.
		public static GameObject Prefab(string name)
		{
			var go = new GameObject(name);
			go.prefab = true;
			return go;
		}

		// Loading another scene ends every object that DontDestroyOnLoad does not keep.
		public static void LoadScene()
		{
			foreach (var go in GameObject.all.Where(g => !g.persistent && !g.prefab).ToArray())
				Object.Destroy(go);
		}

		// Runs one frame; false once the application quits.
		public static bool Frame()
		{
			Network.Poll();
			var behaviours = Behaviours();
			foreach (var b in behaviours.Where(b => !b.started))
			{
				b.started = true;
				Send(b, "Start");
			}
			foreach (var b in behaviours.Where(b => b))
				Send(b, "Update");
			Network.SerializeOwned();
			Input.keysDown.Clear();
			return !Application.quit;
		}

		static List<MonoBehaviour> Behaviours()
		{
			return GameObject.all.Where(g => g.live).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b).ToList();
		}

		internal static void Awake(Component c)
		{
			if (c.awake)
				return;
			c.awake = true;
			Send(c, "Awake");
		}

		internal static void Broadcast(string message, params object[] args)
		{
			foreach (var b in Behaviours())
				Send(b, message, args);
		}

		// An exception thrown in a message is logged, and the frame goes on.
		internal static void Send(Component c, string message, params object[] args)
		{
			var m = c.GetType().GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (m == null)
				return;
			try
			{
				m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Debug.Log(e.InnerException);
			}
		}
	}
}
