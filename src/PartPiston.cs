/*
 * When the connection completes, every existing child is moved under a new MoveSet child. While
 * the part is not frozen, key 1 toggles the piston, and MoveSet then slides along local up at one
 * unit per second until it reaches 0.5 or returns to 0.
 */
using UnityEngine;
using System.Linq;

public class PartPiston : MonoBehaviour {

	Part part;
	bool isOn;
	Vector3 originalLocalPosition;
	Vector3 originalPosition;
	bool isMoving;
	float moved;
	GameObject moveSet;
	float distance = 0.5f;

	void Awake() {
		part = GetComponent<Part>();
	}

	void Start() {
		originalLocalPosition = transform.localPosition;
		originalPosition = transform.position;
	}

	void OnConnectionComplete() {
		moveSet = new GameObject("MoveSet");
		moveSet.transform.parent = this.transform;
		moveSet.transform.localPosition = Vector3.zero;
		moveSet.transform.localEulerAngles = Vector3.zero;

		// The children are copied to an array first, because reparenting them while enumerating
		// the transform would change the collection mid-loop.
		foreach(Transform t in transform.Cast<Transform>().ToArray()) {
			if(t != moveSet.transform) t.transform.parent = this.moveSet.transform;
		}
	}
	
	void Update () {
		if(!part.isFrozen) {
			if(Input.GetKeyDown(KeyCode.Alpha1)) {
				if(!isOn) {
					isOn = true;
					isMoving = true;
				} else {
					isOn = false;
					isMoving = true;
				}
			}
			// moveSet exists only after OnConnectionComplete, so the toggle must not happen before
			// that message.
			if(isMoving) {
				if(isOn) {
					moved += Time.deltaTime;
					// Extending fully takes 0.5 s of unfrozen frames, and retracting takes the
					// same time.
					if(moved > distance) {
						moved = distance;
						isMoving = false;
					}
				} else {
					moved -= Time.deltaTime;
					if(moved < 0) {
						moved = 0;
						isMoving = false;
					}
				}
				moveSet.transform.localPosition = (Vector3.up * moved);
			}
		}

	}
}
