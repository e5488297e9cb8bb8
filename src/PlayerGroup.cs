/*
 * Inspector links tying one player's builder, camera control and robot controller together.
 */
using UnityEngine;

public class PlayerGroup : MonoBehaviour
{
	public Builder builder;
	public CameraControl cameraControl;
	public RobotController robotController;
}
