/*
 * Swaps the renderer's main texture through timed frames, with each frame's time scaled by speed.
 * Update counts the delay down; once it reaches zero, NextFrame advances and DoFrame starts the
 * next delay. Without looping, playback stops on the last frame and notify receives
 * OnTextureAnimationComplete.
 */
using UnityEngine;

[System.Serializable]
public class AnimatedTextureFrame
{
	public Texture texture;
	public float time;
}

public class AnimateTexture : MonoBehaviour
{
	public AnimatedTextureFrame[] frames;
	private int currentFrame = 0;
	private float currentDelay = 0;
	
	public bool playOnAwake = true;
	public bool loop = true;
	public GameObject notify;
	private bool isPlaying = false;
	public float speed = 1.0f;
	
	void Awake ()
	{
		DoFrame (0);
		if (playOnAwake)
		{
			Play();
		}
	}
	
	public void Play ()
	{
		isPlaying = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (isPlaying)
		{
			currentDelay -= Time.deltaTime*speed;
			if (currentDelay <= 0)
			{
				NextFrame ();
				// Passing the leftover, zero or negative, shortens the next frame: at -0.1 a 0.5 s
				// frame lasts 0.4 s.
				DoFrame(currentDelay);
			}
		}
	}
	void DoFrame (float extraTime)
	{
		currentDelay = frames[currentFrame].time+extraTime;
		renderer.material.mainTexture = frames[currentFrame].texture;
	}
	void NextFrame ()
	{
		currentFrame++;
		if (currentFrame >= frames.Length)
		{
			if (loop)
			{
				currentFrame = 0;
			}
			else
			{
				isPlaying = false;
				currentFrame = frames.Length-1;
				if (notify)
				{
					notify.SendMessage ("OnTextureAnimationComplete");
				}
			}
		}
	}
}
