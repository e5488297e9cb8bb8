/*
 * Opens once when it receives an OnSwitch message: it plays a sound and flattens its height to 1%
 * over openTime seconds.
 */
using UnityEngine;

public class Door : MonoBehaviour {
	public bool isOpen;
	public float openTime = 1f;
	
	public Door() {}
	
	void OnSwitch() {
		// A door that is already open ignores further switches.
		if (!isOpen) {
			Global.sfx.Play("doorOpen", transform.position, 1.5f, 0.8f+Random.value*0.2f);
			isOpen = true;
			iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(1f, 0.01f, 1f), "time", openTime, "easetype", "easeInOutSine"));
		}
	}
}
