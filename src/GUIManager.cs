/*
 * Runs one player's world-space menu system. Named menu groups and popup groups are child objects
 * that SetMenuGroup and TogglePopupGroups switch on and off. Touches or clicks arrive through
 * Gesture events, are raycast against the GUI layer with this object's camera, and are forwarded
 * as an OnTouchDown message to the object hit. The Button methods switch groups, call the builder,
 * robot or scene chosen by index, or load a level after the screen fader's fade-out delay. Screen
 * size is polled every frame, and two flags open IMGUI confirmation windows that block several
 * buttons while shown.
 */
using UnityEngine;

[System.Serializable]
public class MenuGroup
{
	public MenuGroupName menuGroupName;
	public GameObject gameObject;
}

[System.Serializable]
public class PopupGroup
{
	public PopupGroupName popupGroupName;
	public GameObject gameObject;
}

public class GUIManager : MonoBehaviour
{
	/// <summary>
	/// Player slot: picks this manager's entry in Global.builders and the robot in GetRobotByIndex.
	/// Global.CreateGUIManagers sets it to the manager's array position when it instantiates them.
	/// </summary>
	public int index;
	
	public MenuGroup[] menuGroups;
	public PopupGroup[] popupGroups;
	public Camera camera;
	/// <summary>
	/// Group last matched by SetMenuGroup, or null when the requested name matched no group.
	/// </summary>
	MenuGroup currentMenuGroup;
	/// <summary>
	/// Fixed view height; ScreenResize scales size.x from it so that size keeps the screen's aspect
	/// ratio.
	/// </summary>
	private const float sizeY = 12.5f;
	public Vector2 size;
	
	/// <summary>
	/// Screen size seen at the last ScreenResize; Update compares the current size against these to
	/// detect a change.
	/// </summary>
	float oldScreenWidth;
	float oldScreenHeight;
	
	public TextMesh description;
	public TextMesh textMeshTimer;
	
	public MenuBuilder menuBuilder;
	public PartTray partTray;
	
	public Transform healthBar;
	public Transform attackBar;
	public Transform boostBar;
	
	public GUISkin guiSkin;
	/// <summary>
	/// One rectangle shared by both confirmation windows; its position is taken from Screen when
	/// the object is constructed, and width and height are the constants below.
	/// </summary>
	private Rect windowRect = new Rect(Screen.width/2-120, Screen.height/2-50,width,height);
	private const int width = 400;
	private const int height = 200;
	
	/// <summary>
	/// Confirmation flags read by OnGUI. ButtonEraseAllSaveData and ButtonClearProgress each set
	/// their flag only while the other is clear, so those buttons never open both windows at once.
	/// </summary>
	private bool clearAllData = false;
	private bool clearProgress = false;
	
	/// <summary>
	/// Holds the chosen level across the Invoke delay, since Invoke cannot pass an argument to
	/// ButtonSelectLevelAct.
	/// </summary>
	private string levelToLoad = string.Empty;

	void Awake()
	{
		// Runs before InitFirst so size matches the current screen before the popups are hidden.
		ScreenResize();
		InitFirst();
	}
	
	void ScreenResize()
	{
		oldScreenWidth = Screen.width;
		oldScreenHeight = Screen.height;

		size.y = sizeY;
		// Example: at 1024x768, size.x = 1024*12.5/768 ≈ 16.67 while size.y stays 12.5.
		size.x = Screen.width*sizeY/Screen.height;
		
		// Lets the children recompute their layout from the new size.
		gameObject.BroadcastMessage("OnScreenResize", null);
	}
	
	void Start()
	{
		InitLevel();
	}
	
	void OnEnable()
	{
		// With the assumeMultiTouch flag both touch and mouse-button events are hooked: this
		// branch takes the touch event and the block below adds the mouse one. OnDisable repeats
		// the same tests to unhook the same handlers, so the input mode and flag must not change
		// while this is enabled.
		if(Input.multiTouchEnabled || Global.hacks.assumeMultiTouch)
		{
			Gesture.onTouchDownE += OnTouchDown;
		}
		else
		{
			Gesture.onMouse1DownE += OnTouchDown;
		}	
		
		if(Global.hacks.assumeMultiTouch)
		{
			Gesture.onMouse1DownE += OnTouchDown;
		}
	}
	
	void OnDisable()
	{
		if(Input.multiTouchEnabled || Global.hacks.assumeMultiTouch)
		{
			Gesture.onTouchDownE -= OnTouchDown;
		}
		else
		{
			Gesture.onMouse1DownE -= OnTouchDown;
		}	
		
		if(Global.hacks.assumeMultiTouch)
		{
			Gesture.onMouse1DownE -= OnTouchDown;
		}
	}
	
	void OnLevelWasLoaded()
	{
		InitLevel();
	}
	
	void InitFirst()
	{
		TogglePopupGroups(false);
	}
	
	void InitLevel()
	{
	}
	
	public void Toggle(bool on)
	{
		gameObject.SetActiveRecursively(on);
	}
	
	void TogglePopupGroups(bool on)
	{		
		foreach(PopupGroup popupGroup in popupGroups)
		{
			// Entries with no object assigned are skipped.
			if(popupGroup.gameObject != null)
			{
				popupGroup.gameObject.SetActiveRecursively(on);
			}
		}
	}
	
	void SetCurrentPart(Part.Name partName)
	{
		Global.builders[index].SetCurrentPartName(partName);
	}
	
	public MenuGroupName GetCurrentMenuGroupName()
	{
		if(currentMenuGroup != null)
		{
			return currentMenuGroup.menuGroupName;
		}
		return MenuGroupName.None;
	}
	
	public GameObject GetGUIGameObjectAtMousePosition(Vector3 position)
	{
		Ray mRay = camera.ScreenPointToRay(position);
        RaycastHit rayHit;
        // Only colliders on the GUI layer can be hit, so world objects in front of or behind the
        // menu are ignored.
        int layerMask = 1 << LayerMask.NameToLayer("GUI");
        if (Physics.Raycast(mRay, out rayHit,Mathf.Infinity, layerMask))
        {
           return rayHit.collider.gameObject;
        }
        return null;
	}
	
	public void SetMenuGroup(MenuGroupName menuGroupName)
	{
		// Cleared first so that an unmatched name leaves no current group, and
		// GetCurrentMenuGroupName then reports None.
		currentMenuGroup = null;
		foreach(MenuGroup menuGroup in menuGroups)
		{		
			if(menuGroup.menuGroupName == menuGroupName)
			{
				currentMenuGroup = menuGroup;
				// Each matching group is recentred on its parent, activated, initialised and told
				// the screen size. If several groups share the name, all of them are shown and the
				// last becomes current.
				menuGroup.gameObject.transform.localPosition = Vector3.zero;
				menuGroup.gameObject.SetActiveRecursively(true);
				menuGroup.gameObject.SendMessage("Init", null, SendMessageOptions.DontRequireReceiver);
				// Sent after activation, so the newly active children receive it.
				menuGroup.gameObject.BroadcastMessage("OnScreenResize", null, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				menuGroup.gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	public void UpdateHealthBar(Robot robot)
	{
		Vector3 scale = healthBar.localScale;
		// Maps 0–100 onto a scale of 0–1; for example, health 40 gives 0.4. Values outside that
		// range are not clamped.
		scale.x = robot.health/100.0f;
		healthBar.localScale = scale;
	}
	
	public void UpdateAttackBar(Robot robot)
	{
		Vector3 scale = attackBar.localScale;
		scale.x = robot.attackEnergy.energy/100.0f;
		attackBar.localScale = scale;
	}
	
	public void UpdateBoostBar(Robot robot)
	{
		Vector3 scale = boostBar.localScale;
		scale.x = robot.boostEnergy.energy/100.0f;
		boostBar.localScale = scale;
	}
	
	private void OnTouchDown(Vector2 pos)
	{
		GameObject guiGameObject = GetGUIGameObjectAtMousePosition(pos);
		if(guiGameObject != null)
		{
			// Hands the touch to the object that was hit; an object without an OnTouchDown handler
			// ignores it.
			guiGameObject.SendMessage("OnTouchDown", null, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Update()
	{		
		// Polled every frame, so a resize or rotation is picked up in the frame it happens.
		if(Screen.width != oldScreenWidth || Screen.height != oldScreenHeight)
		{
			ScreenResize();
		}
	}
	
	public void OnGUI()
	{
		GUI.skin = guiSkin;
		if(clearAllData)
		{
			// Each window stays on screen only while its flag is true; the Yes and No buttons
			// inside clear the flag.
			windowRect = GUI.Window(0, windowRect, ClearAllData, "Clear All Data");
		}
		if(clearProgress)
		{
			windowRect = GUI.Window(1, windowRect, ClearProgress, "Clear Progress");
		}
	}
	
	public void ClearAllData(int windowID)
	{
		GUI.Label(new Rect(10,20,380,170), "Are you sure you want to clear all data?");

		if(GUI.Button(new Rect(95,145,100,50),"Yes"))
		{
			// The flag is cleared after the erase, so the window is gone on the next OnGUI pass.
			Global.database.EraseAllSaveData();
			clearAllData = false;
		}
		if(GUI.Button(new Rect(205,145,100,50),"No"))
		{
			clearAllData = false;
		}
	}

	public void ClearProgress(int windowID)
	{
		GUI.Label(new Rect(10,20,380,170), "Are you sure you want to clear all progress?");

		if(GUI.Button(new Rect(95,145,100,50),"Yes"))
		{
			Global.database.ClearProgress();
			clearProgress = false;
		}
		if(GUI.Button(new Rect(205,145,100,50),"No"))
		{
			clearProgress = false;
		}
	}
	
	void ButtonEraseAllSaveData()
	{
		// Ignored while the progress window is open.
		if(clearProgress == false)
		{
			clearAllData = true;
		}
	}
	
	void ButtonClearProgress()
	{
		if(clearAllData == false)
		{
			clearProgress = true;
		}
	}
	
	void ButtonGotoLogo()
	{
		// Blocked while either confirmation window is open.
		if(clearAllData == false && clearProgress == false)
		{
			Application.LoadLevel("Title 2");
		}
	}
	
	 void ButtonOptions()
	{
		SetMenuGroup( MenuGroupName.Options );
	}
	
	void ButtonTitle()
	{
		// Closes any open confirmation window before returning to the title group.
		clearAllData = clearProgress = false;
		SetMenuGroup( MenuGroupName.Title );
	}
	
	void ButtonLogoBegin()
	{
		// The value FadeOut returns is used as the delay in seconds before LoadTitle runs, so the
		// level changes once the fade has played.
		Invoke("LoadTitle", Global.screenFader.FadeOut());
	}
	
	void LoadTitle()
	{
		Application.LoadLevel("Title");
	}
	
	void ButtonRobobaseLoad()
	{
		SetMenuGroup( MenuGroupName.RobobaseLoad );
	}
	
	void ButtonRobobaseSave()
	{
		SetMenuGroup( MenuGroupName.RobobaseSave );
	}

	void ButtonCloseRobobase()
	{
		SetMenuGroup( MenuGroupName.Builder );
	}
	
	void ButtonBack()
	{
		// The builder is closed right away; the level load waits for the fade.
		Global.builders[index].Close();
		Invoke("ButtonBackAct", Global.screenFader.FadeOut());
	}
	
	void ButtonBackAct()
	{
		Application.LoadLevel("Title");		
	}
	
	void ButtonToggleMusic()
	{
		if(clearAllData == false && clearProgress == false)
			Global.music.Toggle();
		
	}
	
	void ButtonToggleSounds()
	{
		if(clearAllData == false && clearProgress == false)
		{
			Global.sfx.Toggle();
			// Plays a sample only when the toggle turned sound on, as audible confirmation.
			if(Global.sfx.IsOn())
			{
				Global.sfx.Play("pickupOrb", Vector3.zero, 1f, 1f);
			}
		}
	}
	
	void ButtonCoopAct()
	{
		Application.LoadLevel("Coop1");
	}
	
	void ButtonSelectLevel(string level)
	{
		// An empty name is ignored and no fade starts.
		if(level != string.Empty)
		{
			levelToLoad = level;
			Invoke("ButtonSelectLevelAct", Global.screenFader.FadeOut());
		}
	}
	
	void ButtonSelectLevelAct()
	{
		Application.LoadLevel(levelToLoad);	
	}
	
	void ButtonChallenges()
	{
		SetMenuGroup(MenuGroupName.ChallengeSelect);
	}
	
	void ButtonCoop()
	{
		SetMenuGroup(MenuGroupName.CoopSelect);
	}
	
	void ButtonBattle()
	{
		SetMenuGroup(MenuGroupName.BattleSelect);
	}
	
	void ButtonChallengesAct()
	{
		
	}

	void ButtonSandbox()
	{
		Invoke("ButtonSandboxAct", Global.screenFader.FadeOut());
	}
	
	void ButtonSandboxAct()
	{
		// Hides every group not named None before the new level loads.
		SetMenuGroup(MenuGroupName.None);	
		Application.LoadLevel("Sandbox");
	}

	void ButtonPlay()
	{
		Debug.LogWarning("Play!");
		Global.scene.ReadyToPlay(index);	
	}

	void ButtonUndo()
	{		
		Global.builders[index].Undo();
	}

	void ButtonReset()
	{		
		Global.builders[index].Reset();
	}
	
	void ButtonSelfDestruct()
	{
		// Hides the menus, then calls Die on this player's active robot; if no active robot has
		// this index, nothing else happens.
		SetMenuGroup(MenuGroupName.None);
		Robot robot= Global.GetRobotByIndex(index);
		if(robot != null)
		{
			robot.Die();
		}
	}

	void ButtonBuilderMenu()
	{
		Global.hacks.ToggleRobobase();
	}

	void ButtonStart()
	{
		SetMenuGroup(MenuGroupName.Builder);
		Global.builders[index].StartBuild();
	}

	void ButtonRestart()
	{
		Global.scene.Restart();
	}
	
	void ButtonUnselectPart()
	{
		Global.builders[index].UnselectPart();
	}
	
	void ButtonDeletePart()
	{
		Global.builders[index].DeletePart();
	}
	
	void ButtonClonePart()
	{
		Global.builders[index].ClonePart();
	}
	
	void ButtonRotatePart()
	{
		Global.builders[index].RotatePart(45);
	}
	
	void OnDrawGizmos()
	{
		// Editor-only outline around each menu group: a box 13 units high and 13*4/3 ≈ 17.33 wide,
		// drawn as its left, right, bottom and top edges.
		if(!Application.isPlaying)
		{
			Gizmos.color = Color.yellow;
			foreach(MenuGroup menuGroup in menuGroups)
			{
				Gizmos.DrawLine(menuGroup.gameObject.transform.position-Vector3.up*13.0f*0.5f-Vector3.right*13.0f*(4.0f/3.0f)*0.5f, menuGroup.gameObject.transform.position+Vector3.up*13.0f*0.5f-Vector3.right*13.0f*(4.0f/3.0f)*0.5f);
				Gizmos.DrawLine(menuGroup.gameObject.transform.position-Vector3.up*13.0f*0.5f+Vector3.right*13.0f*(4.0f/3.0f)*0.5f, menuGroup.gameObject.transform.position+Vector3.up*13.0f*0.5f+Vector3.right*13.0f*(4.0f/3.0f)*0.5f);
				Gizmos.DrawLine(menuGroup.gameObject.transform.position-Vector3.up*13.0f*0.5f-Vector3.right*13.0f*(4.0f/3.0f)*0.5f, menuGroup.gameObject.transform.position-Vector3.up*13.0f*0.5f+Vector3.right*13.0f*(4.0f/3.0f)*0.5f);
				Gizmos.DrawLine(menuGroup.gameObject.transform.position+Vector3.up*13.0f*0.5f-Vector3.right*13.0f*(4.0f/3.0f)*0.5f, menuGroup.gameObject.transform.position+Vector3.up*13.0f*0.5f+Vector3.right*13.0f*(4.0f/3.0f)*0.5f);
			}
		}
	}
	
	public Vector3 GetWorldPosition(Vector2 point)
	{
		Vector3 worldPosition = point;
		// Depth from the camera to the plane z = 0 for a camera looking along +z; for example, a
		// camera at z = -10 gives 10.
		worldPosition.z = -camera.transform.position.z;
		worldPosition= camera.ScreenToWorldPoint(worldPosition);
		// The result is then moved onto this manager's own depth.
		worldPosition.z = transform.position.z;
		return worldPosition;
	}
}
