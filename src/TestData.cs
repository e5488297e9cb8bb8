/*
 * Serializable level entry that has only the shared scene name, name and description.
 */
using UnityEngine;

[System.Serializable]
public class TestData : LevelData {
	public TestData() {}
}
