/*
 * Moves a trigger volume to a connector to test whether a part would overlap anything there. Set
 * shapes the body's trigger to the part prefab's bounding box, either a box or a mesh, then
 * positions and orients it and enters Wait. While contact lasts, OnTriggerStay marks Overlap and,
 * with autoRotate, turns the volume so another orientation is tried. LateUpdate falls back to Open
 * once the wait count is spent, and callers read the result through IsOverlapping.
 */
using UnityEngine;

public class PartPlacementTester : StateMachine<PartPlacementTester.State>
{
	public enum State { Wait, Overlap, Open };
	public Transform body;
	public bool autoRotate = true;
	public bool clearOnLateUpdate = true;

	BoxCollider boxCollider;
	MeshCollider meshCollider;
	Connector lastConnector;
	Part.Name lastPartName;

	/// <summary>
	/// Frames LateUpdate skips before clearing to Open. Set uses 1 so a new placement is not
	/// cleared in the frame it was made.
	/// </summary>
	int wait;

	public float extraRotation;

	public Collider lastCollider;


	void Awake()
	{
		boxCollider = body.GetComponent<BoxCollider>();
	}

	public bool IsOverlapping()
	{
		return (state == State.Overlap);
	}

	void OnTriggerEnter(Collider other)
	{
	}
	 
	void OnTriggerStay(Collider otherCollider)
	{
		lastCollider = otherCollider;
		state = State.Overlap;

		if (autoRotate)
		{
		  // The step grows on each stay call, so the total turn goes 45, then 135, then 270
		  // degrees.
		  extraRotation += 45;
		  transform.RotateAround(transform.position, transform.up, extraRotation);
		}
	}

	void OnTriggerExit(Collider other)
	{
	}

	void LateUpdate()
	{
		// Overlap only lasts while OnTriggerStay keeps setting it, because every LateUpdate past
		// the wait resets the state to Open.
		if (clearOnLateUpdate == true)
		{
			if (wait > 0)
			{
				wait--;
			}
			else if (state != State.Open)
			{
				state = State.Open;
			}
		}
    }

	public void SetOrientation(Quaternion rotation, Vector3 up, float angle)
	{
		state = State.Open;
		transform.rotation = rotation;
		transform.RotateAround(transform.position, up, angle);
	}

	/// <summary>
	/// Toggles collision for every pair across the two hierarchies, so n by m calls.
	/// </summary>
	public void IgnoreCollisions(GameObject otherGameObject, bool on)
	{
		Collider[] connectedColliders = otherGameObject.GetComponentsInChildren<Collider>();
		Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();

		foreach (Collider thisC in colliders)
		{
			foreach (Collider c in connectedColliders)
			{
				Physics.IgnoreCollision(thisC, c, on);
			}
		}
	}

	void StateOpen()
	{
		Debug.LogWarning("ResetOverlap: isOverlapping = false");
		state = State.Open;
	}

	public void Set(Part.Name partName, Connector connector)
	{
		
		// Only a new connector or part name resets the volume. Repeated calls with the same pair
		// keep the rotation found so far.
		if (connector != lastConnector || partName != lastPartName)
		{
			extraRotation = 0;
			lastPartName = partName;
			lastConnector = connector;
			state = State.Wait;
			wait = 1;

			Part part = Global.GetPartPrefabByName(partName);
            
			if (part != null)
			{
				Vector3 up = connector.transform.up;
				Vector3 position = connector.transform.position + up * part.connectData.distance;

				BoxCollider boxc = part.boundingBox.GetComponent<BoxCollider>();
				if (boxc != null)
				{
					// Only one collider kind is kept on the body: a box removes any mesh collider
					// here, and a mesh removes any box below.
					if (meshCollider != null)
					{
						Destroy(meshCollider);
						meshCollider = null;
					}

					if (boxCollider == null)
					{
						boxCollider = body.gameObject.AddComponent<BoxCollider>();
						boxCollider.isTrigger = true;
					}

					body.transform.localScale = part.boundingBox.localScale;
					body.transform.localPosition = part.boundingBox.localPosition;
					body.transform.localRotation = part.boundingBox.localRotation;		
					boxCollider.size = boxc.size;
					boxCollider.center = boxc.center;
				}

				MeshCollider meshc = part.boundingBox.GetComponent<MeshCollider>();
				if (meshc != null)
				{
					if (boxCollider != null)
					{
						Destroy(boxCollider);
						boxCollider = null;
					}

					if (meshCollider == null)
					{
						meshCollider = body.gameObject.AddComponent<MeshCollider>();
						meshCollider.isTrigger = true;
					}

					body.transform.localScale = part.boundingBox.localScale;
					body.transform.localPosition = part.boundingBox.localPosition;
					body.transform.localRotation = part.boundingBox.localRotation;

					meshCollider.mesh = meshc.mesh;
				}

				// The volume sits at the connector point pushed along its up axis by the part's
				// connect distance.
				transform.position = position;
				part.connectData.Orient(transform, connector.transform.up);
            }
		}
	}
}
