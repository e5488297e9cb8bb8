/*
 * Starts a local GameDataServer on a free port, boots the game against it, and plays the first
 * challenge through an orb pickup and a win. It then starts a screenshot upload and polls the
 * server's folder until the event log and a PNG have arrived, and checks their contents. RunUntil
 * keeps frames running while it waits, since the uploads begin from game frames.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class EventTests : GameTest
{
	/// <summary>
	/// Runs frames while the uploads reach the server, until done holds (at most about ten seconds).
	/// </summary>
	static void RunUntil(System.Func<bool> done)
	{
		// done is tested before each pass, so a condition that already holds runs no frames; if it
		// never holds, the loop just ends and the asserts below fail.
		for (int i = 0; i < 500 && !done(); i++)
		{
			Run("frames 10");
			Thread.Sleep(20);
		}
	}

	[Fact]
	public void GameEventsAndAScreenshotArePostedToTheServer()
	{
		// Port 0 makes the OS pick a free loopback port; the listener is stopped so the server can
		// bind that port itself.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		string dir = Path.Combine(Path.GetTempPath(), "gamedata-" + System.Guid.NewGuid());
		var server = GameDataServer.Start(port, dir).GetAwaiter().GetResult();
		try
		{
			ExampleHost.Boot(null, "http://127.0.0.1:" + port);
			Run("seconds 5", "tap Challenges", "tap Level0", "seconds 1", "tap Start", "tap Play", "seconds 3.5",
				"place Robot1 -4 0.75 6", "frames 2", "place Robot1 0 1 14", "frames 2");
			Find<GameEventTracker>().StartCoroutine(GameEventTracker.UploadScreen(60));
			string log = Path.Combine(dir, Path.GetFileName(GameEventTracker.GetFilename()));
			RunUntil(() => File.Exists(log) && File.ReadAllText(log).Contains("|GameStart|") && File.ReadAllText(log).Contains("NewBestTime") && Directory.GetFiles(dir, "*.png").Length > 0);

			string text = File.ReadAllText(log);
			// Multiline lets ^ and $ match each log line, e.g. 00:00:05|Level|Title|(0.0, 0.0,
			// 0.0)|50|.
			string line = @"^\d\d:\d\d:\d\d\|{0}\|{1}\|{2}\|50\|$";
			string origin = @"\(0\.0, 0\.0, 0\.0\)";
			// Frames run faster than real time, so two batches may be in flight at once and land in either order.
			Assert.Contains("00:00:00|GameStart|", text);
			foreach (string level in new[] { "Logo", "Title", "Challenge1" })
			{
				Assert.Matches(new System.Text.RegularExpressions.Regex(string.Format(line, "Level", level, origin), System.Text.RegularExpressions.RegexOptions.Multiline), text);
			}
			Assert.Contains("|Builder.Play||", text);
			Assert.Contains("|RobotPosition||(0.0, 0.5, 0.0)|50|", text);
			Assert.Contains("|OrbCollected|Core(Clone)>Robot1>|(-4.0,", text);
			Assert.Matches(@"\|NewBestTime\|-?\d\d:\d\d:\d\d\d\|", text);
			byte[] png = File.ReadAllBytes(Directory.GetFiles(dir, "RobotGame.Screen.*0.png").Single());
			Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));

			string dump = Path.Combine(dir, "dump.txt");
			GameEventTracker.DumpToFile(dump);
			Assert.Equal("", File.ReadAllText(dump));
		}
		finally
		{
			server.StopAsync().GetAwaiter().GetResult();
			Directory.Delete(dir, true);
		}
	}
}
