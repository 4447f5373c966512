/*
 * Checks with xUnit the helper rules in Util and the tilt smoothing in TiltInput, calling them
 * directly rather than through a running player.
 */
using UnityEngine;
using Xunit;

// The rules that the scenes rest on.
public class RuleTests
{
	[Theory]
	[InlineData(2, 1, Direction4.Right)]
	[InlineData(-2, 1, Direction4.Left)]
	[InlineData(1, 1, Direction4.Up)]
	[InlineData(1, -1, Direction4.Down)]
	public void ToDirection4TakesTheLongerAxisAndTiesGoUpOrDown(float x, float y, Direction4 direction)
	{
		// The z component, 5, is expected to play no part in the choice.
		Assert.Equal(direction, Util.ToDirection4(new Vector3(x, y, 5)));
	}

	[Fact]
	public void ToDirection4RefusesAVectorWithNoDirection()
	{
		Assert.Throws<System.ArgumentException>(() => Util.ToDirection4(new Vector3(0, 0, 1)));
	}

	[Fact]
	public void RepeatWrapsIntoTheRange()
	{
		Assert.Equal(4, Util.Repeat(-1, 5));
		Assert.Equal(2, Util.Repeat(7, 5));
		// With bounds 2 and 5, the value 7 is expected to give 4, which is 7 less the span of 3.
		Assert.Equal(4f, Util.Repeat(7f, 2f, 5f));
	}

	[Fact]
	public void ScreenRotationAngleFollowsTheTilt()
	{
		Player.Manager(false, null, 0);
		Engine.Frame();
		Input.SetAxis("Tilt X", 0.25f);
		var tiltInput = TiltInput.Instance();
		for (int frame = 0; frame < 2000; frame++)	// Long enough for the smoothing to reach the tilt
			tiltInput.Update();
		Assert.Equal(180 - 45, tiltInput.GetScreenRotationAngle(), 3);
	}
}
