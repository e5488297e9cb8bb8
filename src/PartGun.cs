/*
 * Each frame that shoot input is held and the robot's attack energy can pay energy, fires one
 * shot. It restarts the barrel spin, dips the button, plays a sound, spawns a Shot at firePosition
 * (local space) heading along forward, and applies recoil to the body carrying the gun.
 */
using UnityEngine;

public class PartGun : MonoBehaviour {

	public Shot prefabShot;
	public Vector3 firePosition;
	public float recoilForce;
	public int controlGroup;
	public GameObject barrelModel;
	public GameObject buttonModel;
	public float energy = 1;
	Vector3 originalButtonModelLocalPosition;
	Part part;

	void Awake() {
		part = GetComponent<Part>();
		originalButtonModelLocalPosition = buttonModel.transform.localPosition;
	}

	void OnAddPart() {
		Global.sfx.Play("buildAddGun", transform.position, 1.0f, 1.0f);
	}

	void ButtonModelReset() {
		buttonModel.transform.localPosition = originalButtonModelLocalPosition;
	}

	void Update() {
		if(part.robot.controller.data.shoot) {
			if(part.robot.attackEnergy.Use(energy)) {
				// Stopping the running tween and zeroing the angles makes every shot replay the
				// full 90-degree turn.
				iTween.Stop(barrelModel);
				barrelModel.transform.localEulerAngles = Vector3.zero;
				iTween.RotateTo(barrelModel, iTween.Hash("rotation", Vector3.forward * 90, "time", 0.3f, "easetype", "linear", "islocal", true) );
				// Cancelling the pending reset stretches the 0.01 button dip to 0.1 s after the
				// latest shot.
				CancelInvoke("ButtonModelReset");
				buttonModel.transform.localPosition = originalButtonModelLocalPosition + Vector3.up * -0.01f;
				Invoke("ButtonModelReset", 0.1f);
				Global.sfx.Play("shoot", transform.position, 0.4f, 0.9f + Random.value * 0.2f);

				Debug.LogWarning("shoot!");
				Shot shot = Instantiate(prefabShot, transform.TransformPoint(firePosition), Quaternion.identity) as Shot;
				shot.fromRobot = transform.root.GetComponent<Robot>();
				// The shot ignores the gun's own collider so it does not hit its launcher.
				Physics.IgnoreCollision(collider, shot.collider, true);
				shot.Fire(transform.forward);
				Rigidbody rigidbodyTarget = null;
				if(!rigidbodyTarget) {
					// A gun mounted on the Core pushes the robot root's rigidbody, and any other
					// gun pushes its parent part's rigidbody.
					if(transform.parent.GetComponent<Part>().type == Part.Type.Core) {
						rigidbodyTarget = transform.root.rigidbody;
					} else {
						rigidbodyTarget = transform.parent.rigidbody;
					}
				}
				// Propel parent
				if(rigidbodyTarget != null) {
					rigidbodyTarget.AddForceAtPosition(-transform.forward * recoilForce, this.transform.position, ForceMode.Impulse);
				}
			}
		}
	}

	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawSphere(firePosition, 0.0125f);
	}
}
