using UnityEngine;

/// <summary>
/// The box the robot is built in, given in the builder's space (the parent it wakes under): size
/// bounds around center. The object itself is the box's visual.
/// </summary>
public class BuilderBounds : MonoBehaviour
{
	public Vector3 bounds = new Vector3(4f, 4f, 4f);
	public Vector3 center;
	public float playTime = 0.5f;

	private Transform space;

	void Awake()
	{
		space = transform.parent;
		Apply();
	}

	public void SetBounds(Vector3 bounds, Vector3 center)
	{
		this.bounds = bounds;
		this.center = center;
		Apply();
	}

	void Apply()
	{
		if(space != null && transform.parent == space)
		{
			transform.localPosition = center;
			transform.localRotation = Quaternion.identity;
			transform.localScale = bounds;
		}
	}

	/// <summary>
	/// The nearest point inside the box.
	/// </summary>
	public Vector3 ConstrainPoint(Vector3 point)
	{
		Vector3 local = space != null ? space.InverseTransformPoint(point) : point;
		Vector3 half = bounds * 0.5f;
		local.x = Mathf.Clamp(local.x, center.x - half.x, center.x + half.x);
		local.y = Mathf.Clamp(local.y, center.y - half.y, center.y + half.y);
		local.z = Mathf.Clamp(local.z, center.z - half.z, center.z + half.z);
		return space != null ? space.TransformPoint(local) : local;
	}

	/// <summary>
	/// The box swells and fades out as play starts, then hides.
	/// </summary>
	public void Play()
	{
		iTween.ScaleTo(gameObject, iTween.Hash("scale", transform.localScale * 1.5f, "time", playTime, "easetype", "easeOutSine"));
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 0f, "time", playTime, "easetype", "linear"));
		Invoke("Hide", playTime);
	}

	void Hide()
	{
		gameObject.SetActiveRecursively(false);
	}
}
