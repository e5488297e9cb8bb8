/*
 * Each physics step pushes the parent rigidbody along the part's downward axis, flattened onto the
 * horizontal plane and scaled by the first vertical control input.
 */
using UnityEngine;

public class PartThruster : MonoBehaviour
{
	const float force = 250;
	public int controlGroup = 0;

	Part part;

	void Awake()
	{
		part = GetComponent<Part>();
	}

	void Start()
	{
		controlGroup = transform.localPosition.x > 0 ? 1 : 0;
	}

	void FixedUpdate()
	{
		float forceMult = 1;

		Vector3 up = -transform.up;

		up.y = 0;
		up.Normalize();

		transform.parent.rigidbody.AddForceAtPosition(part.robot.controller.data.vertical[0] * up * forceMult * force * Time.deltaTime, transform.position, ForceMode.Acceleration);
	}
}
