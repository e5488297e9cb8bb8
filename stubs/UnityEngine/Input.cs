// Stand-in for the engine API (UnityEngine): input state set by the host before each frame, key codes and touches.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Answers key, mouse-button and axis queries from sets the host fills; a key reads as pressed
	/// or released by comparing with the copy EndFrame keeps.
	/// </summary>
	public static class Input
	{
		internal static readonly HashSet<int> keys = new HashSet<int>();
		static readonly HashSet<int> previous = new HashSet<int>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		/// <summary>
		/// Always empty, so touchCount is 0 and GetTouch throws for every index.
		/// </summary>
		static readonly Touch[] touchList = new Touch[0];

		public static Vector3 mousePosition { get; internal set; }
		public static string inputString { get; internal set; } = "";
		/// <summary>
		/// Fixed at false with no setter, whereas Unity lets it be set.
		/// </summary>
		public static bool multiTouchEnabled { get { return false; } }
		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		public static int touchCount { get { return touchList.Length; } }

		public static Touch GetTouch(int index) { return touchList[index]; }
		public static bool GetKey(KeyCode key) { return keys.Contains((int)key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains((int)key) && !previous.Contains((int)key); }
		public static bool GetKeyUp(KeyCode key) { return !keys.Contains((int)key) && previous.Contains((int)key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		public static float GetAxis(string axisName)
		{
			float v;
			// An unknown axis gives 0 here, unlike Unity, which throws; GetAxisRaw returns this
			// same value with no smoothing difference.
			return axes.TryGetValue(axisName, out v) ? v : 0;
		}

		public static float GetAxisRaw(string axisName)
		{
			return GetAxis(axisName);
		}

		internal static void Set(HashSet<int> set, int code, bool held)
		{
			if (held)
			{
				set.Add(code);
			}
			else
			{
				set.Remove(code);
			}
		}

		internal static void EndFrame()
		{
			previous.Clear();
			previous.UnionWith(keys);
			inputString = "";
		}

		internal static void Clear()
		{
			keys.Clear();
			previous.Clear();
			axes.Clear();
			mousePosition = Vector3.zero;
			inputString = "";
		}
	}

	public enum TouchPhase
	{
		Began, Ended = 3, Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Space = 32, Alpha0 = 48, Alpha1 = 49, A = 97, B = 98, C = 99,
		D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109, N = 110, O = 111,
		P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		RightShift = 303, LeftShift = 304, LeftControl = 306, Mouse0 = 323, Joystick1Button0 = 350,
		Joystick1Button1 = 351, Joystick1Button2 = 352, Joystick1Button3 = 353, Joystick1Button4 = 354,
		Joystick1Button5 = 355, Joystick1Button6 = 356, Joystick1Button7 = 357, Joystick1Button8 = 358,
		Joystick1Button9 = 359, Joystick1Button10 = 360, Joystick1Button11 = 361, Joystick1Button12 = 362,
		Joystick1Button13 = 363, Joystick1Button14 = 364, Joystick1Button15 = 365, Joystick1Button16 = 366,
		Joystick1Button17 = 367, Joystick1Button18 = 368, Joystick1Button19 = 369, Joystick2Button0 = 370,
		Joystick2Button1 = 371, Joystick2Button2 = 372, Joystick2Button3 = 373, Joystick2Button4 = 374,
		Joystick2Button5 = 375, Joystick2Button6 = 376, Joystick2Button7 = 377, Joystick2Button8 = 378,
		Joystick2Button9 = 379, Joystick2Button10 = 380, Joystick2Button11 = 381, Joystick2Button12 = 382,
		Joystick2Button13 = 383, Joystick2Button14 = 384, Joystick2Button15 = 385, Joystick2Button16 = 386,
		Joystick2Button17 = 387, Joystick2Button18 = 388, Joystick2Button19 = 389, Joystick3Button0 = 390,
		Joystick3Button1 = 391, Joystick3Button2 = 392, Joystick3Button3 = 393, Joystick3Button4 = 394,
		Joystick3Button5 = 395, Joystick3Button6 = 396, Joystick3Button7 = 397, Joystick3Button8 = 398,
		Joystick3Button9 = 399, Joystick3Button10 = 400, Joystick3Button11 = 401, Joystick3Button12 = 402,
		Joystick3Button13 = 403, Joystick3Button14 = 404, Joystick3Button15 = 405, Joystick3Button16 = 406,
		Joystick3Button17 = 407, Joystick3Button18 = 408, Joystick3Button19 = 409, Joystick4Button0 = 410,
		Joystick4Button1 = 411, Joystick4Button2 = 412, Joystick4Button3 = 413, Joystick4Button4 = 414,
		Joystick4Button5 = 415, Joystick4Button6 = 416, Joystick4Button7 = 417, Joystick4Button8 = 418,
		Joystick4Button9 = 419, Joystick4Button10 = 420, Joystick4Button11 = 421, Joystick4Button12 = 422,
		Joystick4Button13 = 423, Joystick4Button14 = 424, Joystick4Button15 = 425, Joystick4Button16 = 426,
		Joystick4Button17 = 427, Joystick4Button18 = 428, Joystick4Button19 = 429
	}
}
