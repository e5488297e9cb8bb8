/*
 * Toggles the light on each repeat, every blinkDelay seconds after blinkStartDelay, and swaps the
 * renderer to the material that matches the new light state.
 */
using UnityEngine;

public class PartLight : MonoBehaviour {

	public Light light;
	public Renderer renderer;
	public Material materialOn;
	public Material materialOff;
	public float blinkStartDelay;
	public float blinkDelay = 0.5f;

	void Awake() {
		InvokeRepeating("Toggle", blinkStartDelay, blinkDelay);
	}

	void Toggle() {
		light.enabled = !light.enabled;
		if(light.enabled) {
			renderer.material = materialOn;
		} else {
			renderer.material = materialOff;
		}
	}
}
