// Stand-in for the engine API (UnityEngine): immediate-mode GUI controls driven by the host's mouse and keys (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUISkin : Object
	{
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		public class Record
		{
			public string kind, text;
			public Rect rect;
		}

		/// <summary>
		/// Unity's GUI has no such list; each frame's controls, with their kind, text and screen
		/// rect, are collected here so they can be inspected after the frame.
		/// </summary>
		public static List<Record> lastFrameControls = new List<Record>();
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static GUISkin skin;

		static List<Record> drawing = new List<Record>();
		static Vector2 offset;
		static int nextTextField, focusedTextField = -1;
		static bool clickTaken;

		internal static void BeginFrame()
		{
			drawing = new List<Record>();
			matrix = Matrix4x4.identity;
			offset = Vector2.zero;
			nextTextField = 0;
			clickTaken = false;
		}

		internal static void EndFrame()
		{
			lastFrameControls = drawing;
			if (Input.GetMouseButtonUp(0) && !clickTaken)
				focusedTextField = -1;
		}

		internal static void Reset()
		{
			lastFrameControls = new List<Record>();
			drawing = new List<Record>();
			matrix = Matrix4x4.identity;
			skin = null;
			offset = Vector2.zero;
			nextTextField = 0;
			focusedTextField = -1;
			clickTaken = false;
		}

		// Screen rect (top-left origin, y down) of a control rect inside the current window, through the matrix.
		static Rect ToScreen(Rect r)
		{
			Vector3 a = matrix.MultiplyPoint3x4(new Vector3(r.x + offset.x, r.y + offset.y, 0));
			Vector3 b = matrix.MultiplyPoint3x4(new Vector3(r.x + r.width + offset.x, r.y + r.height + offset.y, 0));
			return new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
		}

		static Rect Add(string kind, Rect r, string text)
		{
			Rect screen = ToScreen(r);
			drawing.Add(new Record { kind = kind, text = text, rect = screen });
			return screen;
		}

		static bool ClickedIn(Rect screen)
		{
			if (!Input.GetMouseButtonUp(0))
				return false;
			Vector3 m = Input.mousePosition;
			return screen.Contains(new Vector2(m.x, Screen.height - m.y));
		}

		public static void Label(Rect position, string text)
		{
			Add("Label", position, text);
		}

		/// <summary>
		/// A release of mouse button 0 inside the rect counts as a click even if the press began
		/// elsewhere, unlike Unity, whose button fires only when press and release both land on it.
		/// </summary>
		public static bool Button(Rect position, string text)
		{
			return ClickedIn(Add("Button", position, text));
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			Add("Window", clientRect, text);
			Vector2 saved = offset;
			offset += new Vector2(clientRect.x, clientRect.y);
			try
			{
				func(id);
			}
			finally
			{
				offset = saved;
			}
			return clientRect;
		}

		public static string TextField(Rect position, string text)
		{
			text = text ?? "";
			int id = nextTextField++;
			if (ClickedIn(ToScreen(position)))
			{
				focusedTextField = id;
				clickTaken = true;
			}
			if (focusedTextField == id)
			{
				string typed = Input.inputString ?? "";
				foreach (char ch in typed)
				{
					if (ch == '\b')
					{
						if (text.Length > 0)
							text = text.Substring(0, text.Length - 1);
					}
					else if (ch >= ' ')
						text += ch;
				}
				if (typed.IndexOf('\b') < 0 && Input.GetKeyDown(KeyCode.Backspace) && text.Length > 0)
					text = text.Substring(0, text.Length - 1);
			}
			Add("TextField", position, text);
			return text;
		}
	}
}
