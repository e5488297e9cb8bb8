/*
 * Rocks the local rotation along axis sinusoidally, between minus and plus half of range degrees.
 */
using UnityEngine;

public class SineSpin : MonoBehaviour
{
	public float speed = 1;
	public float range = 45;
	public Vector3 axis = Vector3.up;

	void Update()
	{
		transform.localEulerAngles = axis * Mathf.Sin(Time.time * speed) * range * 0.5f;
	}
}
