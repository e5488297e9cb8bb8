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
		Assert.False(played);
		Assert.Equal(MenuGroupName.ChallengeIntro, MenuSteps.Group());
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
		Assert.False(PlayerPrefs.HasKey(DesignKey));

		Run("tap Challenges", "tap Level0", "seconds 1");
		string printed = Printed(() => Run("hold LeftShift", "key S", "release LeftShift"));
		Assert.Contains(Find<Robot>().SaveToString().Replace('\n', ' '), printed);

		Run("hold Tab", "frames 1");
		Assert.Equal(4f, Time.timeScale);
		Run("release Tab", "frames 1");
		Assert.Equal(1f, Time.timeScale);

		Run("hold LeftControl", "key I", "release LeftControl");
		Assert.False(Global.builders[0].gameObject.active);
		Assert.Contains(GUI.lastFrameControls, c => c.kind == "TextField");
		int parts = Find<Robot>().GetComponentsInChildren<Part>().Length;
		MenuSteps.ClickGui("OK");
		Assert.True(Global.builders[0].gameObject.active);
		Assert.Equal(parts, Find<Robot>().GetComponentsInChildren<Part>().Length);
		Assert.Empty(GUI.lastFrameControls);
	}
}
