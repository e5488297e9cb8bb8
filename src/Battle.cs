/*
 * Starts a battle from arrays set in the inspector. Start waits one frame, then starts every
 * builder; Other plays each robot, turns each controller on, sets each camera to the forty-five
 * view and selects the battle menu on the first GUI manager.
 */
using UnityEngine;
using System.Collections;

public class Battle : MonoBehaviour
{
	public Robot[] robots;
	public RobotController[] robotControllers;
	public CameraControl[] cameraControls;
	public Builder[] builders;
	
	// Use this for initialization
	IEnumerator Start ()
	{
		yield return 0;
		foreach (Builder builder in builders)
		{
			builder.StartBuild ();
		}
	}
	void Other ()
	{
		foreach (Robot robot in robots)
		{
			robot.Play ();
		}
		foreach (RobotController robotController in robotControllers)
		{
			robotController.isOn = true;
		}
		foreach (CameraControl cameraControl in cameraControls)
		{
			cameraControl.SetCameraView (CameraView.FourtyFive);
		}
		
		Global.guiManagers[0].SetMenuGroup (MenuGroupName.BattleGame);
	}
}
