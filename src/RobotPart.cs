/*
 * Serializable record of one placed part: its name, position and rotation.
 */
using UnityEngine;

[System.Serializable]
public class RobotPart
{
	public Part.Name partName;
	public Vector3 position;
	public Vector3 rotation;
}
