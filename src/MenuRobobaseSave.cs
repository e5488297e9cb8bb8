/*
 * Saves the player's robot under a typed name. Init resolves the GUI index, deselects any part and
 * focuses the camera on the robot. Saving, from the button or the Return key, works only with a
 * non-empty name and then returns to the builder menu.
 */
using UnityEngine;

public class MenuRobobaseSave : MonoBehaviour {
	
	private int index;
	private Robot robot;
	
	public TextField textField;
	
	private void OnEnable(){
	
	}
	
	private void Init(){
		index = transform.root.GetComponent<GUIManager>().index;
	
		//deselct part and refresh parts
		if(Global.builders!=null && index < Global.builders.Length)
			Global.builders[index].SelectPart(null, true, true);
		
		robot = Global.GetRobotByIndex(index);
		
		if(robot!=null && Global.cameraControls!=null && index < Global.cameraControls.Length){
			Global.cameraControls[index].FocusOn(robot.transform, Vector3.zero);
			Global.cameraControls[index].Zoom(-10f, 0f);
		}
	}
	
	private void OnDisable(){
		
	}
	
	/// <summary>
	/// Returns to the builder without saving.
	/// </summary>
	private void ButtonCloseRobobase(){
		Global.guiManagers[index].SetMenuGroup(MenuGroupName.Builder);
		Global.builders[index].ZoomIn();
	}
	
	private void Update(){
		if(Input.GetKeyDown(KeyCode.Return)){
			ButtonSave();
		}
	}
	
	private void ButtonSave(){
		if(textField.GetText()!=""){
			robot.SaveToRobobase(textField.GetText());
			
			Global.guiManagers[index].SetMenuGroup(MenuGroupName.Builder);
			Global.builders[index].ZoomIn();
		}
	}
	
}
