using UnityEngine;

public class PartBooster : MonoBehaviour {

	public float energyCost = 20;
	public float force = 5000f;
	public float holdForce = 100f;
	public int controlGroup;
	public Material materialOn;
	public Material materialOff;
	Part part;
	public Transform prefabBoosterTrail;
	Transform boosterTrail;
	bool isHolding;
	Rigidbody targetRigidbody;
	float volumeTarget;

	void Awake() {
		part = GetComponent<Part>();
	}

	void EndBoosterTrail() {
		volumeTarget = 0;
		boosterTrail.transform.parent = null;
		boosterTrail = null;
	}

	void FixedUpdate() {
		audio.volume = Mathf.Lerp (audio.volume, volumeTarget, Time.deltaTime * 3f);
		// IF not holding, check if we can begin holding.
		bool force = part.robot.controller.data.boosts[(int)part.inputGroup-1];
		if(!isHolding) {
			bool full = part.robot.boostEnergy.energy >= 100;
			// Boosting starts only when this frame's energy cost can be paid.
			if(force && part.robot.boostEnergy.Use(energyCost * Time.deltaTime)) {
				// Start holding, show trail.
				isHolding = true;
				boosterTrail = Instantiate(prefabBoosterTrail) as Transform;
				boosterTrail.transform.parent = transform;
				boosterTrail.transform.localPosition = Vector3.zero;
				boosterTrail.transform.localRotation = Quaternion.identity;

				if(Global.sfx.IsOn () && !this.audio.isPlaying) {
					audio.Play();
					// Starting playback at a random point keeps several boosters from sounding in
					// unison.
					audio.time = audio.clip.length * Random.value;
				}
				volumeTarget = 0.5f;
				// Propel parent
				if(!targetRigidbody) {
					// A booster on the Core pushes the robot's root body, because the Core has no
					// rigidbody of its own to use.
					if(transform.parent.GetComponent<Part>().type == Part.Type.Core) {
						targetRigidbody = transform.root.rigidbody;
					} else {
						targetRigidbody = transform.parent.rigidbody;
					}
				}
				// The launch impulse fires only when energy was at 100 or more; otherwise holding
				// applies only the weaker continuous force.
				if(full && targetRigidbody != null) {
					targetRigidbody.AddForceAtPosition(-transform.up * this.force, this.transform.position, ForceMode.Impulse);
				}
			}
		} else {
			// Check if we still want to use the force.
			if(force) {
				// Use energy while holding.
				if(part.robot.boostEnergy.Use(energyCost * Time.deltaTime)) {
					if(targetRigidbody != null) {
						targetRigidbody.AddForceAtPosition(-transform.up * holdForce * Time.deltaTime, this.transform.position, ForceMode.Force);
					}
				} else {
					isHolding = false;
				}
			} else {
				isHolding = false;
			}

			// No longer holding, so end trail.
			if(!isHolding) {
				EndBoosterTrail();
			}
		}
	}
}
