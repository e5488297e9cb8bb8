/*
 * Driving tests. DrivePlay saves designs under each level's PlayerPrefs keys, then enters the
 * level through its intro, builder, every player's Play and the countdown. It drives the robots by
 * host axes and keys and reads parts sorted left to right. DriveTests checks wheels, motors,
 * boosters, flips, thrusters, hover, beams, pistons, lights and camera parts, and how energy
 * stores drain and refill.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays levels with saved designs, which the robots load on entering the level as a player's
/// saves would give them.
/// </summary>
public abstract class DrivePlay : GameTest
{
	// Core; wheels left and right; gun on top; booster at the back pushing forward; motor below.
	protected const string Rover = "5;7|0|0|0|0|0|0|0|0|-1|-1|1|;2|-0.375|0|0|0|0|90|0|1|0|3|1|;2|0.375|0|0|0|0|270|0|2|0|2|1|;" +
		"16|0|0.375|0|0|0|0|0|3|0|1|1|;4|0|0|-0.5|270|0|0|0|4|0|5|1|;26|0|-0.375|0|0|0|180|0|5|0|0|1|;";
	// Core; thruster at the back; hover below; beam on the right; piston on top; light in front.
	protected const string Rig = "5;7|0|0|0|0|0|0|0|0|-1|-1|1|;6|0|0|-0.5|270|0|0|0|1|0|5|1|;5|0|-0.3125|0|180|0|0|0|2|0|0|1|;" +
		"22|0.75|0|0|0|0|270|0|3|0|2|1|;29|0|0.5|0|0|0|0|0|4|0|1|1|;3|0|0|0.375|90|0|0|0|5|0|4|1|;";
	// Core, wheels left and right, gun on top.
	protected const string Tank = "5;7|0|0|0|0|0|0|0|0|-1|-1|1|;2|-0.375|0|0|0|0|90|0|1|0|3|1|;2|0.375|0|0|0|0|270|0|2|0|2|1|;" +
		"16|0|0.375|0|0|0|0|0|3|0|1|1|;";

	protected static Robot Robot(int index = 0)
	{
		return Global.GetRobotByIndex(index);
	}

	protected static T[] Parts<T>(int index = 0) where T : Component
	{
		// Sorted by world x, so index 0 is the leftmost part, such as the wheel at x -0.375 of an
		// unturned Rover.
		return Robot(index).GetComponentsInChildren<T>().OrderBy(c => c.transform.position.x).ToArray();
	}

	protected static int Count(string name)
	{
		return Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().Count(go => go.name == name);
	}

	protected static void Save(string level, params string[] designs)
	{
		// The kind is the level's lowercase prefix, so BattleDeathmatch's second design goes to
		// ROBOT:battle:1:BATTLEDEATHMATCH. A level with none of the four prefixes makes First
		// throw.
		string kind = new[] { "challenge", "battle", "coop", "sandbox" }.First(k => level.ToLower().StartsWith(k));
		for (int i = 0; i < designs.Length; i++)
		{
			PlayerPrefs.SetString("ROBOT:" + kind + ":" + i + ":" + level.ToUpper(), designs[i]);
		}
	}

	/// <summary>
	/// Loads the level as its select button does, then goes through its intro and builder, every
	/// player's Play and the countdown.
	/// </summary>
	protected static void Play(string level, params string[] designs)
	{
		Save(level, designs);
		Run("frames 2");
		Application.LoadLevel(level);
		Run("seconds 1.5");
		if (Global.guiManagers[0].GetCurrentMenuGroupName() == MenuGroupName.ChallengeIntro)
		{
			Run("tap Start");
		}
		Run("tap Play");
		if (Global.guiManagers.Length > 1)
		{
			Run("tap Play#1");
		}
		// The wait outlasts the countdown, so input acts at once afterwards.
		Run("seconds 3.3");
	}

	protected static void Axes(float h, float v, string player = "P1")
	{
		// Axes stay set until set again, so they are held across frames.
		Host.SetAxis(player + "H", h);
		Host.SetAxis(player + "V", v);
	}
}

public class DriveTests : DrivePlay
{
	[Fact]
	public void DrivingTheRobot()
	{
		Save("Sandbox", Rover);
		Run("seconds 4", "tap Sandbox", "seconds 1.5", "tap Start", "tap Play", "seconds 3.1");
		Robot robot = Robot();
		Axes(0, 1f);
		Run("frames 2");
		Assert.All(Parts<PartWheel>(), w => Assert.Equal(4f, w.rigidbody.angularVelocity.x, 3));
		// The shot costs one attack energy, and its recoil pushes the robot back to -1 along z;
		// the boost then adds 5000, giving 4999.
		Run("key Space");
		Assert.Equal(99f, robot.attackEnergy.energy);
		Assert.Equal(-1f, robot.rigidbody.velocity.z, 3);
		Assert.NotNull(Named("Shot(Clone)"));
		Assert.Equal(0.99f, Global.guiManagers[0].attackBar.localScale.x, 3);
		Run("key Z");
		Assert.Equal(4999f, robot.rigidbody.velocity.z, 1);
		Assert.True(robot.boostEnergy.energy < 100f);
		Run("key K");
		Assert.Equal(global::Robot.State.Dead, robot.state);
	}

	/// <summary>
	/// Turning right spins the left wheel forward and the right one back. R turns the motor one way
	/// and F the other, and holding both cancels them out.
	/// </summary>
	[Theory]
	[InlineData(0f, 1f, "", 1, 1, 0)]
	[InlineData(1f, 0f, "R", 1, -1, 1)]
	[InlineData(-1f, 0f, "F", -1, 1, -1)]
	[InlineData(0f, 0f, "R F", 0, 0, 0)]
	public void WheelsTurnBySideAndMotorsByInputGroup(float h, float v, string keys, int left, int right, int motor)
	{
		Play("Sandbox", Rover);
		foreach (string key in keys.Split(' ', System.StringSplitOptions.RemoveEmptyEntries))
		{
			Run("hold " + key);
		}
		Axes(h, v);
		Run("frames 2");
		PartWheel[] wheels = Parts<PartWheel>();
		Assert.Equal(left, System.Math.Sign(wheels[0].rigidbody.angularVelocity.x));
		Assert.Equal(right, System.Math.Sign(wheels[1].rigidbody.angularVelocity.x));
		Assert.Equal(motor, System.Math.Sign(Parts<PartMotor>()[0].rigidbody.angularVelocity.y));
	}

	[Theory]
	[InlineData("Sandbox", 0f, 1f)]
	[InlineData("Sandbox", 180f, -1f)]
	[InlineData("Challenge1", 180f, 1f)]
	public void TurningIsMirroredUpsideDownUnlessTheCameraIsBehind(string level, float roll, float turn)
	{
		Play(level);
		Robot robot = Robot();
		// Rolled upside down, the sandbox reverses the turn while Challenge1 does not; move.x and
		// the first vertical group both carry it.
		robot.transform.eulerAngles = new Vector3(0, 0, roll);
		Axes(1f, 0);
		Run("frames 1");
		Assert.Equal(turn, robot.controller.data.move.x);
		Assert.Equal(turn, robot.controller.data.vertical[0]);
	}

	[Fact]
	public void PadAndOnScreenControlsCommandToo()
	{
		Global.hacks.assumeMultiTouch = true;
		Play("Sandbox", Rover);
		Robot robot = Robot();
		// The pad's vertical axis runs the other way: -1 drives forward, as P1V 1 does.
		Host.SetAxis("Joy1Axis2", -1f);
		Run("frames 2");
		Host.SetAxis("Joy1Axis2", 0);
		Assert.All(Parts<PartWheel>(), w => Assert.Equal(4f, w.rigidbody.angularVelocity.x, 3));
		// Pad button 0 and the Shoot tap each fire, two shots from 100.
		Run("key Joystick1Button0", "tap Shoot");
		Assert.Equal(98f, robot.attackEnergy.energy);
		Run("key Joystick1Button4", "tap FlipLeft", "frames 1");
		Assert.Equal(-20f, Parts<PartWheel>()[0].rigidbody.velocity.y, 3);
		Run("tap MotorUp0", "frames 1");
		Assert.True(Parts<PartMotor>()[0].rigidbody.angularVelocity.y > 0);
		// One frame of the Boost0 tap burns 0.4 boost energy.
		Run("tap Boost0", "frames 1");
		Assert.Equal(99.6f, robot.boostEnergy.energy, 3);
	}

	[Fact]
	public void BoostersAndMotorsOfGroupsBToDAnswerTheirOwnKeys()
	{
		// Rover with its booster as BoosterB and its motor as Motor1C.
		Play("Sandbox", Rover.Replace(";4|", ";32|").Replace(";26|", ";36|"));
		Robot robot = Robot();
		// Group A's Z and R no longer reach the group B booster and group C motor; X and Y do, and
		// H turns the motor back.
		Run("hold Z", "hold R", "frames 2");
		Assert.Equal(100f, robot.boostEnergy.energy);
		Assert.Equal(0, System.Math.Sign(Parts<PartMotor>()[0].rigidbody.angularVelocity.y));
		Run("release Z", "release R", "hold X", "hold Y", "frames 2");
		Assert.Equal(5000f, robot.rigidbody.velocity.z, 1);
		Assert.True(robot.boostEnergy.energy < 100f);
		Assert.True(Parts<PartMotor>()[0].rigidbody.angularVelocity.y > 0);
		Run("release Y", "hold H", "frames 6");
		Assert.True(Parts<PartMotor>()[0].rigidbody.angularVelocity.y < 0);
	}

	[Fact]
	public void BoosterLaunchesOnlyWhenFullThenHoldsWithATrail()
	{
		Play("Sandbox", Rover);
		Robot robot = Robot();
		// A launch needs full energy and gives a single 5000 kick; holding adds only a little and
		// drains energy, down to 95.6 here.
		Run("hold Z", "frames 2");
		Assert.Equal(5000f, robot.rigidbody.velocity.z, 1);
		ParticleSystem trail = Parts<PartBooster>()[0].GetComponentInChildren<ParticleSystem>();
		Assert.NotNull(trail);
		Run("frames 10");
		Assert.Equal(5000.4f, robot.rigidbody.velocity.z, 1);
		Assert.Equal(95.6f, robot.boostEnergy.energy, 2);
		Assert.Equal(0.956f, Global.guiManagers[0].boostBar.localScale.x, 3);
		Run("release Z", "frames 2");
		Assert.Null(trail.transform.parent);
		float before = robot.rigidbody.velocity.z;
		// Energy is not full again, so a new hold does not launch.
		Run("hold Z", "frames 2");
		Assert.Equal(before, robot.rigidbody.velocity.z, 1);
	}

	[Fact]
	public void EnergyWaitsThenRefillsAndAnEmptyStoreRefillsFullyBeforeUse()
	{
		Play("Sandbox", Rover);
		Robot robot = Robot();
		// After use the store waits: it still reads 99.6 at 0.9 seconds and is full by 1.1.
		Run("key Z", "seconds 0.9");
		Assert.Equal(99.6f, robot.boostEnergy.energy, 3);
		Run("seconds 0.2");
		Assert.Equal(100f, robot.boostEnergy.energy);
		Run("hold Z", "seconds 5.1");
		Assert.Equal(0f, robot.boostEnergy.energy);
		float speed = robot.rigidbody.velocity.z;
		// Once emptied, the store fills from zero and boosting waits until it is full: no speed is
		// gained in two seconds, and a launch follows 1.2 seconds later.
		Run("seconds 2");
		Assert.Equal(Energy.State.FillFromZero, robot.boostEnergy.state);
		Assert.InRange(robot.boostEnergy.energy, 40f, 60f);
		Assert.Equal(robot.boostEnergy.energy / 100f, Global.guiManagers[0].boostBar.localScale.x, 3);
		Assert.Equal(speed, robot.rigidbody.velocity.z);
		Run("seconds 1.2");
		Assert.True(robot.rigidbody.velocity.z > speed + 4999f);
	}

	[Fact]
	public void FlipsSpendFlipEnergyThreeFromFullThenRefill()
	{
		Play("Sandbox", Rover);
		// Three Qs from full spend the flip energy, putting the wheels at -30 and 30, and the
		// fourth does nothing. Two seconds refill it, and E brings the left wheel back to -20.
		Run("key Q", "key Q", "key Q", "key Q");
		PartWheel[] wheels = Parts<PartWheel>();
		Assert.Equal(-30f, wheels[0].rigidbody.velocity.y, 3);
		Assert.Equal(30f, wheels[1].rigidbody.velocity.y, 3);
		Run("seconds 2", "key E");
		Assert.Equal(-20f, wheels[0].rigidbody.velocity.y, 3);
	}

	[Fact]
	public void ThrusterHoverBeamPistonAndLightAct()
	{
		Play("Sandbox", Rig);
		Robot robot = Robot();
		Axes(0.5f, 1f);
		Run("frames 3");
		Assert.Equal(0.2f, robot.rigidbody.velocity.z, 3);
		Assert.True(robot.rigidbody.velocity.y > 0);
		HingeJoint hinge = Parts<PartBeam>()[0].hingeJoint;
		Assert.True(hinge.useMotor);
		Assert.Equal(100f, hinge.motor.targetVelocity, 3);
		Transform moveSet = Parts<PartPiston>()[0].GetComponentsInChildren<Transform>().First(t => t.name == "MoveSet");
		// Alpha1 toggles the piston, whose MoveSet goes out to 0.5 and back to 0 within 0.6
		// seconds each time.
		Run("key Alpha1", "seconds 0.6");
		Assert.Equal(0.5f, moveSet.localPosition.y, 3);
		Run("key Alpha1", "seconds 0.6");
		Assert.Equal(0f, moveSet.localPosition.y, 3);
		PartLight lamp = Parts<PartLight>()[0];
		// Counts on/off changes over 50 frames: the lamp blinks, changing exactly twice, and its
		// material follows its state.
		int changes = 0;
		for (int i = 0; i < 50; i++)
		{
			bool on = lamp.light.enabled;
			Run("frames 1");
			changes += on != lamp.light.enabled ? 1 : 0;
		}
		Assert.Equal(2, changes);
		Assert.StartsWith(lamp.light.enabled ? "LightOn" : "LightOff", lamp.renderer.sharedMaterial.name);
	}

	[Fact]
	public void APartCameraCarriesTheCameraRig()
	{
		// Tank with a camera panel on top instead of the gun.
		Play("Sandbox", Tank.Replace(";16|0|0.375|", ";31|0|0.3125|"));
		Run("seconds 1");
		Transform rig = Global.cameraControls[0].transform;
		Assert.Same(Parts<PartCamera>()[0].transform, rig.parent);
		Assert.Equal(0f, rig.localPosition.magnitude, 3);
	}

	[Fact]
	public void VelocityFacingKeepsItsHeadingWhileTheRobotStands()
	{
		// The shared database is changed before the level loads, so the level picks up the change.
		Global.database.challengeDatas[0].cameraFacingType = CameraFacingType.RobotVelocity;
		Play("Challenge1", Rover);
		// The shot's recoil backs the robot off; the respawned robot stands still.
		Run("key Space", "seconds 2", "key K", "seconds 4.5");
		// Facing keeps the last heading, backwards after the recoil, through death and respawn; a
		// precision of 0 rounds to whole degrees.
		Assert.Equal(180f, Global.cameraControls[0].transform.eulerAngles.y, 0);
	}
}
