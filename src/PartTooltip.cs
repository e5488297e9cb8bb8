using UnityEngine;

/// <summary>
/// The part tray's tooltip.
/// </summary>
public class PartTooltip : MonoBehaviour
{
	public void Toggle(bool on)
	{
		gameObject.SetActiveRecursively(on);
	}
}
