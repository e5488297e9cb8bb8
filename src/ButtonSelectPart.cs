using UnityEngine;

/// <summary>
/// A part tray button: shows what is left of its part and, on a touch, makes it the part to place.
/// </summary>
public class ButtonSelectPart : MonoBehaviour
{
	public Part.Name partName;
	public TextMesh quantityTextMesh;

	public void SetPartName(Part.Name partName)
	{
		this.partName = partName;
	}

	public void UpdateQuantity(int left, int limit)
	{
		if(quantityTextMesh != null)
		{
			quantityTextMesh.text = partName == Part.Name.None ? string.Empty : left + "/" + limit;
		}
	}

	/// <summary>
	/// Reaches GUIManager.SetCurrentPart at the root; an empty slot or a disabled button does
	/// nothing.
	/// </summary>
	private void OnTouchDown()
	{
		Button button = GetComponent<Button>();
		if(partName != Part.Name.None && (button == null || !button.disabled))
		{
			SendMessageUpwards("SetCurrentPart", partName, SendMessageOptions.DontRequireReceiver);
		}
	}
}
