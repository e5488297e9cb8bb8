/// <summary>
/// How a part is joined to the part it hangs from when play starts (Connector.MakeConnectionWith).
/// </summary>
public enum ConnectionType
{
	Parent,
	ParentBody,
	ParentToNextBase,
	Body,
	FixedJoint,
	HingeJointX,
	HingeJointY,
	HingeJointZ,
	HingeJointXOther,
	WheelJoint,
	LeaveIt
}
