/*
 * Each time a trigger enters, emits 30 particles of a random colour at the target's position, then
 * a frame later moves the target to a random point inside the min/max X and Y box at z zero.
 */
using UnityEngine;
using System.Collections;

public class Target : MonoBehaviour
{
	public ParticleSystem hitEffect;
	public float minX = -5f;
	public float maxX = 8f;
	public float minY = -4f;
	public float maxY = 4f;
	
	IEnumerator OnTriggerEnter ()
	{
		hitEffect.transform.position = transform.position;
		hitEffect.startColor = new Color(Random.Range (0f, 1f), Random.Range (0f, 1f), Random.Range (0f, 1f));
		hitEffect.Emit (30);
		
		yield return null;
		
		Vector3 pos = new Vector3 (Random.Range (minX, maxX), Random.Range (minY, maxY), 0);
		transform.position = pos;
	}
}
