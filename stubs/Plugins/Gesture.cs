// Stand-in for the gesture plug-in: raises its static mouse events from the engine's Input each frame; the
// touch, pinch and rotate events are declared for the game's handlers and never raised, as no touches are fed.
using System;
using UnityEngine;

public class DragInfo
{
	public Vector2 pos;
	public Vector2 delta;

	public DragInfo(Vector2 pos, Vector2 delta)
	{
		this.pos = pos;
		this.delta = delta;
	}
}

public class Gesture : MonoBehaviour
{
	public static event Action<Vector2> onMouse1DownE, onMouse1E, onTouchDownE, onTouchE;
	public static event Action<DragInfo> onDraggingE;
	public static event Action<float> onPinchE, onRotateE;

	Vector2 lastMouse;

	void Update()
	{
		Vector2 mouse = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		if (Input.GetMouseButtonDown(0) && onMouse1DownE != null)
		{
			onMouse1DownE(mouse);
		}
		if (Input.GetMouseButton(0))
		{
			if (onMouse1E != null)
			{
				onMouse1E(mouse);
			}
			if (!Input.GetMouseButtonDown(0) && mouse != lastMouse && onDraggingE != null)
			{
				onDraggingE(new DragInfo(mouse, mouse - lastMouse));
			}
		}
		lastMouse = mouse;
	}
}
