/// <summary>
/// What heading a following camera turns toward.
/// </summary>
public enum CameraFacingType
{
	Robot,
	Behind,
	RobotVelocity,
	RobotAverageVelocity
}
