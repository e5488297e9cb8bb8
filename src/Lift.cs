/*
 * Pushes non-kinematic rigidbodies along this object's up axis on every physics step while they
 * stay inside the trigger.
 */
using UnityEngine;

public class Lift : MonoBehaviour
{
	public float force = 50f;

	private void OnTriggerStay( Collider other )
	{
		// Lift rigidbodies and kids
		if(other.rigidbody != null && !other.rigidbody.isKinematic)
		{
			ApplyLiftForce( other.rigidbody );
		}
		else if(other.transform.parent != null && other.transform.parent.rigidbody != null && !other.transform.parent.rigidbody.isKinematic)
		{
			ApplyLiftForce( other.transform.parent.rigidbody );
		}
	}
	
	
	private void ApplyLiftForce( Rigidbody rigidbody )
	{
		rigidbody.AddForce( force * transform.up * Time.deltaTime, ForceMode.Acceleration );
	}
}
