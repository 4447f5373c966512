/*
 * Small helpers: an integer pair, a four-way direction taken from a vector's dominant axis, and
 * wrap-around of ints and floats into a range.
 */
using UnityEngine;

public struct IntVector2 {
	public int x,y;

	public IntVector2 (int x, int y)
	{
		this.x = x;
		this.y = y;
	}
}

public enum Direction4 {
	Up,
	Down,
	Left,
	Right
}

public class Util  {
	public static Direction4 ToDirection4 (Vector3 vec)
	{
		if (vec.x == 0f && vec.y == 0f)
			throw new System.ArgumentException("Vector has no direction");

		// Equal magnitudes go to the vertical case, so (1,1) gives Up.
		if ( Mathf.Abs(vec.x) > Mathf.Abs(vec.y) )
		{
			return vec.x > 0 ? Direction4.Right : Direction4.Left;
		}
		else
		{
			return vec.y > 0 ? Direction4.Up : Direction4.Down;
		}
	}
	
	/* Repeat */
	public static int Repeat (int t, int length)
	{
		return Repeat(t, 0, length);
	}

	public static int Repeat (int t, int min, int max)
	{
		// Steps by the range width until min <= rt < max, so Repeat(7, 0, 5) and Repeat(-3, 0, 5)
		// both give 2.
		int rt = t;
		int extent = max-min;
		while (rt < min)
			rt += extent;
		while (rt >= max)
			rt -= extent;
		return rt;
	}

	public static float Repeat (float t, float length)
	{
		return Mathf.Repeat(t, length);
	}

	public static float Repeat (float t, float min, float max)
	{
		// Repeat(12.5, 10, 12) gives Mathf.Repeat(2.5, 2) + 10 = 10.5.
		return Mathf.Repeat(t-min, max-min) + min;
	}
}
