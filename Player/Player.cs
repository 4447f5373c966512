// The start: does the engine's part and no more. It builds a scene as the engine's scene file would,
// feeds the device's readings from standard input, a line a frame, runs frames, at most 60 a
// second, and prints a line a frame of what the screen shows.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Player
{
	const string Usage = "usage: Player gyro|game [--gyro] [--webcam NAME] [--front-webcam NAME] [--platform NAME] [--server | --client HOST] [--port N] < frames";

	static readonly List<KeyValuePair<string, Func<string>>> shown = new List<KeyValuePair<string, Func<string>>>();

	public static int Main(string[] args)
	{
		bool server = false;
		string client = null;
		int port = 0;
		var cameras = new List<WebCamDevice>();
		for (int i = 1; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--gyro": Input.hasGyro = true; break;
				case "--webcam": cameras.Add(new WebCamDevice { name = args[++i] }); break;
				case "--front-webcam": cameras.Add(new WebCamDevice { name = args[++i], isFrontFacing = true }); break;
				case "--platform": Application.platform = Enum.Parse<RuntimePlatform>(args[++i]); break;
				case "--server": server = true; break;
				case "--client": client = args[++i]; break;
				case "--port": port = int.Parse(args[++i]); break;
				default: Console.Error.WriteLine(Usage); return 2;
			}
		}
		WebCamTexture.devices = cameras.ToArray();

		Action nextScene = null;
		if (args.Length > 0 && args[0] == "gyro")
			GyroScene();
		else if (args.Length > 0 && args[0] == "game")
		{
			// The manager's scene goes first; the game scene is loaded after its first frame.
			Manager(server, client, port);
			nextScene = GameScene;
		}
		else
		{
			Console.Error.WriteLine(Usage);
			return 2;
		}

		var clock = Stopwatch.StartNew();
		string line;
		for (int frame = 1; (line = Console.ReadLine()) != null; frame++)
		{
			Feed(line);
			var goOn = Engine.Frame();
			Console.WriteLine("frame " + frame + string.Concat(shown.Select(s => " | " + s.Key + ": " + s.Value())));
			if (!goOn)
				break;
			if (nextScene != null)
			{
				Engine.LoadScene();
				nextScene();
				nextScene = null;
			}
			var wait = frame * 1000 / 60 - clock.ElapsedMilliseconds;
			if (wait > 0)
				Thread.Sleep((int)wait);
		}
		return 0;
	}

	// A GameObject with one component, whose public fields are set before it awakes.
	static T Make<T>(string name, Action<T> set = null) where T : Component
	{
		var go = new GameObject(name);
		go.SetActive(false);
		var c = go.AddComponent<T>();
		if (set != null)
			set(c);
		go.SetActive(true);
		return c;
	}

	static void Show(string label, Func<string> what)
	{
		shown.Add(new KeyValuePair<string, Func<string>>(label, what));
	}

	static void ShowText(string label, GUIText guiText)
	{
		Show(label, () => guiText.text.Replace("\n", " / "));
	}

	// The two GUITexts and the camera that both scenes' scripts drive.
	static Camera TextsAndCamera(out GUIText debugWatch1, out GUIText debugWatch2)
	{
		debugWatch1 = Make<GUIText>("DebugWatch1");
		debugWatch2 = Make<GUIText>("DebugWatch2");
		var camera = Make<Camera>("Main Camera");
		ShowText("watch1", debugWatch1);
		ShowText("watch2", debugWatch2);
		Show("camera", () => camera.transform.position + " " + camera.transform.rotation);
		return camera;
	}

	static void GyroScene()
	{
		GUIText debugWatch1, debugWatch2;
		var camera = TextsAndCamera(out debugWatch1, out debugWatch2);
		Make<NewBehaviourScript>("Gyro", s =>
		{
			s.debugWatch1 = debugWatch1;
			s.debugWatch2 = debugWatch2;
			s.targetCamera = camera;
		});
	}

	// The manager's scene: it keeps the sources, and connects when a role is given.
	public static void Manager(bool server, string client, int port)
	{
		var prefab = Engine.Prefab("RemoteInputSource");
		prefab.AddComponent<NetworkView>();
		prefab.AddComponent<RemoteInputSource>();
		var manager = Make<RemoteInputManager>("RemoteInputManager", m =>
		{
			m.guiTextOutput = m.gameObject.AddComponent<GUIText>();
			m.remoteInputSourcePrefab = prefab;
			m.autoConnect = server || client != null;
			m.isClient = client != null;
			m.serverIP = client;
			if (port > 0)
				m.serverPort = port;
		});
		ShowText("output", manager.guiTextOutput);
		Show("RemoteInput", () => "isMine=" + RemoteInput.isMine + " attitude=" + RemoteInput.gyro.attitude
			+ " acceleration=" + RemoteInput.acceleration + " trueHeading=" + RemoteInput.compass.trueHeading);
	}

	static void GameScene()
	{
		GUIText debugWatch1, debugWatch2;
		var camera = TextsAndCamera(out debugWatch1, out debugWatch2);
		var webcamDisplay = Make<Renderer>("WebcamDisplay").gameObject;
		var arrow = new GameObject("GravityDirectionArrow");
		Make<GameSceneGlobal>("GameSceneGlobal", g =>
		{
			g.debugWatch1 = debugWatch1;
			g.debugWatch2 = debugWatch2;
			g.targetCamera = camera;
			g.webcamDisplay = webcamDisplay;
			g.gravityDirectionArrow = arrow;
		});
		Show("arrow", () => arrow.transform.rotation.ToString());
		Show("webcam", () => webcamDisplay.activeSelf
			? ((WebCamTexture)webcamDisplay.renderer.material.mainTexture).deviceName + " " + webcamDisplay.transform.rotation
			: "hidden");
	}

	// Readings hold until changed: Input members such as gyro.attitude=0,0,0,1 or acceleration=0,0,-1,
	// tilt=x,y,z for the tilt axes, key=Escape for a key pressed in this frame.
	static void Feed(string line)
	{
		foreach (var reading in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
		{
			var nameValue = reading.Split('=');
			var value = nameValue[1];
			if (nameValue[0] == "key")
				Input.PressKey(Enum.Parse<KeyCode>(value));
			else if (nameValue[0] == "tilt")
			{
				var tilt = (Vector3)Parse(typeof(Vector3), value);
				Input.SetAxis("Tilt X", tilt.x);
				Input.SetAxis("Tilt Y", tilt.y);
				Input.SetAxis("Tilt Z", tilt.z);
			}
			else
			{
				object target = null;
				var path = nameValue[0].Split('.');
				if (path.Length > 1)
					target = typeof(Input).GetField(path[0]).GetValue(null);
				var field = (target == null ? typeof(Input) : target.GetType()).GetField(path.Last());
				field.SetValue(target, Parse(field.FieldType, value));
			}
		}
	}

	static object Parse(Type type, string value)
	{
		if (type != typeof(Vector3) && type != typeof(Quaternion))
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		var f = value.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
		return type == typeof(Vector3) ? (object)new Vector3(f[0], f[1], f[2]) : new Quaternion(f[0], f[1], f[2], f[3]);
	}
}
