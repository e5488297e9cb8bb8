/*
 * Checks what Play does: the 3-2-1 countdown, saving the design, putting parts under physics and
 * joining each to the core by its connection type, and the camera, builder and timer. It also
 * checks that every battle player must be ready before the countdown starts. Joint<T> returns the
 * named part's joint component.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : BuildKit
{
	static T Joint<T>(Part.Name name) where T : Joint
	{
		// Single throws unless exactly one part has that name.
		return Parts.Single(p => p.name == name).GetComponent<T>();
	}

	[Fact]
	public void TheCountdownShows321ThenTheRobotPlays()
	{
		Sandbox();
		Part wheel = Place(1, Bot.GetCorePart(), 2);
		string design = Bot.SaveToString();
		Rigidbody crate = Named("PushObject").rigidbody;
		Assert.True(crate.isKinematic);
		Run("tap Play", "frames 1");
		Assert.Equal(MenuGroupName.Countdown, Global.guiManagers[0].GetCurrentMenuGroupName());
		TextMesh count = Named("Count").GetComponent<TextMesh>();
		// Each second of countdown lowers the number; 3.1 s after Play the menu is InGame.
		Assert.Equal("3", count.text);
		Run("seconds 1");
		Assert.Equal("2", count.text);
		Run("seconds 1");
		Assert.Equal("1", count.text);
		Run("seconds 1.1");
		Assert.Equal(MenuGroupName.InGame, Global.guiManagers[0].GetCurrentMenuGroupName());
		// The design is saved under the sandbox key by the time play starts.
		Assert.Equal(design, PlayerPrefs.GetString("ROBOT:sandbox:0:SANDBOX"));
		Assert.Equal(Robot.State.Idle, Bot.state);
		Assert.True(Bot.controller.isOn);
		Assert.False(wheel.rigidbody.isKinematic);
		Assert.Same(Bot.rigidbody, wheel.GetComponent<ConfigurableJoint>().connectedBody);
		// Connectors are expected to have lost their colliders in play.
		Assert.All(Bot.GetComponentsInChildren<Connector>(), c => Assert.Null(c.GetComponent<Collider>()));
		Assert.Equal(CameraControl.State.Play, Global.cameraControls[0].state);
		Assert.Same(Bot, Global.cameraControls[0].followingRobot);
		Assert.False(Bld.gameObject.active);
		Assert.False(crate.isKinematic);
		float time = Global.timer.time;
		Run("seconds 1");
		// The timer tracks game time: one second later it reads one more, to three decimals.
		Assert.Equal(time + 1f, Global.timer.time, 3);
	}

	[Fact]
	public void PlayJoinsEachPartToTheCoreByItsConnectionType()
	{
		// Each later assert checks how one part is joined: wheel by ConfigurableJoint, motor by a
		// HingeJoint on the up axis, piston by FixedJoint, gun and light by parenting.
		PlayerPrefs.SetString(Key1, "5;7|0|0|0|0|0|0|0|0|-1|-1|1|;2|0.375|0|0|0|0|270|0|1|0|2|1|;26|-0.375|0|0|0|0|90|0|2|0|3|1|;" +
			"16|0|0.375|0|0|0|0|0|3|0|1|1|;9|0|0|0.5|90|0|0|0|4|0|4|1|;29|0|0|-0.5|270|0|0|0|5|0|5|1|;3|0|0|0.85|90|0|0|0|6|4|1|1|;");
		Challenge();
		Run("tap Play", "seconds 3.5");
		Part core = Bot.GetCorePart();
		Part girder = Parts.Single(p => p.name == Part.Name.Girder2x1);
		Assert.Same(Bot.rigidbody, Joint<ConfigurableJoint>(Part.Name.Wheel1).connectedBody);
		Assert.Equal(Vector3.up, Joint<HingeJoint>(Part.Name.Motor1A).axis);
		Assert.Same(Bot.rigidbody, Joint<FixedJoint>(Part.Name.Piston1).connectedBody);
		Assert.Same(core.transform, Parts.Single(p => p.name == Part.Name.Gun1).transform.parent);
		Assert.Same(Bot.transform, girder.body.parent);
		Assert.Null(girder.rigidbody);
		Assert.Same(girder.transform, Parts.Single(p => p.name == Part.Name.Light).transform.parent);
	}

	[Fact]
	public void EveryPlayerMustBeReadyOnceBeforeTheCountdown()
	{
		// Two Play taps from the first player leave everyone in the builder; the countdown starts
		// only after the second joystick's button 7.
		Run("seconds 4", "tap Battle", "tap Level0", "seconds 2", "tap Play", "tap Play");
		Assert.All(Global.guiManagers, g => Assert.Equal(MenuGroupName.Builder, g.GetCurrentMenuGroupName()));
		Run("key Joystick2Button7");
		Assert.All(Global.guiManagers, g => Assert.Equal(MenuGroupName.Countdown, g.GetCurrentMenuGroupName()));
		Run("seconds 3");
		Assert.All(Global.guiManagers, g => Assert.Equal(MenuGroupName.InGame, g.GetCurrentMenuGroupName()));
		Assert.All(Object.FindObjectsOfType(typeof(Robot)).Cast<Robot>(), r => Assert.True(r.controller.isOn));
	}
}
