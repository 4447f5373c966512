// Stand-in for the engine, not the engine: the device's readings, fed by the start, and the
// application, time and log.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		public static bool hasGyro;			// Whether the device has a gyroscope, set by the start
		public static Gyroscope gyro = new Gyroscope();
		public static Compass compass = new Compass();
		public static Vector3 acceleration;
		public static int accelerationEventCount;
		public static bool compensateSensors;

		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static float GetAxis(string axisName)
		{
			float value;
			axes.TryGetValue(axisName, out value);
			return value;
		}

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static string[] GetJoystickNames() { return new string[0]; }

		// For the start: an axis holds its value; a key is down for the next frame only.
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		public static void PressKey(KeyCode key) { keysDown.Add(key); }
	}

	public sealed class Gyroscope
	{
		bool on;
		public Quaternion attitude = Quaternion.identity;
		public Vector3 gravity, rotationRate, rotationRateUnbiased, userAcceleration;
		public float updateInterval;

		// Only a device with a gyroscope can turn it on.
		public bool enabled { get { return on; } set { on = value && Input.hasGyro; } }
	}

	public sealed class Compass
	{
		public bool enabled;
		public float headingAccuracy, magneticHeading, trueHeading;
		public Vector3 rawVector;
	}

	public enum KeyCode { None, Escape }

	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		internal static bool quit;

		// The run ends after this frame.
		public static void Quit() { quit = true; }
	}

	public static class Time
	{
		public static float deltaTime = 1f / 60;	// Seconds a frame takes
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}
}
