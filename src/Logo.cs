/*
 * Intro screen. It plays the title music and grows the sprite every frame. After three seconds it
 * starts a screen fade, then loads the Title scene 0.25 seconds after the fade duration that
 * FadeOut returns.
 */
using UnityEngine;

public class Logo : MonoBehaviour
{
	public Transform spriteTransform;
	public float scaleUpSpeed = 0.025f;
	
	private void Start()
	{
		Global.music.Play( Global.scene.clipTitle );
		Invoke( "Transition", 3f );
	}

	private void Update()
	{
		spriteTransform.localScale += Vector3.one * Time.deltaTime * scaleUpSpeed;
	}
	
	private void Transition()
	{
		Invoke( "LoadTitle", Global.screenFader.FadeOut() + 0.25f );
	}
	
	private void LoadTitle()
	{
		Application.LoadLevel( "Title" );
	}
}
