/*
 * A trigger volume that kills any robot whose part enters it and destroys any other non-kinematic
 * body. It also draws its box collider as a red wire gizmo.
 */
using UnityEngine;

public class DeathZone : MonoBehaviour {
	
	public DeathZone() {
		
	}
	
	void OnTriggerEnter(Collider other) {
		if (other.gameObject.layer == LayerMask.NameToLayer("Part")) {
			// Uses the hierarchy root, so a part anywhere under a robot triggers Die.
			Robot robot = other.transform.root.GetComponent<Robot>();
			if (robot != null) robot.Die();
		} else if (other.gameObject.rigidbody && !other.gameObject.rigidbody.isKinematic) {
			Destroy(other.gameObject);
		}
	}
	
	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		// Drawing in local space makes the cube follow the object's position, rotation and scale.
		Gizmos.matrix = transform.localToWorldMatrix;
		BoxCollider c = GetComponent<BoxCollider>();
		Gizmos.DrawWireCube(Vector3.zero, c.size);
	}
}
