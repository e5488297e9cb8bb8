/*
 * Draws an editor marker for a connector position, orange when id is 0 and grey otherwise, with a
 * yellow up line.
 */
using UnityEngine;

public class ConnectorPlaceholder : MonoBehaviour {
	public int id = -1;

	void OnDrawGizmos() {
		if (id == 0) {
			Gizmos.color = Color.red * 0.5f + Color.yellow * 0.5f;
		} else {
			Gizmos.color = Color.grey;
		}
		Gizmos.DrawSphere(transform.position, 0.0625f);
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(transform.position, transform.position + transform.up * 0.125f);
	}
}
