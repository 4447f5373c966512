// Stand-in for the engine, not the engine: vector and rotation math on System.Numerics.
using System;
using System.Globalization;
using System.Linq;
using Num = System.Numerics;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public static Vector3 back { get { return new Vector3(0, 0, -1); } }
		public float magnitude { get { return num.Length(); } }

		internal Num.Vector3 num { get { return new Num.Vector3(x, y, z); } }
		internal static Vector3 From(Num.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }

		/// <summary>
		/// Only addition is defined for this Vector3; Unity's also has subtraction, scaling,
		/// comparison and more.
		/// </summary>
		public static Vector3 operator +(Vector3 a, Vector3 b) { return From(a.num + b.num); }
		public override string ToString() { return Format(x, y, z); }

		// One decimal, invariant culture; a value that rounds to zero shows as 0.0.
		internal static string Format(params float[] values)
		{
			return "(" + string.Join(", ", values.Select(v => (MathF.Round(v, 1, MidpointRounding.AwayFromZero) + 0f).ToString("F1", CultureInfo.InvariantCulture))) + ")";
		}
	}

	public struct Quaternion
	{
		const float Deg = MathF.PI / 180;
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		Num.Quaternion num { get { return new Num.Quaternion(x, y, z, w); } }
		static Quaternion From(Num.Quaternion q) { return new Quaternion(q.X, q.Y, q.Z, q.W); }

		// Turns z about Z, then x about X, then y about Y, in degrees.
		public static Quaternion Euler(float x, float y, float z)
		{
			return From(Num.Quaternion.CreateFromYawPitchRoll(y * Deg, x * Deg, z * Deg));
		}

		// The inverse of Euler, each angle in [0, 360).
		public Vector3 eulerAngles
		{
			get
			{
				var sinX = Math.Clamp(2 * (w * x - y * z), -1f, 1f);
				var e = MathF.Abs(sinX) > 0.99999f
					? new Vector3(MathF.Asin(sinX), MathF.Atan2(2 * (w * y - x * z), 1 - 2 * (y * y + z * z)), 0)
					: new Vector3(MathF.Asin(sinX), MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y)), MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z)));
				return new Vector3(Mathf.Repeat(e.x / Deg, 360), Mathf.Repeat(e.y / Deg, 360), Mathf.Repeat(e.z / Deg, 360));
			}
		}

		public static Quaternion Inverse(Quaternion q) { return From(Num.Quaternion.Inverse(q.num)); }

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			return From(Num.Quaternion.Slerp(a.num, b.num, Math.Clamp(t, 0f, 1f)));
		}

		public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

		// Turns +Z to forward and +Y toward up.
		public static Quaternion LookRotation(Vector3 forward, Vector3 up)
		{
			// A zero forward vector normalizes to NaN here, so the result is NaN, whereas Unity
			// logs that the look rotation viewing vector is zero and returns identity.
			var z = Num.Vector3.Normalize(forward.num);
			var x = Num.Vector3.Normalize(Num.Vector3.Cross(up.num, z));
			var y = Num.Vector3.Cross(z, x);
			return From(Num.Quaternion.CreateFromRotationMatrix(new Num.Matrix4x4(x.X, x.Y, x.Z, 0, y.X, y.Y, y.Z, 0, z.X, z.Y, z.Z, 0, 0, 0, 0, 1)));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) { return From(a.num * b.num); }
		public static Vector3 operator *(Quaternion q, Vector3 v) { return Vector3.From(Num.Vector3.Transform(v.num, q.num)); }
		public override string ToString() { return Vector3.Format(x, y, z, w); }
	}

	public static class Mathf
	{
		public static float Abs(float f) { return Math.Abs(f); }

		// Loops t into [0, length).
		public static float Repeat(float t, float length)
		{
			return Math.Clamp(t - MathF.Floor(t / length) * length, 0f, length);
		}
	}
}
