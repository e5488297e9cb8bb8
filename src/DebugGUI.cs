using UnityEngine;

public class DebugGUI : MonoBehaviour {
	
	private bool DEBUG_IMPORT_ROBOT;
	private string DEBUG_FILENAME = string.Empty;
	
	public DebugGUI() {}
	
	void OnGUI() {
		// Keys are polled inside OnGUI, which can run more than once per frame.
		if (Input.GetKeyDown(KeyCode.I) && Input.GetKey(KeyCode.LeftControl)) {
			DEBUG_IMPORT_ROBOT = true;
			Global.builders[0].Toggle(false);
		}
		
		if (DEBUG_IMPORT_ROBOT) {
			DEBUG_FILENAME = GUI.TextField(new Rect(0, 0, Screen.width, 40), DEBUG_FILENAME);
			if (GUI.Button(new Rect(0, 40, 40, 20), "OK")) {
				Global.GetRobotByIndex(0).Import(DEBUG_FILENAME);
				Global.GetRobotByIndex(0).Freeze();
				DEBUG_IMPORT_ROBOT = false;
				Global.builders[0].Toggle(true);
			}
		}
	}
}
