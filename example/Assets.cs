/*
 * Builds in code the prefabs, materials, clips and GUI objects that the game's components expect
 * in their fields, and the level database. MakeAssets is the entry point. It makes the part
 * prefabs, then the robot, gesture and crate prefabs, then a "Global" object whose children hold
 * Prefabs, the GUI, the database and the audio and tracking components. The small helpers Obj,
 * Rend, Box, Text and Btn each create a GameObject under a parent at a local position and layer,
 * and the larger makers compose them. The static fields filled here are read by the level
 * builders, so MakeAssets must run before RegisterLevels, which walks database while registering.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The prefabs, materials and clips the scripts' inspector fields point at, in their plainest
/// working form, and the database of levels.
/// </summary>
public static partial class ExampleHost
{
	/// <summary>
	/// Each is set once by MakeAssets. The level builders clone globalPrefab in the Logo level and
	/// robotPrefab once per player, and hand cratePrefab to a LevelVolume.
	/// </summary>
	static GameObject globalPrefab, gesturePrefab, cratePrefab;
	static Robot robotPrefab;
	static Database database;

	/// <summary>
	/// The five face directions other than down. MakePart always puts connector 0 on the down face,
	/// so a part given this array gets six connectors: ids 1 to 5 are up, right, left, forward and
	/// back, in this order.
	/// </summary>
	static readonly Vector3[] sides = { Vector3.up, Vector3.right, Vector3.left, Vector3.forward, -Vector3.forward };

	/// <summary>
	/// The parent is set before localPosition, so pos is relative to the parent, or a world
	/// position when parent is null. Every other maker in this file creates its objects through
	/// here.
	/// </summary>
	static GameObject Obj(string name, Transform parent, Vector3 pos, string layer = "Default")
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = pos;
		go.layer = LayerMask.NameToLayer(layer);
		return go;
	}

	static Renderer Rend(string name, Transform parent, Vector3 pos)
	{
		// Adds a MeshRenderer only, with no MeshFilter or mesh.
		return Obj(name, parent, pos).AddComponent<MeshRenderer>();
	}

	/// <summary>
	/// The collider size is in local units and the object's scale stays at one. A trigger box
	/// reports overlaps instead of blocking.
	/// </summary>
	static GameObject Box(string name, Transform parent, Vector3 pos, Vector3 size, string layer, bool trigger = false)
	{
		GameObject go = Obj(name, parent, pos, layer);
		go.AddComponent<MeshRenderer>();
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return go;
	}

	static TextMesh Text(GameObject go, string text)
	{
		// A GameObject can hold only one renderer, and Box and Btn objects already carry a
		// MeshRenderer, so one is added only when none is present.
		if (go.GetComponent<Renderer>() == null)
		{
			go.AddComponent<MeshRenderer>();
		}
		TextMesh t = go.AddComponent<TextMesh>();
		t.text = text;
		return t;
	}

	/// <summary>
	/// Used by the GUI layout, which places everything on the z = 0 plane the GUI camera looks at.
	/// </summary>
	static TextMesh Text(Transform parent, string name, float x, float y, string text = "")
	{
		return Text(Obj(name, parent, new Vector3(x, y, 0)), text);
	}

	/// <summary>
	/// A GUI button: a box on the "GUI" layer whose caption is its name.
	/// </summary>
	static Button Btn(Transform parent, string name, string message, float x, float y, float w = 2.2f, float h = 0.9f)
	{
		// The collider is 0.2 deep, so the flat button has volume along the GUI camera's view
		// axis.
		GameObject go = Box(name, parent, new Vector3(x, y, 0), new Vector3(w, h, 0.2f), "GUI");
		Button b = go.AddComponent<Button>();
		b.message = message;
		b.textMesh = Text(go, name);
		return b;
	}

	static Material Mat(string name)
	{
		// Only the name is set.
		return new Material { name = name };
	}

	static AudioSource Audio(Component c, string clip)
	{
		// The source goes on the component's own GameObject, so any component of the target object
		// can be passed.
		AudioSource a = c.gameObject.AddComponent<AudioSource>();
		a.clip = AudioClip.Create(clip, 1f);
		return a;
	}

	static Medal MakeMedal(string name, Transform parent, Vector3 pos)
	{
		// The three rings and the cube are renderer children sitting at the medal's origin.
		GameObject go = Obj(name, parent, pos);
		Medal m = go.AddComponent<Medal>();
		m.outerRing = Rend("OuterRing", go.transform, Vector3.zero).transform;
		m.innerRing = Rend("InnerRing", go.transform, Vector3.zero).transform;
		m.cube = Rend("Cube", go.transform, Vector3.zero).transform;
		return m;
	}

	/// <summary>
	/// A part of the given box size along its attach axis (local up): connector 0 at its bottom,
	/// where it attaches, and one on each further side given.
	/// </summary>
	static Part MakePart(Part.Name name, Part.Type type, ConnectionType join, Vector3 size, params Vector3[] more)
	{
		// The part's root has no parent and sits on the "Part" layer. The collider is 0.05 smaller
		// than the nominal size on every axis; for the 0.5 core cube it becomes 0.45.
		GameObject go = Obj(name.ToString(), null, Vector3.zero, "Part");
		go.AddComponent<BoxCollider>().size = size - Vector3.one * 0.05f;
		go.AddComponent<Rigidbody>();
		Part p = go.AddComponent<Part>();
		p.name = name;
		p.type = type;
		p.connectionType = join;
		p.inputGroup = Part.InputGroup.A;
		p.boundingBox = go.transform;
		p.body = Rend("Body", go.transform, Vector3.zero).transform;
		p.connectorsParent = Obj("Connectors", go.transform, Vector3.zero).transform;
		// Half the part's height, the distance from its centre to the bottom face where connector
		// 0 sits. For the 0.5-tall booster this is 0.25.
		p.connectData = new ConnectData { distance = size.y / 2, orientation = Orientation.Up };
		int id = 0;
		// Each placeholder sits at the centre of the face its direction points to, because
		// Scale(d, size) / 2 keeps only that axis's half-size. For down on the 0.75 x 0.25 x 0.75
		// wheel, that is (0, -0.125, 0). Setting up to d turns the placeholder outward. Ids follow
		// the order down first, then the extra directions as given.
		foreach (Vector3 d in new[] { Vector3.down }.Concat(more))
		{
			GameObject ph = Obj("Placeholder" + id, p.connectorsParent, Vector3.Scale(d, size) / 2);
			ph.transform.up = d;
			ph.AddComponent<ConnectorPlaceholder>().id = id++;
		}
		return p;
	}

	static T AddTo<T>(Part p) where T : Component
	{
		// Returns the new component so the caller can set its fields. With below returns the part
		// instead, so it can be used inline in a list.
		return p.gameObject.AddComponent<T>();
	}

	static Part With<T>(Part p) where T : Component
	{
		AddTo<T>(p);
		return p;
	}

	/// <summary>
	/// Makes one prefab per part kind, plus the booster trail and the shot they reference. The
	/// result holds the 14 listed parts followed by six copies, 20 in all. The GUI tray and
	/// Global's part prefab table are both built from this array.
	/// </summary>
	static Part[] MakeParts()
	{
		Transform trail = Obj("BoosterTrail", null, Vector3.zero).AddComponent<ParticleSystem>().transform;
		GameObject shotGo = Obj("Shot", null, Vector3.zero);
		shotGo.AddComponent<SphereCollider>().radius = 0.05f;
		shotGo.AddComponent<Rigidbody>().useGravity = false;
		Shot shot = shotGo.AddComponent<Shot>();

		Part core = MakePart(Part.Name.Core, Part.Type.Core, ConnectionType.Parent, Vector3.one * 0.5f, sides);
		core.isBase = true;
		PartCore partCore = AddTo<PartCore>(core);
		partCore.heart = Rend("Heart", core.transform, Vector3.zero).transform;
		// The core is 0.5 deep, so z = 0.4 puts the arrow just past its front face at z = 0.25.
		partCore.arrowRenderer = Rend("Arrow", core.transform, new Vector3(0, 0, 0.4f));

		// Only connector 0 is made, so nothing attaches on top of a wheel. The same holds for the
		// booster, gun, lamp, trolly, hover and thruster.
		Part wheel = MakePart(Part.Name.Wheel1, Part.Type.Wheel, ConnectionType.WheelJoint, new Vector3(0.75f, 0.25f, 0.75f));
		Audio(AddTo<PartWheel>(wheel), "wheel");

		Part booster = MakePart(Part.Name.BoosterA, Part.Type.Booster, ConnectionType.ParentToNextBase, new Vector3(0.25f, 0.5f, 0.25f));
		PartBooster partBooster = AddTo<PartBooster>(booster);
		partBooster.materialOn = Mat("BoosterOn");
		partBooster.materialOff = Mat("BoosterOff");
		partBooster.prefabBoosterTrail = trail;
		Audio(partBooster, "booster");

		Part gun = MakePart(Part.Name.Gun1, Part.Type.Gun, ConnectionType.ParentToNextBase, new Vector3(0.25f, 0.25f, 0.5f));
		PartGun partGun = AddTo<PartGun>(gun);
		partGun.prefabShot = shot;
		// 0.35 is ahead of the gun's front face at z = 0.25, which is half its 0.5 depth.
		partGun.firePosition = new Vector3(0, 0, 0.35f);
		partGun.recoilForce = 1f;
		partGun.barrelModel = Rend("Barrel", gun.transform, new Vector3(0, 0, 0.2f)).gameObject;
		partGun.buttonModel = Rend("Button", gun.transform, new Vector3(0, 0.125f, 0)).gameObject;

		Part lamp = MakePart(Part.Name.Light, Part.Type.Light, ConnectionType.Parent, Vector3.one * 0.25f);
		PartLight partLight = AddTo<PartLight>(lamp);
		partLight.light = Obj("Lamp", lamp.transform, Vector3.zero).AddComponent<Light>();
		// body is the "Body" child that MakePart created with Rend, so it carries a Renderer.
		partLight.renderer = lamp.body.GetComponent<Renderer>();
		partLight.materialOn = Mat("LightOn");
		partLight.materialOff = Mat("LightOff");

		// The extra up direction gives the motor a connector 1 on its top face. The piston and the
		// beam get one the same way.
		Part motor = MakePart(Part.Name.Motor1A, Part.Type.Motor, ConnectionType.HingeJointY, Vector3.one * 0.25f, Vector3.up);
		AddTo<PartMotor>(motor).torque = 10f;
		Audio(motor, "motor");

		Part piston = MakePart(Part.Name.Piston1, Part.Type.Piston, ConnectionType.FixedJoint, new Vector3(0.25f, 0.5f, 0.25f), Vector3.up);
		// With returns the Part, so this sets the Part's isBase, not the PartPiston's.
		With<PartPiston>(piston).isBase = true;

		Part trolly = MakePart(Part.Name.TrollyWheel, Part.Type.Wheel, ConnectionType.ParentToNextBase, new Vector3(0.5f, 0.25f, 0.5f));
		// The hinge joint and its own rigidbody sit on a child "Wheel" object, not on the part's
		// root.
		GameObject trollyWheel = Obj("Wheel", trolly.transform, Vector3.zero);
		trollyWheel.AddComponent<Rigidbody>();
		AddTo<PartTrollyWheel>(trolly).wheelHingeJoint = trollyWheel.AddComponent<HingeJoint>();

		var parts = new List<Part>
		{
			core,
			MakePart(Part.Name.Girder4x1, Part.Type.Girder, ConnectionType.ParentBody, new Vector3(0.25f, 1f, 0.25f), sides),
			MakePart(Part.Name.Girder2x1, Part.Type.Girder, ConnectionType.ParentBody, new Vector3(0.25f, 0.5f, 0.25f), sides),
			wheel, booster, gun, lamp, motor, piston, trolly,
			With<PartHover>(MakePart(Part.Name.Hover, Part.Type.Hover, ConnectionType.Parent, new Vector3(0.5f, 0.125f, 0.5f))),
			With<PartThruster>(MakePart(Part.Name.Thruster, Part.Type.Thruster, ConnectionType.Parent, new Vector3(0.25f, 0.5f, 0.25f))),
			With<PartBeam>(MakePart(Part.Name.Beam4, Part.Type.Beam, ConnectionType.HingeJointX, new Vector3(0.25f, 1f, 0.25f), Vector3.up)),
			With<PartCamera>(MakePart(Part.Name.Panel1, Part.Type.Panel, ConnectionType.Parent, new Vector3(0.5f, 0.125f, 0.5f), Vector3.up)),
		};
		// Input groups B-D get copies of the group A booster and motor.
		for (int g = 1; g <= 3; g++)
		{
			// Instantiate copies the group A prefab with its component settings. For g = 1, 2, 3
			// the name becomes BoosterB or Motor1B plus g - 1, and the input group becomes A + g,
			// that is B, C or D. Both rely on those enum values being consecutive.
			foreach (Part a in new[] { booster, motor })
			{
				Part p = (Part)Object.Instantiate(a);
				p.name = (a == booster ? Part.Name.BoosterB : Part.Name.Motor1B) + g - 1;
				// Unity names an instantiated copy with a "(Clone)" suffix, so the GameObject's
				// name is reset to match the part's name.
				p.gameObject.name = p.name.ToString();
				p.inputGroup = Part.InputGroup.A + g;
				parts.Add(p);
			}
		}
		return parts.ToArray();
	}

	static PartPlacementTester Tester(string name, Transform parent, bool autoRotate)
	{
		// The tester starts 1000 units below the origin, away from everything. Its rigidbody is
		// kinematic, so physics forces do not move it.
		GameObject go = Obj(name, parent, Vector3.down * 1000f);
		go.AddComponent<Rigidbody>().isKinematic = true;
		PartPlacementTester t = go.AddComponent<PartPlacementTester>();
		t.autoRotate = autoRotate;
		// A unit trigger cube on the "PlacementTester" layer, so it reports overlaps without
		// pushing parts.
		t.body = Box("Body", go.transform, Vector3.zero, Vector3.one, "PlacementTester", true).transform;
		return t;
	}

	static Builder MakeBuilder()
	{
		GameObject go = Obj("Builder", null, Vector3.zero);
		Builder b = go.AddComponent<Builder>();
		b.partSelector = Rend("PartSelector", go.transform, Vector3.zero).gameObject.AddComponent<PartSelector>();
		b.builderBounds = Rend("BuilderBounds", go.transform, Vector3.zero).gameObject.AddComponent<BuilderBounds>();
		// The bounds centre sits 1.5 units above the builder's origin.
		b.builderBounds.center = Vector3.up * 1.5f;
		Renderer indicator = Rend("ConnectorIndicator", go.transform, Vector3.zero);
		b.connectorIndicator = indicator.gameObject.AddComponent<ConnectorIndicator>();
		b.connectorIndicator.renderer = indicator;
		// The particle system is a child of the connector indicator, so it moves with the
		// indicator.
		Obj("Particles", indicator.transform, Vector3.zero).AddComponent<ParticleSystem>();
		b.partPlacementTester = Tester("PlacementTester", go.transform, true);
		b.rotationPartPlacementTester = Tester("RotationTester", go.transform, false);
		b.builderArrow = Rend("Arrow", go.transform, Vector3.zero).transform;
		return b;
	}

	static CameraControl MakeCameraControl()
	{
		GameObject go = Obj("CameraControl", null, Vector3.zero);
		CameraControl c = go.AddComponent<CameraControl>();
		// Yaw, pitch, roll and slide each parent the next, so the rotations compose in that order
		// and the camera rides at the end of the chain.
		c.yaw = Obj("Yaw", go.transform, Vector3.zero).transform;
		c.pitch = Obj("Pitch", c.yaw, Vector3.zero).transform;
		c.roll = Obj("Roll", c.pitch, Vector3.zero).transform;
		c.slide = Obj("Slide", c.roll, Vector3.zero).transform;
		// The camera sits 6 units behind the slide pivot. With pitch at 30 degrees about x, it
		// looks down at the pivot from above and behind.
		GameObject cam = Obj("Camera", c.slide, new Vector3(0, 0, -6f));
		cam.tag = "MainCamera";
		c.camera = cam.AddComponent<Camera>();
		c.pitch.localEulerAngles = new Vector3(30f, 0, 0);
		cam.AddComponent<AudioListener>();
		c.builderVisuals = Obj("BuilderVisuals", go.transform, Vector3.zero);
		Rend("Grid", c.builderVisuals.transform, Vector3.zero);
		return c;
	}

	static Robot MakeRobot()
	{
		GameObject go = Obj("Robot", null, Vector3.zero);
		go.AddComponent<Rigidbody>();
		Robot r = go.AddComponent<Robot>();
		r.body = go.transform;
		r.controller = go.AddComponent<RobotController>();
		// A new robot starts with the core as its only default part.
		r.defaultRobotParts = new[] { new RobotPart { partName = Part.Name.Core } };
		// Ten colours: white, red, green, blue, yellow, cyan, magenta, grey, black and orange, in
		// this order.
		Color[] colors = { Color.white, Color.red, Color.green, new Color(0, 0, 1f), Color.yellow, new Color(0, 1f, 1f), new Color(1f, 0, 1f), Color.grey, Color.black, new Color(1f, 0.5f, 0) };
		r.partColors = colors.Select(c => new PartColor { color = c }).ToArray();
		return r;
	}

	/// <summary>
	/// The parts are made first because MakeGUI needs them for the tray's materials. globalPrefab
	/// is assigned last, once its whole hierarchy exists.
	/// </summary>
	static void MakeAssets(string uploadUrl)
	{
		Part[] parts = MakeParts();
		robotPrefab = MakeRobot();
		gesturePrefab = Obj("Gesture", null, Vector3.zero);
		gesturePrefab.AddComponent<Gesture>();
		// A 0.5 box on the "Obstruction" layer with a rigidbody. Only a LevelVolume in the sandbox
		// references it.
		cratePrefab = Box("Crate", null, Vector3.zero, Vector3.one * 0.5f, "Obstruction");
		cratePrefab.AddComponent<Rigidbody>();

		GameObject g = Obj("Global", null, Vector3.zero);
		Global global = g.AddComponent<Global>();
		// The free version: levels 1-7 of each list stay locked.
		global.gameVersion = GameVersion.Free;
		// One entry per part in the array, 20 in all, including the group B to D copies.
		global.partPrefabs = parts.Select(p => new PartPrefab { name = p.name, prefab = p }).ToArray();

		Prefabs pf = Obj("Prefabs", g.transform, Vector3.zero).AddComponent<Prefabs>();
		// The connector prefab is a kinematic sphere of radius 0.0625 on the "Connector" layer.
		// Its child selection box is on its own "ConnectorSelect" layer and is raised 0.125 so
		// that it spans y = 0 to 0.25, above the connector's centre.
		GameObject connector = Obj("Connector", null, Vector3.zero, "Connector");
		connector.AddComponent<MeshRenderer>();
		connector.AddComponent<MeshFilter>();
		connector.AddComponent<SphereCollider>().radius = 0.0625f;
		connector.AddComponent<Rigidbody>().isKinematic = true;
		pf.connector = connector.AddComponent<Connector>();
		pf.connector.selectionBoxCollider = Obj("Select", connector.transform, Vector3.zero, "ConnectorSelect").AddComponent<BoxCollider>();
		pf.connector.selectionBoxCollider.size = new Vector3(0.2f, 0.25f, 0.2f);
		pf.connector.selectionBoxCollider.center = new Vector3(0, 0.125f, 0);
		GameObject spark = Obj("Spark", null, Vector3.zero);
		pf.spark = spark.AddComponent<Spark>();
		pf.spark.light = spark.AddComponent<Light>();
		pf.partExplode = Obj("PartExplode", null, Vector3.zero).AddComponent<ParticleSystem>().transform;
		// The same DebugMarker instance is stored on both Prefabs and Global.
		pf.debugMarker = global.prefabDebugMarker = Obj("DebugMarker", null, Vector3.zero).AddComponent<DebugMarker>();
		pf.cameraControl = MakeCameraControl();
		pf.builder = MakeBuilder();
		pf.robot = robotPrefab;
		pf.medalGold = MakeMedal("MedalGold", null, Vector3.zero);
		pf.medalSilver = MakeMedal("MedalSilver", null, Vector3.zero);
		pf.medalBronze = MakeMedal("MedalBronze", null, Vector3.zero);
		pf.materialMedalBronze = Mat("MedalBronze");
		pf.materialMedalSilver = Mat("MedalSilver");
		pf.materialMedalGold = Mat("MedalGold");
		pf.materialMedalNone = Mat("MedalNone");
		pf.materialMedalDisabled = Mat("MedalDisabled");
		pf.materialFontDisabled = Mat("FontDisabled");
		pf.materialFontEnabled = Mat("FontEnabled");
		pf.fontOrbitron = new Font { name = "Orbitron" };
		// The database is kept in the static field as well, because RegisterLevels reads it from
		// there.
		pf.database = database = MakeDatabase();
		pf.guiManager = MakeGUI(parts);

		ScreenFader fader = Obj("ScreenFader", g.transform, Vector3.zero).AddComponent<ScreenFader>();
		fader.plane = Rend("Plane", fader.transform, Vector3.zero);
		Obj("Timer", g.transform, Vector3.zero).AddComponent<Timer>();
		Obj("Scene", g.transform, Vector3.zero).AddComponent<Scene>().clipTitle = AudioClip.Create("title", 60f);
		// SFX gets one clip per name, in this order. The sandbox's push object is given the
		// "pushLight" and "pushHeavy" names from this list.
		string[] sounds = { "buildAddGun", "buildAddPart", "buildAddPartB", "buildAddWheel", "buildRemovePart", "cameraZoomToPart",
			"countdown", "crash", "doorOpen", "pickupOrb", "play", "robotPowerdown", "shoot", "switch", "tireHit", "victory", "pushLight", "pushHeavy" };
		Obj("SFX", g.transform, Vector3.zero).AddComponent<SFX>().clips = sounds.Select(s => AudioClip.Create(s, 0.5f)).ToArray();
		Obj("Hacks", g.transform, Vector3.zero).AddComponent<Hacks>();
		Audio(Obj("Music", g.transform, Vector3.zero).AddComponent<Music>(), "silence");
		Obj("Robobase", g.transform, Vector3.zero).AddComponent<Robobase>();
		GameEventTracker tracker = Obj("GameEventTracker", g.transform, Vector3.zero).AddComponent<GameEventTracker>();
		tracker.gameName = "RobotGame";
		// Each path begins with a slash, so uploadUrl is joined without one at its end.
		tracker.baseUploadURL = uploadUrl + "/GameData/UploadAppend.php";
		tracker.baseUploadScreenURL = uploadUrl + "/GameData/UploadScreen.php";
		Obj("DebugGUI", g.transform, Vector3.zero).AddComponent<DebugGUI>();
		globalPrefab = g;
	}

	/// <summary>
	/// pairs alternates caption and message. Button i goes to (x + dx*i, y + dy*i). An odd count
	/// leaves the last string unused through the integer division. The title row, for example, puts
	/// six buttons at y = 3, 1.8, 0.6, -0.6, -1.8 and -3, leaving 0.3 between the 0.9-high boxes.
	/// </summary>
	static Button[] Row(Transform t, float x, float y, float dx, float dy, params string[] pairs)
	{
		var row = new Button[pairs.Length / 2];
		for (int i = 0; i < row.Length; i++)
		{
			row[i] = Btn(t, pairs[2 * i], pairs[2 * i + 1], x + dx * i, y + dy * i);
		}
		return row;
	}

	/// <summary>
	/// The GUI: an orthographic camera and one hidden child per menu group, its buttons laid out
	/// on the 16.7 x 12.5 unit screen so that no two buttons of a group overlap.
	/// </summary>
	static GUIManager MakeGUI(Part[] parts)
	{
		GameObject root = Obj("GUIManager", null, Vector3.zero);
		GUIManager gm = root.AddComponent<GUIManager>();
		// The camera sits at z = -10 and looks at the z = 0 plane that holds the GUI. An
		// orthographic size of 6.25 is half the 12.5-unit screen height.
		gm.camera = Obj("GUICamera", root.transform, new Vector3(0, 0, -10f)).AddComponent<Camera>();
		gm.camera.orthographic = true;
		gm.camera.orthographicSize = 6.25f;
		gm.guiSkin = new GUISkin();
		gm.textMeshTimer = Text(root.transform, "Clock", 0, 5.4f);
		GUIAligner align = gm.textMeshTimer.gameObject.AddComponent<GUIAligner>();
		align.guiAlign = GUIAlign.Left;
		// The clock starts at the top centre; GUIAligner is given left alignment with an offset of
		// 5.3.
		align.guiAlignOffset = 5.3f;
		var groups = new List<MenuGroup>();
		// Each group becomes a child of the root and is recorded in groups. gm.menuGroups is taken
		// from that list at the end.
		Transform Group(MenuGroupName n)
		{
			GameObject go = Obj(n.ToString(), root.transform, Vector3.zero);
			groups.Add(new MenuGroup { menuGroupName = n, gameObject = go });
			return go.transform;
		}

		Row(Group(MenuGroupName.Title), 0, 3f, 0, -1.2f, "Challenges", "ButtonChallenges", "Battle", "ButtonBattle", "Coop", "ButtonCoop",
			"Sandbox", "ButtonSandbox", "Options", "ButtonOptions", "Begin", "ButtonLogoBegin");
		Transform t = Group(MenuGroupName.Options);
		t.gameObject.AddComponent<MenuOptions>();
		Row(t, -5f, 3f, 0, -1.2f, "ToggleMusic", "ButtonToggleMusic", "ToggleSounds", "ButtonToggleSounds", "ClearProgress", "ButtonClearProgress",
			"EraseAll", "ButtonEraseAllSaveData", "Logo", "ButtonGotoLogo", "Back", "ButtonTitle");

		var selects = new[] { (MenuGroupName.ChallengeSelect, MenuLevelSelect.Type.Challenge), (MenuGroupName.BattleSelect, MenuLevelSelect.Type.Battle),
			(MenuGroupName.CoopSelect, MenuLevelSelect.Type.Coop) };
		foreach (var (name, type) in selects)
		{
			t = Group(name);
			MenuLevelSelect select = t.gameObject.AddComponent<MenuLevelSelect>();
			select.type = type;
			// Only the challenge list uses showcase levels and shows medals under its level
			// buttons.
			select.useShowcaseLevels = type == MenuLevelSelect.Type.Challenge;
			for (int i = 0; i < 8; i++)
			{
				// Eight level buttons in a 4 x 2 grid: x = -5.4, -1.8, 1.8 and 5.4, y = 2 for i =
				// 0 to 3 and -1.5 for i = 4 to 7. Their radius of 1.2 is smaller than half of both
				// spacings, 3.6 and 3.5, so the spheres never touch.
				GameObject go = Obj("Level" + i, t, new Vector3(-5.4f + 3.6f * (i % 4), 2f - 3.5f * (i / 4), 0), "GUI");
				go.AddComponent<SphereCollider>().radius = 1.2f;
				Button b = go.AddComponent<Button>();
				LevelSelectButton level = go.AddComponent<LevelSelectButton>();
				level.index = i;
				// One TextMesh is shared by the Button and the LevelSelectButton.
				level.textMesh = b.textMesh = Text(go, "");
				if (type == MenuLevelSelect.Type.Challenge)
				{
					MakeMedal("Medal", go.transform, Vector3.down * 0.9f);
				}
			}
			select.buttonPageLeft = Btn(t, "PageLeft", "PrevPage", -7.6f, 0.25f, 1f, 1f);
			select.buttonPageRight = Btn(t, "PageRight", "NextPage", 7.6f, 0.25f, 1f, 1f);
			select.buttonClose = Btn(t, "Close", "ButtonTitle", 0, -5f);
		}

		t = Group(MenuGroupName.ChallengeIntro);
		MenuChallengeIntro intro = t.gameObject.AddComponent<MenuChallengeIntro>();
		intro.showMedalTimes = true;
		// The same TextMesh is the intro's description and the GUI manager's.
		intro.description = gm.description = Text(t, "Description", 0, 3.5f);
		intro.silverTimeTextMesh = Text(t, "SilverTime", 0, 1.5f);
		intro.goldTimeTextMesh = Text(t, "GoldTime", 0, 0.5f);
		Btn(t, "Start", "ButtonStart", 0, -3f);
		Btn(t, "Back", "ButtonBack", -6f, -5f);

		t = Group(MenuGroupName.Countdown);
		t.gameObject.AddComponent<MenuCountdown>().textMesh = Text(t, "Count", 0, 0);

		t = Group(MenuGroupName.Builder);
		MenuBuilder menuBuilder = gm.menuBuilder = t.gameObject.AddComponent<MenuBuilder>();
		// Seven buttons from x = -7.2 to 7.2 in steps of 2.4. top[3] and top[4] are Save and Load
		// only because of their place in this list, so reordering the pairs changes what is
		// assigned next.
		Button[] top = Row(t, -7.2f, 5.6f, 2.4f, 0, "Back", "ButtonBack", "Undo", "ButtonUndo", "Reset", "ButtonReset", "Save", "ButtonRobobaseSave",
			"Load", "ButtonRobobaseLoad", "Menu", "ButtonBuilderMenu", "Play", "ButtonPlay");
		menuBuilder.robobaseSave = top[3].gameObject;
		menuBuilder.robobaseLoad = top[4].gameObject;
		menuBuilder.partButtons = Obj("PartButtons", t, Vector3.zero);
		Row(menuBuilder.partButtons.transform, 7.2f, 3.6f, 0, -1.2f, "Delete", "ButtonDeletePart", "Rotate", "ButtonRotatePart",
			"Clone", "ButtonClonePart", "Unselect", "ButtonUnselectPart");
		// Below the column of part buttons, which sit at x = 7.2 and y = 3.6 down to 0. It is
		// built with Box rather than Btn, so it has no Button component.
		GameObject color = Box("Color", t, new Vector3(7.2f, -1.6f, 0), new Vector3(2.2f, 0.9f, 0.2f), "GUI");
		color.AddComponent<ButtonColor>().colorRenderer = color.GetComponent<Renderer>();
		Text(color, "Color");
		PartTray tray = gm.partTray = Obj("PartTray", t, new Vector3(0, -5.4f, 0)).AddComponent<PartTray>();
		tray.guiManager = gm;
		tray.partTrayPages = new List<PartTrayPage> { new PartTrayPage() };
		tray.partNameMaterials = parts.Select(p => new PartNameMaterial { partName = p.name, material = Mat(p.name.ToString()) }).ToArray();
		// One button per slot of a tray page, at x = -6 + 2i. At 1.8 wide they leave 0.2 between
		// them. The page arrows sit at x = -7.8 and 7.8.
		tray.buttons = new Button[PartTrayPage.numPartsPerPage];
		for (int i = 0; i < tray.buttons.Length; i++)
		{
			Button b = tray.buttons[i] = Btn(tray.transform, "Part" + i, "", -6f + 2f * i, 0, 1.8f, 1.1f);
			// Btn captions a button with its name; here the caption is cleared, and the same
			// TextMesh then serves as the quantity text.
			b.textMesh.text = "";
			b.iconRenderer = Rend("Icon", b.transform, Vector3.zero);
			b.highlight = Rend("Highlight", b.transform, Vector3.zero);
			b.gameObject.AddComponent<ButtonSelectPart>().quantityTextMesh = b.textMesh;
		}
		tray.buttonPageLeft = Btn(tray.transform, "TrayLeft", "PrevPage", -7.8f, 0, 0.8f, 1.1f);
		tray.buttonPageRight = Btn(tray.transform, "TrayRight", "NextPage", 7.8f, 0, 0.8f, 1.1f);
		tray.partTooltip = Obj("Tooltip", tray.transform, Vector3.up * 1.2f).AddComponent<PartTooltip>();

		t = Group(MenuGroupName.RobobaseLoad);
		MenuRobobaseLoad load = t.gameObject.AddComponent<MenuRobobaseLoad>();
		Transform entries = Obj("Entries", t, Vector3.zero).transform;
		// Up takes index -1 and Down takes menuEntries.Length, bracketing the list entries 0 to 4.
		// The y positions run 4.7 for Up, then 3.5, 2.3, 1.1, -0.1 and -1.3, then -2.5 for Down.
		// The 1.2 steps leave 0.2 between the 1-high boxes.
		MenuEntry Entry(string name, int index, float y)
		{
			GameObject go = Box(name, entries, new Vector3(-5f, y, 0), new Vector3(4f, 1f, 0.2f), "GUI");
			MenuEntry e = go.AddComponent<MenuEntry>();
			e.index = index;
			e.spriteBG = go.GetComponent<Renderer>();
			e.label = Text(go, "");
			return e;
		}
		Entry("Up", -1, 4.7f).label.text = "Up";
		load.menuEntries = Enumerable.Range(0, 5).Select(i => Entry("Entry" + i, i, 3.5f - 1.2f * i)).ToArray();
		Entry("Down", load.menuEntries.Length, -2.5f).label.text = "Down";
		Row(t, 5f, -3.8f, 0, -1.2f, "Load", "ButtonLoad", "Close", "ButtonCloseRobobase");

		t = Group(MenuGroupName.RobobaseSave);
		GameObject field = Box("NameField", t, new Vector3(0, 2f, 0), new Vector3(6f, 1f, 0.2f), "GUI");
		// The TextField goes on the name box and is also stored on the group's MenuRobobaseSave.
		TextField textField = t.gameObject.AddComponent<MenuRobobaseSave>().textField = field.AddComponent<TextField>();
		textField.label = Text(field, "");
		Row(t, 0, -1f, 0, -1.2f, "Save", "ButtonSave", "Close", "ButtonCloseRobobase");

		t = Group(MenuGroupName.InGame);
		MenuInGame inGame = t.gameObject.AddComponent<MenuInGame>();
		// Three bars at the top left, 0.4 apart vertically.
		gm.healthBar = Rend("HealthBar", t, new Vector3(-7f, 5.9f, 0)).transform;
		gm.attackBar = Rend("AttackBar", t, new Vector3(-7f, 5.5f, 0)).transform;
		gm.boostBar = Rend("BoostBar", t, new Vector3(-7f, 5.1f, 0)).transform;
		Row(t, 1.9f, 5.4f, 2.4f, 0, "Back", "ButtonBack", "Restart", "ButtonRestart", "SelfDestruct", "ButtonSelfDestruct");
		inGame.holderStick = Obj("Stick", t, new Vector3(-6f, -3.5f, 0));
		VirtualStick stick = inGame.virtualStick = Obj("VirtualStick", inGame.holderStick.transform, Vector3.zero).AddComponent<VirtualStick>();
		stick.camera = gm.camera;
		stick.bg = Rend("StickBase", stick.transform, Vector3.zero).transform;
		stick.cube = Rend("StickKnob", stick.transform, Vector3.zero).transform;
		stick.touchArea = Box("TouchArea", inGame.holderStick.transform, Vector3.zero, new Vector3(3f, 3f, 0.2f), "GUI");
		// The "Controls" object is stored as holderRight, and its transform parents the buttons
		// below.
		Transform controls = (inGame.holderRight = Obj("Controls", t, Vector3.zero)).transform;
		inGame.buttonShoot = Btn(controls, "Shoot", "", 7.2f, -3.9f, 1.8f, 1f).gameObject;
		inGame.buttonFlipLeft = Btn(controls, "FlipLeft", "ButtonFlipLeft", 7.2f, -1.5f, 1.8f, 1f).gameObject;
		inGame.buttonFlipRight = Btn(controls, "FlipRight", "ButtonFlipRight", 7.2f, -2.7f, 1.8f, 1f).gameObject;
		// Boost buttons at x = -2.5, -0.25, 2 and 4.25 along the bottom edge. Motor up and down
		// buttons form two columns at x = -7.4 and -5.6, at y = 4, 2.8, 1.6 and 0.4.
		inGame.buttonBoosts = Enumerable.Range(0, 4).Select(i => Btn(controls, "Boost" + i, "", -2.5f + 2.25f * i, -5.4f, 2f, 0.9f).gameObject).ToArray();
		inGame.buttonMotors = Enumerable.Range(0, 4).Select(i => Btn(controls, "MotorUp" + i, "", -7.4f, 4f - 1.2f * i, 1.6f, 1f).gameObject).ToArray();
		inGame.buttonMotorsDown = Enumerable.Range(0, 4).Select(i => Btn(controls, "MotorDown" + i, "", -5.6f, 4f - 1.2f * i, 1.6f, 1f).gameObject).ToArray();

		Row(Group(MenuGroupName.BattleGame), -1.2f, -5f, 2.4f, 0, "Restart", "ButtonRestart", "Back", "ButtonBack");

		t = Group(MenuGroupName.Win);
		MenuWin win = t.gameObject.AddComponent<MenuWin>();
		win.medalTextMesh = Text(t, "MedalText", 0, 4f);
		win.timerTextMesh = Text(t, "Time", 0, 3f);
		win.newBestTimeMesh = Text(t, "NewBest", 0, 2f, "New best time!");
		win.bestTimeTextMesh = Text(t, "BestTime", 0, 1f);
		win.silverTimeTextMesh = Text(t, "SilverTime", 0, 0);
		win.goldTimeTextMesh = Text(t, "GoldTime", 0, -1f);
		win.medalPlaceholder = Obj("MedalPlace", t, new Vector3(-5f, 2f, 0)).transform;
		MakeMedal("Medal", win.medalPlaceholder, Vector3.zero);
		Row(t, -1.2f, -4f, 2.4f, 0, "Restart", "ButtonRestart", "Back", "ButtonBack");

		gm.menuGroups = groups.ToArray();
		// Every group is deactivated after the whole GUI is built, so no menu group starts
		// visible. Each level's InitScene is given the name of its first group.
		foreach (MenuGroup g in groups)
		{
			g.gameObject.SetActiveRecursively(false);
		}
		return gm;
	}

	/// <summary>
	/// pairs alternates a Part.Name and an int. A value of the wrong type throws an
	/// InvalidCastException, and an odd count throws on the last, unpaired name.
	/// </summary>
	static PartQuantity[] Limits(params object[] pairs)
	{
		var list = new List<PartQuantity>();
		for (int i = 0; i < pairs.Length; i += 2)
		{
			list.Add(new PartQuantity((Part.Name)pairs[i], (int)pairs[i + 1]));
		}
		return list.ToArray();
	}

	/// <summary>
	/// Two challenges, one sandbox, three battles and one co-op level. Each sceneName must match a
	/// name that RegisterLevels registers. Gold times are shorter than silver times, for example 10
	/// against 20 seconds in the first challenge.
	/// </summary>
	static Database MakeDatabase()
	{
		Database db = Obj("Database", null, Vector3.zero).AddComponent<Database>();
		db.challengeDatas = new[]
		{
			new ChallengeData { sceneName = "Challenge1", name = "First Steps", description = "Build a robot and drive it into the goal.",
				cameraView = CameraView.FourtyFive, cameraFacingType = CameraFacingType.Behind, timeLimit = 120f, goldTime = 10f, silverTime = 20f,
				partQuantities = Limits(Part.Name.Wheel1, 4, Part.Name.Girder2x1, 4, Part.Name.Girder4x1, 2, Part.Name.BoosterA, 1) },
			new ChallengeData { sceneName = "Challenge2", name = "Orb Hunt", description = "Collect every orb, then reach the goal.",
				cameraView = CameraView.High, cameraFacingType = CameraFacingType.Robot, timeLimit = 180f, goldTime = 30f, silverTime = 60f,
				partQuantities = Limits(Part.Name.Wheel1, 2, Part.Name.Girder2x1, 2, Part.Name.Hover, 2, Part.Name.Thruster, 1, Part.Name.Gun1, 1) },
		};
		// An empty quantity list, not null.
		db.sandboxDatas = new[] { new SandboxData { sceneName = "Sandbox", name = "Sandbox", description = "Build anything and try the level objects.", partQuantities = new PartQuantity[0] } };
		db.battleDatas = new[]
		{
			new BattleData { sceneName = "BattleDeathmatch", name = "Deathmatch", type = BattleData.Type.Deathmatch,
				partQuantities = Limits(Part.Name.Wheel1, 4, Part.Name.Gun1, 2, Part.Name.Girder2x1, 4) },
			new BattleData { sceneName = "BattleOrbs", name = "Orb Race", type = BattleData.Type.Orbs, orbsRequiredToWin = 3,
				partQuantities = Limits(Part.Name.Wheel1, 4, Part.Name.BoosterA, 2) },
			new BattleData { sceneName = "BattlePushOff", name = "Push Off", type = BattleData.Type.PushOff,
				partQuantities = Limits(Part.Name.Wheel1, 4, Part.Name.Girder4x1, 2, Part.Name.Motor1A, 2) },
		};
		db.coopDatas = new[]
		{
			new CoopData { sceneName = "Coop1", name = "Together", description = "Both robots reach the goal.", goldTime = 20f, silverTime = 40f,
				builderBoundsDatas = new[] { new BuilderBoundsData(), new BuilderBoundsData() },
				partQuantities1 = Limits(Part.Name.Wheel1, 4, Part.Name.Girder2x1, 2), partQuantities2 = Limits(Part.Name.Wheel1, 4, Part.Name.Hover, 2) },
		};
		return db;
	}
}
