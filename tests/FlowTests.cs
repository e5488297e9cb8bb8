/*
 * Drives the first challenge's menu flow: Restart and Back from building, after a win and after a
 * self-destruct, then the test keys that clear, export, print, fast-forward and import a design.
 * Printed captures console output by swapping Console.Out for the duration of an action; the rule
 * tests also use it to read logged event lines.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class FlowTests : GameTest
{
	const string DesignKey = "ROBOT:challenge:0:CHALLENGE1";

	static void EnterFirstChallenge()
	{
		Run("seconds 5", "tap Challenges", "tap Level0", "seconds 1");
	}

	/// <summary>
	/// What the game prints to the console while act runs.
	/// </summary>
	public static string Printed(Action act)
	{
		// The old writer is put back in finally, so a throwing act does not leave the console
		// redirected for later tests.
		TextWriter console = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try
		{
			act();
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString();
	}

	[Fact]
	public void RestartReloadsTheLevelAndBackSavesTheDesignAndReturnsToTheTitle()
	{
		EnterFirstChallenge();
		Run("tap Start", "tap Play", "seconds 3.5");
		Robot played = Find<Robot>();
		Run("tap Restart", "frames 1");
		Assert.Equal("Challenge1", Application.loadedLevelName);
		// A destroyed UnityEngine.Object converts to false, so this checks that the reload removed
		// the robot that was played.
		Assert.False(played);
		Assert.Equal(MenuGroupName.ChallengeIntro, MenuSteps.Group());
		// Deleting the key first means the equality after Back can only pass if Back wrote the
		// design.
		PlayerPrefs.DeleteKey(DesignKey);
		Run("tap Start");
		string design = Find<Robot>().SaveToString();
		Run("tap Back");
		Assert.Equal(design, PlayerPrefs.GetString(DesignKey));
		Run("seconds 1");
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.Equal(MenuGroupName.Title, MenuSteps.Group());
	}

	[Fact]
	public void AfterAWinOrADeathRestartAndBackStillWork()
	{
		EnterFirstChallenge();
		Run("tap Start", "tap Play", "seconds 3.5", "place Robot1 0 1 14", "frames 2");
		Assert.Equal(MenuGroupName.Win, MenuSteps.Group());
		Robot won = Find<Robot>();
		Run("tap Restart", "frames 1");
		Assert.Equal(MenuGroupName.ChallengeIntro, MenuSteps.Group());
		Assert.False(won);
		Run("tap Start", "tap Play", "seconds 3.5", "tap SelfDestruct", "seconds 3.5");
		Assert.Equal(MenuGroupName.InGame, MenuSteps.Group());
		Assert.Equal(Robot.State.Idle, Find<Robot>().state);
		Run("tap Back", "seconds 1");
		Assert.Equal("Title", Application.loadedLevelName);
	}

	[Fact]
	public void KeysForTesting()
	{
		PlayerPrefs.SetString(DesignKey, "5;");
		Run("seconds 5", "tap Options", "hold LeftShift", "key Alpha0", "key Backspace", "release LeftShift");
		Assert.Equal(MenuGroupName.Title, MenuSteps.Group());
		Assert.Equal("", PlayerPrefs.GetString(DesignKey));

		const string design = "5;7|0|0|0|0|0|0|0|0|-1|-1|1|;2|0.375|0|0|0|0|270|0|1|0|2|1|;";
		PlayerPrefs.SetString(DesignKey, design);
		string log = Printed(() => Run("tap Challenges", "tap Level0", "seconds 1"));
		// The text after "robotName: " (11 characters) up to the line end is taken as the export
		// file's path.
		string export = log.Substring(log.IndexOf("robotName: ") + 11).Split('\n')[0].Trim();
		Assert.Equal(design, File.ReadAllText(export));
		string printed = Printed(() => Run("hold LeftShift", "key S", "release LeftShift"));
		// The printed design is expected on one line, so newlines in SaveToString are replaced by
		// spaces before searching.
		Assert.Contains(Find<Robot>().SaveToString().Replace('\n', ' '), printed);

		Run("hold Tab", "frames 1");
		Assert.Equal(4f, Time.timeScale);
		Run("release Tab", "frames 1");
		Assert.Equal(1f, Time.timeScale);

		Run("tap Start", "tap Reset", "frames 1");
		Assert.Single(Find<Robot>().GetComponentsInChildren<Part>());
		Run("hold LeftControl", "key I", "release LeftControl");
		Assert.False(Global.builders[0].gameObject.active);
		Assert.Contains(GUI.lastFrameControls, c => c.kind == "TextField");
		// A point of the full-width field between the builder's Reset and Save buttons.
		Run("click 435 748", "type " + export);
		MenuSteps.ClickGui("OK");
		Run("frames 1");
		Assert.True(Global.builders[0].gameObject.active);
		Assert.Equal(design, Find<Robot>().SaveToString());
		Assert.Equal(Robot.State.Freeze, Find<Robot>().state);
		Assert.Empty(GUI.lastFrameControls);
	}
}
