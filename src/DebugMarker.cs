/*
 * Empty behaviour: its Start and Update do nothing.
 */
using UnityEngine;

public class DebugMarker : MonoBehaviour {
	
	public DebugMarker() {}
	
	void Start() {
		
	}
	
	void Update() {
		
	}
}
