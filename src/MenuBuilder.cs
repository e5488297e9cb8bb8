/*
 * Controls the builder menu's button groups. Part buttons can be shown or hidden on demand. Init
 * hides the part buttons and shows the robobase load and save buttons only when robot 0 has no
 * uneditable parts.
 */
using UnityEngine;

public class MenuBuilder : MonoBehaviour
{
	public GameObject partButtons;
	public GameObject robobaseLoad;
	public GameObject robobaseSave;
	
	private void Awake()
	{
	}
	
	public void TogglePartButtons( bool on )
	{
		Debug.Log( "TogglePartButtons" );
		partButtons.SetActiveRecursively( on );
	}
	
	private void OnEnable()
	{
	}
	
	private void Init()
	{
		Close();
		CheckRobobaseButtons();
	}
	
	private void CheckRobobaseButtons()
	{
		bool on = !Global.GetRobotByIndex(0).HasUneditableParts();
		
		robobaseLoad.SetActiveRecursively(on);
		robobaseSave.SetActiveRecursively(on);
	}
	
	private void Close()
	{
		partButtons.SetActiveRecursively( false );
	}
}
