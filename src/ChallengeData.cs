/*
 * Serializable settings for a challenge level, plus the player's best completion time, which
 * NewTime updates and Clear resets.
 */
using UnityEngine;

[System.Serializable]
public class ChallengeData : LevelData {
	public CameraView cameraView;
	public CameraFacingType cameraFacingType;
	public float timeLimit, silverTime, goldTime, overrideZoom;
	[HideInInspector]
	public bool hasBestTime;
	[HideInInspector]
	public float bestTime;
	public Vector3 builderBounds, builderBoundsCenter;
	public PartQuantity[] partQuantities;
	
	public ChallengeData() {
		
	}
	
	/// <summary>
	/// Stores the time only when no best exists yet or the new time is strictly lower. For example,
	/// with a best of 12.5, a time of 12.5 returns false and the best stays 12.5.
	/// </summary>
	public bool NewTime(float time) {
		if (!hasBestTime || time < bestTime)
		{
			hasBestTime = true;
			bestTime = time;
			return true;
		}
		return false;
	}
	
	public void Clear()
	{
		hasBestTime = false;
		bestTime = 0f;
	}
}
