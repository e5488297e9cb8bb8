using UnityEngine;
using System.Collections;

public class MenuCountdown : MonoBehaviour
{
	public TextMesh textMesh;
	
	private void Init()
	{
		// Cleared before starting; the coroutine's first step, up to its first yield, writes the
		// first digit in the same frame.
		textMesh.text = string.Empty;
		StartCoroutine( DoCountdown() );
	}
	
	private IEnumerator DoCountdown()
	{
		int countdown = 3;
		for(int i=countdown;i>0;i--)
		{
			Global.sfx.Play( "countdown", Vector3.zero, 1f, 1f );
			
			// Stopping the old tweens and resetting the scale first keeps a new digit from
			// inheriting the previous digit's half-finished animation.
			iTween.Stop( textMesh.gameObject );
			textMesh.transform.localScale = Vector3.one;
			iTween.ScaleFrom( textMesh.gameObject, iTween.Hash(
				"scale", Vector3.one*8,
				"time", 0.2f,
				"easetype", "linear") );
			// Starts transparent and fades to opaque over 0.2s while shrinking from 8x.
			textMesh.renderer.material.color = new Color(0,0,0,0);
			iTween.FadeTo( textMesh.gameObject, iTween.Hash(
				"alpha", 1f,
				"time", 0.2f,
				"easetype", "linear") );
			
			textMesh.text = string.Empty + i;
			
			// The loop shows 3, 2, 1 one second apart. The last digit stays on screen after the
			// loop ends.
			yield return new WaitForSeconds(1f);
		}
	}
}
