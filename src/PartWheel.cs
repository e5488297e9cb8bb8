/*
 * Drives a wheel part with torque from its control group's vertical input, plays rolling and
 * impact sounds, and spins the wheel body for a moment after it is added. Start puts wheels on the
 * positive-x side in group 1 with forward torque, and the others in group 0 with reversed torque.
 * OnCollisionStay keeps isOnGround true, and LateUpdate clears it 0.1 seconds after contact stops.
 */
using UnityEngine;

public class PartWheel : MonoBehaviour
{
	const float torque = 10000;
	const float extraForce = 500;
	const float spinSpeed = 360.0f * 4;
	const float spinTime = 1;

	public int controlGroup = 0;

	Vector3 originalLocalEulerAngles;
	Part part;
	float baseMult = 1;
	float spinTimer;

	bool isOnGround;
	float onGroundTimer;

	void Awake()
	{
		originalLocalEulerAngles = transform.localEulerAngles;
		part = GetComponent<Part>();
	}

	void Start()
	{
		controlGroup = transform.localPosition.x > 0 ? 1 : 0;
		baseMult = transform.localPosition.x > 0 ? 1 : -1;
	}

	void OnConnect()
	{

	}

	void OnAddPart()
	{
		Global.sfx.Play("buildAddWheel", transform.position, 1, 0.9f + UnityEngine.Random.value * 0.2f);
		spinTimer = spinTime;
	}

	void Update()
	{
		if (spinTimer > 0)
		{
			// Spin speed fades linearly, from 1440 degrees per second at the start to 720 halfway
			// through the one-second timer.
			part.body.localEulerAngles += Vector3.up * spinSpeed * (spinTimer / spinTime) * Time.deltaTime;
			spinTimer -= Time.deltaTime;

			if (spinTimer < 0)
			{
				// Once the timer runs out, the body eases back to a local y angle of 0.
				iTween.RotateTo(part.body.gameObject, iTween.Hash("islocal", true, "y", 0.0f, "time", 0.5f, "easetype", "easeInOutBounce"));				
			}
		}
	}

	void FixedUpdate()
	{
		float vertical = part.robot.controller.data.vertical[controlGroup];

		if (Global.sfx.IsOn())
		{
			float roboSpeed = part.robot.rigidbody.velocity.magnitude;
			float maxRoboSpeed = 10;

			if (roboSpeed > maxRoboSpeed)
			{
				roboSpeed = maxRoboSpeed;
			}

			roboSpeed /= maxRoboSpeed;

			float v = Mathf.Abs(vertical);

			if (!audio.isPlaying)
			{
				audio.Play();
				// Starting at a random point in the clip keeps several wheels from starting the
				// loop in step.
				audio.time = audio.clip.length * UnityEngine.Random.value;
			}

			audio.pitch = 0.75f;

			// Volume eases toward 0.125 times the input's size, so full input gives 0.125.
			float targetVolume = Mathf.Abs(v) * 0.125f;

			audio.volume = Mathf.Lerp(audio.volume, targetVolume, Time.deltaTime * 5);
		}

		rigidbody.AddTorque(vertical * transform.up * baseMult * torque * Time.deltaTime / rigidbody.mass);
	}

	public void HandleCollisionEnter(Collision collision)
	{
		float dot = Vector3.Dot(collision.contacts[0].normal, Vector3.up);

		// Only hits whose normal is more than 60 degrees from straight up make a sound, so flat
		// ground does not.
		if (dot < 0.5f)
		{
			float relativeVelocity = collision.relativeVelocity.magnitude;

			if (relativeVelocity > 1)
			{
				if (relativeVelocity > 10)
				{
					relativeVelocity = 10;
				}

				// Speeds from 1 to 10 map to volume 0 to 1. For example, 5.5 gives 0.5.
				float hitSFXVolume = (relativeVelocity-1) / 9.0f;
				Global.sfx.Play("tireHit", transform.position, hitSFXVolume, 0.8f + UnityEngine.Random.value * 0.4f);
			}
		}
	}
	
	void LateUpdate()
	{
		if (onGroundTimer > 0)
		{
			onGroundTimer -= Time.deltaTime;

			if (onGroundTimer <= 0)
			{
				isOnGround = false;
			}
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		HandleCollisionEnter(collision);
	}

	void OnCollisionStay(Collision collision)
	{
		isOnGround = true;
		onGroundTimer = 0.1f;
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.white;
		Gizmos.DrawLine(transform.position, transform.position + transform.root.forward * 5.0f);
	}
}
