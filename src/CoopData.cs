/*
 * Serializable settings for a two-player level: a camera view, builder areas, an allowed part list
 * for each player, medal times and a best time.
 */
using UnityEngine;

[System.Serializable]
public class CoopData : LevelData {
	public CameraView cameraView;
	public BuilderBoundsData[] builderBoundsDatas;
	public PartQuantity[] partQuantities1, partQuantities2;
	public float silverTime, goldTime;
	[HideInInspector]
	public bool hasBestTime;
	[HideInInspector]
	public float bestTime;
}
