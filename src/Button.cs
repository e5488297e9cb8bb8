using UnityEngine;

/// <summary>
/// A GUI button: a collider on the "GUI" layer that GUIManager sends OnTouchDown. A touch sends
/// message upwards, so the menu script above it or the GUIManager at its root handles it.
/// </summary>
public class Button : MonoBehaviour
{
	public string message;
	public string parameter;
	public TextMesh textMesh;
	public Renderer iconRenderer;
	public Renderer highlight;

	public bool disabled { get; private set; }

	private void OnTouchDown()
	{
		if(disabled || string.IsNullOrEmpty(message))
		{
			return;
		}

		if(string.IsNullOrEmpty(parameter))
		{
			SendMessageUpwards(message, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			SendMessageUpwards(message, parameter, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// A disabled button is dimmed with the disabled font material and ignores touches.
	/// </summary>
	public void ToggleDisabled(bool on)
	{
		disabled = on;
		if(textMesh != null)
		{
			textMesh.renderer.material = on ? Global.prefabs.materialFontDisabled : Global.prefabs.materialFontEnabled;
		}
	}

	public void ToggleHighlight(bool on)
	{
		if(highlight != null)
		{
			highlight.enabled = on;
		}
	}

	/// <summary>
	/// The name goes to the ButtonSelectPart on this object; the icon is turned and scaled.
	/// </summary>
	public void SetPartName(Part.Name partName, Vector3 rotation, float scale)
	{
		ButtonSelectPart buttonSelectPart = GetComponent<ButtonSelectPart>();
		if(buttonSelectPart != null)
		{
			buttonSelectPart.SetPartName(partName);
		}

		if(iconRenderer != null)
		{
			iconRenderer.transform.localEulerAngles = rotation;
			iconRenderer.transform.localScale = Vector3.one * scale;
		}
	}
}
