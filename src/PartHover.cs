/*
 * Casts a ray straight down onto the Obstruction layer, ignoring hits on any robot. When the ray
 * hits within 3 units, it pushes the parent rigidbody up with linear falloff. After each rendered
 * frame it also levels the parent's pitch and roll and sets its drag.
 */
using UnityEngine;

/// <summary>
/// Hover thruster.
/// </summary>
public class PartHover : MonoBehaviour {

	const float range = 3f;
	const float force = 250f;

	bool hasPoint;
	Vector3 point;
	Part part;
	bool doUpdateOnce;

	void Awake() {
		part = GetComponent<Part>();
	}
	
	void FixedUpdate () {
		if(!part.isFrozen) {
			// Raycast down.
			int layerMask = 1 << LayerMask.NameToLayer ("Obstruction");
			Ray raycast = new Ray(transform.position, Vector3.down);
			RaycastHit hit;
			if(Physics.Raycast(raycast, out hit, float.PositiveInfinity, layerMask)) {
				// If we hit anything, apply appropriate force.
				// But only if it's not self robot!
				if(hit.transform.root.GetComponent<Robot>() == null) {
					hasPoint = true;
					point = hit.point;
				} else {
					hasPoint = false;
				}
			} else {
				hasPoint = false;
			}
			if(hasPoint) {
				float distance = Mathf.Abs(transform.position.y - point.y);
				if(distance < range) {
					// At a distance of 1.5 the strength is 0.5, giving an upward acceleration of
					// 0.5 × 250 × deltaTime. At a distance of 3 or more there is no push.
					float strength = 1-distance/range;
					if(transform.parent) {
						transform.parent.rigidbody.AddForceAtPosition(Vector3.up * strength * force * Time.deltaTime, transform.position, ForceMode.Acceleration);
					}
				}
			}

			// LateUpdate raises this flag, so the levelling runs at most once per physics step
			// that follows a rendered frame.
			if(doUpdateOnce) {
				// Dampen 
				Vector3 angles = transform.parent.eulerAngles;
				angles.z = 0;
				angles.x = 0;
				transform.parent.eulerAngles = angles;

				transform.parent.rigidbody.drag = 1f;
				transform.parent.rigidbody.angularDrag = 1f;
				doUpdateOnce = false;
			}
			transform.up = -Vector3.up;
		}
	}

	void LateUpdate() {
		doUpdateOnce = true;
	}

	void OnDrawGizmos() {
		if(hasPoint) {
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(point, 0.25f);
		}
	}
}
