/*
 * Plays hit sounds when pushable objects collide, throttled by static state shared by every
 * instance. At most one sound starts per frame, and at most five may be pending, each holding a
 * slot for 0.2 seconds. The heavy-hit sound plays only at speed 8 or more against a Shot or a body
 * whose root has a Robot.
 */
using UnityEngine;

public class PushObject : MonoBehaviour
{
	const int pushSoundLimit = 5; // max number of sounds playing
	const float pushSoundResetDelay = 0.2f;

	static bool playedSoundThisFrame = false;
	static int pushSoundCount = 0;

	public bool overrideMass = false;

	public string sfxLightHit = null;
	public string sfxHeavyHit = null;

	void Awake()
	{
		if (!overrideMass)
		{
			// Mass scales with x scale, so scale 20 gives mass 2.
			rigidbody.mass = transform.localScale.x * 0.1f;
		}
	}

	void Start()
	{
		// Every instance's Start zeroes the shared count.
		pushSoundCount = 0;
	}

	void OnCollisionEnter(Collision collision)
	{
		if (sfxLightHit != null && sfxHeavyHit != null && !playedSoundThisFrame)
		{
			if (pushSoundCount < pushSoundLimit)
			{
				playedSoundThisFrame = true; // once per frame
				pushSoundCount++;

				float relativeVelocity = collision.relativeVelocity.magnitude;
				float maxVelocity = 10.0f;

				if (relativeVelocity > maxVelocity)
				{
					relativeVelocity = maxVelocity;
				}

				// Volume is speed over 10, capped at 1, and a louder hit lowers the pitch by up to
				// 0.5.
				float hitSFXVolume = relativeVelocity / maxVelocity;
				Global.sfx.Play(sfxLightHit, transform.position, hitSFXVolume, 0.9f + UnityEngine.Random.value * 0.2f - hitSFXVolume * 0.5f);

				bool attacker = collision.other.GetComponent<Shot>() != null;

				if (attacker == false)
				{
					attacker = collision.other.transform.root.GetComponent<Robot>() != null;
				}

				if (attacker)
				{
					if (relativeVelocity >= 8)
					{
						Global.sfx.Play(sfxHeavyHit, transform.position, 0.75f + UnityEngine.Random.value * (1.0f - 0.75f), 0.9f + UnityEngine.Random.value * 0.2f);
					}
				}

				Invoke("LowerSoundCount", pushSoundResetDelay);
			}
		}
	}

	void LateUpdate()
	{
		playedSoundThisFrame = false; // once per frame
	}

	void LowerSoundCount()
	{
		// A Start may have zeroed the count while this slot was pending.
		if (pushSoundCount > 0) pushSoundCount--;
	}
}
