/*
 * A projectile pushed once by Fire that damages the first Robot it hits other than fromRobot, then
 * shrinks and is destroyed; it also dies after lifeTime.
 */
using UnityEngine;

public class Shot : MonoBehaviour
{
	public Robot fromRobot;
	public float damageAmount = 1;
	public float force = 100;
	public float lifeTime = 3;
	public float dieTime = 1;

	/// <summary>
	/// Set on the first Die so later collisions deal no further damage.
	/// </summary>
	public bool done;

	void Awake()
	{
		Invoke("Die", lifeTime);
	}

	void Die()
	{
		done = true;

		iTween.ScaleTo(
			gameObject,
			iTween.Hash(
				"scale", Vector3.zero,
				"time", dieTime,
				"easetype", "linear"
			)
		);

		Destroy(gameObject, dieTime + 0.1f);
	}

	public void Fire(Vector3 direction)
	{
		rigidbody.AddForce(direction * force, ForceMode.Acceleration);
	}

	void OnCollisionEnter(Collision collision)
	{
		if (!done)
		{
			Robot hit = collision.collider.transform.root.GetComponent <Robot>();

			if (hit != null && hit != fromRobot)
			{
				Die();

				hit.TakeDamage(new Damage(damageAmount));
			}
		}
	}
}
