/*
 * Plays challenges to the goal and checks the win screen, medals by elapsed time, orb healing and
 * time bonus, and what the goal waits for before a win. Menu reads one player's menu group.
 */
using UnityEngine;
using Xunit;

public class WinTests : DrivePlay
{
	static MenuGroupName Menu(int player = 0)
	{
		return Global.guiManagers[player].GetCurrentMenuGroupName();
	}

	[Fact]
	public void ChallengeWon()
	{
		Run("seconds 4", "tap Challenges", "tap Level0", "seconds 1.5", "tap Start", "seconds 1");
		// The timer is expected to stay at 0 until Play.
		Assert.Equal(0f, Global.timer.time);
		Run("tap Play", "seconds 5", "place Robot1 0 0.5 14", "frames 1");
		Assert.Equal(MenuGroupName.Win, Menu());
		Robot robot = Robot();
		// global:: is needed because the inherited Robot() method hides the type name here.
		Assert.Equal(global::Robot.State.Freeze, robot.state);
		Assert.False(robot.controller.isOn);
		float time = Global.timer.time;
		Run("frames 10");
		// After a win the timer stays frozen.
		Assert.Equal(time, Global.timer.time);
		string screen = Screen();
		Assert.Contains("Time: " + Global.GetTimeString(time), screen);
		Assert.Contains("MedalText: Gold Medal", screen);
		Assert.Contains("BestTime: Best: " + Global.GetTimeString(time), screen);
		bool shown = Named("NewBest").renderer.enabled;
		// Within 13 frames the NewBest text is expected to blink.
		Run("frames 13");
		Assert.NotEqual(shown, Named("NewBest").renderer.enabled);
		// time is written with the invariant culture set in the base constructor.
		Assert.Equal("Challenge1|1|" + time + ";Challenge2|0|0;", PlayerPrefs.GetString("ChallengeData_v0"));
		Run("tap Back", "seconds 2", "tap Challenges");
		Assert.Contains("Medal: [MedalGold]", Screen());
	}

	/// <summary>
	/// Seconds waited before reaching the goal: 0 earns gold, 12 silver, 22 bronze.
	/// </summary>
	[Theory]
	[InlineData(0, "Gold")]
	[InlineData(12, "Silver")]
	[InlineData(22, "Bronze")]
	public void MedalFollowsTheGoldAndSilverTimes(int seconds, string medal)
	{
		Play("Challenge1");
		Run("seconds " + seconds, "place Robot1 0 0.5 14", "frames 1");
		Assert.Contains("MedalText: " + medal + " Medal", Screen());
		Assert.Contains("Medal: [Medal" + medal + "]", Screen());
	}

	[Theory]
	[InlineData(0f, 100f)]
	[InlineData(5f, 100f)]
	[InlineData(30f, 80f)]
	public void OrbHealsUpToFullAndTakesFiveSecondsOff(float damage, float health)
	{
		Play("Challenge1");
		Robot robot = Robot();
		robot.TakeDamage(new Damage(damage));
		float time = Global.timer.time;
		// The expected numbers fit a heal of 10 capped at 100: 30 damage ends at 80, and 5 damage
		// at 100. Four frames add 0.08 s and the orb takes 5 off, so the clock goes negative.
		Run("place Robot1 -4 0.75 6", "frames 4");
		Assert.Equal(health, robot.health);
		Assert.Equal(1, robot.collectedOrbs);
		Assert.Equal(time + 0.08f - 5f, Global.timer.time, 3);
		Assert.StartsWith("-00:04:", Named("Clock").GetComponent<TextMesh>().text);
		Run("seconds 0.5");
		Assert.Equal(0, Count("Orb1"));
	}

	[Fact]
	public void GoalWaitsForTheRobotTheOrbsAndTheDestroyObjects()
	{
		Play("Challenge2");
		Run("place Robot1 0 0.5 14", "frames 2");
		Assert.Equal(MenuGroupName.InGame, Menu());
		// Orb3 becomes an object that must be destroyed; after all three orbs are collected,
		// reaching the goal wins only half a second later.
		Find<Goal>().destroyObjects = new[] { Named("Orb3") };
		Run("place Robot1 -4 0.75 6", "frames 1", "place Robot1 0 0.75 6", "frames 1", "place Robot1 4 0.75 6", "frames 1");
		Assert.Equal(MenuGroupName.InGame, Menu());
		Run("place Robot1 0 0.5 14", "frames 2");
		Assert.Equal(MenuGroupName.InGame, Menu());
		Run("seconds 0.5");
		Assert.Equal(MenuGroupName.Win, Menu());
	}

	[Fact]
	public void EveryGoalObjectMustReachTheGoalHoweverManyCollidersOneHas()
	{
		Play("Challenge1");
		GameObject crate = new GameObject("Crate");
		crate.AddComponent<BoxCollider>();
		crate.AddComponent<BoxCollider>();
		crate.AddComponent<Rigidbody>().isKinematic = true;
		Find<Goal>().goalObjects.AddRange(new[] { crate, new GameObject("Far") });
		// Far never reaches the goal, so the game stays InGame even with the two-collider crate at
		// the goal.
		Run("place Crate 1 1 14", "place Robot1 0 0.5 14", "frames 2");
		Assert.Equal(MenuGroupName.InGame, Menu());
	}
}
