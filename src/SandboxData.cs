/*
 * Serializable settings for a sandbox level: a camera view and the allowed part counts.
 */
using UnityEngine;

[System.Serializable]
public class SandboxData : LevelData {
	public CameraView cameraView;
	public PartQuantity[] partQuantities;
	
	public SandboxData() {
		
	}
}
