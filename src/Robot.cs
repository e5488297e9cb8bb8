/*
 * Manages a robot made of child Part objects and moves it between building, play and death through
 * the StateMachine base state. Start resets health and runs LoadSequence, which loads a saved
 * layout or falls back to the inline data string or the default part list, then freezes the robot
 * for editing. Play saves the layout under the current level key, then PrepareForPlay thaws the
 * parts and connects them outward from the core part. Update reads the controller's flags for
 * self-destruct and flips and ticks the energies; FixedUpdate drives the self-righting rotation
 * started by Flip. Layouts are stored as semicolon-separated part records in PlayerPrefs or text
 * files, with connections kept as part and connector ids that are resolved after every part has
 * been created.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;

public class Robot : StateMachine<Robot.State>
{
    /// <summary>
    /// Play sets Idle, Freeze sets Freeze, and Die sets Dead. Dead stops TakeDamage and repeated
    /// Die calls from acting again.
    /// </summary>
    public enum State { Idle, Builder, Ready, Dead, Freeze };
    public enum AttackEnergyState { Idle, Delay, Fill, FillFromZero };

    /// <summary>
    /// These tune the push each part gets in Die. explosionForceRandom is 0, so the random term
    /// adds nothing and every push uses 500.
    /// </summary>
    const float explosionForce = 500f;
    const float explosionForceRandom = 0f;
    const float explosionRadius = 50f;
    const float upwardsModifier = 50f;

    /// <summary>
    /// Heal caps health at this value. TakeDamage has no lower bound, so health can drop below
    /// zero.
    /// </summary>
    public const float MAX_HEALTH = 100f;
    public float health { get; private set; }
	
	/// <summary>
	/// Selects this robot's slot in Global.guiManagers, builders and cameraControls, and becomes
	/// part of its level-type save key. Respawn copies it to the new instance.
	/// </summary>
	public int index = 0;
	
	/// <summary>
	/// Mean of the part local positions, computed at PrepareForPlay. It stays in local space so
	/// GetWorldFocusPosition follows the robot as it moves.
	/// </summary>
	private Vector3 averagePartLocalPosition;
	
    public RobotPart[] defaultRobotParts;
    [HideInInspector]
    public List<Part> parts; //valid and used parts for robot
    public PartColor[] partColors;

    public RobotController controller;

	/// <summary>
	/// Assigned by CreatePart when the prefab's type is Core. Connect starts from it, so a Core
	/// part must have been created before Play.
	/// </summary>
	Part partCore;

    /// <summary>
    /// When true, LoadSequence loads the name stored in the lastRobotFilename pref instead of the
    /// save for the current level type.
    /// </summary>
    public bool loadLastRobotFile = false;
	
	bool isFlipping = false;
	
    public Transform body; //always equal to this.transform

	/// <summary>
	/// Layout in SaveToString format. LoadDefault prefers it over defaultRobotParts whenever it is
	/// non-empty.
	/// </summary>
	public string dataString;
	
	public int collectedOrbs;
	
	/// <summary>
	/// Captured in Awake so Respawn can place the replacement robot at the starting pose.
	/// </summary>
	private Vector3 originalPosition;
	private Quaternion originalRotation;
	/// <summary>
	/// Set only by Respawn on the new instance, so that its Start goes straight into Play.
	/// </summary>
	private bool playOnStart = false;
	
	public Energy attackEnergy = new Energy(1f, 1f, 50f);
	public Energy boostEnergy = new Energy(1f, 1f, 50f);
	
    public AttackEnergyState attackEnergyState = AttackEnergyState.Idle;
	
	/// <summary>
	/// Each FlipDirection needs strictly more than 33.333. From 100 that allows three flips (100 →
	/// 66.667 → 33.334 → 0.001). At 50 per second, the pool refills from empty in two seconds.
	/// </summary>
	const float flipEnergyUse = 33.333f;
	const float flipEnergyRecoverRate = 50f;
	float flipEnergy = 100f;
	
	/// <summary>
	/// Used by Flip and FixedUpdate. The speed is in degrees per second about the forward axis,
	/// starting at 540 and never going below 90. flipDir picks the spin sense, and flipToUp picks
	/// whether world up or down is the target.
	/// </summary>
	private float flipSpeed;
	private float flipAcceleration;
	private float maxFlipSpeed = 540f;
	private float minFlipSpeed = 90f;
	private float flipDir = 1f;
	private float flipToUp = 1f;
	
	/// <summary>
	/// Written first in every save string. LoadFromString and RobobaseFileMeetsPartRequirements
	/// accept this version and version 4.
	/// </summary>
	private const int fileVersion = 5;

    /// <summary>
    /// When false, parts loaded from dataString are marked uneditable in LoadDefault.
    /// </summary>
    public bool canEditDefaultParts = true; //for demos/trailers

	/// <summary>
	/// Keeps the root body out of physics while parts are built. Thaw later turns kinematic off.
	/// </summary>
	void Awake() {
		rigidbody.isKinematic = true;
		
		originalPosition = transform.position;
		originalRotation = transform.rotation;
	}

    /// <summary>
    /// Fallback layout: dataString if present (then frozen), otherwise defaultRobotParts. Callers
    /// clear existing children first when needed.
    /// </summary>
    void LoadDefault()
    {
        if (this.dataString != string.Empty)
        {
            LoadFromString(this.dataString);
            if (!canEditDefaultParts)
            {
                var parts = GetComponentsInChildren<Part>();
                foreach (Part part in parts)
                {
                    part.canEdit = false;
                }
            }
            Freeze();
        }
        else
        {
            InitDefaultRobotParts();
        }

    }

	/// <summary>
	/// Order of attempts: a saved file first; if that yields zero parts (no key, empty string or
	/// rejected version), then the built-in default.
	/// </summary>
	void LoadSequence()
    {
		int partsLoaded = 0;

        if (loadLastRobotFile)
        {
            string lastRobotFilename = PlayerPrefs.GetString ("lastRobotFilename");
            if (lastRobotFilename != null)
            {
                partsLoaded = Load(lastRobotFilename);
            }
        }
        else
        {
            partsLoaded = LoadForLevelType();
        }

        if (partsLoaded == 0)
        {
            Debug.LogWarning("Could not load robot, loading default parts");
            LoadDefault();
        }

        state = State.Builder;
        Freeze (); //make sure its frozen
    }

	
	// Use this for initialization
	void Start () {

		// Health is restored before loading, so a respawned instance starts full.
		health = MAX_HEALTH;
		
		LoadSequence();
		
		if (playOnStart)
		{
			Play();
			// Shown here, so the in-game menu finds this robot with its parts, not the dead one.
			Global.guiManagers[this.index].SetMenuGroup(MenuGroupName.InGame);
		}
	}
	
	/// <summary>
	/// Respawn runs after 3 seconds via Invoke, by method name.
	/// </summary>
	public void CueRespawn()
	{
		Invoke("Respawn", 3f);
	}

    /// <summary>
    /// Turns input off and clears it, and stops every child AudioSource so looping part sounds end.
    /// </summary>
    public void OnWin()
    {
        this.controller.isOn = false;
		this.controller.ClearData();
		Debug.LogWarning("on win");
		StopAudioSources();
	}

	void StopAudioSources()
	{
		var sources = GetComponentsInChildren<AudioSource>();
		foreach (AudioSource source in sources)
		{
			source.Stop();
		}
	}
	
	/// <summary>
	/// Builds a fresh robot from the prefab at the Awake pose with the same index. playOnStart
	/// makes its Start call Play. The camera is pointed at it before this robot and its controller
	/// are destroyed.
	/// </summary>
	void Respawn()
	{
		Robot robot = (Robot)Instantiate(Global.prefabs.robot, originalPosition, originalRotation);
		robot.index = this.index;
		robot.playOnStart = true;
		
		Global.cameraControls[this.index].FollowRobot(robot);
		
		Destroy (this.controller.gameObject);
		Destroy (gameObject);
	}

    /// <summary>
    /// Ids follow list order (0, 1, 2…), replacing the id CreatePart assigned.
    /// </summary>
    public void InitDefaultRobotParts()
    {
		int i = 0;
        foreach (RobotPart robotPart in this.defaultRobotParts)
        {
            Part newPart = CreatePart(robotPart.partName, robotPart.position, robotPart.rotation);
			newPart.id = i;
			i++;
        }
    }
	


	
	//call from robot builder
	public Part CreatePart (Part.Name partName, Vector3 position, Vector3 eulerAngles)
    {
		// The new part is parented under this robot with a local pose, gets the next free id and
		// colour index 0, and is recorded as partCore if its prefab is a Core.
		Part partPrefab = Global.GetPartPrefabByName(partName);
		Part part = (Part)Instantiate(partPrefab);
		part.transform.parent = transform;
		part.transform.localPosition = position;
		part.transform.localEulerAngles = eulerAngles;
		part.id = GetNextPartID();
		SetPartColorFromIndex(part, 0);
		
		if (partPrefab.type == Part.Type.Core)
		{
			this.partCore = part;
		}
        return part;
    }
	
	/// <summary>
	/// Converts the stored local mean to world space with the robot's current transform.
	/// </summary>
	public Vector3 GetWorldFocusPosition()
	{
		return transform.TransformPoint(averagePartLocalPosition);
	}
	
	/// <summary>
	/// Example: parts at local (0,0,0) and (2,0,0) give (1,0,0). With no parts, the result is zero
	/// rather than a division by zero.
	/// </summary>
	void CalculateAveragePartLocalPosition()
	{
		this.averagePartLocalPosition = Vector3.zero;
		int count = 0;
		var parts = GetComponentsInChildren<Part>();
		foreach (Part part in parts)
		{
			this.averagePartLocalPosition += part.transform.localPosition;
			count++;
		}
		if (count == 0)
		{
			this.averagePartLocalPosition = Vector3.zero;
		}
		else
		{
			this.averagePartLocalPosition /= count;
		}
	}
	
	/// <summary>
	/// Shifts every Part in world space. The robot root stays where it is.
	/// </summary>
	public void MoveParts(Vector3 move)
	{
		var parts = GetComponentsInChildren<Part>();
		foreach (Part part in parts)
		{
			part.transform.position += move;
		}
	}

    /// <summary>
    /// Overwrites the named save with an empty string, which loads as zero parts, then rebuilds the
    /// default robot.
    /// </summary>
    public void Clear(string name)
    {
        PlayerPrefs.SetString("ROBOT:" + name, string.Empty);
		Reset();
    }
    
	public void Reset()
    {
        DestroyChildren();
		// Guards against a missing builders array or slot, which LoadFromString does not check per
		// slot.
		if (Global.builders != null && Global.builders.Length > this.index && Global.builders[this.index] != null)
		{
        	Global.builders[this.index].ClearUsedPartQuantities();
		}
        LoadDefault();
    }

    /// <summary>
    /// The Core is skipped, so only non-core locked parts count.
    /// </summary>
    public bool HasUneditableParts()
    {
        var parts = GetComponentsInChildren<Part>();
        foreach (var part in parts)
        {
            if (!part.canEdit && part.type != Part.Type.Core) { return true; }
        }
        return false;
    }

    public void RefreshConnectors()
    {
        var parts = GetComponentsInChildren<Part>();
        foreach (Part part in parts)
        {
            part.RefreshConnectors();
        }
    }

    /// <summary>
    /// Damage is ignored once Dead. Reaching zero or below calls Die, which may still refuse if the
    /// scene disallows death. The health bar refreshes in every case.
    /// </summary>
    public void TakeDamage(Damage damage)
    {
        if (state != State.Dead)
        {
            health -= damage.amount;
            if (health <= 0)
            {
                Die();
            }
        }

        Global.guiManagers[this.index].UpdateHealthBar(this);
    }

    /// <summary>
    /// Not blocked by the Dead state. Example: 90 + 25 is clamped to 100.
    /// </summary>
    public void Heal(float amount)
    {
        Debug.Log("Heal: " + amount);
        health += amount;
        if (health > MAX_HEALTH)
        {
            health = MAX_HEALTH;
        }

        Global.guiManagers[this.index].UpdateHealthBar(this);
    }

    /// <summary>
    /// Format is "version;" followed by one record per part,
    /// "name|px|py|pz|ex|ey|ez|color|id|connectPartId|connectorId|canEdit|;". The connection pair
    /// is -1|-1 when unconnected. Floats go through default ToString, and LoadFromString reads them
    /// back by the same field positions.
    /// </summary>
    public string SaveToString()
    {
        string s = string.Empty;
        s += fileVersion + ";";

        var parts = GetComponentsInChildren<Part>();
        foreach (Part part in parts)
        {
            s +=
                string.Empty + (int)part.name + "|" +
                part.transform.localPosition.x + "|" +
                part.transform.localPosition.y + "|" +
                part.transform.localPosition.z + "|" +
                part.transform.localEulerAngles.x + "|" +
                part.transform.localEulerAngles.y + "|" +
                part.transform.localEulerAngles.z + "|" +
                part.colorIndex + "|";
            s += part.id + "|";
            if (part.connectTo == null)
            {
                s += "-1|-1|";
            }
            else
            {
                // Stores the target part's id and the connector's id. FindAndSetPartReferences
                // turns them back into references after loading.
                s += part.connectTo.GetPart().id + "|" + part.connectTo.id + "|";
            }

            s += (part.canEdit ? 1 : 0) + "|";
			
			s += ";";
        }

        return s;

    }


    /// <summary>
    /// Returns how many parts were created; 0 for null, empty or an unsupported version. Records
    /// are parsed by position, so the layout must match SaveToString.
    /// </summary>
    public int LoadFromString(string data)
    {


        int partsLoaded = 0;

        if (data == null || data == string.Empty)
        {
            return 0;
        }
		
        string[] parts = data.Split(';');
        int index = -1;
		int incomingVersion = -1;
        foreach (string part in parts)
        {
            index++;

            if (index == 0) //version
            {
                // A non-numeric version makes Convert.ToInt32 throw FormatException.
                incomingVersion = System.Convert.ToInt32(part);
                if (incomingVersion == fileVersion)
                {
                    Debug.LogWarning("file version correct: " + incomingVersion);
                    continue;
                }
                else if (incomingVersion == 4)
                {
                    Debug.LogWarning("file version is: " + incomingVersion + " not: " + fileVersion + " but it is supported");
                    continue;
                }
                else
                {
                    Debug.LogWarning("version incorrect, expected: " + fileVersion + " got: " + incomingVersion);
                    return 0;
                }

            }

            // The existing parts go once the version is accepted, so a refused string keeps them.
            if (index == 1) DestroyChildren(); //get rid of existing parts

            string[] pieces = part.Split('|');
            string piece = pieces[0];

            // The trailing ';' of a save leaves an empty final record, which ends the loop here.
            if (piece == null || piece == string.Empty) { break; }

            Part.Name partName = (Part.Name)System.Convert.ToInt32(piece);
            Vector3 position = new Vector3(System.Convert.ToSingle(pieces[1]), System.Convert.ToSingle(pieces[2]),
                                           System.Convert.ToSingle(pieces[3]));
            Vector3 eulerAngles = new Vector3(System.Convert.ToSingle(pieces[4]), System.Convert.ToSingle(pieces[5]),
                                           System.Convert.ToSingle(pieces[6]));
            int colorIndex = System.Convert.ToInt32(pieces[7]);

            // CreatePart supplies a new id and colour 0, and both are overwritten below with the
            // stored values. Stored ids therefore have to be unique for GetPartByID to resolve
            // connections.
            Part newPart = CreatePart(partName, Vector3.zero, Vector3.zero);
            newPart.transform.localPosition = position;
            newPart.transform.localEulerAngles = eulerAngles;
            SetPartColorFromIndex(newPart, colorIndex);
            newPart.id = System.Convert.ToInt32(pieces[8]);
            newPart.connectToPartID = System.Convert.ToInt32(pieces[9]);
            newPart.connectorID = System.Convert.ToInt32(pieces[10]);

            if (Global.builders != null)
            {
                // Counts each loaded part against this robot's builder quantities.
                // LoadFromRobobase clears those counts first.
                Global.builders[this.index].ChangePartUsed(newPart.name, 1, false);
            }

            // Version 4 records are not read at index 11, so canEdit keeps the value the
            // instantiated prefab had.
            if (incomingVersion == 4) //prevent bug where old parts can be editable
            {
                //do nothing
            }
            else
            {
                newPart.canEdit = System.Convert.ToInt32(pieces[11]) != 0;
            }

            partsLoaded++;
        }
		
		//refresh the part list
        if (Global.builders != null)
        {
            Global.builders[this.index].RefreshUsedParts();
        }

        // Connections are resolved only after all parts exist, because a record can refer to a
        // part that appears later in the string.
        FindAndSetPartReferences();

        return partsLoaded;
		
    }

    void PartDied(Part part)
    {
        Global.builders[this.index].ChangePartUsed(part.name, -1, true);

        if (state == State.Builder)
        {

        }
    }

	/// <summary>
	/// Returns the first Core found among the children, or null.
	/// </summary>
	public Part GetCorePart()
	{
        var parts = GetComponentsInChildren<Part>();
        foreach (Part part in parts)
        {
            if (part.type == Part.Type.Core)
			{
				return part;
			}
        }
		
		return null;
	}
	
    public Part GetPartOverlappingPoint(Vector3 point, float radius)
    {
        // Only colliders on the "Part" layer are tested. The first hit is used, and its Part is
        // looked for on the collider, then its parent, then its grandparent.
        int layerMask = 1 << LayerMask.NameToLayer("Part");

        Collider[] colliders = Physics.OverlapSphere(point, radius, layerMask);
        if (colliders != null && colliders.Length > 0)
        {
            Part part = colliders[0].GetComponent<Part>();
            if (part == null)
            {
                part = colliders[0].transform.parent.GetComponent<Part>();
				if (part == null)
				{
					part = colliders[0].transform.parent.parent.GetComponent<Part>();
				}
            }
            
            return part;
        }

        return null;
    }

    public Part GetPartNearPoint(Vector3 point, Part ignorePart = null)
    {
        Part closestPart = null;
        // -1 marks "nothing found yet", since real distances are never negative. Returns null when
        // every part is ignorePart or there are no parts.
        float distance = -1;
        
        Part[] parts = GetComponentsInChildren<Part>();
        foreach (Part part in parts)
        {
            if (part != ignorePart)
            {
                float testDistance = (point - part.GetWorldCenterPoint()).magnitude;
                if (distance == -1 || testDistance < distance)
                {
                    distance = testDistance;
                    closestPart = part;
                }
            }
        }

        return closestPart;
    }

    /// <summary>
    /// A -1 in either id means unconnected. A missing target part or connector silently leaves the
    /// part unconnected.
    /// </summary>
    void FindAndSetPartReferences()
    {
        var parts = GetComponentsInChildren<Part>();
        foreach (Part part in parts)
        {
            if (part.connectToPartID != -1 && part.connectorID != -1)
            {
                Part connectToPart = GetPartByID(part.connectToPartID);
                if (connectToPart != null)
                {
                    Connector connector = connectToPart.GetConnectorByID(part.connectorID);
                    if (connector)
                    {
                        part.SetConnectTo(connector);
                        part.partConnectTo = connector.GetPart();
                    }
                }
            }
        }
    }




    /// <summary>
    /// Parts with colour textures take the index as given. Otherwise the index must be within
    /// partColors, or the colour is left unchanged.
    /// </summary>
    public void SetPartColorFromIndex(Part part, int colorIndex)
    {
        if (part.colorTextures.Length > 0)
        {
            part.SetColorTexture(colorIndex);
        }
        else
        {
            if (colorIndex >= 0 && colorIndex < partColors.Length)
            {
                part.SetColor(colorIndex, partColors[colorIndex].color);
            }
        }
    }

	public bool IsAnyPartConnectedTo(Part rootPart)
    {
        Part[] parts = GetComponentsInChildren<Part>();
        foreach (Part part in parts)
        {
            if (part.IsConnectedToPart(rootPart)) { return true; }
        }
        return false;
    }


    /// <summary>
    /// Removes the PlayerPrefs key outright, whereas Clear stores an empty string.
    /// </summary>
    public void Erase(string name)
    {
        PlayerPrefs.DeleteKey("ROBOT:" + name);
    }

    /// <summary>
    /// Also records the name as lastRobotFilename, which LoadSequence uses when loadLastRobotFile
    /// is set.
    /// </summary>
    public void Save(string name)
    {
        Debug.LogWarning("Saving robot named: " + name);
		PlayerPrefs.SetString ("lastRobotFilename", name);
        string s = SaveToString();
        PlayerPrefs.SetString("ROBOT:" + name, s);
    }
	
	public void Export()
	{
        string s = this.SaveToString();
		StartCoroutine (CoExport (s));
	}
	
	public void Import (string filename)
	{
        
		StartCoroutine (CoImport (filename));
	}

    /// <summary>
    /// The string is captured when Export is called, and the write happens one frame later.
    /// </summary>
    IEnumerator CoExport(string s)
    {
        yield return 0;

        string dataPath = Application.dataPath;
        // Removing ':', '/' and '\' turns the data path into a single name part, so the file is
        // written as a relative path. For example, "C:/Game/Data" becomes "CGameData".
        dataPath = dataPath.Replace(":", string.Empty);
        dataPath = dataPath.Replace("/", string.Empty);
        dataPath = dataPath.Replace("\\", string.Empty);

        string robotName = "robot_export_" + dataPath + "_" + Application.loadedLevelName + "_" + this.index + ".txt";
        Debug.LogWarning("robotName: " + robotName);
        File.WriteAllText(robotName, s);
    }

    /// <summary>
    /// Waits one frame, then loads and freezes. ReadAllText throws if the file cannot be read.
    /// </summary>
    IEnumerator CoImport(string filename)
    {
        yield return 0;
        LoadFromString(File.ReadAllText(filename));
        Freeze();
    }
	
	/// <summary>
	/// The key is "ROBOT:" + name. A missing key reads as an empty string, which returns 0 parts.
	/// Every load also writes an export file.
	/// </summary>
	public int Load(string name)
	{
		Debug.LogWarning("Loading robot named: " + name);
		PlayerPrefs.SetString("lastRobotFilename", name);
		
		string s = PlayerPrefs.GetString("ROBOT:" + name);
		int partsLoaded = LoadFromString(s);
		
		Export();
		
		return partsLoaded;
	}

    void DestroyChildren()
    {
        foreach (Transform child in transform)
        {
            Part part = child.GetComponent<Part>();
            if (part)
            {
                // Destroy takes effect at the end of the frame, so these parts still show up in
                // GetComponentsInChildren during the same LoadFromString. At -1000 they neither
                // raise GetNextPartID nor match any saved id.
                part.id = -1000; //guaranteed not to be in use anymore
            }
            Destroy(child.gameObject);
        }
    }

    void DestroyParts()
    {
        Part[] parts = GetComponentsInChildren<Part>();
        foreach (Part part in parts)
        {
            Destroy(part.gameObject);
        }
    }

    /// <summary>
    /// The focus point is taken from the frozen builder layout before anything moves. Parts are
    /// thawed before Connect joins them from the core, and colliders are toggled over one frame
    /// afterwards.
    /// </summary>
    public void PrepareForPlay()
    {
		CalculateAveragePartLocalPosition();
		RefreshPartsList();
        Thaw();
        Connect();
        NerfConnectors();

        StartCoroutine(FixColliders());
    }

    /// <summary>
    /// Colliders are disabled, left off for one frame, then re-enabled. The empty catch lets the
    /// loop carry on past any collider that throws.
    /// </summary>
    IEnumerator FixColliders()
    {
        var colliders = GetComponentsInChildren<Collider>();
        foreach (Collider collider in colliders)
        {
            collider.enabled = false;
        }
        yield return 0;
        foreach (Collider collider in colliders)
        {
            try
            {
                collider.enabled = true;
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Root mass becomes 4 when there are no wheels or motors, and 1 otherwise.
    /// </summary>
    void HackFixes()
    {
        bool hasWheelsOrMotors = false;
        PartWheel wheel = GetComponentInChildren<PartWheel>();
        if (wheel != null) { hasWheelsOrMotors = true; }
        PartMotor motor = GetComponentInChildren<PartMotor>();
        if (motor != null) { hasWheelsOrMotors = true; }

        if (!hasWheelsOrMotors)
        {
            Debug.LogWarning("Setting robot mass up because it doesn't have wheels/motors");
            rigidbody.mass = 4f;
        }
        else
        {
            rigidbody.mass = 1f;
        }
    }

    void KinematicOff()
    {
        rigidbody.isKinematic = false;
        rigidbody.WakeUp();
    }


    /// <summary>
    /// The layout is saved under the level key first, so Edit can reload exactly what was played.
    /// </summary>
    public void Play()
    {
		SaveForLevelType();
		GameEventTracker.Log("Builder.Play", string.Empty);
		GameEventTracker.Log("RobotSaveString", "\n{\n" + SaveToString() + "\n}\n");
		
		PrepareForPlay();
        state = State.Idle;
        controller.isOn = true;
		LogPosition();
    }
	
	void RefreshPartsList()
	{
        Part[] parts = GetComponentsInChildren<Part>();
        foreach (Part part in parts)
        {
            this.parts.Add(part);
        }
	}

    /// <summary>
    /// Puts the root back at the origin and reloads the level-type save over the current parts,
    /// which may have moved or broken during play.
    /// </summary>
    public void Edit()
    {
        controller.isOn = false;
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;
        LoadForLevelType();
		Freeze ();
    } 
	
	/// <summary>
	/// Upside down means a roll of 95 up to but not including 265 degrees. For example, 180 counts
	/// and 90 does not.
	/// </summary>
	public bool IsUpsideDown()
	{
		return (transform.eulerAngles.z >= 95f && transform.eulerAngles.z < 265f);
	}
	
    /// <summary>
    /// Example: index 1 on a battle level named "arena" gives "battle:1:ARENA". Save then prefixes
    /// it with "ROBOT:". An unrecognised scene type gives "".
    /// </summary>
    public string GetFilenameForLevelType(string levelName)
    {
		Global.scene.DetectType();
		switch (Global.scene.type)
		{
		case Scene.Type.Challenge:
			return "challenge:"+this.index+":" + levelName.ToUpper();
		case Scene.Type.Battle:
			return "battle:"+this.index+":" + levelName.ToUpper();
		case Scene.Type.Sandbox:
			return "sandbox:"+this.index+":" + levelName.ToUpper();
		case Scene.Type.Coop:
			return "coop:"+this.index+":" + levelName.ToUpper();
		default:
			return string.Empty;
		}
    }
	
	/// <summary>
	/// Stored under "ROBOT:robobase:" + name.
	/// </summary>
	public void SaveToRobobase(string name)
	{
		Global.robobase.AddRobot(name);
		Save(GetRobobaseFilename(name));
	}
	
	/// <summary>
	/// The builder's used counts are cleared before Load, because LoadFromString adds one count per
	/// loaded part.
	/// </summary>
	public void LoadFromRobobase(string name)
	{
		if (Global.robobase.HasRobot(name)
            && RobobaseFileMeetsPartRequirements(name))
		{
			Global.builders[this.index].ClearUsedPartQuantities();
			Load(GetRobobaseFilename(name));
			Freeze(); //put into builders' freeze mode
		}
	}
	
	public bool HasPartType(Part.Type partType)
	{
		var parts = GetComponentsInChildren<Part>();
		foreach (Part part in parts)
		{
			if (part.type == partType) { return true; }
		}
		
		return false;
	}
	
	public bool HasPartTypeWithInputGroup(Part.Type partType, Part.InputGroup inputGroup)
	{
		var parts = GetComponentsInChildren<Part>();
		foreach (Part part in parts)
		{
			if (part.type == partType && part.inputGroup == inputGroup) { return true; }
		}
		
		return false;
	}
	
	public void CollectOrb(Orb orb)
	{
		collectedOrbs++;
		Global.scene.OnRobotCollectedOrb(this, orb);
	}
	
	public PartCamera GetFirstPartCamera()
	{
		PartCamera[] cameras = GetComponentsInChildren<PartCamera>();
		foreach (PartCamera camera in cameras)
		{
			return camera;
		}
		return null;
	}
	
	/// <summary>
	/// Returns true when the save is missing or empty. Returns false for an unsupported version, an
	/// unavailable part, or too many of one part.
	/// </summary>
	public bool RobobaseFileMeetsPartRequirements(string name)
    {
        // Indexed by (int)Part.Name, so every name value must be below Part.Name.Max.
        int[] partsCount = new int[(int)Part.Name.Max];

        name = "ROBOT:" + GetRobobaseFilename(name);

        string s = PlayerPrefs.GetString(name);
        if (s != string.Empty && s != null)
        {
            string[] parts = s.Split(';');
            int index = -1;
            foreach (string part in parts)
            {
                index++;

                if (index == 0)
                {
					int incomingVersion = System.Convert.ToInt32(part);
                	if (incomingVersion == fileVersion)
                	{
                    	Debug.LogWarning("file version correct: " + incomingVersion);
                    	continue;
                	}
                	else if (incomingVersion == 4)
                	{
                    	Debug.LogWarning("file version is old: " + incomingVersion + " but we'll still support it");
                    	continue;
                	}
                	else
                	{
                    	Debug.LogWarning("version incorrect, expected: " + fileVersion + " got: " + incomingVersion);
                    	return false;
                	}
				}

                string[] pieces = part.Split('|');
                string piece = pieces[0];

                if (piece == null || piece == string.Empty) { break; }
                Part.Name partName = (Part.Name)System.Convert.ToInt32(piece);
                Debug.LogWarning("Checking if part: " + partName + " is available");
                // Example: with a limit of 2, the third record of the same part makes the count 3,
                // which is over the limit, so the check fails.
                if (Global.builders == null || this.index >= Global.builders.Length) { return false; }
				if (Global.builders[this.index].IsPartAvailable(partName))
                {
                    partsCount[(int)partName]++;
                    if (partsCount[(int)partName] > Global.builders[this.index].GetPartsLimit(partName))
                    {
                        Debug.LogWarning("it isn't, but the limit is too low");
                        return false;
                    }
                }
                else
                {
                    Debug.LogWarning("is isn't...");
                    return false;
                }
            }
        }
        else
        {
            Debug.LogWarning("no data found for: " + name);
        }

        return true;
    }
	
	string GetRobobaseFilename(string name)
	{
		return "robobase:" + name;
	}
	
	public void EraseForLevelType()
	{
		Erase(GetFilenameForLevelType(Application.loadedLevelName));
	}
	
	public void SaveForLevelType()
	{
        this.Save(GetFilenameForLevelType(Application.loadedLevelName));
	}
	
	/// <summary>
	/// Returns the part count from Load, where 0 means nothing usable was found.
	/// </summary>
	public int LoadForLevelType()
	{
        return this.Load(GetFilenameForLevelType(Application.loadedLevelName));
    }

    public Part GetHighestPart()
    {
        // Parts at or below -1000 world height are never picked, so the result can be null even
        // when parts exist.
        float highest = -1000f;
        Part highestPart = null;
        foreach (Part part in GetComponentsInChildren<Part>())
        {
            if (part.transform.position.y > highest)
            {
                highest = part.transform.position.y;
                highestPart = part;
            }
        }

        return highestPart;
    }

    /// <summary>
    /// Invoke schedules the next call every 4 seconds, for as long as this component runs.
    /// </summary>
    void LogPosition()
    {
        GameEventTracker.Log("RobotPosition", string.Empty, transform.position);
        Invoke("LogPosition", 4f);
    }
	
	/// <summary>
	/// selfDestruct calls Die every frame it is set, and Die's Dead check makes the repeats
	/// harmless. Left and right flips can both fire in one frame, each spending energy. The GUI
	/// bars refresh only when an energy reports that it changed.
	/// </summary>
	void Update()
    {
        if (this.controller.data.selfDestruct)
        {
            Die();
        }

        if (this.controller.data.flipLeft)
        {
			FlipDirection (-1f);
        }
        if (this.controller.data.flipRight)
        {
			FlipDirection (1f);
        }
		
		this.boostEnergy.Update();
		if (this.boostEnergy.changed)
		{
			Global.guiManagers[this.index].UpdateBoostBar(this);
		}
		
		this.attackEnergy.Update();
		if (this.attackEnergy.changed)
		{
			Global.guiManagers[this.index].UpdateAttackBar(this);
		}
		
		if (this.flipEnergy < 100f)
		{
			this.flipEnergy += flipEnergyRecoverRate * Time.deltaTime;
			if (this.flipEnergy > 100f)
			{
				this.flipEnergy = 100f;
			}
		}
    }

    /// <summary>
    /// Applies a VelocityChange along the robot's up axis: up on wheels and motors at negative
    /// local x, down on those at positive x. This rolls the robot, and the direction argument
    /// reverses the roll.
    /// </summary>
    public void FlipDirection(float direction = 1f)
    {
		if (this.flipEnergy > flipEnergyUse)
		{
			this.flipEnergy -= flipEnergyUse;


            const float flipForce = 10f;

			float mass = 1;
            PartWheel[] wheels = GetComponentsInChildren<PartWheel>();
            foreach (PartWheel wheel in wheels)
            {
                if (wheel.transform.localPosition.x < 0f)
                {
					wheel.rigidbody.AddForce(transform.up * flipForce * mass * direction, ForceMode.VelocityChange);
                }
                else
                {
                    wheel.rigidbody.AddForce(transform.up * -flipForce * mass * direction, ForceMode.VelocityChange);
                }
            }

            PartMotor[] motors = GetComponentsInChildren<PartMotor>();
            foreach (PartMotor motor in motors)
            {
                if (motor.transform.localPosition.x < 0f)
                {
                    motor.rigidbody.AddForce(transform.up * flipForce * mass * direction, ForceMode.VelocityChange);
                }
                else
                {
                    motor.rigidbody.AddForce(transform.up * -flipForce * mass * direction, ForceMode.VelocityChange);
                }
            }
			
		}
    }
	
	/// <summary>
	/// Ignored while a flip is running. The target is the opposite of the current orientation: if
	/// up currently points up, the target is up pointing down. The roll angle then picks the spin
	/// sense, for example a roll of 30 degrees while upright gives flipDir 1.
	/// </summary>
	public void Flip()
	{
		if (!isFlipping)
		{
			isFlipping = true;
			flipSpeed = maxFlipSpeed;
			
			if (Vector3.Dot(transform.up, Vector3.up) > 0f)
			{
				flipToUp = -1f;
				if (transform.eulerAngles.z > 0f)
				{
					if (transform.eulerAngles.z < 180f)
					{
						flipDir = 1f;
					}
					else
					{
						flipDir = -1f;
					}
				}
				else
				{
					flipDir = -1f;
				}
			}
			else
			{
				flipToUp = 1f;
				if (transform.eulerAngles.z > 0f)
				{
					if (transform.eulerAngles.z < 180f)
					{
						flipDir = -1f;
					}
					else
					{
						flipDir = 1f;
					}
				}
				else
				{
					flipDir = 1f;
				}
			}
		}
	}

    void FixedUpdate()
    {
		if (isFlipping)
		{
			Debug.LogWarning("isFlipping");
			
			// Stops once up is within about 18 degrees of the target (a dot product above 0.95).
			// Until then the robot rotates and rises 2 units per second.
			if (Vector3.Dot(transform.up, Vector3.up * flipToUp) > 0.95f)
			{
				Debug.Log("flipped successfully");
				isFlipping = false;
			}
			else
			{
				transform.Rotate(Vector3.forward * flipSpeed * flipDir * Time.deltaTime);
				flipSpeed += flipAcceleration * Time.deltaTime;
				if (flipSpeed < minFlipSpeed)
				{
					flipSpeed = minFlipSpeed;
				}
				transform.position += Vector3.up * 2f * Time.deltaTime;
			}
		}
    }

    /// <summary>
    /// Needs partCore set. ConnectionComplete runs 0.2 seconds later, after the recursive
    /// connection.
    /// </summary>
    public void Connect()
    {
        partCore.MoveBodyTo(transform);
        partCore.ConnectRecursive();


        Invoke("ConnectionComplete", 0.2f);
    }
	
	/// <summary>
	/// Impacts up to 4 make no sound. Speed is capped at 10, then mapped to volume (f-4)/6, so an
	/// impact of 7 plays at 0.5. Pitch is random between 0.8 and 1.2.
	/// </summary>
	public void HandleCollisionEnter(Collision collision)
	{
		float f = collision.relativeVelocity.magnitude;
		if (f > 4f)
		{
			const float max = 10f;
			if (f > max) { f = max; }
			
			float volume = ((f-4f) / (max-4f));
			
			Global.sfx.Play("crash", transform.position, volume, 0.8f + Random.value*0.4f);
		}
	}
	
	void OnCollisionEnter(Collision collision)
	{
		HandleCollisionEnter(collision);
	}
	
	void ConnectionComplete()
	{
        Part[] parts = GetComponentsInChildren<Part>();
        foreach (Part part in parts)
        {
            // DontRequireReceiver lets parts that have no OnConnectionComplete method pass without
            // error.
            part.gameObject.SendMessage("OnConnectionComplete", null, SendMessageOptions.DontRequireReceiver);
        }
    }

    void ConnectionHacks()
    {
        Part[] parts = GetComponentsInChildren<Part>();
        foreach (Part part in parts)
        {
            if (part.type == Part.Type.Girder && part.body.transform.parent == transform)
            {
                part.body.transform.parent = body;   
            }
        }
    }

    void LoadOrigin()
    {
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;

        Part[] parts = GetComponentsInChildren<Part>();
        foreach (Part part in parts)
        {
            part.LoadOrigin();
        }
    }

    /// <summary>
    /// Builder mode: the root body turns kinematic and every part freezes. LoadSequence, Edit and
    /// the load paths all end here.
    /// </summary>
    public void Freeze()
    {
        state = State.Freeze;
        rigidbody.isKinematic = true;

        Part[] parts = GetComponentsInChildren<Part>();
        foreach (Part part in parts)
        {
            part.Freeze();
        }
    }

    /// <summary>
    /// Parts are thawed and their bodies woken before the root leaves kinematic mode.
    /// </summary>
    public void Thaw()
    {
        Part[] parts = GetComponentsInChildren<Part>();
        foreach (Part part in parts)
        {
            part.Thaw();
        }

        Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody rigidbody in bodies)
        {
            rigidbody.WakeUp();
        }
		
		Invoke("KinematicOff", 0.001f); //a HACK to have robot wait before un-kinematic. It won't be imported in this.transform otherwise if it was instanced from a prefab
    }

    public void DisableConnectors()
    {
        Connector[] connectors = GetComponentsInChildren<Connector>();
        foreach (Connector connector in connectors)
        {
            connector.gameObject.SetActiveRecursively(false);
        }
    }
	
	public void DestroyConnectors()
    {
        Connector[] connectors = GetComponentsInChildren<Connector>();
        foreach (Connector connector in connectors)
        {
			Destroy(connector.gameObject);
        }
    }

    /// <summary>
    /// Applied in PrepareForPlay after Connect, to every connector whether connected or not.
    /// </summary>
    public void NerfConnectors()
    {
        Connector[] connectors = GetComponentsInChildren<Connector>();
        foreach (Connector connector in connectors)
        {
            connector.Nerf();
        }
    }

    /// <summary>
    /// Keeps only connectors that report being connected.
    /// </summary>
    public void DestroyUnusedConnectors()
    {
        Connector[] connectors = GetComponentsInChildren<Connector>();
        foreach (Connector connector in connectors)
        {
            if (!connector.IsConnected())
            {
                Destroy(connector.gameObject);
            }
        }
    }

    public void Die()
    {
        // Both the scene's permission and the not-yet-Dead state are required, so Die acts at most
        // once per robot.
        if (Global.scene.CanRobotDie(this) && state != State.Dead)
        {
			Global.cameraControls[this.index].state = CameraControl.State.Dead;
			
            Debug.LogWarning("Robot.Die()");
            state = State.Dead;
			Global.sfx.Play("robotPowerdown", transform.position, 1f, 1f);

            Part[] parts = GetComponentsInChildren<Part>();
            foreach (Part part in parts)
            {
                // The body is fetched before ReclaimBody so its joints can be removed. The part is
                // then unparented so its explosion is not tied to the robot root.
                Rigidbody rigidbody = part.rigidbody;
                part.ReclaimBody();
                if (rigidbody)
                {
                    FixedJoint fixedJoint = rigidbody.GetComponent<FixedJoint>();
                    if (fixedJoint != null)
                    {
                        Destroy(fixedJoint);
                    }
                    HingeJoint hingeJoint = rigidbody.GetComponent<HingeJoint>();
                    if (hingeJoint != null)
                    {
                        Destroy(hingeJoint);
                    }
					
					ConfigurableJoint configurableJoint = rigidbody.GetComponent<ConfigurableJoint>();
					if (configurableJoint)
					{
						Destroy(configurableJoint);
					}
                }
                part.transform.parent = null; //detach before exploding
                //explode connectors only for joint connected parts
                bool anyExploded = false;
                var connectors = part.GetComponentsInChildren<Connector>();
                foreach (var connector in connectors)
                {
                    if (connector.IsConnected())
                    {
                        anyExploded = true;
                        part.ExplodeAtConnector(connector, explosionForce + Random.value * explosionForceRandom);
                    }
                }

                // A part with no connected connector gets a rigidbody if it lacks one, inherits
                // its base body's velocity as a force, and is pushed away from the robot's
                // position.
                if (!anyExploded) //for rigidbody connected parts
                {
                    if (rigidbody == null)
                    {
                        rigidbody = part.gameObject.AddComponent<Rigidbody>();
                    }
                    rigidbody.isKinematic = false;
                    //inherit velocity from previous base
                    Transform baseTransform = part.GetNextBaseTransform();
                    if (baseTransform != null && baseTransform.rigidbody)
                    {
                        rigidbody.AddForce(baseTransform.rigidbody.velocity);
                    }
                    rigidbody.AddExplosionForce(explosionForce + Random.value * explosionForceRandom, transform.position, explosionRadius, upwardsModifier, ForceMode.Acceleration);
                }
            }
			
			// Outside the loop, rigidbody refers to the robot's own body, which is frozen in place
			// once the parts have scattered.
			rigidbody.isKinematic = true;
            Global.scene.OnRobotDied(this);
        }
    }
	


    /// <summary>
    /// Returns the first part with that id, or null. The -1000 id set in DestroyChildren never
    /// matches a saved id.
    /// </summary>
    public Part GetPartByID(int id)
    {
        foreach (Part part in GetComponentsInChildren<Part>())
        {
            if (part.id == id)
            {
                return part;
            }
        }
        return null;
    }

    /// <summary>
    /// One more than the largest id, starting from -1. No parts gives 0, and ids 0 and 3 give 4.
    /// </summary>
    public int GetNextPartID()
    {
        int id = -1;
        foreach (Part part in GetComponentsInChildren<Part>())
        {
            if (part.id > id)
            {
                id = part.id;
            }
        }
        return id + 1;
    }

    /// <summary>
    /// Reloads the currently loaded scene by name.
    /// </summary>
    void Restart()
    {
        Application.LoadLevel(Application.loadedLevelName);
    }
}
