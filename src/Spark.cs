/*
 * Fades the light linearly to zero over lifeTime seconds, then destroys the object just
 * afterwards.
 */
using UnityEngine;

public class Spark : MonoBehaviour
{
	public Light light;
	public float lifeTime = 1;

	private float oldLifeTime;
	private float oldIntensity;

	void Awake()
	{
		oldLifeTime = lifeTime;
		Destroy(gameObject, lifeTime + 0.1f);
		oldIntensity = light.intensity;
	}

	void Update()
	{
		lifeTime -= Time.deltaTime;
		// Clamped so the intensity never goes negative.
		if (lifeTime < 0)
			lifeTime = 0;

		light.intensity = oldIntensity * lifeTime / oldLifeTime;
	}
}
