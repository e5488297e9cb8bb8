/*
 * Drives a camera rig of nested transforms: the root is the pivot, yaw and pitch turn it, slide
 * shifts it sideways, and the camera's local z distance sets the zoom. Drag, rotate and pinch
 * gestures write orbit and zoom speeds, which UpdateOrbitZoom applies and decays each frame. State
 * entry places and tweens the rig with iTween. LateUpdate then moves the pivot on a 0.25 grid from
 * the sticks in Builder or Dead, or spins it in the preview, wait and win states, follows a robot
 * if one is set, and finally eases the camera toward zoomTarget or pulls it in front of an
 * obstruction. Index picks the player's builder and XInput pad.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraControl : StateMachine<CameraControl.State>
{
	private const float pitchDegrees = 50.0f;
	/// <summary>
	/// UpdateOrbitZoom uses this 90 as the boundary between downward pitch readings and the ones
	/// past 270 that mean upward pitch.
	/// </summary>
	private const float yawDegrees = 90.0f;
	private const float yawOffset = 0.0f;
	
	/// <summary>
	/// Per-frame yaw (x) and pitch (y) increments in degrees, applied without deltaTime scaling and
	/// decayed every frame.
	/// </summary>
	private Vector2 orbitSpeed;
	private float rotateSpeed;
	/// <summary>
	/// Accumulated from pinch and scroll wheel; UpdateOrbitZoom turns it into zoomTarget at 0.01
	/// units per second per unit of speed.
	/// </summary>
	private float zoomSpeed;
	
	/// <summary>
	/// Player slot: indexes Global.builders and Global.xInput, and only slot 0 gets mouse orbit and
	/// zoom unless canUseMouseOverride is set.
	/// </summary>
	private int index;
	
	public Transform yaw;
	public Transform pitch;
	public Transform roll;
	public Transform slide;
	
	/// <summary>
	/// While set, LateUpdate puts the pivot one unit above the robot's focus point every frame.
	/// </summary>
	public Robot followingRobot;
	
	public static CameraControl instance;
	public new Camera camera;
	
	public int useMouseButton = 0;
	private Vector3 lastMousePosition;
	
	/// <summary>
	/// Helper transform made in Awake that holds only the target rotation the rig slerps toward
	/// while following.
	/// </summary>
	private Transform empty;
	
	public CameraFacingType cameraFacingType;
	
	public enum State
	{
		None,
		ChallengePreview,
		Builder,
		Play,
		Locked,
		BattleWait,
		Win,
		Dead,
	}
	
	public float orbitSpeedModifier = 1.0f;
	public float zoomSpeedModifier = 5.0f;
	public float multiTouchZoomSpeedModifier = 5.0f;
	public float rotateSpeedModifier = 1.0f;
	
	// zoom
	float zoomTarget = -6.0f;
	/// <summary>
	/// zoomTarget is a negative local z, so farZoom is the lower clamp bound and nearZoom the upper
	/// one.
	/// </summary>
	public float farZoom = -15.0f;
	public float nearZoom = -2.0f;
	
	// joystick movements
	private bool joyMove1WasZero = false;
	private bool joyMove2XWasZero = false;
	private bool joyMove2YWasZero = false;
	private bool joyMove2WasZero = false;
	/// <summary>
	/// Edge flags, so a held trigger starts a single 90-degree yaw turn until it is released below
	/// 0.1.
	/// </summary>
	private bool isLeftTriggerDown = false;
	private bool isRightTriggerDown = false;
	
	public float horizontalSpeed = 1;
	public float verticalSpeed = 1;
	
	// continuous scrolling when a button is held down
	private float holdTime = 0;
	/// <summary>
	/// Number of 0.1-second repeat ticks already spent during the current stick hold.
	/// </summary>
	private int holdTimeMoves = 0;
	
	/// <summary>
	/// Rolling window of the followed robot's velocity, one sample per LateUpdate, capped at 60.
	/// </summary>
	private List<Vector3> velocities = new List<Vector3>();
	
	void OnEnable()
	{
		Gesture.onDraggingE += OnDragging;
		Gesture.onRotateE += OnRotate;
		Gesture.onPinchE += OnPinch;
	}
	
	void OnDisable()
	{
		Gesture.onDraggingE -= OnDragging;
		Gesture.onRotateE -= OnRotate;
		Gesture.onPinchE -= OnPinch;
	}
	
	void OnDragging (DragInfo dragInfo)
	{
		// The drag only replaces orbitSpeed while mouse button 0 or a touch is down; otherwise the
		// old value keeps decaying.
		if(Input.GetMouseButton(0) ||
			Input.touchCount > 0) {
			orbitSpeed = dragInfo.delta * orbitSpeedModifier;
		}
	}
	
	void OnRotate (float val)
	{
		if (Input.GetMouseButton(0) ||
			Input.touchCount > 0) {
			// Moves 75% of the way to the new value each event, e.g. from 0 toward 4 gives 3.
			rotateSpeed = Mathf.Lerp(rotateSpeed, val * rotateSpeedModifier, 0.75f);
		}
	}
	
	void OnPinch (float val)
	{
		// Pinch subtracts from zoomSpeed; the multi-touch path has its own modifier so touch and
		// non-touch zoom can be tuned apart.
		if(Input.multiTouchEnabled || Global.hacks.assumeMultiTouch) {
			zoomSpeed -= val * multiTouchZoomSpeedModifier;
		} else {
			zoomSpeed -= val * zoomSpeedModifier;
		}
	}
	
	public int Index {
		get { return index; }
		// The audio listener is enabled only for index 0 and turned off for any other value.
		set {
			if(value != 0) {
				ToggleAudioListener(false);
			} else {
				ToggleAudioListener(true);
			}
			index = value;
		}
	}
	
	public void ToggleAudioListener(bool on)
	{
		// Takes the first listener on the rig or its children; with none, nothing changes.
		AudioListener listener = GetComponentInChildren<AudioListener>();
		if(listener) {
			listener.enabled = on;
		}
		
	}
	
	// MonoBehaviour
	public bool canUseMouseOverride = false;
	void Awake()
	{
		// The static instance is whichever rig awoke last.
		instance = this;
		GameObject go = new GameObject("Empty");
		empty = go.transform;
		builderVisuals.SetActiveRecursively(false);
		// camera is the first Camera in the rig's children, replacing any value set in the
		// inspector.
		camera = GetComponentInChildren<Camera>();
	}
	
	public void SetRect(float x, float y, float w, float h)
	{
		camera.rect = new Rect(
			x,
			y,
			w,
			h
		);
	}
	
	public void Slide(float x)
	{
		// Sets the offset outright along the slide's parent x axis instead of adding to it.
		slide.localPosition = Vector3.right * x;
	}
	
	public void Toggle(bool on)
	{
		gameObject.SetActiveRecursively(on);
	}
	
	public GameObject builderVisuals;
	public void ToggleGridSelector(bool on)
	{
		builderVisuals.SetActiveRecursively(on);
	}
	
	void ConstrainToBuilderBounds()
	{
		// The pivot is clamped into the builder's bounds only when that builder has them.
		if(Global.builders[index].builderBounds != null) {
			transform.position = Global.builders[index].builderBounds.ConstrainPoint(transform.position);
		}
	}
  
	protected override void OnStateEnter()
	{
		Debug.LogWarning("CameraControl.OnStateEnter: " + state);
		switch(state) {
		
		case State.BattleWait:
			Robot robot = Global.GetRobotByIndex(index);
			// Snaps the pivot onto the robot and resets yaw to 0 and pitch to 45 at once, without
			// a tween.
			transform.position = robot.transform.position;
			
			yaw.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
			pitch.localEulerAngles = new Vector3(45.0f, 0.0f, 0.0f);
			break;
		
		case State.ChallengePreview:
			// Running tweens are stopped first so they cannot overwrite the angles set directly
			// below.
			iTween.Stop(yaw.gameObject);
			iTween.Stop(pitch.gameObject);
			
			Vector3 focusPoint = Vector3.zero;
			Robot previewRobot = Global.GetRobotByIndex(index);
			Goal goal = (Goal) FindObjectOfType(typeof(Goal));
			if(previewRobot != null && goal == null) {
				focusPoint = previewRobot.transform.position;
			} else if(previewRobot != null && goal != null) {
				focusPoint = previewRobot.transform.position;
			}
			
			// Without a robot, the focus point stays at the world origin.
			transform.position = focusPoint;
			yaw.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
			pitch.localEulerAngles = new Vector3(45.0f, 0.0f, 0.0f);
			break;
		
		case State.Win:
			pitch.localEulerAngles = new Vector3(45.0f, 0.0f, 0.0f);
			break;
		
		case State.Builder:
			// Existing tweens on the rig, yaw and pitch are stopped before the pivot eases to the
			// robot and yaw to 0 over 0.5 s.
			builderVisuals.SetActiveRecursively(true);
			iTween.Stop(gameObject);
			iTween.Stop(yaw.gameObject);
			iTween.Stop(pitch.gameObject);
			Robot builderRobot = Global.GetRobotByIndex(index);
			if(builderRobot != null) {
				iTween.MoveTo(
					gameObject,
					iTween.Hash(
						"position", builderRobot.transform.position,
						"time", 0.5f,
						"easetype", "easeInOutSine"));
			}
			iTween.RotateTo(
				yaw.gameObject,
				iTween.Hash(
					"islocal", true,
					"y", 0.0f,
					"time", 0.5f,
					"easetype", "easeInOutSine"));
			break;
		}
	}
	
	protected override void OnStateExit()
	{
		switch(state) {
		case State.Builder:
			// Hides the builder visuals again that entering Builder showed.
			builderVisuals.SetActiveRecursively(false);
			break;
		}
	}
	
	public void SetCameraView(CameraView cameraView)
	{
		// Every view tweens local yaw to 0 and local pitch to a preset over 0.5 s: Normal 0,
		// FourtyFive 45, High 60, SeventyFive 75, TwentyFive 25, TopDown 89.9999.
		switch(cameraView) {
		case CameraView.Normal:
			iTween.RotateTo(
				yaw.gameObject,
				iTween.Hash(
					"y", 0.0f,
					"islocal", true,
					"time", 0.5f,
					"easetype", "easeInOutSine"));
			
			iTween.RotateTo(
				pitch.gameObject,
				iTween.Hash(
					"x", 0.0f,
					"islocal", true,
					"time", 0.5f,
					"easetype", "easeInOutSine"));
			break;
		case CameraView.FourtyFive:
			iTween.RotateTo(
				yaw.gameObject,
				iTween.Hash(
					"y", 0.0f,
					"islocal", true,
					"time", 0.5f,
					"easetype", "easeInOutSine"));
			
			iTween.RotateTo(
				pitch.gameObject,
				iTween.Hash(
					"x", 45.0f,
					"islocal", true,
					"time", 0.5f,
					"easetype", "easeInOutSine"));
			break;
		case CameraView.High:
			iTween.RotateTo(
				yaw.gameObject,
				iTween.Hash(
					"y", 0.0f,
					"islocal", true,
					"time", 0.5f,
					"easetype", "easeInOutSine"));
			
			iTween.RotateTo(
				pitch.gameObject,
				iTween.Hash(
					"x", 60.0f,
					"islocal", true,
					"time", 0.5f,
					"easetype", "easeInOutSine"));
			break;
		case CameraView.TopDown:
			iTween.RotateTo(
				yaw.gameObject,
				iTween.Hash(
					"y", 0.0f,
					"islocal", true,
					"time", 0.5f,
					"easetype", "easeInOutSine"));
			
			iTween.RotateTo(
				pitch.gameObject,
				iTween.Hash(
					"x", 89.9999f,
					"islocal", true,
					"time", 0.5f,
					"easetype", "easeInOutSine"));
			break;
		case CameraView.SeventyFive:
			iTween.RotateTo(
				yaw.gameObject,
				iTween.Hash(
					"y", 0.0f,
					"islocal", true,
					"time", 0.5f,
					"easetype", "easeInOutSine"));
			
			iTween.RotateTo(
				pitch.gameObject,
				iTween.Hash(
					"x", 75.0f,
					"islocal", true,
					"time", 0.5f,
					"easetype", "easeInOutSine"));
			break;
		case CameraView.TwentyFive:
			iTween.RotateTo(
				yaw.gameObject,
				iTween.Hash(
					"y", 0.0f,
					"islocal", true,
					"time", 0.5f,
					"easetype", "easeInOutSine"));
			
			iTween.RotateTo(
				pitch.gameObject,
				iTween.Hash(
					"x", 25.0f,
					"islocal", true,
					"time", 0.5f,
					"easetype", "easeInOutSine"));
			break;
		}
		
	}
	
	public void FollowRobot(Robot robot)
	{
		PartCamera firstPartCamera = robot.GetFirstPartCamera();
		if(firstPartCamera != null) {
			// A robot with a part camera takes the whole rig as a child and returns early, so the
			// rig rides the part without being followed and no zoom or angle tween runs.
			transform.parent = firstPartCamera.transform;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			return;
		}
		// From here the rig follows the robot each LateUpdate, with a zoom of -8, yaw 0 and pitch
		// 30.
		followingRobot = robot;
		
		// Only zoomTarget changes; RaycastCamera eases the camera there over later frames.
		Zoom(-8.0f, 0.5f);
		
		iTween.RotateTo(
			yaw.gameObject,
			iTween.Hash(
				"rotation", new Vector3(0, 0.0f, 0),
				"islocal", true,
				"time", 0.5f,
				"easetype", "easeInOutSine"));
		iTween.RotateTo(
			pitch.gameObject,
			iTween.Hash(
				"rotation", new Vector3(30.0f, 0.0f, 0),
				"islocal", true,
				"time", 0.5f,
				"easetype", "easeInOutSine"));
	}
	
	public void FocusOn(Transform transform, Vector3 offset)
	{
		// The parameter hides the component's own transform; offset is in the target's local
		// space, so TransformPoint applies its position, rotation and scale.
		iTween.MoveTo(
			gameObject,
			iTween.Hash(
				"position", transform.TransformPoint(offset),
				"time", 0.5f,
				"easetype", "easeInOutSine"));
	}
	
	public void Zoom(float amount, float time)
	{
		// Just stores the target; the time argument has no effect on the easing.
		zoomTarget = amount;
	}
	
	void RaycastCamera()
	{
		Ray ray = new Ray(transform.position, -camera.transform.forward);
		RaycastHit hit;
		int layerMask = 1 << LayerMask.NameToLayer("Obstruction");
 		// The ray runs back from the pivot toward the camera for the zoom distance, against the
 		// Obstruction layer only. On a hit, the camera is pulled along the ray to the hit point
 		// instead of easing out.
 		if(Physics.Raycast(ray, out hit, -zoomTarget, layerMask)) {
			// Adding diff to the camera position leaves the camera exactly on the hit point.
			Vector3 diff = hit.point - camera.transform.position;
			Vector3 newPos = camera.transform.position;
			newPos += diff;
			camera.transform.position = newPos;
		} else {
			// This local zoomSpeed hides the field; at 60 fps the lerp factor is about 0.017 per
			// frame, or about 0.17 in Builder.
			float zoomSpeed = 1.0f;
			if(state == State.Builder) {
				zoomSpeed = 10.0f;
			}
			camera.transform.localPosition = Vector3.Lerp(
				camera.transform.localPosition,
				Vector3.forward * zoomTarget,
				Time.deltaTime * zoomSpeed);
		}
	}
	
	Vector3 SnapToGrid(Vector3 position)
	{
		Vector3 gridPosition = position;
		// Each axis rounds to the nearest 0.25, e.g. 1.13 / 0.25 = 4.52 rounds to 5, giving 1.25;
		// Mathf.Round takes halfway cases to the even step, so 0.125 gives 0.
		gridPosition.x = Mathf.Round(gridPosition.x / 0.25f) * 0.25f;
		gridPosition.y = Mathf.Round(gridPosition.y / 0.25f) * 0.25f;
		gridPosition.z = Mathf.Round(gridPosition.z / 0.25f) * 0.25f;
		return gridPosition;
	}
	
	bool CanUseMouse()
	{
		// Mouse input belongs to player 0 unless the override is set.
		return canUseMouseOverride || index == 0;
	}
	
	public void SetYaw(float y)
	{
		iTween.Stop(yaw.gameObject);
		// Stops any yaw tween so it cannot undo this, and sets world angles, not local ones.
		yaw.eulerAngles = Vector3.up * y;
	}
	
	void UpdateOrbitZoom()
	{
		if(CanUseMouse()) {
			// E.g. zoomSpeed 100 at 60 fps adds about 0.017 to zoomTarget each frame before the
			// clamp.
			zoomTarget += Time.deltaTime * zoomSpeed * 0.01f;
			zoomTarget = Mathf.Clamp(zoomTarget, farZoom, nearZoom);

			yaw.transform.localRotation *= Quaternion.Euler(0, orbitSpeed.x, 0);
			pitch.transform.localRotation *= Quaternion.Euler(-orbitSpeed.y, 0.0f, 0.0f);
			
			// Euler x reads as 0 to 360, so downward pitch is capped at 60 (70 becomes 60) and
			// upward pitch at 300, i.e. -60 (290 becomes 300).
			float cameraLimit = 60.0f;
			if(pitch.localEulerAngles.x < yawDegrees) {
				
				if(pitch.localEulerAngles.x > cameraLimit) {
					Vector3 angle = pitch.localEulerAngles;
					angle.x = cameraLimit;
					pitch.localEulerAngles = angle;
				}
			}
			
			if(pitch.localEulerAngles.x > 270) {
				if(pitch.localEulerAngles.x < 360 - cameraLimit) {
					Vector3 angle = pitch.localEulerAngles;
					angle.x = 360 - cameraLimit;
					pitch.localEulerAngles = angle;
				}
			}
			
			// At 60 fps orbit speed is multiplied by 0.95 each frame and rotate and zoom speeds by
			// about 0.93.
			orbitSpeed *= 1.0f - Time.deltaTime * 3.0f;
			rotateSpeed *= 1.0f - Time.deltaTime * 4.0f;

			zoomSpeed *= 1.0f - Time.deltaTime * 4.0f;
			
			// mouse wheel control for pc
			zoomSpeed += Input.GetAxis("Mouse ScrollWheel") * 500.0f * zoomSpeedModifier;
		}
	}
	
	void LateUpdate()
	{
		// The grid-cursor controls run only in Builder and Dead.
		if(state == State.Builder ||
			state == State.Dead) {
			if(Input.GetMouseButtonDown(useMouseButton)) {
				lastMousePosition = Input.mousePosition;
			}
			
			// While a part is selected, the whole frame returns here, so orbit, stick moves,
			// follow and RaycastCamera are all skipped.
			if(Global.builders[index].GetCurrentPartName() != Part.Name.None) {
				return;
			}
			
			UpdateOrbitZoom();
			
			// Player 0 reads the P1 input axes; other players read their pad's left stick.
			Vector3 controlDirection = new Vector3(Input.GetAxis("P1H"), Input.GetAxis("P1V1"), 0.0f);
			if(index != 0) {
				controlDirection = new Vector3(Global.xInput[index].leftStick.x, Global.xInput[index].leftStick.y, 0.0f);
			}
			// Past the 0.6 dead zone, the dominant stick axis picks one step along yaw right or
			// yaw forward, with stick y inverted.
			if(controlDirection.magnitude > 0.6f) {
				
				if(Mathf.Abs(controlDirection.x) > Mathf.Abs(controlDirection.y)) {
					controlDirection = yaw.right * Mathf.Sign(controlDirection.x);
				} else {
					controlDirection = yaw.forward * -Mathf.Sign(controlDirection.y);
				}
				
				// The first push moves at once; after 0.4 s held, one more move comes per new 0.1
				// s tick, e.g. 0.45 gives tick 4 and 0.5 gives tick 5.
				holdTime += Time.deltaTime;
				if(holdTime > 0.4f) {
					int v = (int) (holdTime / 0.1f);
					if(v > holdTimeMoves) {
						holdTimeMoves = v;
						joyMove1WasZero = true;
					}
					
				}
				
				
				if(joyMove1WasZero) {
					joyMove1WasZero = false;
					
					// Snapping before the 0.25 step keeps the pivot on the grid, then the part
					// selection refreshes and bounds apply.
					transform.position = SnapToGrid(transform.position);
					transform.position += controlDirection * 0.25f;
					Global.builders[index].RefreshPartSelectionFromCamera();
					
					ConstrainToBuilderBounds();
				}
			} else {
				joyMove1WasZero = true;
			}
			
			Vector3 controlDirection2 = Vector3.zero;
			// The right stick is read only when the left-stick flag is still set, which in
			// practice means the left stick sat inside its dead zone this frame.
			if(joyMove1WasZero) {
				controlDirection2 = new Vector3(Global.xInput[index].rightStick.x, Global.xInput[index].rightStick.y, 0.0f);
				if(controlDirection2.magnitude > 0.6f) {
					
					if(Mathf.Abs(controlDirection2.x) > Mathf.Abs(controlDirection2.y)) {
						controlDirection2 = yaw.right * Mathf.Sign(controlDirection2.x);
					} else {
						// The right stick's vertical axis moves along world up instead of yaw
						// forward.
						controlDirection2 = Vector3.up * -Mathf.Sign(controlDirection2.y);
					}
					
					holdTime += Time.deltaTime;
					if(holdTime > 0.4f) {
						int v = (int) (holdTime / 0.1f);
						if(v > holdTimeMoves) {
							holdTimeMoves = v;
							joyMove2WasZero = true;
						}
						
					}
					
					if(joyMove2WasZero) {
						joyMove2WasZero = false;
						transform.position = SnapToGrid(transform.position);
						transform.position += controlDirection2 * 0.25f;
						Global.builders[index].RefreshPartSelectionFromCamera();
						
						ConstrainToBuilderBounds();
					}
				} else {
					joyMove2WasZero = true;
				}
			}
			
			// holdTime is shared by both sticks and resets only when neither is pushed past 0.6.
			if(controlDirection.magnitude <= 0.6f &&
				controlDirection2.magnitude <= 0.6f) {
				holdTime = 0;
				holdTimeMoves = 0;
			}
			
			// Rounds yaw to the nearest 90 and turns one quarter back, e.g. 85 rounds to 90 and
			// tweens to 0.
			if(Global.xInput[index].triggerRight > 0.1f) {
				if(!isLeftTriggerDown) {
					isLeftTriggerDown = true;
					iTween.RotateTo(
						yaw.gameObject,
						iTween.Hash(
							"islocal", true,
							"y", Mathf.Round(yaw.transform.localEulerAngles.y / 90.0f) * 90.0f - 90.0f,
							"time", 0.25f,
							"easetype", "easeInOutSine"));
				}
			} else {
				isLeftTriggerDown = false;
			}
			
			// The left trigger turns one quarter the other way, e.g. 85 goes to 180.
			if(Global.xInput[index].triggerLeft > 0.1f) {
				if(!isRightTriggerDown) {
					isRightTriggerDown = true;
					iTween.RotateTo(
						yaw.gameObject,
						iTween.Hash(
							"islocal", true,
							"y", Mathf.Round(yaw.transform.localEulerAngles.y / 90.0f) * 90.0f + 90.0f,
							"time", 0.25f,
							"easetype", "easeInOutSine"));
				}
			} else {
				isRightTriggerDown = false;
			}
			
			// right stick click flips pitch
			if(Global.xInput[index].GetButtonDown(XInput.Button.StickClickRight)) {
				// Readings above 180 mean negative pitch, so a click toggles between 50 and -50.
				if(pitch.localEulerAngles.x > 180.0f) {
					iTween.RotateTo(
						pitch.gameObject,
						iTween.Hash(
							"islocal", true,
							"x", 50.0f,
							"time", 0.25f,
							"easetype", "easeInOutSine"));
				} else {
					iTween.RotateTo(
						pitch.gameObject,
						iTween.Hash(
							"islocal", true,
							"x", -50.0f,
							"time", 0.25f,
							"easetype", "easeInOutSine"));
				}
			}
			
			lastMousePosition = Input.mousePosition;
		} else if(state == State.BattleWait) {
			
			// These states spin 45 degrees per second and set zoomTarget directly, outside the
			// farZoom and nearZoom clamp.
			yaw.localEulerAngles += Vector3.up * 45 * Time.deltaTime;
			zoomTarget = -10;
		} else if(state == State.ChallengePreview) {
			yaw.localEulerAngles += Vector3.up * 45 * Time.deltaTime;
			zoomTarget = -20;
		} else if(state == State.Win) {
			yaw.localEulerAngles += Vector3.up * 45 * Time.deltaTime;
			zoomTarget = -5;
		} else {

		}
		
		if(followingRobot != null) {
			transform.position = followingRobot.GetWorldFocusPosition() + Vector3.up;
			if(cameraFacingType == CameraFacingType.Robot) {
				// Copies the robot's rotation and keeps only its heading.
				empty.rotation = followingRobot.transform.rotation;
				Vector3 euler = empty.eulerAngles;
				euler.x = 0;
				euler.z = 0;
				empty.eulerAngles = euler;
			} else if(cameraFacingType == CameraFacingType.Behind) {
			} else if(cameraFacingType == CameraFacingType.RobotVelocity) {
				// A standing robot gives no direction, so the last heading is kept.
				if(followingRobot.rigidbody.velocity != Vector3.zero) {
					EmptyFaceDirection(followingRobot.rigidbody.velocity);
				}
			} else if(cameraFacingType == CameraFacingType.RobotAverageVelocity) {

				// Average things
				velocities.Add(followingRobot.rigidbody.velocity);
				// Averages up to the last 60 frames and turns only when the average speed is above
				// 1; the list is never empty because a sample was just added.
				if(velocities.Count > 60) {
					velocities.RemoveAt(0);
				}
				
				Vector3 robotVelocity = Vector3.zero;
				foreach(Vector3 velocity in velocities) {
					robotVelocity += velocity;
				}
				robotVelocity /= velocities.Count;
				
				if(robotVelocity.magnitude > 1.0f) {
					EmptyFaceDirection(robotVelocity);
				}
			}
			
			// The rig turns a deltaTime times 1.5 share of the way toward the empty each frame,
			// not at once.
			transform.rotation = Quaternion.Slerp(
				transform.rotation,
				empty.rotation,
				Time.deltaTime * 1.5f);
		}
			
		// Runs every frame that did not return early, whatever the state.
		RaycastCamera();
	}
	
	public void TransitionToBuilderAngles()
	{
		iTween.RotateTo(
			pitch.gameObject,
			iTween.Hash(
				"islocal", true,
				"x", 50.0f,
				"time", 0.25f,
				"easetype", "easeInOutSine"));
		
		// Yaw tweens to the nearest multiple of 90, e.g. 130 to 90.
		iTween.RotateTo(
			yaw.gameObject,
			iTween.Hash(
				"islocal", true,
				"y", Mathf.Round(yaw.transform.localEulerAngles.y / 90.0f) * 90.0f,
				"time", 0.25f,
				"easetype", "easeInOutSine"));
	}
	
	void EmptyFaceDirection(Vector3 direction)
	{
		Vector3 now = direction.normalized;
		// Flattens the direction to a heading; callers pass only non-zero vectors.
		empty.forward = now.normalized;
		Vector3 euler = empty.eulerAngles;
		euler.x = 0;
		euler.z = 0;
		empty.eulerAngles = euler;	
	}
} // CameraControl
