/*
 * Shows a marker on the selected connector. SelectConnector moves the marker onto the connector
 * and shows it, or hides and parks it when the connector is null; SetOverlapping tints the marker
 * red or white; Update scrolls the main texture. Awake gathers the child renderers and starts the
 * marker hidden at zero scale, so it must run before the other calls use the renderers array.
 */
using UnityEngine;

public class ConnectorIndicator : MonoBehaviour {
	
	Vector3 targetPosition;
	Vector3 targetUp;
	Connector connector;
	const string easetype = "easeInOutSine";
	const float time = 0.25F;
	public Renderer renderer;
	ParticleSystem particleSystem;
	bool isOverlapping;
	
	Renderer[] renderers;
	
	protected void Awake() {
		particleSystem = GetComponentInChildren<ParticleSystem>();
		transform.localScale = Vector3.zero;
		renderers = GetComponentsInChildren<Renderer>();
		ToggleRenderers(false);
	}
	
	protected void Update() {
		// Scrolls the texture upward by one texture unit per second of frame time.
		renderer.material.mainTextureOffset += Vector2.up * Time.deltaTime;
	}
	
	public bool IsOverlapping() {
		return isOverlapping;
	}
	
	public void SelectConnector(Connector connector) {
		// Selecting the same connector again does nothing, so the marker does not follow a
		// connector that moves after it was selected.
		if (connector != this.connector) {
			this.connector = connector;
			if (connector == null) {
				transform.localScale = Vector3.zero;
				ToggleRenderers(false);
				// On deselect, the marker is moved far away as well as being hidden and scaled to
				// zero.
				transform.position = Vector3.one * -20000f;
			} else {
				ToggleRenderers(true);
				transform.localScale = new Vector3(1F, 1F, 1F);
				transform.position = connector.transform.position;
				transform.up = connector.transform.up;
			}
		}
	}
	
	void ToggleRenderers(bool on) {
		foreach (Renderer r in renderers) r.enabled = on;
	}
	
	public void SetOverlapping(bool isOverlapping) {
		// Colors change only when the state changes, but the flag is stored either way.
		if (this.isOverlapping != isOverlapping) {
			foreach (Renderer r in renderers)
			{
				if (isOverlapping) r.material.color = Color.red;
				else r.material.color = Color.white;
			}
		}
		this.isOverlapping = isOverlapping;
	}
	
	void Select2() {
		transform.position = targetPosition;
		transform.up = targetUp;
		iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(1F, 1F, 1F), "time", time, "easetype", easetype));
	}
}
