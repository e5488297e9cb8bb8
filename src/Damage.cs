/*
 * Serializable wrapper carrying one float damage amount, set by its constructor.
 */
using UnityEngine;

[System.Serializable]
public class Damage
{
	public float amount;

	public Damage(float amount)
	{
		this.amount = amount;
	}
}
