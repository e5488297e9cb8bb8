/*
 * On start, switches the first GUI manager to the menu group set on this component.
 */
using UnityEngine;

public class InitScene : MonoBehaviour
{
	public MenuGroupName menuGroupName;
	
	private void Start()
	{
		Global.guiManagers[0].SetMenuGroup( menuGroupName );
	}
}
