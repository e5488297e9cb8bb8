/*
 * Rotates the object continuously about axis at speed degrees per second.
 */
using UnityEngine;

public class Spin : MonoBehaviour
{
	public float speed = 1;
	public Vector3 axis = Vector3.forward;

	void Update()
	{
		transform.localEulerAngles += axis * speed * Time.deltaTime;
	}
}
