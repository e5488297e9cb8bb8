using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// The example host: does the engine's part for the game (assets, levels, input, the screen) and
/// runs commands of a small input language, one a line.
/// </summary>
public static partial class ExampleHost
{
	static string prefsFile;

	public static void Main(string[] args)
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		string file = null, prefs = "playerprefs.txt", url = "http://127.0.0.1:8085";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--prefs")
			{
				prefs = args[++i];
			}
			else if (args[i] == "--upload")
			{
				url = args[++i];
			}
			else
			{
				file = args[i];
			}
		}
		Boot(prefs, url);
		TextReader input = file != null ? new StreamReader(file) : System.Console.In;
		for (string line; (line = input.ReadLine()) != null;)
		{
			try
			{
				Run(line);
			}
			catch (System.Exception e) when (e is System.ArgumentException || e is System.FormatException)
			{
				System.Console.WriteLine(e.Message);
			}
		}
		Quit();
	}

	public static void Boot(string prefsPath = null, string uploadUrl = "http://127.0.0.1:8085")
	{
		Host.Reset();
		prefsFile = prefsPath;
		if (prefsPath != null && File.Exists(prefsPath))
		{
			Host.LoadPrefs(prefsPath);
		}
		Host.MakeAsset(() =>
		{
			MakeAssets(uploadUrl);
			return globalPrefab;
		});
		Host.RegisterResource("Gesture", gesturePrefab);
		RegisterLevels();
		string[] layers = { "Default", "Part", "Connector", "ConnectorSelect", "GUI", "Obstruction", "PlacementTester" };
		foreach (string a in layers)
		{
			foreach (string b in layers)
			{
				Physics.IgnoreLayerCollision(LayerMask.NameToLayer(a), LayerMask.NameToLayer(b), !Meets(a, b) || !Meets(b, a));
			}
		}
		Host.Start("Logo");
	}

	/// <summary>
	/// Connectors and GUI buttons meet nothing; the placement testers meet parts and obstructions.
	/// </summary>
	static bool Meets(string layer, string other)
	{
		return layer != "Connector" && layer != "ConnectorSelect" && layer != "GUI" &&
			(layer != "PlacementTester" || other == "Part" || other == "Obstruction");
	}

	public static void Quit()
	{
		Host.FinishRequests();
		if (prefsFile != null)
		{
			Host.SavePrefs(prefsFile);
		}
	}

	public static void Run(string commandLine)
	{
		string[] a = commandLine.Trim().Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || a[0].StartsWith("#"))
		{
			return;
		}
		switch (a[0])
		{
			case "frames":
				Host.Frames(int.Parse(a[1]));
				break;
			case "seconds":
				Host.Frames(Mathf.RoundToInt(F(a[1]) / Time.fixedDeltaTime));
				break;
			case "key":
				Press(Key(a[1]));
				break;
			case "hold":
			case "release":
				Host.SetKey(Key(a[1]), a[0] == "hold");
				break;
			case "axis":
				Host.SetAxis(a[1], F(a[2]));
				break;
			case "type":
				foreach (char c in commandLine.Trim().Substring(4).TrimStart())
				{
					Host.SetInputString(c.ToString());
					Host.SetKey(KeyCode.LeftShift, char.IsUpper(c));
					Press((KeyCode)char.ToLowerInvariant(c));
					Host.SetKey(KeyCode.LeftShift, false);
				}
				break;
			case "click":
				Click(new Vector3(F(a[1]), F(a[2]), 0));
				break;
			case "tap":
				Click(ScreenPoint(a[1]));
				break;
			case "drag":
				Drag(ScreenPoint(a[1]), ScreenPoint(a[2]));
				break;
			case "place":
				Find(a[1]).transform.position = new Vector3(F(a[2]), F(a[3]), F(a[4]));
				break;
			case "screen":
				System.Console.Write(Screen());
				break;
			default:
				System.Console.WriteLine("unknown command: " + commandLine);
				break;
		}
	}

	static float F(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static KeyCode Key(string name)
	{
		return System.Enum.Parse<KeyCode>(name, true);
	}

	/// <summary>
	/// Down this frame, up the next.
	/// </summary>
	static void Press(KeyCode key)
	{
		Host.SetKey(key, true);
		Host.Frame();
		Host.SetKey(key, false);
		Host.Frame();
	}

	static void Click(Vector3 point)
	{
		Host.SetMousePosition(point);
		Host.SetMouseButton(0, true);
		Host.Frame();
		Host.SetMouseButton(0, false);
		Host.Frame();
	}

	/// <summary>
	/// Down at from, moved to to the next frame with the button held, up there the frame after.
	/// </summary>
	static void Drag(Vector3 from, Vector3 to)
	{
		Host.SetMousePosition(from);
		Host.SetMouseButton(0, true);
		Host.Frame();
		Host.SetMousePosition(to);
		Host.Frame();
		Host.SetMouseButton(0, false);
		Host.Frame();
	}

	/// <summary>
	/// The active object of that name, or with "NAME#N" the N-th (from 0), in the order the
	/// objects were made.
	/// </summary>
	static GameObject Find(string spec)
	{
		string[] p = spec.Split('#');
		string name = p[0];
		int index = p.Length > 1 ? int.Parse(p[1]) : 0;
		GameObject found = Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().Where(go => go.name == name).ElementAtOrDefault(index);
		if (found == null)
		{
			throw new System.ArgumentException("no active object " + spec);
		}
		return found;
	}

	/// <summary>
	/// Where an object shows on screen: the middle of its colliders (else its position) through the
	/// GUI camera of its GUIManager, else through player 1's game camera.
	/// </summary>
	static Vector3 ScreenPoint(string spec)
	{
		GameObject go = Find(spec);
		Collider[] colliders = go.GetComponentsInChildren<Collider>().Where(c => c.enabled).ToArray();
		Vector3 point = go.transform.position;
		if (colliders.Length > 0)
		{
			point = colliders.Aggregate(Vector3.zero, (sum, c) => sum + c.bounds.center) / colliders.Length;
		}
		GUIManager gui = go.transform.root.GetComponent<GUIManager>();
		if (gui == null && Global.cameraControls == null)
		{
			throw new System.ArgumentException(spec + " is on no camera");
		}
		return (gui != null ? gui.camera : Global.cameraControls[0].camera).WorldToScreenPoint(point);
	}

	/// <summary>
	/// What a player sees: the level, each GUI's menu group and viewport, the visible texts (with the icons,
	/// medals and highlights of buttons), the immediate-mode controls of the last frame (centres in
	/// screen pixels, y up, as click takes them) and the robots.
	/// </summary>
	public static string Screen()
	{
		var s = new StringBuilder("level: " + Application.loadedLevelName + "\n");
		foreach (GUIManager gui in Object.FindObjectsOfType(typeof(GUIManager)))
		{
			Rect view = gui.camera.rect;
			s.Append("gui " + gui.index + ": " + gui.GetCurrentMenuGroupName() + ", view (" + view.x + ", " + view.y + ", " + view.width + ", " + view.height + ")\n");
		}
		foreach (GameObject go in Object.FindObjectsOfType(typeof(GameObject)))
		{
			TextMesh text = go.GetComponent<TextMesh>();
			Button button = go.GetComponent<Button>();
			string shown = text != null && (text.renderer == null || text.renderer.enabled) ? text.text.Replace('\n', ' ') : "";
			Medal medal = go.GetComponent<Medal>();
			Renderer icon = medal != null ? medal.cube.renderer : button != null ? button.iconRenderer : null;
			if (icon != null && icon.enabled && icon.sharedMaterial != null)
			{
				shown = "[" + icon.sharedMaterial.name + "] " + shown;
			}
			if (button != null && (button.disabled || button.highlight != null && button.highlight.enabled))
			{
				shown += button.disabled ? " (disabled)" : " (selected)";
			}
			if (shown.Trim() != "")
			{
				s.Append(go.name + ": " + shown.Trim() + "\n");
			}
		}
		foreach (GUI.Record c in GUI.lastFrameControls)
		{
			s.Append(c.kind + " \"" + c.text + "\" at (" + (c.rect.x + c.rect.width / 2) + ", " + (UnityEngine.Screen.height - c.rect.y - c.rect.height / 2) + ")\n");
		}
		foreach (Robot robot in Object.FindObjectsOfType(typeof(Robot)))
		{
			s.Append("robot " + robot.index + ": " + robot.state + ", health " + robot.health + ", parts " + robot.GetComponentsInChildren<Part>().Length + "\n");
		}
		return s.ToString();
	}
}
