/*
 * Damages Robots of other roots staying in this trigger by amount times frame time, making amount
 * a per-second rate.
 */
using UnityEngine;

public class TriggerDamage : MonoBehaviour 
{
	public Damage damage;

	private void OnTriggerStay(Collider other) 
	{
		if(other.transform.root != transform.root)
		{
			Robot robot = other.transform.root.GetComponent<Robot>();
			if(robot != null)
			{
				Damage hit = new Damage(damage.amount * Time.deltaTime);
				robot.TakeDamage(hit);
			}
		}
    }
}
