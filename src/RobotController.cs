using UnityEngine;

/// <summary>
/// The commands a robot and its parts read each frame. Arrays are indexed by input group A..D
/// (0..3); vertical holds the left (0) and right (1) wheel groups' drive.
/// </summary>
[System.Serializable]
public class RobotControllerData
{
	public Vector2 move;
	public float[] vertical = new float[2];
	public bool[] boosts = new bool[4];
	public float[] motors = new float[4];
	public bool shoot;
	public bool flipLeft;
	public bool flipRight;
	public bool selfDestruct;

	public void Clear()
	{
		move = Vector2.zero;
		for(int i=0; i<vertical.Length; i++) vertical[i] = 0f;
		for(int i=0; i<boosts.Length; i++) boosts[i] = false;
		for(int i=0; i<motors.Length; i++) motors[i] = 0f;
		shoot = flipLeft = flipRight = selfDestruct = false;
	}
}

/// <summary>
/// Turns one player's keyboard, pad and on-screen controls into the robot's commands. Only player
/// 1 has keys beyond the move axes; each player uses the pad of its own index.
/// </summary>
public class RobotController : MonoBehaviour
{
	public bool isOn;
	public RobotControllerData data = new RobotControllerData();

	private static readonly KeyCode[] keyBoosts = { KeyCode.Z, KeyCode.X, KeyCode.C, KeyCode.V };
	private static readonly KeyCode[] keyMotorsForward = { KeyCode.R, KeyCode.T, KeyCode.Y, KeyCode.U };
	private static readonly KeyCode[] keyMotorsReverse = { KeyCode.F, KeyCode.G, KeyCode.H, KeyCode.J };
	private const KeyCode keyShoot = KeyCode.Space;
	private const KeyCode keyFlipLeft = KeyCode.Q;
	private const KeyCode keyFlipRight = KeyCode.E;
	private const KeyCode keySelfDestruct = KeyCode.K;
	private const float triggerPressed = 0.5f;

	private Robot robot;

	// On-screen controls handed over by TouchMove since the last frame.
	private RobotControllerData touch = new RobotControllerData();

	/// <summary>
	/// Several calls in one frame add up: any press counts, and the larger stick and motor values
	/// are kept.
	/// </summary>
	public void TouchMove(Vector2 move, bool[] boosts, float[] motors, bool shoot, bool flipRight, bool flipLeft)
	{
		if(move.sqrMagnitude > touch.move.sqrMagnitude) touch.move = move;
		for(int i=0; i<boosts.Length && i<touch.boosts.Length; i++) touch.boosts[i] |= boosts[i];
		for(int i=0; i<motors.Length && i<touch.motors.Length; i++)
		{
			if(Mathf.Abs(motors[i]) > Mathf.Abs(touch.motors[i])) touch.motors[i] = motors[i];
		}
		touch.shoot |= shoot;
		touch.flipRight |= flipRight;
		touch.flipLeft |= flipLeft;
	}

	public void ClearData()
	{
		data.Clear();
	}

	void Update()
	{
		if(robot == null)
		{
			robot = transform.root.GetComponent<Robot>();
		}

		ClearData();
		if(isOn && robot != null)
		{
			ReadInput(robot.index);
		}
		touch.Clear();
	}

	void ReadInput(int index)
	{
		XInput pad = (index >= 0 && index < Global.xInput.Length) ? Global.xInput[index] : null;

		Vector2 move = touch.move;
		if(index == 0) move += InputManager.GetP1Move();
		else if(index == 1) move += InputManager.GetP2Move();
		// A pad's stick reads -1 on its y axis when pushed up, so up is taken as forward.
		if(pad != null) move += new Vector2(pad.leftStick.x, -pad.leftStick.y);
		move.x = Mathf.Clamp(move.x, -1f, 1f);
		move.y = Mathf.Clamp(move.y, -1f, 1f);

		// Upside down the wheels face the other way, so turning is mirrored.
		if(robot.IsUpsideDown() && Global.hacks.CanRobotFlipControls(robot))
		{
			move.x = -move.x;
		}

		data.move = move;
		data.vertical[0] = Mathf.Clamp(move.y + move.x, -1f, 1f);
		data.vertical[1] = Mathf.Clamp(move.y - move.x, -1f, 1f);

		bool keys = (index == 0);
		for(int i=0; i<4; i++)
		{
			data.boosts[i] = touch.boosts[i] || (keys && Input.GetKey(keyBoosts[i]));

			float motor = touch.motors[i];
			if(keys && Input.GetKey(keyMotorsForward[i])) motor += 1f;
			if(keys && Input.GetKey(keyMotorsReverse[i])) motor -= 1f;
			data.motors[i] = motor;
		}
		data.shoot = touch.shoot || (keys && Input.GetKey(keyShoot));
		data.flipLeft = touch.flipLeft || (keys && Input.GetKeyDown(keyFlipLeft));
		data.flipRight = touch.flipRight || (keys && Input.GetKeyDown(keyFlipRight));
		data.selfDestruct = keys && Input.GetKeyDown(keySelfDestruct);

		if(pad != null)
		{
			data.shoot |= pad.GetButton(XInput.Button.A);
			data.boosts[0] |= pad.triggerRight > triggerPressed;
			data.boosts[1] |= pad.triggerLeft > triggerPressed;
			data.boosts[2] |= pad.GetButton(XInput.Button.X);
			data.boosts[3] |= pad.GetButton(XInput.Button.Y);
			data.motors[0] -= pad.rightStick.y;
			data.motors[1] += pad.rightStick.x;
			data.motors[2] += pad.dPad.y;
			data.motors[3] += pad.dPad.x;
			data.flipLeft |= pad.GetButtonDown(XInput.Button.BumperLeft);
			data.flipRight |= pad.GetButtonDown(XInput.Button.BumperRight);
			data.selfDestruct |= pad.GetButtonDown(XInput.Button.Back);
		}

		for(int i=0; i<4; i++)
		{
			data.motors[i] = Mathf.Clamp(data.motors[i], -1f, 1f);
		}
	}
}
