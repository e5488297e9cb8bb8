/*
 * Checks rules that need only a booted game: challenge save and load, best times, word wrapping,
 * time texts, axis snapping and event lines.
 */
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
	[Fact]
	public void DatabaseSavesEveryChallengeAndLoadsOnlyFlaggedKnownEntries()
	{
		Run("frames 1");
		ChallengeData[] challenges = Global.database.challengeDatas;
		challenges[1].NewTime(42.5f);
		Global.database.SaveLevelData();
		Assert.Equal("Challenge1|0|0;Challenge2|1|42.5;", PlayerPrefs.GetString("ChallengeData_v0"));

		// Loading skips the unknown name, matches challenge1 regardless of case, leaves Challenge2
		// at 42.5 because its flag is 0, and survives the entry with no fields.
		PlayerPrefs.SetString("ChallengeData_v0", "Unknown|1|3;challenge1|1|12.5;Challenge2|0|7;Challenge2");
		Global.database.LoadLevelData();
		Assert.True(challenges[0].hasBestTime);
		Assert.Equal(12.5f, challenges[0].bestTime);
		Assert.Equal(42.5f, challenges[1].bestTime);
	}

	[Fact]
	public void ABestTimeIsKeptOnlyWhenFaster()
	{
		Run("frames 1");
		ChallengeData challenge = Global.database.challengeDatas[0];
		Assert.True(challenge.NewTime(99f));
		// An equal time is not a new best; only a strictly lower one is.
		Assert.False(challenge.NewTime(99f));
		Assert.False(challenge.NewTime(120f));
		Assert.True(challenge.NewTime(12f));
		Assert.Equal(12f, challenge.bestTime);
		challenge.Clear();
		Assert.True(challenge.NewTime(50f));
	}

	[Theory]
	[InlineData("Go", 5, "Go")]
	[InlineData("Deathmatch", 5, "Deathmatch")]
	[InlineData("First Steps", 5, "First\n Steps")]
	[InlineData("Available in full version", 7, "Available\n in full\n version")]
	public void WrapTextBreaksAtTheFirstSpaceFromEachLineLength(string text, int length, string wrapped)
	{
		Assert.Equal(wrapped, Global.WrapText(text, length));
	}

	[Theory]
	[InlineData(0f, "00:00:000")]
	[InlineData(75.25f, "01:15:250")]
	[InlineData(3600.5f, "60:00:500")]
	[InlineData(-75.25f, "-01:15:250")]
	[InlineData(-0.5f, "-00:00:500")]
	public void TimeStringShowsMinutesSecondsAndMilliseconds(float time, string text)
	{
		Assert.Equal(text, Global.GetTimeString(time));
	}

	[Theory]
	[InlineData(3f, 1f, 2f, 1f, 0f, 0f)]
	[InlineData(-1f, -5f, 2f, 0f, -1f, 0f)]
	[InlineData(0f, 0f, -3f, 0f, 0f, -1f)]
	[InlineData(2f, 2f, 0f, 0f, 1f, 0f)]
	[InlineData(0f, -2f, 2f, 0f, 0f, 1f)]
	[InlineData(2f, 0f, -2f, 0f, 0f, -1f)]
	[InlineData(0f, 0f, 0f, 0f, 0f, 0f)]
	public void AxisAlignedVectorKeepsTheLargestAxisWithTiesToTheLater(float x, float y, float z, float ax, float ay, float az)
	{
		Assert.Equal(new Vector3(ax, ay, az), Global.GetAxisAlignedVector3(new Vector3(x, y, z)));
	}

	[Theory]
	[InlineData(0f, "00:00:00")]
	[InlineData(59.99f, "00:00:59")]
	[InlineData(3725f, "01:02:05")]
	[InlineData(360000f, "100:00:00")]
	public void EventTimeTextShowsHoursMinutesSeconds(float time, string text)
	{
		Assert.Equal(text, GameEventTracker.GetTimeText(time));
	}

	[Fact]
	public void AnEventLineHoldsTimeNameDataPositionAndTheLastFramesRate()
	{
		Run("seconds 61");
		string printed = FlowTests.Printed(() => GameEventTracker.Log("Test", "data", new Vector3(1f, 2f, 3f)));
		Assert.Contains("GameEventTracker: 00:01:01|Test|data|(1.0, 2.0, 3.0)|50|", printed);
		Run("hold Tab", "frames 2");
		printed = FlowTests.Printed(() => GameEventTracker.Log("Fast", ""));
		Assert.Contains("|Fast||(0.0, 0.0, 0.0)|12|", printed);
	}
}
