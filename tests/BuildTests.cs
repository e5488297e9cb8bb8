/*
 * Builder tests. BuildKit enters a challenge or the sandbox through the menus and works the
 * builder as a player would, turning tray slots, connectors and parts into screen points and
 * sending clicks, drags and pad flicks frame by frame. BuildTests places, refuses, rotates,
 * colours, deletes and undoes parts, pages the tray and moves the builder camera.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// What the builder, design and play tests share: entering a level's builder through the menus
/// and aiming the mouse and pad as a player does.
/// </summary>
public abstract class BuildKit : GameTest
{
	/// <summary>
	/// PlayerPrefs key, in DrivePlay.Save's form, of player 0's design for the challenge that
	/// Challenge enters.
	/// </summary>
	protected const string Key1 = "ROBOT:challenge:0:CHALLENGE1";

	protected static Robot Bot { get { return Global.GetRobotByIndex(0); } }
	protected static Builder Bld { get { return Global.builders[0]; } }
	/// <summary>
	/// Read anew on each use, so a count taken before a step and one taken after differ by what the
	/// step added.
	/// </summary>
	protected static Part[] Parts { get { return Bot.GetComponentsInChildren<Part>(); } }
	protected static Camera Cam { get { return Global.cameraControls[0].camera; } }

	protected static void Challenge()
	{
		Run("seconds 4", "tap Challenges", "tap Level0", "seconds 2", "tap Start", "seconds 1");
	}

	protected static void Sandbox()
	{
		Run("seconds 4", "tap Sandbox", "seconds 2", "tap Start", "seconds 1");
	}

	protected static void Click(Vector3 p)
	{
		// Invariant formatting keeps '.' as the decimal point whatever the culture.
		Run(System.FormattableString.Invariant($"click {p.x} {p.y}"));
	}

	/// <summary>
	/// Clicks the immediate-mode control drawn last frame with that text.
	/// </summary>
	protected static void ClickGui(string text)
	{
		Rect r = GUI.lastFrameControls.First(c => c.text == text).rect;
		// GUI rects count y from the top and screen points from the bottom: a control at y 10, 20
		// high, on a 600 high screen is clicked at 570.
		Click(new Vector3(r.x + r.width / 2, UnityEngine.Screen.height - r.y - r.height / 2, 0));
	}

	protected static void Pad(string axis, float value)
	{
		// One frame set and one frame zero: a single flick that the builder reads as one step.
		Run(System.FormattableString.Invariant($"axis {axis} {value}"), "frames 1", "axis " + axis + " 0", "frames 1");
	}

	/// <summary>
	/// A point of the connector's selection box that no other box hides from the camera.
	/// </summary>
	protected static Vector3 At(Connector c)
	{
		Bounds b = c.selectionBoxCollider.bounds;
		// Tries the centre, then points at half and nine tenths of the half-size along the
		// camera's up and right. The ray sees only the ConnectorSelect layer and counts only a box
		// whose parent is this connector, so another box in front fails the point.
		foreach (float f in new[] { 0f, 0.5f, -0.5f, 0.9f, -0.9f })
		{
			foreach (Vector3 d in new[] { Cam.transform.up, Cam.transform.right })
			{
				Vector3 s = Cam.WorldToScreenPoint(b.center + Vector3.Scale(d, b.size / 2) * f);
				RaycastHit hit;
				if (Physics.Raycast(Cam.ScreenPointToRay(s), out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("ConnectorSelect")) && hit.collider.transform.parent == c.transform)
				{
					return s;
				}
			}
		}
		throw new System.InvalidOperationException("connector hidden");
	}

	protected static Vector3 At(Part p)
	{
		return Cam.WorldToScreenPoint(p.GetComponent<Collider>().bounds.center);
	}

	/// <summary>
	/// Drags a tray part onto a connector and waits for the part and camera to settle. Returns
	/// the new part, or null when none was placed.
	/// </summary>
	protected static Part Place(int slot, Part on, int connector)
	{
		int count = Parts.Length;
		// Tray parts are drawn by the GUI camera, so the slot is projected through that camera and
		// the connector through the world camera.
		Drag(Global.guiManagers[0].camera.WorldToScreenPoint(Named("Part" + slot).GetComponent<Collider>().bounds.center), At(on.GetConnectorByID(connector)));
		Run("seconds 0.6");
		// The builder keeps a dropped part selected, so after the count rises the selection is the
		// new part.
		return Parts.Length > count ? Bld.GetSelectedPart() : null;
	}

	/// <summary>
	/// Down at from, over to with a last slight move (as a hand comes to rest, so the camera is
	/// not left orbiting), up there.
	/// </summary>
	protected static void Drag(Vector3 from, Vector3 to)
	{
		// Moving first makes the press land at from.
		Host.SetMousePosition(from);
		Host.SetMouseButton(0, true);
		Host.Frame();
		Host.SetMousePosition(to + Vector3.right * 0.05f);
		Host.Frame();
		Host.SetMousePosition(to);
		Host.Frame();
		Host.SetMouseButton(0, false);
		Run("frames 2");
	}
}

public class BuildTests : BuildKit
{
	[Fact]
	public void TheTrayShowsTheLevelsPartsAndADraggedPartIsPlaced()
	{
		Challenge();
		string screen = Screen();
		Assert.Contains("gui 0: Builder", screen);
		Assert.Contains("Part0: [Wheel1] 4/4", screen);
		Assert.Contains("Part3: [BoosterA] 1/1", screen);
		Assert.DoesNotContain("TrayRight", screen);
		Part wheel = Place(0, Bot.GetCorePart(), 2);
		Assert.Equal(Part.Name.Wheel1, wheel.name);
		Assert.Same(Bot.GetCorePart().GetConnectorByID(2), wheel.connectTo);
		Assert.Contains("Part0: [Wheel1] 3/4", Screen());
	}

	[Fact]
	public void BattleStartsABuilderPerPlayer()
	{
		Run("seconds 4", "tap Battle", "tap Level0", "seconds 2");
		Assert.Equal(2, Global.builders.Length);
		Assert.All(Global.guiManagers, g => Assert.Equal(MenuGroupName.Builder, g.GetCurrentMenuGroupName()));
		Assert.All(Global.guiManagers, g => Assert.Equal("4/4", g.partTray.buttons[0].textMesh.text));
		Assert.Equal(CameraControl.State.Builder, Global.cameraControls[1].state);
	}

	[Fact]
	public void PlacingIsRefusedWhenNoneAreLeftOrTheTesterOverlaps()
	{
		Challenge();
		Part core = Bot.GetCorePart();
		Assert.NotNull(Place(3, core, 1));
		Assert.Contains("Part3: [BoosterA] 0/1 (disabled)", Screen());
		// With no BoosterA left, Clone onto connector 2 adds nothing. A second wheel on connector
		// 4 is refused and leaves no part current.
		Run("tap Clone");
		Click(At(core.GetConnectorByID(2)));
		Assert.Equal(2, Parts.Length);
		Assert.NotNull(Place(0, core, 2));
		Assert.Null(Place(0, core, 4));
		Assert.Equal(Part.Name.None, Bld.GetCurrentPartName());
		Assert.Contains("Part0: [Wheel1] 3/4", Screen());
	}

	[Fact]
	public void TrayPagesWrapAndThePadSelectsAcrossPages()
	{
		Sandbox();
		Assert.Contains("TrayRight", Screen());
		Run("tap TrayRight");
		Assert.Contains("Part0: [Girder2x1] 50/50", Screen());
		Run("tap TrayRight");
		Assert.Contains("Part0: [BoosterB] 50/50", Screen());
		Run("tap TrayRight");
		Assert.Contains("Part0: [Girder4x1] 50/50", Screen());
		Run("tap TrayLeft");
		Assert.Contains("Part5: [Motor1D] 50/50", Screen());
		// One pad step from no selection takes Part0 of the page shown; one step back crosses to
		// Part6 of another page.
		Pad("Joy1Axis6", 1);
		Assert.Contains("Part0: [BoosterB] 50/50 (selected)", Screen());
		Pad("Joy1Axis6", -1);
		Assert.Contains("Part6: [Panel1] 50/50 (selected)", Screen());
	}

	[Fact]
	public void PadChoosesAPartStepsOntoAConnectorAndPlacesIt()
	{
		Challenge();
		// Steps stop at the ends: five forward end on Part3, and three back reach Part0.
		for (int i = 0; i < 5; i++)
		{
			Pad("Joy1Axis6", 1);
		}
		Assert.Contains("Part3: [BoosterA] 1/1 (selected)", Screen());
		Pad("Joy1Axis6", -1);
		Pad("Joy1Axis6", -1);
		Pad("Joy1Axis6", -1);
		Assert.Contains("Part0: [Wheel1] 4/4 (selected)", Screen());
		// The stick, set on both the pad axis and P1H, switches the builder to gamepad input and
		// steps onto connector 2, where button 0 drops the selected wheel.
		Run("axis Joy1Axis1 1", "axis P1H 1", "frames 1", "axis Joy1Axis1 0", "axis P1H 0", "seconds 0.5");
		Assert.Equal(Builder.InputMode.Gamepad, Bld.inputMode);
		Run("key Joystick1Button0");
		Part wheel = Parts.Single(p => p.name == Part.Name.Wheel1);
		Assert.Same(Bot.GetCorePart().GetConnectorByID(2), wheel.connectTo);
		// The bumper turns the part under the camera, though the stick moves back onto the core
		// while the turn is tested.
		Run("axis Joy1Axis1 1", "axis P1H 1", "frames 1", "axis Joy1Axis1 0", "axis P1H 0", "seconds 0.5");
		Assert.Same(wheel, Bld.GetSelectedPart());
		Vector3 before = wheel.transform.forward;
		Run("axis Joy1Axis1 -1", "axis P1H -1", "key Joystick1Button5", "axis Joy1Axis1 0", "axis P1H 0", "seconds 0.5");
		Assert.Same(Bot.GetCorePart(), Bld.GetSelectedPart());
		// The bumper turned the wheel 45 degrees; the core, where the camera ended, kept its
		// heading.
		Assert.Equal(45f, Turned(before, wheel.transform.forward), 1);
		Assert.Equal(0f, Turned(Vector3.forward, Bot.GetCorePart().transform.forward), 1);
	}

	[Fact]
	public void CameraOrbitsZoomsAndStepsOnTheGridInsideTheBounds()
	{
		Challenge();
		CameraControl cc = Global.cameraControls[0];
		Drag(new Vector3(300, 600, 0), new Vector3(310, 600, 0));
		Run("seconds 1");
		Assert.NotEqual(0f, cc.yaw.localEulerAngles.y);
		Host.SetAxis("Mouse ScrollWheel", 0.1f);
		Run("frames 1", "seconds 1");
		Host.SetAxis("Mouse ScrollWheel", 0);
		Assert.Equal(-2f, cc.camera.transform.localPosition.z, 2);
		Vector3 start = cc.transform.position;
		Run("axis P1V1 -1", "frames 1");
		// One frame of stick moves one grid step of 0.25. Held, the rig stops 2 from the bounds'
		// centre on its farther axis.
		Assert.Equal(0.25f, (start - cc.transform.position).magnitude, 3);
		Run("seconds 3", "axis P1V1 0");
		Vector3 local = Bld.transform.InverseTransformPoint(cc.transform.position) - Bld.builderBounds.center;
		Assert.Equal(2f, Mathf.Max(Mathf.Abs(local.x), Mathf.Abs(local.z)), 3);
	}

	[Fact]
	public void AnObstructionPullsTheCameraInAlongItsView()
	{
		Sandbox();
		Pad("XPCTriggers1", -1);
		Run("seconds 1", "place PushObject 1.6 1.5 0", "frames 1");
		// Yawed to face -x, the camera is up along +x; the crate's near face is at x 1.1.
		Assert.Equal(1.1f, Cam.transform.position.x, 2);
	}

	[Fact]
	public void DeleteTakesEverythingHangingFromThePartFarthestFirstAndUndoBringsItBack()
	{
		Challenge();
		Part girder = Place(2, Bot.GetCorePart(), 2);
		Part girder2 = Place(1, girder, 1);
		Part wheel = Place(0, girder2, 1);
		Run("seconds 1");
		Click(At(girder));
		Assert.Same(girder, Bld.GetSelectedPart());
		Run("tap Delete");
		Assert.Single(Parts);
		Run("seconds 0.2");
		// Destroyed objects compare equal to null. All the parts left the robot at once, then go
		// one by one, farthest from the core first, some 0.2 to 0.25 seconds apart.
		Assert.True(wheel == null && girder2 != null);
		Run("seconds 0.25");
		Assert.True(girder2 == null && girder != null);
		Run("seconds 0.25");
		Assert.True(girder == null);
		Assert.Contains("Part2: [Girder4x1] 2/2", Screen());
		Run("tap Undo");
		Assert.Equal(4, Parts.Length);
		Assert.Contains("Part2: [Girder4x1] 1/2", Screen());
	}

	static float Turned(Vector3 a, Vector3 b)
	{
		// Degrees between unit vectors. The clamp keeps rounding past ±1 from making Acos NaN; a
		// dot of 0.7071 gives 45.
		return System.MathF.Acos(Mathf.Clamp(Vector3.Dot(a, b), -1f, 1f)) * Mathf.Rad2Deg;
	}

	[Theory]
	[InlineData(20f, 45f)]
	[InlineData(0.42f, 90f)]
	[InlineData(0.3f, 0f)]
	public void RotateTriesFurtherAnglesWhileTheTesterIsBlocked(float crateZ, float turned)
	{
		Sandbox();
		Part wheel = Place(1, Bot.GetCorePart(), 2);
		Vector3 before = wheel.transform.forward;
		// The crate is placed at crateZ + 0.5, in line with the wheel: at 20.5 the 45-degree turn
		// is free, at 0.92 only 90 is, and at 0.8 no angle tried is free.
		Run(System.FormattableString.Invariant($"place PushObject 0.375 0.5 {crateZ + 0.5f}"), "tap Rotate", "seconds 0.5");
		Assert.Equal(turned, Turned(before, wheel.transform.forward), 1);
	}

	[Fact]
	public void TheCoreRotatesWithItsPartsAndRotationKeepsWorking()
	{
		Challenge();
		Part core = Bot.GetCorePart();
		Part wheel = Place(0, core, 2);
		Click(At(core));
		Run("tap Rotate", "seconds 0.5");
		Assert.Equal(90f, Turned(Vector3.forward, core.transform.forward), 1);
		Assert.Equal(0f, wheel.transform.localPosition.x, 2);
		Run("tap Rotate", "seconds 0.5");
		Assert.Equal(180f, Turned(Vector3.forward, core.transform.forward), 1);
	}

	[Fact]
	public void ColourStepsByPadWrapBothWaysAndReachConnectedPartsOfTheSameType()
	{
		Challenge();
		Part girder = Place(2, Bot.GetCorePart(), 2);
		Part girder2 = Place(1, girder, 1);
		Click(At(girder));
		Run("key Joystick1Button3");
		Assert.Equal(new[] { 0, 1, 1 }, Parts.Select(p => p.colorIndex));
		// Two steps down from 1 give 0, then 9, and one up from 9 gives 0, so colours run 0 to 9
		// and wrap both ways.
		Run("key Joystick1Button2", "key Joystick1Button2");
		Assert.Equal(9, girder2.colorIndex);
		Run("key Joystick1Button3");
		Assert.Equal(0, girder.colorIndex);
		Run("tap Color");
		Assert.Equal(1, girder.colorIndex);
		Run("tap Undo");
		// The girder is found again by name rather than through the old reference; after Undo it
		// reads 9, not the 0 it had before the Color tap.
		Assert.Equal(9, Parts.First(p => p.name == Part.Name.Girder4x1).colorIndex);
	}

	[Fact]
	public void UndoStepsBackOnceAPressAndUndoesAReset()
	{
		Challenge();
		Part core = Bot.GetCorePart();
		Place(0, core, 2);
		Place(0, core, 3);
		Run("tap Undo");
		Assert.Equal(2, Parts.Length);
		Run("tap Reset", "frames 1");
		Assert.Single(Parts);
		Assert.Contains("Part0: [Wheel1] 4/4", Screen());
		Run("tap Undo");
		Assert.Equal(2, Parts.Length);
		Assert.Contains("Part0: [Wheel1] 3/4", Screen());
		// Undo presses beyond the history leave just the core.
		Run("tap Undo", "tap Undo", "tap Undo", "tap Undo");
		Assert.Single(Parts);
	}
}
