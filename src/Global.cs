/*
 * Holds the game's shared services as statics behind a single persistent object. The first Global
 * survives level loads, fills the static references from components on its children, and
 * instantiates the database in Init; any later copy destroys itself. InitScene records the
 * previous and current level names and starts the scene, one frame after Start and again after
 * each level load. CreateSceneStuff builds the per-player GUI managers, camera controls and
 * builders, each tagged with its array index. The other statics look up prefabs and robots, poll
 * the gamepads, and format text and times.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class PartPrefab
{
	public Part.Name name;
	public Part prefab;
}

public enum GameVersion
{
	Free,
	Paid
}

public class Global : MonoBehaviour
{
	/// <summary>
	/// Instance fields set in the Inspector; the static properties below expose them through the
	/// instance.
	/// </summary>
	public string[] showcaseLevels;
	public GameVersion gameVersion = GameVersion.Paid;
	
	/// <summary>
	/// Runs from the component's context menu in the editor.
	/// </summary>
	[ContextMenu("Do Something")]
	void DoSomething()
	{
		Debug.Log ("Perform operation");
    	gameVersion = GameVersion.Paid;
	}
	
	static Global instance;
	/// <summary>
	/// Four pad slots, filled in Init and updated every frame.
	/// </summary>
	public static XInput[] xInput = new XInput[4];
	public static int numPlayers = 2;
	public static Prefabs prefabs;
	/// <summary>
	/// Reads through the instance, so it is only valid after the first Awake.
	/// </summary>
	public static GameVersion GameVersion
	{
		get{return instance.gameVersion;}
	}
	
	public static string[] ShowcaseLevels
	{
		get{return instance.showcaseLevels;}
	}
	
	public static Hacks hacks;
	
	public static GUIManager[] guiManagers;
	public static CameraControl[] cameraControls;
	
	public static Builder[] builders;
	
	public DebugMarker prefabDebugMarker;

	public static ScreenFader screenFader;
	public static Database database;
	public static Timer timer;
	public static Scene scene;
	public static SFX sfx;
	public static Music music;
	public static Robobase robobase;
	
	public PartPrefab[] partPrefabs;
	
	public static string currentLevelName;
	public static string lastLevelName;
	
	public static bool isUsingJoystick = false;
	
	void Awake()
	{	
		if( instance == null )
		{
			instance = this;
			// Children, including the database added in Init, persist along with this object.
			DontDestroyOnLoad( gameObject );
			Init ();
		}
		else
		{
			Destroy( gameObject );
		}
	}
	
	IEnumerator Start()
	{
		// Delays InitScene by one frame, until after the first frame's Start calls.
		yield return 0;
		InitScene();
	}
	
	void OnLevelWasLoaded()
	{
		InitScene();
	}
	
	void InitScene()
	{
		// Duplicates that have not been destroyed yet do nothing.
		if( instance == this )
		{
			lastLevelName = currentLevelName;
			currentLevelName = Application.loadedLevelName;
			Global.scene.Init();
		}
	}
	
	public static void CreateGUIManagers(int numPlayers)
	{
		// The numPlayers parameter hides the static field of the same name.
		guiManagers = new GUIManager[numPlayers];
		for(int i=0; i<guiManagers.Length; i++)
		{
			guiManagers[i]= (GUIManager)Instantiate(prefabs.guiManager);
			// Each manager sits 1000 units above the previous one, so the players' menus occupy
			// separate areas of the world.
			guiManagers[i].transform.position += Vector3.up*1000*i;
			guiManagers[i].index = i;
		}
	}
	
	public static void CreateSceneStuff(int numPlayers)
	{
		// Position i in each of the three arrays belongs to the same player, matching the index
		// that GUIManager uses.
		Global.CreateGUIManagers(numPlayers);
		Global.cameraControls = new CameraControl[numPlayers];
		for(int i=0; i<Global.cameraControls.Length; i++)
		{
			Global.cameraControls[i] = (CameraControl)Instantiate( prefabs.cameraControl );
			Global.cameraControls[i].Index = i;
		}
		
		builders = new Builder[numPlayers];
		for(int i=0; i<builders.Length; i++)
		{
			builders[i]= (Builder)Instantiate(prefabs.builder );
			builders[i].index = i;
		}
	}
	
	void Init()
	{
		for(int i=0; i<xInput.Length; i++)
		{
			xInput[i] = new XInput();
			xInput[i].index = i;
		}
		
		// Found before the database, which is instantiated from it.
		prefabs = GetComponentInChildren<Prefabs>();
		
		screenFader = GetComponentInChildren<ScreenFader>();
		timer = GetComponentInChildren<Timer>();
		scene = GetComponentInChildren<Scene>();
		sfx = GetComponentInChildren<SFX>();
		hacks = GetComponentInChildren<Hacks>();
		music = GetComponentInChildren<Music>();
		robobase = GetComponentInChildren<Robobase>();
		
		database = (Database)Instantiate( prefabs.database );
		// Parented here so it persists across loads along with this object.
		database.transform.parent = transform;
		
		Application.targetFrameRate = 60;
	}
	
	public static Part GetPartPrefabByName(Part.Name partName)
	{
		// None returns null without a warning. Otherwise the first matching entry wins, and a name
		// with no entry logs a warning and returns null.
		if(partName==Part.Name.None)
			return null;
		
		foreach(PartPrefab partPrefab in instance.partPrefabs)
		{
			if(partPrefab.name == partName)
				return partPrefab.prefab;
		}
		
		Debug.LogWarning("no partPrefab entry for partName: "+partName);
		return null;
	}

	public static Robot GetActiveRobot()
	{
		Robot[] robots = (Robot[])FindObjectsOfType(typeof(Robot));
		foreach(Robot robot in robots)
		{
			// Inactive robots are skipped; the result is the first active one in the order
			// FindObjectsOfType returns them.
			if(robot.gameObject.active)
			{
				return robot;
			}
		}
		
		return null;
	}
	
	public static Robot GetRobotByIndex(int index)
	{
		Robot[] robots = (Robot[])FindObjectsOfType(typeof(Robot));
		foreach(Robot robot in robots)
		{
			if(robot.gameObject.active && robot.index == index)
			{
				return robot;
			}
		}
		
		return null;
	}
	
	public static int GetNumRobots()
	{
		int count =0;
		Robot[] robots = (Robot[])FindObjectsOfType(typeof(Robot));
		foreach(Robot robot in robots)
		{
			if(robot.gameObject.active)
			{
				count++;
			}
		}
		
		return count;
	}
	
	public static string WrapText(string text, int lineLength)
	{
		for (int i=lineLength; i < text.Length; i+=lineLength)
		{
			// Breaks at the first space at least lineLength characters into the current line; the
			// space stays at the start of the next line. A text with no later space is left as it
			// is.
			int j = text.IndexOf(" ", i);
			if (j != -1)
			{
			    text = text.Substring(0, j) + '\n' + text.Substring(j, text.Length-j);
			    // Example with lineLength 3: "aaa bbb ccc" is broken before the spaces at 3 and
			    // then 8, giving the lines aaa, bbb and ccc, with each later line starting with
			    // its space.
			    i = j + 1;
			}
		}
		return text;
	}
	
	public static string GetTimeString(float time)
	{
		System.TimeSpan t = System.TimeSpan.FromSeconds(time);
		int minutes = (int)t.TotalMinutes;
		// Example: 75.5 gives 1, 15 and 500, so "01:15:500". -75.5 gives -1, -15 and -500, which
		// are printed as "-01:15:500" using the sign and the absolute values. The last field is
		// milliseconds.
		int seconds = (int)t.TotalSeconds - (minutes*60);
		int milliSeconds = (int)(t.TotalMilliseconds- (seconds*1000) - (minutes*60*1000));
		string sign = string.Empty;
		if(time < 0)
		{
			sign = "-";
		}
		return string.Format(sign+"{0:D2}:{1:D2}:{2:D3}", Mathf.Abs(minutes), Mathf.Abs(seconds), Mathf.Abs(milliSeconds));
	}

	void Update()
	{
		foreach(XInput x in xInput)
		{
			x.Update();
			if(x.leftStick != Vector2.zero)
			{
				// Set by any non-zero left stick and never cleared here.
				isUsingJoystick = true;
			}
		}
		
		UpdateDebug();
	}
	
	void UpdateDebug()
	{
		if(Input.GetKey(KeyCode.Tab))
		{
			Time.timeScale = 4;
		}
		else if(Time.timeScale == 4)
		{
			// Only undoes the Tab speed-up; other time scales, such as 0, are left alone.
			Time.timeScale = 1;
		}
	}
	
	public static Vector3 GetAxisAlignedVector3(Vector3 point)
	{
		// Keeps only the largest component and returns its unit vector; for example, (3,-5,1)
		// gives (0,-1,0). Ties go to the later axis: (2,2,1) gives (0,1,0) and (1,1,1) gives
		// (0,0,1).
		if(Mathf.Abs(point.x) > Mathf.Abs(point.y))
		{
			if(Mathf.Abs(point.x) > Mathf.Abs(point.z))
			{
				point.y = 0;
				point.z = 0;
			}
			else
			{
				point.x = 0;
				point.y = 0;
			}
		}
		else
		{
			if(Mathf.Abs(point.y) > Mathf.Abs(point.z))
			{
				point.x = 0;
				point.z = 0;
			}
			else
			{
				point.x = 0;
				point.y = 0;
			}
		}
		
		return point.normalized;
	}

	public static Vector3 GetWorldPosition(Vector2 point)
	{
		Vector3 worldPosition = point;
		// Unlike GUIManager.GetWorldPosition, this uses the main camera and does not reset z,
		// returning the point on the plane z = 0 for a camera looking along +z.
		worldPosition.z = -Camera.main.transform.position.z;
		return Camera.main.ScreenToWorldPoint(worldPosition);
	}
}
