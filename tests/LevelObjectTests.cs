/*
 * Checks sandbox objects against robot placements and the clock: switch and door, disappearing
 * block, launcher and velocity pads, a jumping target, capped push sounds, clock-driven motion and
 * texture frames, and how entities are set up when a level starts. Robot1 is moved by place
 * commands and time by seconds or frames, and state is then read straight from the components.
 */
using UnityEngine;
using Xunit;

public class LevelObjectTests : DrivePlay
{
	[Fact]
	public void LevelObjects()
	{
		Run("seconds 4", "tap Sandbox", "seconds 1.5", "tap Start", "tap Play", "seconds 3.3");
		Door door = Find<Door>();
		Run("place Robot1 8 0.3 5", "frames 1");
		Assert.True(Find<Switch>().isOn);
		Assert.True(door.isOpen);
		Run("seconds 1.1");
		// After 1.1 s the open door's y scale is expected to have shrunk to 0.01, compared to
		// three decimals.
		Assert.Equal(0.01f, door.transform.localScale.y, 3);
		Run("place Robot1 -8 0.6 5", "frames 1", "place Robot1 0 0.5 0", "seconds 0.6");
		Assert.NotNull(Find<DisappearingBlock>());
		Run("seconds 0.2");
		Assert.Null(Find<DisappearingBlock>());
	}

	[Fact]
	public void PadsJumpsAndLiftsPushTheRobot()
	{
		Play("Sandbox");
		Rigidbody body = Robot().rigidbody;
		LauncherPad pad = Find<LauncherPad>();
		// One frame on the pad starts its countdown; the body stays still at 0.9 s and is launched
		// upward at 10 by 1.1 s.
		Run("place Robot1 -8 0.3 9", "frames 1", "place Robot1 0 0.5 0");
		Assert.Equal(LauncherPad.State.Countdown, pad.state);
		Run("seconds 0.9");
		Assert.Equal(Vector3.zero, body.velocity);
		Run("seconds 0.2");
		Assert.Equal(LauncherPad.State.Launch, pad.state);
		Assert.Equal(10f, body.velocity.y, 3);
		Run("seconds 3");
		Assert.Equal(LauncherPad.State.Idle, pad.state);
		// One frame at this spot sets vertical velocity to 60, and ten frames at the next spot
		// leave it at 60.2.
		Run("place Robot1 -4 0.5 9", "frames 1", "place Robot1 0 0.5 0");
		Assert.Equal(60f, body.velocity.y, 3);
		Run("place Robot1 4 1 9", "frames 10");
		Assert.Equal(60.2f, body.velocity.y, 3);
	}

	[Fact]
	public void TargetJumpsWhenHitThroughItsTrigger()
	{
		Play("Sandbox");
		Transform target = Named("Target").transform;
		Run("place Robot1 0 3 18", "frames 1");
		Assert.Equal(new Vector3(0, 3f, 20f), target.position);
		Run("frames 1");
		Assert.InRange(target.position.x, -5f, 8f);
		Assert.InRange(target.position.y, -4f, 4f);
		Assert.Equal(0f, target.position.z);
	}

	[Fact]
	public void PushObjectPlaysAtMostFiveHitSoundsAtOnce()
	{
		Play("Sandbox");
		Robot().rigidbody.velocity = Vector3.forward * 10f;
		for (int i = 0; i < 6; i++)
		{
			// Six passes give six hits, but each hit sound object is expected only five times at
			// once.
			Run("place Robot1 0 0.5 12", "frames 1", "place Robot1 0 0.5 8", "frames 1");
		}
		Assert.Equal(5, Count("SFX pushLight"));
		Assert.Equal(5, Count("SFX pushHeavy"));
	}

	[Fact]
	public void MovingAndAnimatedObjectsFollowTheClock()
	{
		Play("Sandbox");
		float t = Time.time, spin = Named("Spin").transform.localEulerAngles.y;
		// At t = 0 this gives (0, 13, 20): sin 0 is 0, and 8 + cos 0 × 5 is 13.
		Assert.Equal(new Vector3(Mathf.Sin(t) * 10f, 8f + Mathf.Cos(t * 2.5f) * 5f, 20f), Named("Figure8").transform.position);
		// Adding 360 before % keeps negative sine values in the 0..360 range that localEulerAngles
		// reports, e.g. sin t = -0.5 gives 348.75.
		Assert.Equal((Mathf.Sin(t) * 22.5f + 360f) % 360f, Named("SineSpin").transform.localEulerAngles.y, 2);
		AnimateTexture anim = Find<AnimateTexture>();
		Texture shown = anim.renderer.material.mainTexture;
		Run("seconds 0.5");
		// Half a second adds 45 degrees, so Spin turns 90 degrees a second; the texture changes by
		// 0.5 s and is back to the first one at 1 s.
		Assert.Equal((spin + 45f) % 360f, Named("Spin").transform.localEulerAngles.y, 2);
		Assert.NotSame(shown, anim.renderer.material.mainTexture);
		Run("seconds 0.5");
		Assert.Same(shown, anim.renderer.material.mainTexture);
	}

	[Fact]
	public void LevelStartSpawnsMergesAndHoldsEntitiesUntilPlay()
	{
		Run("frames 2");
		Application.LoadLevel("Sandbox");
		Run("frames 3");
		Assert.Equal(new Vector3(6f, 3f, 14f), Named("Crate(Clone)").transform.position);
		Assert.Equal(0, Count("Block0") + Count("Block1"));
		Assert.Equal(new[] { Vector3.zero, Vector3.right }, Named("Combined").GetComponent<MeshFilter>().mesh.vertices);
		Rigidbody push = Named("PushObject").rigidbody;
		Assert.True(push.isKinematic);
		// A nested entity is dropped by the one above it and does not hold its body.
		GameObject top = new GameObject("Top");
		top.transform.position = new Vector3(20f, 5f, 20f);
		GameObject inner = new GameObject("Inner");
		inner.transform.parent = top.transform;
		inner.AddComponent<Rigidbody>();
		inner.AddComponent<Entity>();
		top.AddComponent<Entity>();
		Run("seconds 1.5", "tap Start", "tap Play", "seconds 3.1");
		Assert.False(push.isKinematic);
		Assert.Null(inner.GetComponent<Entity>());
		Assert.False(inner.rigidbody.isKinematic);
	}
}
