/*
 * Pins the object's local x to the left or right edge of the first GUI manager's area, inset by an
 * offset. It does this when enabled and whenever an OnScreenResize message arrives.
 */
using UnityEngine;

public class GUIAligner : MonoBehaviour {
	public GUIAlign    guiAlign = GUIAlign.None;
	public float       guiAlignOffset = 0f;
	
	public GUIAligner() {}
	
	void OnEnable() {
		OnScreenResize();
	}
	
	void OnScreenResize() {
		// Does nothing when there is no manager or the alignment is None; y and z are always kept.
		if (Global.guiManagers.Length > 0 && Global.guiManagers[0] != null && guiAlign != GUIAlign.None) {
			Vector3 position = transform.localPosition;
			switch (guiAlign) {
			case GUIAlign.Left:
				// For example, a size.x of 20 with an offset of 2 gives x = -8 for Left and 8 for
				// Right.
				position.x = -Global.guiManagers[0].size.x * 0.5f + guiAlignOffset;
				break;
			case GUIAlign.Right:
				position.x = Global.guiManagers[0].size.x * 0.5f - guiAlignOffset;
				break;
			}
			
			transform.localPosition = position;
		}
	}
}
