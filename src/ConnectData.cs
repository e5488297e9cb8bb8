/*
 * Holds a spacing distance and an orientation, and turns a transform so its chosen local axis
 * points along a given direction.
 */
using UnityEngine;

[System.Serializable]
public class ConnectData{
	public float distance;
	public Orientation orientation;
	
	public void Orient(Transform transform, Vector3 up){
		switch(orientation){
		case Orientation.Up:
			transform.up = up;
			break;
		case Orientation.Right:
			transform.right = up;
			break;
		}
	}
}
