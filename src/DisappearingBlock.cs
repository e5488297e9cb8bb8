/*
 * A block that, once touched by a robot, shrinks to nothing and is destroyed after a set delay.
 */
using UnityEngine;

public class DisappearingBlock : MonoBehaviour {
	public float delay;
	public float interpolationTime = 0.25F;
	
	public DisappearingBlock() {
		
	}
	
	void OnCollisionEnter(Collision collision) {
		if (collision.collider.transform.root.GetComponent<Robot>()) {
			// Each robot contact schedules its own Disappear call, delay seconds later.
			Invoke("Disappear", delay);
		}
	}
	
	void Disappear() {
		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", interpolationTime, "easetype", "easeOutSine")); 
		// The destroy is timed to match the tween, so the shrink finishes first.
		Destroy(gameObject, interpolationTime);
	}
	
	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(transform.position, Vector3.one * 0.75f);
	}
}
