/*
 * At Start, merges the meshes of every MeshFilter on this object and its children into one mesh in
 * this object's local space, hides the sources, and hands the result to this object's MeshFilter
 * and any MeshCollider.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class CombineMeshes : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
		CombineInstance[] combine = new CombineInstance[meshFilters.Length];

		for(int i = 0; i < meshFilters.Length; i++) {
			combine[i].mesh = meshFilters[i].sharedMesh;
			combine[i].transform = transform.worldToLocalMatrix * meshFilters[i].transform.localToWorldMatrix;
			meshFilters[i].gameObject.active = false;
		}
		
		transform.GetComponent<MeshFilter>().mesh = new Mesh();
		transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
		// This object's own MeshFilter was found by the loop, which deactivated it, so it is
		// switched back on here.
		transform.gameObject.active = true;
		
		MeshCollider meshCollider = GetComponent<MeshCollider>();
		if(meshCollider != null) {
			meshCollider.mesh = transform.GetComponent<MeshFilter>().mesh;
		}
	}
}
