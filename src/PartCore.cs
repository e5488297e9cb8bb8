/*
 * Bobs and sways the heart on time-based sine and cosine curves, and hides the arrow renderer once
 * an OnConnect message arrives.
 */
using UnityEngine;

public class PartCore : MonoBehaviour {

	public Transform heart;
	float offsetTime;
	public Renderer arrowRenderer;

	void Update() {
		heart.localPosition = new Vector3(0, Mathf.Cos(Time.time + offsetTime)*0.01f, 0);
		heart.localEulerAngles = new Vector3(Mathf.Sin(Time.time + offsetTime)* Mathf.Rad2Deg * 1f, Mathf.Cos(Time.time + offsetTime)* Mathf.Rad2Deg * 5f, Mathf.Sin(Time.time + offsetTime)* Mathf.Rad2Deg * -2f);
	}

	void OnConnect() {
		arrowRenderer.enabled = false;
	}
}
