/*
 * Relays trigger enter, stay and exit events, with the collider, to target's handlers of the same
 * names.
 */
using UnityEngine;

public class TriggerPass : MonoBehaviour 
{
	public GameObject target;

	private void OnTriggerEnter(Collider other)
	{
		target.SendMessage("OnTriggerEnter", other);
	}
	private void OnTriggerStay(Collider other)
	{
		target.SendMessage("OnTriggerStay", other);
	}
	private void OnTriggerExit(Collider other)
	{
		target.SendMessage("OnTriggerExit", other);
	}
}
