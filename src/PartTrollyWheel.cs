/*
 * When reparented to a base part, hinges the wheel to that part's rigidbody, or to the root's
 * rigidbody for a core part.
 */
using UnityEngine;

public class PartTrollyWheel : MonoBehaviour
{
	public HingeJoint wheelHingeJoint;

	void OnParentToNextBasePart(Part part)
	{
		Rigidbody connectedBody = part.rigidbody;

		if (part.type == Part.Type.Core)
		{
			connectedBody = part.transform.root.rigidbody;
		}

		wheelHingeJoint.connectedBody = connectedBody;
	}
}
