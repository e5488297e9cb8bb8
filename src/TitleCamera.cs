/*
 * Follows target on x and y after all Update calls, keeping the z read in Awake and then adding
 * offset.
 */
using UnityEngine;

public class TitleCamera : MonoBehaviour 
{
	public	Transform	target;
	private float		zValue;
	
	public	Vector3		offset = new Vector3(0f, 0f, 0f);

	private void Awake()
	{
		zValue = transform.position.z;
	}
	private void LateUpdate() 
	{
		transform.position = new Vector3(target.position.x, target.position.y, zValue) + offset;
	}
}
