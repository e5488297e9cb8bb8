/*
 * Plays a crash sound on every collision, louder and lower-pitched the harder the impact.
 */
using UnityEngine;

public class DeadPart : MonoBehaviour {
	
	public DeadPart() {}
	
	void OnCollisionEnter(Collision collision) {
		float mag = collision.relativeVelocity.magnitude;
		float minMag = 0f;
		float maxMag = 40f;
		if (mag > minMag) {
			// Maps impact speeds from 0 to 40 onto a volume from 0 to 1, with no cap above 1. For
			// example, a speed of 20 gives volume 0.5 and pitch 0.9, plus up to 0.2 at random.
			float volume = (mag - minMag) / (maxMag - minMag);
			if (volume < 0) volume = 0;
			Global.sfx.Play("crash", transform.position, volume, 1.1f - volume * 0.4f + Random.value * 0.2f);
		}
	}
}
