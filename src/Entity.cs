using UnityEngine;

public class Entity : MonoBehaviour {
	
	bool wasKinematic;
	
	public Entity() {
		
	}
	
	/// <summary>
	/// Only the topmost Entity stays, so nested entities do not each freeze and restore the same
	/// bodies.
	/// </summary>
	void Awake() {
		Entity[] entities = GetComponentsInChildren<Entity>();
		foreach (Entity entity in entities)
			if (entity != this) Destroy(entity);
		
		if (rigidbody != null) {
			// Remembers the body's kinematic setting and holds it still until Play restores it.
			wasKinematic = rigidbody.isKinematic;
			rigidbody.isKinematic = true;
		}
	}
	
	/// <summary>
	/// A nested entity, destroyed by the topmost one, gives back the body its own Awake froze.
	/// </summary>
	void OnDestroy() {
		Play();
	}
	
	public void Play() {
		if (rigidbody != null) {
			rigidbody.isKinematic = wasKinematic;
			if (!rigidbody.isKinematic) {
				rigidbody.WakeUp();
			}
		}
	}
}
