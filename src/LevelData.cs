/*
 * Shared fields for every level, plus a part-and-count pair that level settings use to list their
 * allowed parts.
 */
using UnityEngine;

[System.Serializable]
public class PartQuantity {
	public Part.Name partName;
	public int quantity;
	public PartQuantity(Part.Name partName, int quantity) {
		this.partName = partName;
		this.quantity = quantity;
	}
}

[System.Serializable]
public class LevelData {
	public string sceneName, name, description;
	public LevelData() {}
}
