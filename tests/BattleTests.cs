/*
 * Battle and coop levels with two players on a split screen. The tests enter a level, act through
 * each player's keys, pads, axes or taps, and check each player's menu group and tray through Menu
 * and Tray. Designs saved through DrivePlay before entering are what the robots load.
 */
using UnityEngine;
using Xunit;

public class BattleTests : DrivePlay
{
	static MenuGroupName Menu(int player)
	{
		return Global.guiManagers[player].GetCurrentMenuGroupName();
	}

	/// <summary>
	/// Icon material name and count text, as "Wheel1 2/4" for a Tank that uses two of the tray's
	/// four wheels.
	/// </summary>
	static string Tray(int player, int button)
	{
		Button b = Global.guiManagers[player].partTray.buttons[button];
		return b.iconRenderer.sharedMaterial.name + " " + b.textMesh.text;
	}

	[Fact]
	public void BattleAndCoop()
	{
		Save("BattleDeathmatch", Tank, Tank);
		Run("seconds 4", "tap Battle", "tap Level0", "seconds 1.5");
		Assert.Equal(new Rect(0, 0.5f, 1, 0.5f), Global.cameraControls[0].camera.rect);
		Assert.Equal(new Rect(0, 0, 1, 0.5f), Global.cameraControls[1].camera.rect);
		Assert.Equal(new Rect(0, 0, 1, 0.5f), Global.guiManagers[1].camera.rect);
		for (int i = 0; i < 2; i++)
		{
			Assert.Equal(MenuGroupName.Builder, Menu(i));
			Assert.Equal("Wheel1 2/4", Tray(i, 0));
			Assert.Equal("Gun1 1/2", Tray(i, 1));
		}
		// Each player must tap Play: this tap moves only player 0 on, and Play#1 is player 1's
		// button.
		Run("tap Play");
		Assert.Equal(MenuGroupName.Builder, Menu(1));
		Run("tap Play#1");
		Assert.Equal(MenuGroupName.Countdown, Menu(0));
		Assert.Equal(MenuGroupName.Countdown, Menu(1));
		Run("seconds 3.3");
		Axes(0, 1f, "P2");
		Run("frames 2");
		Assert.All(Parts<PartWheel>(0), w => Assert.Equal(0f, w.rigidbody.angularVelocity.x));
		Assert.All(Parts<PartWheel>(1), w => Assert.True(w.rigidbody.angularVelocity.x > 0));
		// Each shot costs its robot one energy: one shot for player 0, two for player 1 on the
		// second pad.
		Run("key Space", "key Joystick2Button0", "key Joystick2Button0");
		Assert.Equal(99f, Robot(0).attackEnergy.energy);
		Assert.Equal(98f, Robot(1).attackEnergy.energy);
		Run("key K");
		Assert.Equal(MenuGroupName.Win, Menu(1));
		Assert.Equal(MenuGroupName.InGame, Menu(0));
		Assert.Equal(global::Robot.State.Freeze, Robot(1).state);
	}

	[Theory]
	[InlineData("BattleDeathmatch", true)]
	[InlineData("BattlePushOff", true)]
	[InlineData("BattleOrbs", false)]
	[InlineData("Coop1", false)]
	public void ADeathEndsOnlyDeathmatchAndPushOff(string level, bool otherWins)
	{
		Play(level);
		Robot robot = Robot(0);
		// Only in deathmatch and push-off does the death end the round; elsewhere the robot
		// respawns as a new object, Idle.
		Run("key K", "seconds 3.1");
		Assert.Equal(otherWins, Menu(1) == MenuGroupName.Win);
		Assert.Equal(otherWins, Robot(0) == robot);
		Assert.Equal(otherWins ? global::Robot.State.Dead : global::Robot.State.Idle, Robot(0).state);
	}

	[Fact]
	public void OrbsBattleGoesToTheFirstToCollectEnough()
	{
		Play("BattleOrbs");
		// Each robot is set on two orb spots, one frame each, which is not enough; Robot2's third
		// orb wins and pauses the timer.
		Run("place Robot2 -4 0.75 6", "frames 1", "place Robot2 0 0.75 6", "frames 1", "place Robot1 4 0.75 6", "frames 1",
			"place Robot1 -4 0.75 9", "frames 1");
		Assert.Equal(MenuGroupName.InGame, Menu(1));
		Assert.Equal(2, Robot(0).collectedOrbs);
		Run("place Robot2 0 0.75 9", "frames 1");
		Assert.Equal(MenuGroupName.Win, Menu(1));
		Assert.Equal(MenuGroupName.InGame, Menu(0));
		Assert.Equal(Timer.State.Pause, Global.timer.state);
	}

	[Fact]
	public void CoopPlayersHaveTheirOwnPartsAndShareTheGoal()
	{
		Play("Coop1");
		Assert.Equal("Girder2x1 2/2", Tray(0, 1));
		Assert.Equal("Hover 2/2", Tray(1, 1));
		// The second robot reaching the goal wins for player 0 too.
		Run("place Robot2 0 0.5 14", "frames 1");
		Assert.Equal(MenuGroupName.Win, Menu(0));
		Assert.Equal(global::Robot.State.Freeze, Robot(0).state);
	}
}
