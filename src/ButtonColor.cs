using UnityEngine;

/// <summary>
/// The builder's colour button: shows the colour of the selected part and, on a touch, gives the
/// next of the robot's colours to the selected part.
/// </summary>
public class ButtonColor : MonoBehaviour
{
	public Renderer colorRenderer;

	private int colorIndex;

	private int GetIndex()
	{
		return transform.root.GetComponent<GUIManager>().index;
	}

	public void SetColorIndex(int i)
	{
		colorIndex = i;
		Robot robot = Global.GetRobotByIndex(GetIndex());
		if(robot != null && colorRenderer != null && i >= 0 && i < robot.partColors.Length)
		{
			colorRenderer.material.color = robot.partColors[i].color;
		}
	}

	private void OnTouchDown()
	{
		int index = GetIndex();
		Robot robot = Global.GetRobotByIndex(index);
		if(robot == null || robot.partColors.Length == 0)
		{
			return;
		}

		int next = (colorIndex + 1) % robot.partColors.Length;
		// SetSelectedPartColor shows the new colour here through SetColorIndex when a part is
		// selected.
		Global.builders[index].SetSelectedPartColor(next);
		SetColorIndex(next);
	}
}
