using UnityEngine;

/// <summary>
/// Plays the game's sound effects by name from the clips set on it, each from its own source at
/// the given point, while sounds are on.
/// </summary>
public class SFX : MonoBehaviour
{
	public AudioClip[] clips;

	private bool isOn = true;

	public void Toggle()
	{
		isOn = !isOn;
	}

	public bool IsOn()
	{
		return isOn;
	}

	/// <summary>
	/// A one-shot source is made at the point and removed once the clip has played at that pitch.
	/// </summary>
	public void Play(string name, Vector3 position, float volume, float pitch)
	{
		if(!isOn)
		{
			return;
		}

		AudioClip clip = GetClip(name);
		if(clip == null)
		{
			Debug.LogWarning("SFX: no clip named: " + name);
			return;
		}

		GameObject go = new GameObject("SFX " + name);
		go.transform.position = position;
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.Play();
		Destroy(go, clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f));
	}

	private AudioClip GetClip(string name)
	{
		foreach(AudioClip clip in clips)
		{
			if(clip != null && clip.name == name)
			{
				return clip;
			}
		}
		return null;
	}
}
