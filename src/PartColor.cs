/*
 * Serializable holder for one Color, editable in the Unity inspector.
 */
using UnityEngine;

[System.Serializable]
public class PartColor
{
	public Color color;
}
