/*
 * A labelled menu entry that sends its index in an OnMenuEntry message to its grandparent when
 * touched.
 */
using UnityEngine;

public class MenuEntry : MonoBehaviour
{
	public TextMesh label;
	public Renderer spriteBG;
	public int index;

	public void SetLabelText( string labelText ){ label.text = labelText; }
	public string GetLabelText() { return label.text; }

	private void OnTouchDown()
	{
		// This expects the entry to sit two levels below the object that handles OnMenuEntry.
		transform.parent.parent.SendMessage( "OnMenuEntry", index );
	}
}
