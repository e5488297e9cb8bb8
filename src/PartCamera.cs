/*
 * Caches the Part on the same object and does nothing further with it.
 */
using UnityEngine;

public class PartCamera : MonoBehaviour {
	Part part;

	void Awake () {
		part = GetComponent<Part>();
	}
}
