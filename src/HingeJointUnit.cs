/*
 * Draws the attached HingeJoint in the editor: a small sphere at the joint, a line along its axis,
 * a larger yellow sphere while the motor is used, and a red line to the connected body.
 */
using UnityEngine;

public class HingeJointUnit : MonoBehaviour
{
	/*=================================
	- Debug
	=================================*/
	private void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere( transform.position, 0.125f );
		Gizmos.DrawLine( transform.position, transform.position + hingeJoint.axis*0.5f );
		
		if(hingeJoint.useMotor)
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireSphere( transform.position, 0.225f );
		}
		
		if(hingeJoint.connectedBody)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawLine( transform.position, hingeJoint.connectedBody.transform.position );
		}
	}
}
