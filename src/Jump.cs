/*
 * Gives the robot owning any collider that enters the trigger an instant velocity change of force
 * along this object's up axis.
 */
using UnityEngine;

public class Jump : MonoBehaviour
{
	public float force = 50f;
	
	private void OnTriggerEnter( Collider other )
	{
		Robot robot = other.transform.root.GetComponent<Robot>();
		if(robot != null)
		{
			robot.rigidbody.AddForce( transform.up*force, ForceMode.VelocityChange );
		}
	}
}
