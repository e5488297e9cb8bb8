/*
 * Animates a selection box with iTween, either onto a part's bounding box or, for null, shrinking
 * back to the builder. The renderer starts hidden at zero scale, and Flicker toggles its
 * visibility.
 */
using UnityEngine;

public class PartSelector : MonoBehaviour
{
	public Builder builder;
    
	void Awake()
	{
		renderer.enabled = false;
		transform.localScale = Vector3.zero;
	}

	void Flicker()
	{
		renderer.enabled = !renderer.enabled;
	}

	public void SelectPart(Part part)
	{
    	renderer.enabled = true;

		string easeType = "easeInOutSine";
		float time = 0.25f;

		if (part == null)
		{
			iTween.MoveTo(gameObject, iTween.Hash("position", builder.transform.position, "time", time, "easetype", easeType));
			iTween.RotateTo(gameObject, iTween.Hash("rotation", Vector3.zero, "time", time, "easetype", easeType));
			iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", time, "easetype", easeType));
		}
		else
		{
			BoxCollider bc = part.boundingBox.GetComponent<BoxCollider>();
			// The centre defaults to the bounding box's local position and is replaced by the box
			// collider's centre when one exists.
			Vector3 pos = part.transform.TransformPoint(part.boundingBox.transform.localPosition);
			if (bc != null)
			{
				pos = part.transform.TransformPoint(bc.center);
			}

			iTween.MoveTo(gameObject, iTween.Hash("position", pos, "easetype", easeType, "time", time));
			iTween.RotateTo(gameObject, iTween.Hash("rotation", part.transform.eulerAngles, "easetype", easeType, "time", time));
		
			Vector3 size = Vector3.one * 0.25f;
			if (bc)
			{
				// Size is part scale times box size plus 0.1 padding. For example, scale 2 and
				// size 1 give 2.1 per axis, and with no box each axis is 0.35.
				size = Vector3.Scale (part.transform.localScale, bc.size);
			}
			size += Vector3.one * 0.1f;
			iTween.ScaleTo(gameObject, iTween.Hash("scale", size, "easetype", easeType, "time", time));
		}
	}
}
