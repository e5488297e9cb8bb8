// Stand-in for the gesture plug-in: raises static mouse and touch events from the engine's Input each frame.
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
	bool hadTwoTouches;
	float lastDistance, lastAngle;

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

		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				continue;
			}
			if (touch.phase == TouchPhase.Began && onTouchDownE != null)
			{
				onTouchDownE(touch.position);
			}
			if (onTouchE != null)
			{
				onTouchE(touch.position);
			}
			if (touch.phase == TouchPhase.Moved && onDraggingE != null)
			{
				onDraggingE(new DragInfo(touch.position, touch.deltaPosition));
			}
		}

		bool twoTouches = Input.touchCount >= 2;
		if (twoTouches)
		{
			float dx = Input.GetTouch(1).position.x - Input.GetTouch(0).position.x;
			float dy = Input.GetTouch(1).position.y - Input.GetTouch(0).position.y;
			float distance = (float)Math.Sqrt(dx * dx + dy * dy);
			float angle = (float)(Math.Atan2(dy, dx) * 180.0 / Math.PI);
			if (hadTwoTouches)
			{
				float turn = ((angle - lastAngle) % 360f + 540f) % 360f - 180f;
				if (distance != lastDistance && onPinchE != null)
				{
					onPinchE(distance - lastDistance);
				}
				if (turn != 0f && onRotateE != null)
				{
					onRotateE(turn);
				}
			}
			lastDistance = distance;
			lastAngle = angle;
		}
		hadTwoTouches = twoTouches;
	}
}
