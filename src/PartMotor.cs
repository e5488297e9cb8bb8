using UnityEngine;

public class PartMotor : MonoBehaviour {
	
	public float torque;
	Vector3 originalLocalEulerAngles;
	Part part;
	float baseMult = 1;
	
	void Awake () {
		originalLocalEulerAngles = transform.localEulerAngles;
		part = GetComponent<Part>();
	}

	void Start() {
		// The torque sign depends on the side of the parent: positive x gives 1, and zero or
		// negative x gives -1.
		baseMult = transform.localPosition.x > 0 ? 1 : -1;
	}

	void OnConnect() {
		
	}

	void FixedUpdate () {
		int group = (int)part.inputGroup - 1;
		// Motor input is read from the slot of this part's input group.
		float motor = part.robot.controller.data.motors[group];
		
		if(Global.sfx.IsOn()) {
			float speed = part.robot.rigidbody.velocity.magnitude;
			float speedMax = 3f;
			if(speed > speedMax) {
				speed = speedMax;
			}
			speed /= speedMax;
			float motorMagnitude = Mathf.Abs(motor);
			if(!this.audio.isPlaying) {
				audio.Play();
				audio.time = audio.clip.length * Random.value;
			}
			audio.pitch = 0.75f;
			// Volume follows input strength, so full input of 1 targets 0.125, and the volume
			// eases toward it.
			float volume = Mathf.Abs(motorMagnitude) * 0.125f;
			float volumeLerp = Mathf.Lerp(audio.volume, volume, Time.deltaTime * 5f);
			audio.volume = volumeLerp;
		}
		// Torque about local up scales with input, side sign and torque, and is divided by mass so
		// parts of different mass respond alike.
		rigidbody.AddTorque(motor * transform.up * baseMult * torque * Time.deltaTime / rigidbody.mass);
	}
}
