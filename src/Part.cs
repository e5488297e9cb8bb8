/*
 * Defines a robot building block: part identity, input group, connectors, colour and the links
 * that join it to other parts. At Awake each connector placeholder child is swapped for a real
 * connector. A part records the connector it attaches to in connectTo, and these links form a
 * chain that leads toward the root part. The chain walkers (GetStepsToPart, GetNextBasePart) and
 * the subtree helpers (ConnectRecursive, ParentConnectedParts, ExplodeAtConnector) all follow that
 * chain. Freeze and Thaw switch physics and refresh the robot reference, which the input-driven
 * part scripts read each frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// MAIN SCRIPT FOR parts.
/// </summary>
public class Part : MonoBehaviour {

	/// <summary>
	/// The trailing comments give each member's integer value. Inserting a member anywhere before
	/// Max shifts the value of every later member.
	/// </summary>
	public enum Name {
		None,
		Girder4x1, // 1
		Wheel1, // 2
		Light, // 3
		BoosterA, // 4
		Hover, // 5
		Thruster, // 6
		Core, // 7
		Girder3x1,// 8
		Girder2x1,// 9
		Wheel2,// 10
		Wheel3,// 11
		Wheel4,// 12
		Wheel5,// 13
		Wheel6,// 14
		Booster2, // 15
		Gun1, // 16
		Gun2, // 17
		Arm1, // 18
		Girder1x1, // 19
		TrollyWheel, //20
		Wedge1, // 21
		Beam4, // 22
		Wedge2, //23
		Wedge3, // 24
		Wedge4, // 25
		Motor1A, // 26
		Hinge1, // 27
		Weight1, // 28
		Piston1, // 29
		Sparker1, // 30
		Panel1, // 31
		BoosterB,
		BoosterC,
		BoosterD,
		Motor1B,
		Motor1C,
		Motor1D,
		Max
	}

	public enum Type {
		None,
		Girder,
		Wheel,
		Hover,
		Thruster,
		Light,
		Gun,
		Booster,
		Core,
		Arm,
		Wedge,
		Beam,
		Motor,
		Hinge,
		Weight,
		Piston,
		Sparker,
		Panel
	}

	/// <summary>
	/// None is 0 and A to D are 1 to 4. Part scripts index input arrays with (int)inputGroup - 1,
	/// so A reads slot 0, and a part that reads input needs a group other than None.
	/// </summary>
	public enum InputGroup {
		None,
		A,
		B,
		C,
		D
	};

	public Name name;
	public InputGroup inputGroup;
	public Type type;

	public float connectAngleLimit = 360f;
	public Transform body;
	public Transform connectorsParent;
	public ConnectionType connectionType;
	public int id;
	public Vector3 centerOffset;
	public ConnectData connectData;
	Vector3 originPosition;
	Quaternion originRotation;
	public bool stayKinematic;
	public Transform boundingBox;
	public HingeJoint extraHingeJoint;
	public bool isFrozen;
	public bool isBase;
	public Vector3 originalUp;
	public Vector3 originalRight;
	public int colorIndex;
	public Connector connectTo;
	public Connector connectFrom;
	public Part partConnectTo;
	public bool isConnected;
	public Robot robot;
	public bool canEdit = true;
	public bool canSetColor = true;
	public Texture[] colorTextures;
	public float addMassToBase;

	[HideInInspector]
	public int connectToPartID = -1;
	[HideInInspector]
	public int connectorID = -1;

	List<Connector> connectors;

	/// <summary>
	/// Initialize this part.
	/// </summary>
	void Awake() {
		// Offset our bounding box so that collider touching is not counted.
		BoxCollider boundsCollider = boundingBox.GetComponent<BoxCollider> ();
		if(boundsCollider != null) {
			// A box of size (1,1,1) becomes (0.999,0.999,0.999).
			boundsCollider.size -= Vector3.one * 0.001f;
		}
		// Running this in Awake means the connectors exist before any Start runs.
		CreateConnectors();
	}

	void Start() {
		// These axes are captured once, before later rotation, so GetOriginalAxis reports the
		// spawn-time frame.
		originalUp = transform.up;
		originalRight = transform.right;
	}

	/// <summary>
	/// Gets the original axis using connector orientation.
	/// </summary>
	public Vector3 GetOriginalAxis() {
		Vector3 axis = originalUp;
		// Up, and any orientation other than Right or Down, falls through to originalUp.
		switch(connectData.orientation) {
			case Orientation.Right:
				axis = originalRight;
				break;
			case Orientation.Down:
				axis = - originalUp;
				break;
		}
		return axis;
	}

	/// <summary>
	/// Returns true if this part has connectors.
	/// </summary>
	public bool HasConnectors() {
		// The list is created in Awake and becomes null only after DestroyConnectors.
		return connectors != null;
	}

	public void ToggleHover(bool on) {

	}

	/// <summary>
	/// Each ConnectorPlaceholder child is replaced by a connector at the same position and
	/// rotation, keeps the placeholder's id, and is parented under connectorsParent. The
	/// placeholder object is then destroyed.
	/// </summary>
	void CreateConnectors() {
		connectors = new List<Connector>();
		ConnectorPlaceholder[] placeholders = GetComponentsInChildren<ConnectorPlaceholder>();
		foreach(ConnectorPlaceholder ph in placeholders) {
			Connector connector = Instantiate(Global.prefabs.connector, ph.transform.position, ph.transform.rotation) as Connector;
			connector.transform.parent = connectorsParent;
			connector.id = ph.id;
			Destroy(ph.gameObject);
			connectors.Add(connector);
		}
	}

	void DestroyConnectors() {
		foreach(Connector connector in connectors) {
			Destroy(connector.gameObject);
		}
		connectors.Clear();
		connectors = null;
	}

	/// <summary>
	/// The connector this part is trying to connect to. Use this for prediction lines before the connection is verified.
	/// </summary>
	public void SetConnectTo(Connector connector) {
		connectTo = connector;
		// The target part's connectFrom is set to this part's connector 0. ConnectRecursive also
		// treats connector 0 as a part's own attachment connector.
		connector.GetPart().connectFrom = GetConnectorByID(0);
	}

	public void Die(float delay = 0) {
		// Send out PartDied to root.
		transform.root.SendMessage("PartDied", this);
		transform.parent = null;
		Invoke("DoDie", delay);
	}

	void DoDie() {
		
		// The pitch is randomised between 0.9 and 1.1.
		Global.sfx.Play("buildRemovePart", transform.position, 0.25f, 0.9f + UnityEngine.Random.value * 0.2f);
		// Destruction after 0.12 s lets the 0.1 s shrink tween finish first.
		Destroy(gameObject, 0.12f);
		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.1f, "easetype", "linear"));
	}

	public bool HasAnyJoint() {
		return GetComponent<HingeJoint>() != null
		|| GetComponent<FixedJoint>() != null
		|| GetComponent<ConfigurableJoint>() != null;
	}

	/// <summary>
	/// Unlike SetColor, this ignores canSetColor. Reading r.material gives each renderer its own
	/// material instance.
	/// </summary>
	public void SetColorTint(Color color) {
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach(Renderer r in renderers) {
			r.material.color = color;
		}
	}

	public void SetColorTexture(int colorIndex) {
		// The index is stored even when the texture is not applied because canSetColor is false or
		// the index is out of range.
		this.colorIndex = colorIndex;
		if(canSetColor && colorIndex >= 0 && colorIndex < colorTextures.Length) {
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			foreach(Renderer r in renderers) {
				r.material.mainTexture = colorTextures[colorIndex];
			}
		}
	}

	public void SetColor(int colorIndex, Color color) {
		this.colorIndex = colorIndex;
		if(canSetColor) {
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			foreach(Renderer r in renderers) {
				r.material.color = color;
			}
		}
	}

	public void BuildEffect() {
		// The part grows from 0.1 of its scale back to its current scale over 0.5 s.
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.one * 0.1f, "time", 0.5f, "easetype", "easeOutBounce"));
	}

	/// <summary>
	/// Detaches the body onto another transform.
	/// </summary>
	public void MoveBodyTo(Transform transform) {
		// Move body.
		body.parent = transform;
		
		// Destroy the rigidbody on this.
		Destroy(rigidbody);
	}

	/// <summary>
	/// Connects another part of robot using connectTo.
	/// </summary>
	public void ConnectRecursive() {
		// Depth-first pass. For each of this part's connectors, the first unconnected part whose
		// connectTo is that connector joins through its connector 0, is marked connected, and then
		// connects its own dependants. The isConnected flag stops a part being joined twice, and
		// the break limits each connector to one dependant. robot must already be set, as Freeze
		// and Thaw do.
		Part[] partsList = robot.GetComponentsInChildren<Part>();
		Connector[] myConnectors = GetComponentsInChildren<Connector>();
		foreach(Connector connector in myConnectors) {
			foreach(Part part in partsList) {
				if(!part.isConnected) {
					if(part.connectTo == connector) {
						part.GetConnectorByID(0).MakeConnectionWith(part.connectTo);
						part.isConnected = true;
						part.ConnectRecursive();
						break;
					}
				}
			}
		}
	}

	public void Freeze() {
		isFrozen = true;
		if(rigidbody) {
			rigidbody.isKinematic = true;
		}
		// The robot is re-read from the hierarchy root so that input scripts follow the part's
		// current owner.
		robot = transform.root.GetComponent<Robot>();
	}

	public void Thaw() {
		isFrozen = false;
		// Parts flagged stayKinematic stay kinematic after thawing.
		if(!stayKinematic) {
			rigidbody.isKinematic = false;
		}
		robot = transform.root.GetComponent<Robot>();
	}

	public void SaveOrigin() {
		// These are world-space values, which LoadOrigin restores as they are.
		originPosition = transform.position;
		originRotation = transform.rotation;
	}

	public void LoadOrigin() {
		transform.position = originPosition;
		transform.rotation = originRotation;
	}

	public bool IsConnectedToPart(Part rootPart) {
		return GetStepsToPart(rootPart) != -1;
	}

	/// <summary>
	/// Depth rank from the root part.
	/// </summary>
	public int GetStepsToPart(Part rootPart) {
		int rank = 0;
		// This walks up the connectTo chain. A part attached directly to rootPart returns 0 and
		// one attached through a single intermediate part returns 1. If rootPart is never reached,
		// including when it is this part, the result is -1.
		for(Connector connector = connectTo; connector != null; connector = connector.GetPart().connectTo) {
			if(connector.GetPart() == rootPart) {
				return rank;
			}
			rank++;
		}
		return -1;
	}

	public Transform GetNextBaseTransform() {
		Connector connector = connectTo;
		while(connector != null) {
			Part part = connector.GetPart();
			// A Core base resolves to the hierarchy root rather than to the core's own transform.
			// The result is null when no base part lies up the chain.
			if(part.isBase) {
				if(part.type == Type.Core) {
					return transform.root;
				} else {
					return part.transform;
				}
			}
			connector = part.connectTo;
		}
		return null;
	}

	public Part GetNextBasePart() {
		Connector connector = connectTo;
		while(connector != null) {
			Part part = connector.GetPart();
			if(part.isBase) {
				return part;
			}
			connector = part.connectTo;
		}
		return null;
	}

	public void RefreshConnectors() {
		// Connectors are gathered from the hierarchy, so after ParentConnectedParts this also
		// refreshes the connectors of child parts.
		Connector[] connectors = GetComponentsInChildren<Connector>();
		foreach(Connector connector in connectors) {
			connector.Refresh();
		}
	}

	public List<Part> GetConnectedParts() {
		List<Part> connectedParts = new List<Part>();
		// Siblings under the same parent are collected when their chain reaches this part, so
		// indirect dependants are included as well as direct ones.
		Part[] allParts = transform.parent.GetComponentsInChildren<Part>();
		foreach(Part part in allParts) {
			if(part != this && part.IsConnectedToPart(this) ) {
				connectedParts.Add(part);
			}
		}
		return connectedParts;
	}

	public void ParentConnectedParts() {
		Part[] allParts = transform.parent.GetComponentsInChildren<Part>();
		foreach(Part part in allParts) {
			if(part != this && part.IsConnectedToPart(this)) {
				part.transform.parent = this.transform;
			}
		}
	}

	public void UnParentChildParts() {
		// GetComponentsInChildren includes this part, whose parent assignment is then a no-op.
		// Every nested part moves up to this part's parent.
		Part[] allParts = GetComponentsInChildren<Part>();
		foreach(Part part in allParts) {
			part.transform.parent = this.transform.parent;
		}
	}

	public bool IsAnyPartConnectedTo(Part rootPart) {
		// This part itself is also checked.
		Part[] allParts = GetComponentsInChildren<Part>();
		foreach(Part part in allParts) {
			if(part.IsConnectedToPart(rootPart)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Removes all connectors. For root part disassembly particles.
	/// </summary>
	public void DisableConnectors() {
		foreach(Connector connector in connectors) {
			// The connectors are only deactivated. They stay in the list, so HasConnectors still
			// returns true.
			connector.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Reclaims the body from a detached part.
	/// </summary>
	public void ReclaimBody() {
		if(body != null) {
			body.transform.parent = this.transform;
		}		
	}

	public void ExplodeAtConnector(Connector connector, float force) {
		// A part without a rigidbody gets one and is detached, so it can fly free of its parent.
		gameObject.AddComponent<DeadPart>();
		if(!rigidbody) {
			gameObject.AddComponent<Rigidbody>();
			transform.parent = null;
		}
		if(rigidbody.isKinematic) {
			rigidbody.isKinematic = false;
			rigidbody.useGravity = true;
			if(collider != null) {
				collider.isTrigger = false;
			}
		}
		// Destroy connection joints
		DestroyAllJoints();
		Vector3 alignPoint = connector.GetAlignPoint();
		Vector3 pointToCenter = transform.position - alignPoint;
		// The push points from the connector's align point to the part's position. Acceleration
		// mode makes the result independent of mass.
		rigidbody.AddForceAtPosition (pointToCenter.normalized * force, alignPoint, ForceMode.Acceleration);
		
		if(connector != null) {
			Transform partExplode = Instantiate(Global.prefabs.partExplode, connector.transform.position, connector.transform.rotation) as Transform;
			partExplode.parent = connector.transform;
		}
	}

	/// <summary>
	/// Gets the world center point of this part. Useful for robot Center of mass.
	/// </summary>
	public Vector3 GetWorldCenterPoint() {
		// centerOffset is local. With offset (0,0.5,0), on an unrotated, unscaled part at (2,0,0),
		// the result is (2,0.5,0).
		return transform.TransformPoint(centerOffset);
	}

	void DestroyAllJoints() {
		// All three joint types are searched in child objects too, whereas HasAnyJoint checks only
		// this object.
		HingeJoint[] hingeJoints = GetComponentsInChildren<HingeJoint>();
		foreach(HingeJoint joint in hingeJoints) {
			Destroy(joint);
		}
		FixedJoint[] fixedJoints = GetComponentsInChildren<FixedJoint>();
		foreach(FixedJoint joint in fixedJoints) {
			Destroy(joint);
		}
		ConfigurableJoint[] configJoints = GetComponentsInChildren<ConfigurableJoint>();
		foreach(ConfigurableJoint joint in configJoints) {
			Destroy(joint);
		}
	}

	public Connector GetConnectorByID(int id) {
		// The search covers the hierarchy rather than the cached list. It returns the first
		// connector with a matching id, or null when none matches.
		Connector[] connectors = GetComponentsInChildren<Connector>();
		foreach(Connector connector in connectors) {
			if(connector.id == id) {
				return connector;
			}
		}
		return null;
	}

	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(transform.TransformPoint(centerOffset), 0.05f);
	}
}
