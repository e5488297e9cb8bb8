/*
 * Displays a medal built from an outer ring, an inner ring and a cube. SetType restores the centre
 * parts' rotation, gives the cube and inner ring the material for the medal type, and decides
 * whether they animate. For Bronze, Silver and Gold, Update then spins them, plus the outer ring
 * when rotateOuter is set. PunchSpin plays a one-off scale pulse and a half turn on the outer ring
 * through iTween.
 */
using UnityEngine;

public class Medal : MonoBehaviour
{
	public enum Type
	{
		None,
		Bronze,
		Silver,
		Gold,
		Disabled,
	}
	
	public Transform outerRing;
	public Transform innerRing;
	public Transform cube;
	
	public bool rotateOuter = true;
	
	float offsetTime;
	
	bool isCoreSpinning;
	
	Quaternion originalCubeRotation;
	Quaternion originalInnerRingRotation;
	
	private void Awake()
	{
		// A random phase offset between 0 and 1 keeps medals shown together from wobbling in step.
		offsetTime = Random.value;
		originalCubeRotation = cube.localRotation;
		originalInnerRingRotation = innerRing.localRotation;
	}
	
	private void ResetRotation()
	{
		// Restored on every type change, so a medal that stops spinning does not keep its last
		// pose.
		cube.localRotation = originalCubeRotation;
		innerRing.localRotation = originalInnerRingRotation;
	}
	
	public void SetType( Type type )
	{
		ResetRotation();
		
		switch(type)
		{
			case Type.None:
				ToggleCenterParts( true );
				SetMaterial( Global.prefabs.materialMedalNone );
				isCoreSpinning = false;
				break;
			case Type.Bronze:
				ToggleCenterParts( true );
				SetMaterial( Global.prefabs.materialMedalBronze );
				isCoreSpinning = true;
				break;
			case Type.Silver:
				ToggleCenterParts( true );
				SetMaterial( Global.prefabs.materialMedalSilver );
				isCoreSpinning = true;
				break;
			case Type.Gold:
				ToggleCenterParts( true );
				SetMaterial( Global.prefabs.materialMedalGold );
				isCoreSpinning = true;
				break;
			// Disabled, and any value not listed, gets the disabled material and stays still.
			default:
				ToggleCenterParts( true );
				SetMaterial( Global.prefabs.materialMedalDisabled );
				isCoreSpinning = false;
				break;
		}
	}
	
	private void SetMaterial( Material materialToSet )
	{
		cube.renderer.material = materialToSet;
		innerRing.renderer.material = materialToSet;
	}
	
	public void PunchSpin()
	{
		// ITween 'Scale Overshoot'
		iTween.PunchScale( outerRing.gameObject, Vector3.one*0.1f, 0.5f );
		
		// ITween 'Rotate Overshoot'
		iTween.RotateTo( outerRing.gameObject, iTween.Hash(
			"rotation", outerRing.localEulerAngles + Vector3.up*180,
			"islocal", true,
			"time", 0.5f,
			"easetype", "easeInOutSine") );
	}
	
	private void ToggleCenterParts( bool on )
	{
		cube.renderer.enabled = on;
		innerRing.renderer.enabled = on;
	}
	
	private void Update()
	{
		if(isCoreSpinning)
		{
			// Sine and cosine of time in radians, scaled by Rad2Deg, give wobbles of about ±57,
			// ±286 and ±115 degrees on x, y and z.
			cube.localEulerAngles = new Vector3(
				Mathf.Sin( Time.time + offsetTime ) * Mathf.Rad2Deg * 1,
				Mathf.Cos( Time.time + offsetTime ) * Mathf.Rad2Deg * 5,
				Mathf.Sin( Time.time + offsetTime ) * Mathf.Rad2Deg * -2);
			
			// Turns 180 degrees per second about z, and the outer ring turns 45 per second about
			// y. Both angles come from Time.time, so they jump to an absolute angle when spinning
			// starts.
			innerRing.localEulerAngles = new Vector3(0,0,Time.time*180);
			
			if(rotateOuter)
			{
				outerRing.localEulerAngles = new Vector3(0,Time.time*45,0);
			}
		}
	}
}
