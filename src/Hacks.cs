/*
 * Developer utilities for input shortcuts and a robot save panel. Update watches keys:
 * Shift+Backspace erases all save data, Left Shift+0 sends ButtonTitle to the first GUI manager,
 * and Shift+S logs robot 0's save string. OnGUI draws the robobase panel while ToggleRobobase has
 * it on. The panel lists saved robot names as buttons, tags names robot 0 cannot load, and offers
 * a text field and a save button. The two time-scale methods set Time.timeScale to 0 and back to
 * 1.
 */
using UnityEngine;

public class Hacks : MonoBehaviour
{
	public bool assumeMultiTouch = false;
	
	private bool guiRobobase = false;
	private bool guiBuilderMenu = false;
	
	/// <summary>
	/// This suffix is appended to names the robot cannot load; GUIRobobase refuses to load any name
	/// containing it.
	/// </summary>
	private const string appendCantLoad = "[x]";
	private string robotName = "Test";
	private string[] robotNames = new string[0];
	
	public void FixBigDeltaTimeStart()
	{
		Time.timeScale = 0;		
	}
	
	public void FixBigDeltaTimeEnd()
	{
		Time.timeScale = 1;		
	}
	
	/// <summary>
	/// Returns true unless that robot's camera faces from behind.
	/// </summary>
	public bool CanRobotFlipControls( Robot robot )
	{
		// Core Control
		return Global.cameraControls[robot.index].cameraFacingType != CameraFacingType.Behind;
	}
	
	private void SaveRobotToConsole( int index )
	{
		Debug.Log( "Save Robot to Console" );
		Robot robot = Global.GetRobotByIndex(index);
		if (robot != null)
		{
			Debug.LogWarning("Robot Save String:");
			Debug.Log( robot.SaveToString() );
		}
	}

	private void Update()
	{
		if(Input.GetKeyDown(KeyCode.Backspace) && Input.GetKey( KeyCode.LeftShift ))
		{
			Global.database.EraseAllSaveData();
		}
		if(Input.GetKeyDown(KeyCode.Alpha0) && Input.GetKey( KeyCode.LeftShift ))
		{
			Global.guiManagers[0].SendMessage( "ButtonTitle" );
		}
		
		if(Input.GetKeyDown(KeyCode.S) && 
		   (Input.GetKey( KeyCode.LeftShift ) || Input.GetKey( KeyCode.RightShift ))
		  )
		{
			SaveRobotToConsole(0);
		}
	}
	
	private void OnGUI()
	{
		if(guiRobobase)
		{
			GUIRobobase();
		}
		GUIDefault();
	}
	
	/*=================================
	- Misc
	=================================*/
	public void ToggleBuilderMenu()
	{
		if(!guiBuilderMenu)
		{
			guiBuilderMenu = true;
		}
		else
		{
			guiBuilderMenu = false;
		}
	}
	
	public void ToggleRobobase()
	{
		if(!guiRobobase)
		{
			// The names are rebuilt on each open, so the part requirements are checked again.
			RefreshRobotNames();
			guiRobobase = true;
		}
		else
		{
			guiRobobase = false;
		}
	}
	
	private void RefreshRobotNames()
	{
		Robot robot = Global.GetRobotByIndex(0);
		if(robot != null)
		{
			robotNames = Global.robobase.GetRobotNameList();
			
			for(int i=0;i<robotNames.Length;i++)
			{
				string cantLoadMessage = string.Empty;
				if(!robot.RobobaseFileMeetsPartRequirements( robotNames[i] ))
				{
					cantLoadMessage = " "+appendCantLoad;
				}
				// For example, "Test" that fails the check becomes "Test [x]".
				robotNames[i] += cantLoadMessage;
			}
		}
	}
	
	/*=================================
	- GUI
	=================================*/
	private void GUIDefault()
	{
	}
	
	private void GUIRobobase()
	{
		
		// Scales the fixed-size layout to a 400-unit-tall virtual screen; an 800-pixel-high screen
		// gives a scale of 2.
		GUI.matrix = Matrix4x4.Scale(Screen.height/400f * Vector3.one);
		
		
		Robot robot = Global.GetRobotByIndex(0);
		if(robot != null)
		{
			int i=0;
			foreach(string robotFile in robotNames)
			{
				// An empty name gets no button but still advances i, which leaves a 25-unit gap.
				if(robotFile != string.Empty)
				if(GUI.Button( new Rect( 10, 10+i*25, 100, 20 ), robotFile ))
				{
					if(robotFile.IndexOf(appendCantLoad) == -1)
					{
						robot.LoadFromRobobase( robotFile );
					}
				}
				i++;
			}
			
			if(GUI.Button( new Rect(150, 10, 100, 20), "Save to Robobase" ))
			{
				robot.SaveToRobobase( robotName );
				
				// Refreshing here makes the new save appear in the list at once.
				RefreshRobotNames();
			}
			
			robotName = GUI.TextField( new Rect(150, 50, 100, 20), robotName );
		}
	}
}
