/*
 * Serializable box for a builder area, stored as a bounds vector and a center point.
 */
using UnityEngine;

[System.Serializable]
public class BuilderBoundsData {
	public Vector3 bounds, center;
	public BuilderBoundsData() {}
}
