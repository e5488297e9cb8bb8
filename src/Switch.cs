/*
 * One-shot switch: the first qualifying object entering its trigger turns it on, plays a sound,
 * sends OnSwitch to target, swaps the base material and sinks the model; nothing shown turns it
 * off again.
 */
using UnityEngine;

public class Switch : MonoBehaviour 
{
	public GameObject target;

	public bool isOn;
	public GameObject model;
	public Renderer rendererBase;

	public Material materialOff;
	public Material materialOn;
	private void OnTriggerEnter(Collider collider)
	{
		if(isOn == false)
		{
	        // && binds tighter than ||, so this passes for any non-kinematic rigidbody, or for
	        // anything whose root carries a Robot or Shot.
	        if(collider.rigidbody != null && collider.rigidbody.isKinematic == false || 
			(collider.transform.root.GetComponent<Robot>() || collider.transform.root.GetComponent<Shot>()))
	        {
				isOn = true;
				Global.sfx.Play("switch", transform.position, 0.5f, 0.9f + Random.value * 0.1f);
				if(target != null)
				{
	            	target.SendMessage("OnSwitch");
				}
	
				rendererBase.material = materialOn;
				iTween.MoveTo(model, iTween.Hash("position", new Vector3(0, -0.2f, 0), "time", 0.25f, "islocal", true, "easetype", "easeOutBounce"));
	        }
		}
	}
	private void OnDrawGizmos()
	{
		if(target != null)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawLine(transform.position, target.transform.position);
		}
	}
}
