/*
 * Decides when a level is won and runs the win sequence. Trigger callbacks record which robot and
 * which listed goal objects are inside this object's trigger collider. Update re-checks every
 * enabled condition each frame until the goal is done, and the first frame they all hold it calls
 * Win. The conditions combine with AND: all orbs collected or collecting, a robot touching, every
 * goal object present and inside, and every destroy object gone. Win sets isDone, which stops
 * further trigger bookkeeping and checks, then pauses the timer, freezes the robot, camera and
 * goal objects, records a best time and notifies the GUI.
 */
using UnityEngine;
using System.Collections.Generic;

public class Goal : MonoBehaviour
{
	private bool isDone = false;
	public bool orbsRequired = false; // only used for collecting orbs
	public bool playerMustReachGoal = true;
	public List<GameObject> goalObjects;
	public GameObject[] destroyObjects;
	/// <summary>
	/// The last robot that entered the trigger; it is cleared only when that same robot exits.
	/// </summary>
	private Robot robotTouchingGoal = null;
	private bool canWin = true;

	/*=================================
	- Goal Message
	=================================*/
	public void ShowMessage(string message)
	{
	}
	
	public void HideMessage()
	{
		
	}
	
	
	/*=================================
	- Trigger
	=================================*/
	private List<GameObject> touchingGoalObjects = new List<GameObject>();
	
	private void OnTriggerEnter( Collider other)
	{
		if(!isDone)
		{
			// Looking up Robot on the root makes any child collider of a robot count as the robot
			// itself.
			Robot robot = other.transform.root.GetComponent<Robot>();
			if(robot != null)
			{
				robotTouchingGoal = robot;
				
				// Check success
				Successful();
			}
			else if(IsGoalObject(other.gameObject))
			{
				// A goal object with several colliders is added once per collider that enters, and
				// each exit removes one entry, so the list can hold duplicates.
				touchingGoalObjects.Add( other.gameObject );
			}
		}
	}
	
	
	private void OnTriggerExit( Collider other )
	{
		if(!isDone)
		{
			// Robot
			Robot robot = other.transform.root.GetComponent<Robot>();
			if(robot != null && robot == robotTouchingGoal)
			{
				robotTouchingGoal = null;
			}
			
			// Other
			if(IsGoalObject(other.gameObject))
			{
				touchingGoalObjects.Remove( other.gameObject );
			}
		}
	}
	
	private bool IsGoalObject( GameObject gameObject )
	{
		if(goalObjects.Contains(gameObject))
		{
			return true;
		}
		
		return false;
	}
	
	
	/*=================================
	- Success
	=================================*/
	private void Update()
	{
		// Win!
		if(!isDone && Successful())
		{
			Win();
		}
	}

	private bool Successful()
	{
		bool success = true;
		
		// Orb Count
		if(orbsRequired && !AllOrbsCollected())
		{
			success = false;
		}

		// Robot Touching Goal
		if(playerMustReachGoal && !robotTouchingGoal)
		{
			success = false;
		}
		
		// A destroyed goal object makes success impossible. Otherwise every listed goal object
		// must be inside; for example, with 2 listed and only 1 inside, the check fails.
		if(goalObjects.Count > 0)
		{
			if(!AreAllGoalObjectsAlive())
			{
				success = false;
				canWin = false;
			}
			else if(!goalObjects.TrueForAll(touchingGoalObjects.Contains))
			{
				success = false;
			}
		}
		
		// Any destroy object still alive blocks success. Unity's overloaded null check treats
		// destroyed objects as null.
		if(destroyObjects.Length > 0)
		{
			foreach(GameObject destroyObject in destroyObjects)
			{
				if(destroyObject != null)
				{
					success = false;
					break;
				}
			}
		}
		
		return success;
	}
	

	private bool AreAllGoalObjectsAlive()
	{
		foreach(GameObject gameObject in goalObjects)
		{
			if(gameObject == null)
			{
				return false;
			}
		}
		
		return true;
	}
	
	
	private int GetNumberOfOrbs()
	{
		Orb[] orbs = (Orb[])FindObjectsOfType(typeof(Orb));
		return orbs.Length;
	}

	
	private bool AllOrbsCollected()
	{
		Orb[] orbs = (Orb[])FindObjectsOfType(typeof(Orb));
		foreach(Orb orb in orbs)
		{
			// An orb still being collected already counts. With no Orb in the scene, the check
			// passes.
			if(orb.state != Orb.State.Collected && orb.state != Orb.State.Collecting)
			{
				return false;
			}
		}
		
		return true;
	}

	
	/// <summary>
	/// Update calls this with no robot, so the robot at index 0 gets the freeze, camera and GUI
	/// changes.
	/// </summary>
	private void Win(Robot robot = null)
	{
		Global.scene.OnWin();
		Global.screenFader.WhiteFlash();
		Global.sfx.Play( "victory", Vector3.zero, 1f, 1f );
		
		if(robot == null)
		{
			robot = Global.GetRobotByIndex(0);
		}
		
		Debug.LogWarning("Won!");


		// Win
		isDone = true;
		
		// Stop the clock
		Global.timer.state = Timer.State.Pause;
		
		// Robot
		robot.controller.isOn = false;
		robot.Freeze();
		
		// Goal Objects
		FreezeGoalObjects();
		
		// Freeze Camera
		Global.cameraControls[robot.index].state = CameraControl.State.Win;
		Global.cameraControls[robot.index].followingRobot = null;
		
		// GUI
		Global.guiManagers[robot.index].SetMenuGroup( MenuGroupName.Win );
		
		// Best Time
		bool newBestTime = false;
		bool hadBestTime = false;
		// Without current challenge data, no time is saved and the GUI is sent NoBestTime.
		ChallengeData challengeData = Global.database.GetCurrentChallengeData();
		if(challengeData != null)
		{
			if(challengeData.NewTime( Global.timer.time ))
			{
				GameEventTracker.Log( "NewBestTime", string.Empty+Global.GetTimeString( Global.timer.time ) );
				Global.database.SaveLevelData();
				newBestTime = true;
			}
			// This is read after NewTime, so it reflects whatever NewTime recorded.
			hadBestTime = challengeData.hasBestTime;
		}
		
		// Send Message...
		robot.OnWin();
		if(hadBestTime)
		{
			Global.music.Play( Global.scene.clipTitle );
			Global.guiManagers[robot.index].BroadcastMessage( "SetBestTime", challengeData.bestTime );
		}
		else
		{
			Global.guiManagers[robot.index].BroadcastMessage( "NoBestTime", null );
		}
		Global.guiManagers[robot.index].BroadcastMessage( "NewBestTime", newBestTime );
		
		
	}
	
	private void FreezeGoalObjects()
	{
		foreach(GameObject gameObject in goalObjects)
		{
			// Making the rigidbodies kinematic stops physics from moving goal objects after the
			// win.
			if(gameObject != null && gameObject.rigidbody)
			{
				gameObject.rigidbody.isKinematic = true;
			}
		}
	}
	
	/*=================================
	- Debug
	=================================*/
	private void OnDrawGizmos()
	{
		// In the editor, orange lines link each goal object to the goal, and red 3-unit vertical
		// lines mark each destroy object.
		Gizmos.color = (Color.red*0.5f) + (Color.yellow*0.5f);
		foreach(GameObject gameObject in goalObjects)
		{
			if(gameObject != null)
			{
				Gizmos.DrawLine( gameObject.transform.position, transform.position );
			}
		}
				
		Gizmos.color = Color.red;
		foreach(GameObject gameObject in destroyObjects)
		{
			if(gameObject != null)
			{
				Gizmos.DrawLine( gameObject.transform.position, gameObject.transform.position + Vector3.up * 3f );
			}
		}
	}
}
