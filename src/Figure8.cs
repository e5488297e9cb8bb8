/*
 * Moves the object along a looping path around its starting position. Gizmos show the horizontal
 * and vertical reach of that path.
 */
using UnityEngine;

public class Figure8 : MonoBehaviour {
	
	Vector3 originalPosition;
	public float width = 10f, height = 5f;
	
	public Figure8() {}
	
	void Awake() {
		originalPosition = transform.position;
	}
	
	void Update() {
		// X swings by ±width with a period of 2π seconds, while Y swings by ±height 2.5 times as
		// fast, tracing a Lissajous curve.
		transform.position = originalPosition + Mathf.Sin(Time.time)*width*Vector3.right + Mathf.Cos(Time.time*2.5f)*height*Vector3.up;
	}
	
	void OnDrawGizmos() {
		Gizmos.color = Color.yellow;
		// The gizmos are drawn around the current position, so during play they move with the
		// object.
		Gizmos.DrawLine(transform.position-width*Vector3.right, transform.position+width*Vector3.right);
		Gizmos.DrawLine(transform.position-height*Vector3.up, transform.position+height*Vector3.up);
	}
}
