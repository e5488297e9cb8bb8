/*
 * Lets the player browse saved robots and load one onto their robot. A window of menu entries
 * shows part of the name list, shifted by offset with the up and down arrows, and clicking a name
 * loads it at once as a preview. Init saves the current robot as a string, so closing restores it.
 * Loading keeps the preview and gives the builder that saved string as an undo state. Names the
 * robot's parts cannot build are marked and cannot be picked.
 */
using UnityEngine;

public class MenuRobobaseLoad : MonoBehaviour {
	
	public MenuEntry[] menuEntries;
	private int offset;
	
	private int index;//gui index this is attached to
	private Robot robot;
	
	private string undoRobot;
	
	private string lastLoadedRobotName;
	
	private string robotName = "Test";
	private string[] robotNames = new string[0];
	
	private string robotString = "";
	
	
	private void OnEnable(){
		robotString = "";
	}
	
	private void Init(){
		lastLoadedRobotName = "";
	
		index = transform.root.GetComponent<GUIManager>().index;
	
		RefreshRobotNames();
		
		offset = 0;
		AssignRobotNames(offset);
		
		//deselct part and refresh parts
		if(Global.builders!=null && index < Global.builders.Length)
			Global.builders[index].SelectPart(null, true, true);
		
		robot = Global.GetRobotByIndex(index);
		if(robot!=null){
			undoRobot = robot.SaveToString();
			if(Global.cameraControls!=null && index < Global.cameraControls.Length){
				Global.cameraControls[index].FocusOn(robot.transform, Vector3.zero);
				Global.cameraControls[index].Zoom(-10f, 0f);
			}
		}
		
	}
	
	private void OnDisable(){
		
	}
	
	private void OffsetToEnd(){
		// Largest offset that still fills every entry: 10 names and 4 entries give 6, and fewer
		// names than entries give 0.
		offset = robotNames.Length - menuEntries.Length;
		if(offset < 0)offset = 0;
		
		AssignRobotNames(offset);
	}
	
	private void ButtonCloseRobobase(){
		Global.builders[index].ClearUsedPartQuantities();
		
		robot.LoadFromString(undoRobot);
		robot.Freeze();
		
		Global.guiManagers[index].SetMenuGroup(MenuGroupName.Builder);
		Global.builders[index].ZoomIn();
	}

	private void ButtonLoad(){
		// This is empty when no name was clicked since Init, in which case nothing is loaded and
		// no undo state is added.
		if(lastLoadedRobotName!=""){
			Global.builders[index].AddUndoState(undoRobot);
		
			robot.LoadFromRobobase(lastLoadedRobotName);
		}
		
		Global.guiManagers[index].SetMenuGroup(MenuGroupName.Builder);
		Global.builders[index].ZoomIn();
	}
	
	private const string appendCantLoad = "[x]";
	
	private void OnMenuEntry(int menuEntryIndex){
		if(menuEntryIndex == -1){//up arrow
			offset--;
			
			if(offset <0 )offset = 0;
			AssignRobotNames(offset);
		}else if(menuEntryIndex == menuEntries.Length){//down arrow
			offset++;
			// Uses the same bounds as OffsetToEnd, so scrolling stops once the last name sits in
			// the bottom entry.
			if(offset > robotNames.Length-menuEntries.Length)
				offset = robotNames.Length-menuEntries.Length;
			if(offset < 0)offset = 0;
			
			AssignRobotNames(offset);
		}else{
			string rName = menuEntries[menuEntryIndex].GetLabelText();
			// Names tagged with the marker by RefreshRobotNames are ignored.
			if(rName.IndexOf(appendCantLoad)==-1){
				lastLoadedRobotName = rName;
				robot.LoadFromRobobase(rName);
			}
		}
	}
	
	private void AssignRobotNames(int offset){
		for(int i=0; i<menuEntries.Length; i++){//for each assign it 
			
			int index = i+offset;
			Debug.LogWarning("c: "+index);
		
			if(index < robotNames.Length){
				menuEntries[i].SetLabelText(robotNames[index]);
			}else{
				menuEntries[i].SetLabelText("");
			}
		}
	}
	
	private void RefreshRobotNames(){
	
		// Part requirements are checked against robot 0 whatever index this menu belongs to; names
		// that fail get a space and the marker appended.
		Robot robotRef = Global.GetRobotByIndex(0);
		if(robotRef!=null){
			robotNames = Global.robobase.GetRobotNameList();
		
			for(int i=0; i<robotNames.Length; i++){
				string appendText = "";
				if(!robotRef.RobobaseFileMeetsPartRequirements(robotNames[i])){
					appendText = " "+appendCantLoad;
				}
				robotNames[i] += appendText;
			}
		}
	}
	
	private void OnGUI(){
		// A text field at the top of the screen loads a robot straight from a typed string,
		// freezes it and clears the field.
		robotString = GUI.TextField(new Rect(50f, 5f, 200f, 20f), robotString);
		if(GUI.Button(new Rect(250f, 5f, 80f, 20f), "Load")){
			robot.LoadFromString(robotString);
			robot.Freeze();
		
			robotString = "";
		}
	}
}
