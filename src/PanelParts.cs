/*
 * Shows a panel of part buttons filled from named lists. Opening with the same name twice in a row
 * closes the panel; any other name activates the panel and fills the buttons from that list.
 */
using UnityEngine;

[System.Serializable]
public class PanelPartList{
	public string name;
	public Part.Name[] partNames;
	public Vector3 rotation;
	public float scale = 1f;
}

public class PanelParts : MonoBehaviour {
	
	public Button[] panelButtons;
	public PanelPartList[] panelPartLists;
	
	private string currentPanelPartsName;
	
	public bool IsOpen(){
		return gameObject.active;
	}
	
	private void ApplyButtonParts(string name){
		PanelPartList partsData = GetPanelPartsByName(name);
		
		// An unknown name leaves the buttons as they were.
		if(partsData!=null){
			for(int i=0; i<panelButtons.Length; i++){
				// Buttons past the end of the list are hidden and set to no part: with 8 buttons
				// and 5 parts, buttons 0 to 4 show.
				if(i < partsData.partNames.Length){
					panelButtons[i].gameObject.SetActiveRecursively(true);
					panelButtons[i].SetPartName(partsData.partNames[i], partsData.rotation, partsData.scale);
				}else{
					panelButtons[i].gameObject.SetActiveRecursively(false);
					panelButtons[i].SetPartName(Part.Name.None, partsData.rotation, partsData.scale);
				}
			}
		}
	}
	
	private PanelPartList GetPanelPartsByName(string name){
		foreach(PanelPartList partsData in panelPartLists){
			if(partsData.name == name)return partsData;
		}
		return null;
	}
	
	public void Open(string name){
		if(currentPanelPartsName == name){
			Close();
			return;
		}
		gameObject.SetActiveRecursively(true);
		
		ApplyButtonParts(name);
		
		currentPanelPartsName = name;
	}
	
	public void Close(){
	
		// Clearing the name lets the next Open of any list reopen the panel; the children end
		// inactive while the root object itself is set active again.
		currentPanelPartsName = "";
		gameObject.SetActiveRecursively(false);
		gameObject.active = true;
	}
	
}
