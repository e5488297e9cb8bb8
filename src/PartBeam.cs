/*
 * While the part is not frozen, drives its hinge motor at 200 times the robot's horizontal move
 * input with force 100. For example, move.x 0.5 gives 100 degrees per second.
 */
using UnityEngine;

public class PartBeam : MonoBehaviour {

	Part part;

	void Awake() {
		part = GetComponent<Part>();
	}
	
	void FixedUpdate () {
		if(!part.isFrozen) {
			hingeJoint.useMotor = true;
			JointMotor motor = hingeJoint.motor;
			motor.force = 100f;
			motor.targetVelocity = 200f * part.robot.controller.data.move.x;
			motor.freeSpin = true;
			hingeJoint.motor = motor;
		}
	}
}
