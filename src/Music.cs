/*
 * Mutes or restores the attached audio source's volume, and plays clips without restarting one
 * already playing.
 */
using UnityEngine;

public class Music : MonoBehaviour
{
	float originalVolume;
	bool isOn = true;

	// Use this for initialization
	void Awake ()
	{
		// Captured once so Toggle(true) can restore this level after muting to zero.
		originalVolume = audio.volume;
	}
	
	public void Toggle(bool on)
	{
		if (on)
			audio.volume = originalVolume;
		else
			audio.volume = 0;
		isOn = on;
	}

	public void Toggle()
	{
		Toggle (!isOn);
	}

	public void Play(AudioClip audioClip)
	{
		if (!audio.isPlaying || audio.clip != audioClip) {
			audio.Stop ();
			audio.clip = audioClip;
			audio.Play ();
		}
	}
}
