/*
 * Polls one controller, chosen by index 0 to 3, into public stick, trigger and d-pad fields;
 * Update must run each frame before those fields or GetDPadDown are read. Buttons map to joystick
 * KeyCodes whose numbers differ between macOS and Windows, and axes are read by names built from
 * index and axis number. Other platforms get KeyCode.None for every button and no axis updates.
 */
using System;
using UnityEngine;

[Serializable]
public class XInput
{
	public enum Button
	{
		None,
		A,
		B,
		X,
		Y,
		Back,
		Start,
		Home,
		BumperLeft,
		BumperRight,
		StickClickLeft,
		StickClickRight,
		Max
	}

	public enum DPad
	{
		Left,
		Right,
		Up,
		Down
	};

	private const float DEAD_ZONE = 0.33f;
	
	public  int			index;
	
	public Vector2 		leftStick;
	public Vector2 		rightStick;
	public float		triggerLeft;
	public float		triggerRight;
	public Vector2 		dPad;
	/// <summary>
	/// dPad from the previous Update, letting GetDPadDown report only the first frame of a press.
	/// </summary>
	public Vector3		oldDPad;

	public bool GetButtonDown(Button button)
	{
		return Input.GetKeyDown(ButtonToKeyCode(button));
	}
	public bool GetButtonUp(Button button)
	{
		return Input.GetKeyUp(ButtonToKeyCode(button));
	}
	public bool GetButton(Button button)
	{
		return Input.GetKey(ButtonToKeyCode(button));
	}

	public KeyCode GetButtonForJoystick(int button)
	{
		if(index == 0)
		{
			// Relies on each joystick's button KeyCodes being consecutive: index 1 with button 2
			// gives Joystick2Button2. Any index outside 0 to 3 yields KeyCode.None.
			return KeyCode.Joystick1Button0+button;
		}
		else if(index == 1)
		{
			return KeyCode.Joystick2Button0+button;
		}
		else if(index == 2)
		{
			return KeyCode.Joystick3Button0+button;
		}
		else if(index == 3)
		{
			return KeyCode.Joystick4Button0+button;
		}
		return KeyCode.None;
	}

	public KeyCode ButtonToKeyCode(Button button)
	{
		if(Application.platform == RuntimePlatform.OSXPlayer ||
			Application.platform == RuntimePlatform.OSXEditor ||
			Application.platform == RuntimePlatform.OSXWebPlayer
			)
		{
			switch(button)
			{
			case Button.A:	return GetButtonForJoystick(16);
			case Button.B:	return GetButtonForJoystick(17);
			case Button.X:	return GetButtonForJoystick(18);
			case Button.Y:	return GetButtonForJoystick(19);
			
			case Button.BumperLeft:		return GetButtonForJoystick(13);
			case Button.BumperRight:	return GetButtonForJoystick(14);
			
			case Button.Back:		return GetButtonForJoystick(10);
			case Button.Start:		return GetButtonForJoystick(9);
			
			case Button.StickClickLeft:		return GetButtonForJoystick(11);
			case Button.StickClickRight:	return GetButtonForJoystick(12);
			}
		}
		else if(Application.platform == RuntimePlatform.WindowsPlayer ||
			Application.platform == RuntimePlatform.WindowsEditor ||
			Application.platform == RuntimePlatform.WindowsWebPlayer
			)
		{
			switch(button)
			{
			case Button.A:	return GetButtonForJoystick(0);
			case Button.B:	return GetButtonForJoystick(1);
			case Button.X:	return GetButtonForJoystick(2);
			case Button.Y:	return GetButtonForJoystick(3);
			
			case Button.BumperLeft:		return GetButtonForJoystick(4);
			case Button.BumperRight:	return GetButtonForJoystick(5);
			
			case Button.Back:		return GetButtonForJoystick(6);
			case Button.Start:		return GetButtonForJoystick(7);
			
			case Button.StickClickLeft:		return GetButtonForJoystick(8);
			case Button.StickClickRight:	return GetButtonForJoystick(9);
			}
		}
		// Reached by None, Home and Max, and on any platform other than macOS or Windows.
		return KeyCode.None;
	}
		
	public void Update()
	{
		if(Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
		{
			triggerLeft = GetAxisRaw(5);
			triggerRight = GetAxisRaw(6);
			
			leftStick  = GetAxisVec(1, 2);
			rightStick = GetAxisVec(3, 4);
			
			oldDPad = dPad;
			
			// On macOS the d-pad is four buttons read with GetKeyDown, so each axis is nonzero
			// only in the frame a button goes down; opposite buttons in one frame sum to zero.
			dPad.x = (Input.GetKeyDown(GetButtonForJoystick(8)) ? 1f : 0f) + (Input.GetKeyDown(GetButtonForJoystick(7)) ? -1f : 0f);
			dPad.y = (Input.GetKeyDown(GetButtonForJoystick(5)) ? 1f : 0f) + (Input.GetKeyDown(GetButtonForJoystick(6)) ? -1f : 0f);
		}
		
		else if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
		{
			// Both triggers share one axis: negative values are the right trigger, positive the
			// left; near zero both reset, while setting one leaves the other at its last value.
			float axisMerged = Input.GetAxis("XPCTriggers" + (index+1));
			if(axisMerged < -float.Epsilon)	triggerRight = -axisMerged;
			else if(axisMerged > float.Epsilon)		triggerLeft = axisMerged;
			else
			{
				triggerLeft = triggerRight = 0f;
			}
			
			leftStick  = GetAxisVec(1, 2);
			rightStick = GetAxisVec(4, 5);
			
			oldDPad = dPad;
			
			// On Windows the d-pad is two axes, so it stays nonzero while held and is dead-zoned
			// like the sticks.
			dPad = GetAxisVec(6, 7);
		}
	}

	private float GetAxisRaw(int axis)
	{
		// Index 0 with axis 3 gives the name Joy1Axis3.
		return Input.GetAxisRaw("Joy" + (index+1) + "Axis" + axis);
	}
	private Vector2 GetAxisVecRaw(int axis1, int axis2)
	{
		return new Vector2(  Input.GetAxisRaw("Joy" + (index+1) + "Axis" + axis1)
							,Input.GetAxisRaw("Joy" + (index+1) + "Axis" + axis2)
							);
	}
	private Vector2 GetAxisVec(int axis1, int axis2)
	{
		Vector2 vec = GetAxisVecRaw(axis1, axis2);
		// Each component is zeroed on its own: (0.2, 0.5) becomes (0, 0.5), so a shallow diagonal
		// snaps to one axis.
		if(Mathf.Abs(vec.x) < DEAD_ZONE) vec.x = 0;
		if(Mathf.Abs(vec.y) < DEAD_ZONE) vec.y = 0;
		return vec;
	}

	public bool GetDPadDown(DPad dPadEnum)
	{
		switch(dPadEnum)
		{
		// True only when the direction is pressed now and its axis was zero in the previous
		// Update.
		case DPad.Left:		return (dPad.x <  0 && oldDPad.x == 0);
		case DPad.Right:	return (dPad.x >  0 && oldDPad.x == 0);
		case DPad.Up:		return (dPad.y >  0 && oldDPad.y == 0);
		case DPad.Down:		return (dPad.y <  0 && oldDPad.y == 0);
		}
		return false;
	}
}
