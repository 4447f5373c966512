/*
 * Each test launches Player as a separate dotnet process, writes lines of readings to its standard
 * input and checks the line it prints for each frame. Run sends every frame at once and closes
 * input, while Step and Until drive a process one frame at a time. The network tests need that
 * lockstep so that a server and a client on a loopback port from FreePort advance together.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

// Runs the start as a user does: the scene and options on the command line, a line of readings a
// frame, a line printed a frame.
public class SceneTests
{
	const string QuarterTurnAboutY = "gyro.attitude=0,0.7071,0,0.7071";
	const string ServerReadings = QuarterTurnAboutY + " acceleration=0,0,-1 compass.trueHeading=90";
	const string ServerReadingsShown = "isMine=False attitude=(0.0, 0.7, 0.0, 0.7) acceleration=(0.0, 0.0, -1.0) trueHeading=90";

	static Process Start(string args)
	{
		return Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll") + " " + args)
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
		});
	}

	static string[] Run(string args, IEnumerable<string> frames)
	{
		using (var player = Start(args))
		{
			// Closing input makes Player's ReadLine return null, which ends its loop; without
			// this, ReadToEnd would wait forever.
			player.StandardInput.Write(string.Concat(frames.Select(f => f + "\n")));
			player.StandardInput.Close();
			var output = player.StandardOutput.ReadToEnd();
			player.WaitForExit();
			// One line per frame, so frames[i] belongs to frame i + 1.
			return output.Split('\n', StringSplitOptions.RemoveEmptyEntries);
		}
	}

	static IEnumerable<string> Frames(int count, string line = "")
	{
		return Enumerable.Repeat(line, count);
	}

	[Fact]
	public void GyroSceneFollowsTheGyroscopeAfterCalibration()
	{
		// The turn arrives on frame 61 and the run has 120 frames, so frames[59] is the last frame
		// before the turn and frames[119] is the last of the run.
		var frames = Run("gyro --gyro", Frames(60).Append(QuarterTurnAboutY).Concat(Frames(59)));
		Assert.EndsWith("camera: (0.0, 0.0, -10.0) (0.0, 0.0, 0.0, 1.0)", frames[59]);
		Assert.EndsWith("watch1: Gyro: True : (0.0, 0.7, 0.0, 0.7) | watch2: (0.0, 0.0, 0.0, 1.0) | camera: (10.0, 0.0, 0.0) (0.0, -0.7, 0.0, 0.7)", frames[119]);
	}

	[Fact]
	public void GameSceneCalibratesThenTurnsTheCameraByTheGyroscope()
	{
		// The turn comes after the first 5 seconds and is still smoothed.
		var frames = Run("game --gyro", Frames(400, "gyro.gravity=0,-1,0").Append(QuarterTurnAboutY).Concat(Frames(58)));
		Assert.Contains("watch1: Checking gyroscope, | watch2: hold device steady...", frames[59]);
		Assert.Contains("camera: (3.1, 0.0, -9.5) (0.0, -0.2, 0.0, 1.0)", frames[400]);
		Assert.Contains("watch1: 0 / -1 / 0 | watch2:  | camera: (10.0, 0.0, 0.0) (0.0, -0.7, 0.0, 0.7) | arrow: (0.7, 0.0, 0.0, 0.7)", frames[458]);
	}

	[Fact]
	public void WithoutAGyroscopeTheTiltAxesTurnTheCamera()
	{
		// Tilt is fed on frame 2 and then holds, because Feed keeps each reading until it is
		// changed.
		var frames = Run("game", Frames(1).Append("tilt=0.5,0,0").Concat(Frames(118)));
		Assert.Contains("camera: (0.0, 0.0, -10.0) (0.0, 0.0, 0.0, 1.0)", frames[1]);
		Assert.Contains("camera: (0.0, 0.0, -10.0) (0.0, 0.0, 0.5, 0.9)", frames[119]);
	}

	[Theory]
	[InlineData("--platform Android --front-webcam Front --webcam Rear --webcam Other", "webcam: Rear (0.0, 0.7, 0.0, 0.7)")]
	[InlineData("", "webcam: hidden")]
	public void WebcamBackdropPrefersARearCamera(string options, string shown)
	{
		// frames[1] is the first line to show the webcam, because GameScene is built only after
		// frame 1 has printed.
		Assert.EndsWith(shown, Run("game " + options, Frames(2))[1]);
	}

	[Fact]
	public void EscapeEndsTheRun()
	{
		// Escape comes on frame 3; its line is printed before the loop stops, which gives three
		// lines.
		Assert.Equal(3, Run("game", Frames(2).Append("key=Escape").Concat(Frames(2))).Length);
	}

	static int FreePort()
	{
		// Port 0 lets the system pick a free port, and stopping the listener frees that port for
		// the player to bind.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		var port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	// Feeds one frame and returns what it printed.
	static string Step(Process player, string line = "")
	{
		player.StandardInput.WriteLine(line);
		// Blocks until the player prints the line for the frame just fed.
		return player.StandardOutput.ReadLine();
	}

	// Runs frames until one shows the text, the other player keeping step.
	static string Until(string text, Process player, Process other = null)
	{
		for (int i = 0; i < 600; i++)
		{
			// The server must also run frames, because the stub network handles arrivals only when
			// a frame starts.
			if (other != null)
				Step(other);
			var line = Step(player);
			if (line.Contains(text))
				return line;
		}
		throw new Xunit.Sdk.XunitException("No frame showed " + text);
	}

	// A server fed with readings, and a client that has read them.
	static string Connect(out Process server, out Process client)
	{
		var port = " --port " + FreePort();
		server = Start("game --server --gyro" + port);
		// The readings hold on the server, so its later empty frames keep sending them.
		Step(server, ServerReadings);
		client = Start("game --client 127.0.0.1" + port);
		return Until(ServerReadingsShown, client, server);
	}

	[Fact]
	public void ClientReadsTheServersSensors()
	{
		Process server, client;
		var line = Connect(out server, out client);
		using (server)
		using (client)
		{
			Assert.Contains("output: Connected to Server / numRI: 1 / ", line);
			Assert.Matches("output: numRI: 1 / Server started on: /   127.0.0.1:[0-9]+ / numConnected: 1 / ", Step(server));
		}
	}

	[Fact]
	public void ClientReadsItsOwnDeviceAgainWhenTheServerLeaves()
	{
		Process server, client;
		Connect(out server, out client);
		using (client)
		{
			// Closing input ends the server, and the client's reader then fails, which brings
			// OnDisconnectedFromServer and the client's own defaults.
			server.StandardInput.Close();
			server.WaitForExit();
			server.Dispose();
			Until("isMine=True attitude=(0.0, 0.0, 0.0, 1.0) acceleration=(0.0, 0.0, 0.0) trueHeading=0", client);
		}
	}

	[Fact]
	public void ClientWithNoServerSaysSo()
	{
		// Nothing listens on the free port, so the first frame already reports the failure.
		Assert.Contains("output: Couldn't connect to server: ConnectionFailed", Run("game --client 127.0.0.1 --port " + FreePort(), Frames(1))[0]);
	}
}
