/*
 * Health, death and respawn. The tests play levels through DrivePlay and hurt robots by placing
 * them or shots, by TakeDamage, or through the death zone below the level. They then check health,
 * state, the health bar and what a respawn brings back.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DamageTests : DrivePlay
{
	[Fact]
	public void DamageDeathAndRespawn()
	{
		Global.hacks.assumeMultiTouch = true;
		Play("Sandbox", Rover);
		Robot robot = Robot();
		Transform bar = Global.guiManagers[0].healthBar;
		// Dropped at this spot, the Rover loses some health within ten frames and is dead within
		// two more seconds.
		Run("place Robot1 4 0.2 -8", "frames 10");
		Assert.InRange(robot.health, 50f, 99f);
		Assert.Equal(robot.health / 100f, bar.localScale.x, 3);
		Run("seconds 2");
		Assert.Equal(global::Robot.State.Dead, robot.state);
		Assert.Equal(CameraControl.State.Dead, Global.cameraControls[0].state);
		Part[] parts = Object.FindObjectsOfType(typeof(Part)).Cast<Part>().ToArray();
		Assert.Equal(6, parts.Length);
		Assert.All(parts, p => Assert.Null(p.transform.parent));
		Assert.Contains(parts, p => p.GetComponent<DeadPart>() != null && p.rigidbody.velocity.magnitude > 1f);
		Run("seconds 3");
		Robot again = Robot();
		Assert.NotSame(robot, again);
		// A new robot then stands at the start with full health and six parts.
		Assert.Equal(new Vector3(0, 0.5f, 0), again.transform.position);
		Assert.Equal(global::Robot.State.Idle, again.state);
		Assert.Equal(100f, again.health);
		Assert.Equal(6, again.GetComponentsInChildren<Part>().Length);
		Assert.Equal(6, again.parts.Count);
		Assert.Equal(MenuGroupName.InGame, Global.guiManagers[0].GetCurrentMenuGroupName());
		Axes(0, 1f);
		Run("frames 2");
		Assert.All(Parts<PartWheel>(), w => Assert.True(w.rigidbody.angularVelocity.x > 0));
		Run("tap Shoot");
		Assert.Equal(99f, again.attackEnergy.energy);
	}

	[Theory]
	[InlineData(99.5f, 0.5f)]
	[InlineData(100f, 0f)]
	[InlineData(150f, -50f)]
	public void HealthAtOrBelowZeroKillsAndTheDeadTakeNoMore(float damage, float health)
	{
		Play("Sandbox");
		Robot robot = Robot();
		// No clamp: 150 leaves -50. Exactly 0 kills, and the dead ignore further damage, while a
		// living robot at 0.5 goes on to -9.5.
		robot.TakeDamage(new Damage(damage));
		Assert.Equal(health, robot.health, 3);
		Assert.Equal(health <= 0, robot.state == global::Robot.State.Dead);
		robot.TakeDamage(new Damage(10f));
		Assert.Equal(health <= 0 ? health : health - 10f, robot.health, 3);
		Assert.Equal(robot.health / 100f, Global.guiManagers[0].healthBar.localScale.x, 3);
	}

	[Fact]
	public void ShotsHurtOtherRobotsOnly()
	{
		Play("BattleDeathmatch", Tank, Tank);
		// Robot 0 fires. Its shot placed on robot 0 does nothing, while on robot 1 it costs one
		// health and ends the shot.
		Run("key Space", "place Shot(Clone) -4 0.5 0", "frames 2");
		Assert.Equal(100f, Robot(0).health);
		Run("place Shot(Clone) 4 0.5 0", "frames 2");
		Assert.Equal(99f, Robot(1).health);
		Assert.True(Find<Shot>().done);
	}

	[Fact]
	public void DeathZoneKillsRobotsAndRemovesLooseBodies()
	{
		Play("Sandbox");
		// Both are moved to y -10, into the zone: the loose crate is removed and the robot is
		// killed.
		Run("place Crate(Clone) 0 -10 0", "place Robot1 20 -10 0", "frames 2");
		Assert.Equal(0, Count("Crate(Clone)"));
		Assert.Equal(global::Robot.State.Dead, Robot().state);
	}

	[Fact]
	public void NothingDiesOnceTheLevelIsWon()
	{
		Play("Challenge1");
		// The robot reaches the goal, then falls into the death zone and takes 200 damage, yet
		// stays frozen.
		Run("place Robot1 0 0.5 14", "frames 1", "place Robot1 0 -10 0", "frames 2");
		Robot robot = Robot();
		robot.TakeDamage(new Damage(200f));
		Assert.Equal(global::Robot.State.Freeze, robot.state);
	}
}
