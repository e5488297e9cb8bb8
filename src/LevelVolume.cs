/*
 * On Awake, spawns a copy of the prefab at this object's position. In the editor, it draws a red
 * marker sphere and a green box sized by the local scale.
 */
using UnityEngine;

public class LevelVolume : MonoBehaviour
{
	public Transform prefab;
	private BoxCollider boxCollider;
	
	private void Awake()
	{
		boxCollider = GetComponent<BoxCollider>();
		
		Instantiate( prefab, transform.position, Quaternion.identity );
	}
	
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere( transform.position, 0.25f );
		
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube( transform.position, transform.localScale );
	}
}
