/*
 * Editable name label: text comes from an on-screen touch keyboard or from letter, space and
 * backspace keys, key input stops at maxLength, and label shows it with a blinking cursor.
 */
using UnityEngine;

public class TextField : MonoBehaviour 
{
	public TextMesh label;
	private string labelText = "RobotName";

	private float blinkTimer;

	private TouchScreenKeyboard touchScreenKeyboard;
	private bool hasFocus = true;

	private const int maxLength = 14;

	private void OnTouchDown()
	{
		if(touchScreenKeyboard == null)
		{
			Debug.LogWarning("Touch TextField");
			// The keyboard starts with the current text, and Update drops the reference once it
			// reports done, so a later touch can open a new one.
			touchScreenKeyboard = TouchScreenKeyboard.Open(labelText);
		}
	}

	private void Update()
	{
		if(touchScreenKeyboard != null)
		{
			if(touchScreenKeyboard.active == true)
			{
				labelText = touchScreenKeyboard.text;
			}
			if(touchScreenKeyboard.done == true)
			{
				labelText = touchScreenKeyboard.text;
				touchScreenKeyboard = null;
			}
		}

		if(hasFocus == true)
		{
			if(labelText.Length < maxLength)
			{
				// KeyCode.A+i walks the 26 consecutive letter keys; shift picks 65+i, otherwise
				// 97+i, and break adds at most one letter per frame.
				for(int i=0; i < 26; i++)
				{
					if(Input.GetKeyDown(KeyCode.A+i))
					{
						if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
						{
							labelText = labelText + ((char) (65+i));
						}
						else
						{
							labelText = labelText + ((char) (97+i));
						}
						break;
					}
				}
			}

			// Rechecked because a letter just added may have reached the cap.
			if(labelText.Length < maxLength)
			{
				if(Input.GetKeyDown(KeyCode.Space))
				{
					labelText = labelText + " ";
				}
			}
			if(Input.GetKeyDown(KeyCode.Backspace))
			{
				if(labelText.Length > 0)
				{
					labelText = labelText.Substring(0, labelText.Length-1);
				}
			}
		}

		// The cursor shows between 0.25 and 0.5 seconds into each half-second cycle; subtracting
		// keeps the leftover, e.g. 0.52 becomes 0.02.
		blinkTimer += Time.deltaTime;
		if(blinkTimer > 0.25f)
		{
			label.text = labelText + "|";
		}
		else
		{
			label.text = labelText;
		}
		if(blinkTimer > 0.5f)
		{
			blinkTimer -= 0.5f;
		}
	}

	public string GetText()
	{
		return labelText;
	}
}
