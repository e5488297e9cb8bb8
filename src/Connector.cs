/*
 * Joins parts by pairing small connector spheres and tracks one shared selection for highlighting.
 * Connect picks a partner, either the Part's connectTo or another connector found by an overlap
 * search on the "Connector" layer. MakeConnectionWith then reparents, moves or adds a joint,
 * depending on the owning Part's connectionType, and records the partner in connectedTo. The code
 * expects the connector to sit two levels below its Part object; for Parent-type parts, the Part's
 * parent holds the rigidbody that joints attach to.
 */
using UnityEngine;

public class Connector : MonoBehaviour {
	/// <summary>
	/// Shared by all instances, so at most one connector is highlighted at a time.
	/// </summary>
	public static Connector selectedConnector;
	/// <summary>
	/// Captured in Awake, before any selection, so ToggleSelect(false) can restore it.
	/// </summary>
	private Color originalColor;
	public int id = -1;

	private Renderer myRenderer;
	/// <summary>
	/// Local size: overlap queries multiply it by localScale.x, while the gizmos draw it unscaled.
	/// </summary>
	private const float radius = 0.0625f;

	public BoxCollider selectionBoxCollider;

	private Camera camera;

	void Awake() {
		myRenderer = GetComponentInChildren<Renderer>();
		originalColor = myRenderer.material.color;
	}

	private void Start() {
		// If the root has no Robot or Global.cameraControls is null, camera stays null and Update
		// does nothing.
		Robot r = transform.root.GetComponent<Robot>();
		if (r != null && Global.cameraControls != null) {
			camera = Global.cameraControls[r.index].camera;
		}
	}

	// Update is called once per frame
	private void Update () {
		if (camera != null) {
			float FLATBOXMAX = 1;
			// Ranges from 0 to 1: 0 when the connector's up is perpendicular to the camera's
			// right, 1 when parallel.
			float cameraFlatness = Mathf.Abs(Vector3.Dot(transform.up, camera.transform.right));
			if (selectionBoxCollider != null) {
				Vector3 size = selectionBoxCollider.size;
				// For example, flatness 0 gives a height of 0.25 and flatness 1 gives 1.25.
				size.y = 0.25f + cameraFlatness * FLATBOXMAX;
				selectionBoxCollider.size = size;

				Vector3 center = selectionBoxCollider.center;
				// Centering at half the height keeps the box's base at the connector origin, so it
				// grows only upward along local y.
				center.y = size.y * 0.5f;
				selectionBoxCollider.center = center;
			}
		}
		
	}

	/// <summary>
	/// Written only by Refresh and MakeConnectionWith.
	/// </summary>
	public Connector connectedTo { get; private set; }

	const float upAmount = 0.05f;

	/// <summary>
	/// Expects a BoxCollider on itself or a child, because the result is dereferenced without a
	/// check.
	/// </summary>
	public void Nerf() {
		Destroy(rigidbody);
		Destroy(GetComponent<MeshFilter>());
		Destroy(GetComponent<SphereCollider>());
		Destroy(GetComponentInChildren<BoxCollider>().gameObject);
	}

	public static void SelectConnector(Connector connector) {
		// Deselects the previous connector first; passing null just clears the selection.
		if (selectedConnector != null) selectedConnector.ToggleSelect(false);
		selectedConnector = connector;
		if (connector != null) connector.ToggleSelect(true);
	}
	
	public void Refresh() {
		// Recomputed from geometry alone, so it can drop back to null.
		connectedTo = GetOverlappingConnector ();
	}

	public Connector GetOverlappingConnector() {
		int mask = 1 << LayerMask.NameToLayer("Connector");
		Collider[] cols = Physics.OverlapSphere(transform.position, radius * transform.localScale.x, mask);
		foreach (Collider col in cols) {
			// Returns the first other Connector in the order OverlapSphere reports, skipping this
			// connector's own collider.
			if (col != collider) {
				Connector other = col.GetComponent<Connector>();
				if (other != null) {
					return other;
				}
			}
		}

		return null;
	}
	
	private void ToggleSelect(bool on) {
		if (on) {
			myRenderer.material.color = Color.white;
		} else {
			myRenderer.material.color = originalColor;
		}
	}

	public Part GetPart() {
		// Unlike GetRoot, this does not check for null parents.
		return transform.parent.parent.GetComponent<Part>();
	}
	
	public GameObject GetRoot() {
		if (transform.parent != null && transform.parent.parent != null) {
			return transform.parent.parent.gameObject;
		}
		return null;
	}

	public bool IsConnected() {
		return connectedTo != null;
	}

	public void Connect() {
		if (!IsConnected()) {
			Part thisConnectorPart = GetPart();
			// A preset connectTo skips the overlap search and the CanConnectWith checks.
			if (thisConnectorPart.connectTo != null) {
				MakeConnectionWith(thisConnectorPart.connectTo);
			} else {
				int mask = 1 << LayerMask.NameToLayer("Connector");
				Collider[] cols = Physics.OverlapSphere(transform.position, radius * transform.localScale.x, mask);
				// This connector's own collider can appear here too, but CanConnectWith rejects it
				// because both share a root.
				foreach (Collider col in cols) {
					Connector other = col.GetComponent<Connector>();
					if (other != null) {
						if (CanConnectWith(other)) {
							Debug.Log("Make Connection to " + thisConnectorPart.name);
							MakeConnectionWith(other);
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Rejects a partner when either connector has no grandparent, when both share a root, or when
	/// this part already has a joint.
	/// </summary>
	private bool CanConnectWith(Connector otherConnector) {
		// can't connect to myself
		if (GetRoot() == null || otherConnector.GetRoot() == null) return false;
		if (GetRoot() == otherConnector.GetRoot()) return false;
		// can't connect if I have connections
		if (GetPart().HasAnyJoint()) return false;

		return true;
	}

	private void BecomePartOfBody() {
		GetPart().body.parent = transform.parent.parent.parent;
		Destroy (GetRoot().rigidbody);
	}

	public Vector3 GetAlignPoint() {
		// The point sits 0.05 units along the connector's up from its origin.
		return transform.position + transform.up * upAmount;
	}
	
	public void AlignFlushWith(Connector otherConnector) {
		// Moves the whole root so the two connector origins coincide; rotation is left unchanged.
		Vector3 diff = otherConnector.transform.position - transform.position;
		GetRoot ().transform.position += diff;
	}

	public void AlignPointWith(Connector otherConnector) {
		Vector3 diff = otherConnector.GetAlignPoint() - GetAlignPoint();
		GetRoot ().transform.position += diff;
	}
	
	// two are made connected.
	public void MakeConnectionWith(Connector otherConnector) {
		// Only this part's type picks the branch; the partner's type matters only inside some
		// branches.
		switch (GetPart().connectionType) {
		case ConnectionType.Parent:
			// When both parts are Parent type, this part goes under the hierarchy root rather than
			// under the other part.
			if (otherConnector.GetPart().connectionType == ConnectionType.Parent) {
				GetPart().transform.parent = transform.root;
			} else {
				GetPart().transform.parent = otherConnector.GetPart().transform;
			}
			break;
		case ConnectionType.ParentBody:
			Part myPart = GetPart();
			Part otherPart = otherConnector.GetPart();

			GetPart().MoveBodyTo(otherPart.body.transform.parent);

			// Put mass weight on base part if this part is heavy
			Transform basePart = myPart.GetNextBaseTransform();
			if (basePart != null) {
				Debug.LogWarning("has basePart...");
				// A value of zero leaves the base mass unchanged.
				if (myPart.addMassToBase != 0) {
					basePart.rigidbody.mass += myPart.addMassToBase;
					Debug.LogWarning("added mass to base: "+basePart.gameObject.name+" mass is now: "+basePart.rigidbody.mass);
				}
			} else {
				Debug.LogWarning("does not have basePart");
			}
			break;
		case ConnectionType.ParentToNextBase:
			Part thisPart = GetPart();
			Part nextBasePart = thisPart.GetNextBasePart();
			// With no next base part nothing is moved, but connectedTo is still set below.
			if (nextBasePart) {
				Transform nextBase = nextBasePart.transform;
				thisPart.transform.parent = nextBase;
				// Put mass weight on base part if this part is heavy
				Transform baseTransform = thisPart.GetNextBaseTransform();
				if (baseTransform != null) {
					Debug.LogWarning("has basePart...");
					if (thisPart.addMassToBase != 0) {
						baseTransform.rigidbody.mass += thisPart.addMassToBase;
						Debug.LogWarning("added mass to base: "+baseTransform.gameObject.name+" mass is now: "+baseTransform.rigidbody.mass);
					}
				} else {
					Debug.LogWarning("does not have basePart");
				}
				thisPart.MoveBodyTo(nextBasePart.body.transform.parent);
				// Notifies scripts on this part, and does not fail when none handles the message.
				thisPart.SendMessage("OnParentToNextBasePart", nextBasePart, SendMessageOptions.DontRequireReceiver);
			}
			break;
		case ConnectionType.Body:
			// Both bodies go under this part's parent, and both root rigidbodies are removed so
			// they move as one body.
			AlignFlushWith(otherConnector);
			GetPart().body.parent = transform.parent.parent.parent;
			otherConnector.GetPart().body.parent = transform.parent.parent.parent;
			Destroy(GetRoot().rigidbody);
			Destroy(otherConnector.GetRoot().rigidbody);
			break;
		case ConnectionType.FixedJoint:
			AlignFlushWith(otherConnector);
			FixedJoint fixedJoint = GetRoot().AddComponent<FixedJoint>();
			if (otherConnector.GetPart().connectionType == ConnectionType.Parent) {
				// A Parent-type partner has no rigidbody of its own, so the joint uses the
				// rigidbody on its part's parent.
				fixedJoint.connectedBody = otherConnector.transform.parent.parent.parent.rigidbody;
			} else {
				Transform t = otherConnector.GetPart().body.transform;
				while(t != null && t.rigidbody == null) t = t.parent;
				if (t != null) {
					fixedJoint.connectedBody = t.rigidbody;
				}
			}
			break;
		case ConnectionType.HingeJointX:
			CreateHingeJointWithAxis(Vector3.right, otherConnector);
			break;
		case ConnectionType.HingeJointZ:
			CreateHingeJointWithAxis(Vector3.forward, otherConnector);
			break;
		case ConnectionType.HingeJointY:
			CreateHingeJointWithAxis(Vector3.up, otherConnector);
			break;
		case ConnectionType.HingeJointXOther:
			AlignPointWith(otherConnector);
			// Reversed roles: the joint goes on the partner's root and connects back to this side.
			HingeJoint hingeJoint = otherConnector.GetRoot().AddComponent<HingeJoint>();
			hingeJoint.axis = Vector3.right;
			if (GetPart().connectionType == ConnectionType.Parent) {
				hingeJoint.connectedBody = transform.parent.parent.parent.rigidbody;
			} else {
				hingeJoint.connectedBody = GetRoot().rigidbody;
			}
			float connectAngleLimit = GetPart().connectAngleLimit;
			// Angles of 360 or more leave the hinge free; for example, 90 gives limits of -45 to
			// 45.
			if (connectAngleLimit < 360) {
				hingeJoint.useLimits = true;
				JointLimits limits = hingeJoint.limits;
				limits.min = -connectAngleLimit * 0.5f;
				limits.max = connectAngleLimit * 0.5f;
				hingeJoint.limits = limits;
				hingeJoint.useMotor = true;
			}
			break;
		case ConnectionType.WheelJoint:
			AlignPointWith(otherConnector);
			// Locks all movement and every rotation except about the local x axis, so the part can
			// only spin like a wheel.
			ConfigurableJoint wheelJoint = GetRoot().AddComponent<ConfigurableJoint>();
			wheelJoint.axis = Vector3.right;
			wheelJoint.configuredInWorldSpace = false;
			wheelJoint.xMotion = ConfigurableJointMotion.Locked;
			wheelJoint.yMotion = ConfigurableJointMotion.Locked;
			wheelJoint.zMotion = ConfigurableJointMotion.Locked;
			wheelJoint.angularXMotion = ConfigurableJointMotion.Free;
			wheelJoint.angularYMotion = ConfigurableJointMotion.Locked;
			wheelJoint.angularZMotion = ConfigurableJointMotion.Locked;
			if (otherConnector.GetPart().connectionType == ConnectionType.Parent) {
				wheelJoint.connectedBody = otherConnector.transform.parent.parent.parent.rigidbody;
			} else {
				wheelJoint.connectedBody = otherConnector.GetRoot().rigidbody;
			}
			break;
		case ConnectionType.LeaveIt:
			break;
		}
		// Set for every type, including LeaveIt and branches that made no change.
		connectedTo = otherConnector;
	}

	private void CreateHingeJointWithAxis(Vector3 axis, Connector otherConnector) {
		HingeJoint hingeJoint = GetRoot().AddComponent<HingeJoint>();
		hingeJoint.axis = axis;
		Debug.Log("Root: " + GetRoot().name);
		Debug.Log("Creating Joint: " + otherConnector.transform.parent.parent.name + " connected to " + transform.parent.parent.name);
		
		// The connected rigidbody depends on the partner's type: for ParentBody it is the parent
		// of the partner's body, for Parent it is the partner part's parent, and otherwise it is
		// the partner's root.
		if(otherConnector.GetPart().connectionType == ConnectionType.ParentBody) {
			hingeJoint.connectedBody = otherConnector.GetPart().body.transform.parent.rigidbody;
		} else if (otherConnector.GetPart().connectionType == ConnectionType.Parent) {
			hingeJoint.connectedBody = otherConnector.transform.parent.parent.parent.rigidbody;
		} else {
			hingeJoint.connectedBody = otherConnector.GetRoot().rigidbody;
		}
		float connectAngleLimit = GetPart().connectAngleLimit;
		if (connectAngleLimit < 360) {
			hingeJoint.useLimits = true;
			JointLimits limits = hingeJoint.limits;
			limits.min = -connectAngleLimit * 0.5f;
			limits.max = connectAngleLimit * 0.5f;
			hingeJoint.limits = limits;
			hingeJoint.useMotor = true;
		}
	}

	void OnDrawGizmos() {
		Gizmos.color = Color.red * 0.5f + Color.yellow * 0.5f;
		Gizmos.DrawWireSphere(transform.position + transform.up * upAmount, radius);
		if (connectedTo != null) {
			Gizmos.color = Color.red * 0.5f + Color.yellow * 0.5f;
			// Each side draws only half the line, so two connected connectors meet at the
			// midpoint.
			Vector3 diff = (connectedTo.transform.position - transform.position) * 0.5f;
			Vector3 mid = diff + transform.position;
			Gizmos.DrawSphere(mid, radius);
			Gizmos.DrawLine(transform.position, mid);
		}

	}
}
