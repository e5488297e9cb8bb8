using UnityEngine;

/// <summary>
/// Fades the screen by animating the colour of a full-screen plane's material: to black before a
/// level change, back in after the load, and a white flash on a win.
/// </summary>
public class ScreenFader : MonoBehaviour
{
	public Renderer plane;
	public float fadeTime = 0.5f;
	public float flashTime = 1f;

	private Color fromColor = new Color(0, 0, 0, 0);
	private Color toColor = new Color(0, 0, 0, 0);
	private float duration;
	private float timer;

	void Awake()
	{
		SetColor(toColor);
	}

	/// <summary>
	/// Returns how long the fade to black takes, so the caller can change level after it.
	/// </summary>
	public float FadeOut()
	{
		Fade(new Color(0, 0, 0, 0), Color.black, fadeTime);
		return fadeTime;
	}

	public void FadeIn()
	{
		Fade(Color.black, new Color(0, 0, 0, 0), fadeTime);
	}

	public void WhiteFlash()
	{
		Fade(Color.white, new Color(1, 1, 1, 0), flashTime);
	}

	void OnLevelWasLoaded()
	{
		FadeIn();
	}

	void Fade(Color from, Color to, float time)
	{
		fromColor = from;
		toColor = to;
		duration = time;
		timer = 0f;
		SetColor(from);
	}

	void Update()
	{
		if(timer < duration)
		{
			timer += Time.deltaTime;
			SetColor(Color.Lerp(fromColor, toColor, Mathf.Clamp01(timer / duration)));
		}
	}

	void SetColor(Color color)
	{
		plane.material.color = color;
		// The plane is drawn only while it covers anything.
		plane.enabled = color.a > 0f;
	}
}
