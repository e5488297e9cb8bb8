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
			catch (System.ArgumentException e)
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
				Click(ScreenPoint(a[1], a.Length > 2 ? int.Parse(a[2]) : 0));
				break;
			case "drag":
				Drag(ScreenPoint(a[1], 0), ScreenPoint(a[2], a.Length > 3 ? int.Parse(a[3]) : 0));
				break;
			case "place":
				Find(a[1], 0).transform.position = new Vector3(F(a[2]), F(a[3]), F(a[4]));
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
	/// The index-th active object of that name, in the order the objects were made.
	/// </summary>
	static GameObject Find(string name, int index)
	{
		GameObject found = Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().Where(go => go.name == name).ElementAtOrDefault(index);
		if (found == null)
		{
			throw new System.ArgumentException("no active object named " + name + " (" + index + ")");
		}
		return found;
	}

	/// <summary>
	/// Where an object shows on screen: the middle of its colliders (else its position) through the
	/// GUI camera of its GUIManager, else through player 1's game camera.
	/// </summary>
	static Vector3 ScreenPoint(string name, int index)
	{
		GameObject go = Find(name, index);
		Collider[] colliders = go.GetComponentsInChildren<Collider>().Where(c => c.enabled).ToArray();
		Vector3 point = go.transform.position;
		if (colliders.Length > 0)
		{
			point = colliders.Aggregate(Vector3.zero, (sum, c) => sum + c.bounds.center) / colliders.Length;
		}
		GUIManager gui = go.transform.root.GetComponent<GUIManager>();
		return (gui != null ? gui.camera : Global.cameraControls[0].camera).WorldToScreenPoint(point);
	}

	/// <summary>
	/// What a player sees: the level, each GUI's menu group, the visible texts (and the icons and
	/// highlights of buttons), the immediate-mode controls of the last frame and the robots.
	/// </summary>
	public static string Screen()
	{
		var s = new StringBuilder("level: " + Application.loadedLevelName + "\n");
		foreach (GUIManager gui in Object.FindObjectsOfType(typeof(GUIManager)))
		{
			s.Append("gui " + gui.index + ": " + gui.GetCurrentMenuGroupName() + "\n");
		}
		foreach (GameObject go in Object.FindObjectsOfType(typeof(GameObject)))
		{
			TextMesh text = go.GetComponent<TextMesh>();
			Button button = go.GetComponent<Button>();
			string shown = text != null && (text.renderer == null || text.renderer.enabled) ? text.text.Replace('\n', ' ') : "";
			if (button != null && button.iconRenderer != null && button.iconRenderer.enabled)
			{
				shown = "[" + button.iconRenderer.sharedMaterial.name + "] " + shown;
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
		foreach (GUI.Record control in GUI.lastFrameControls)
		{
			s.Append(control + "\n");
		}
		foreach (Robot robot in Object.FindObjectsOfType(typeof(Robot)))
		{
			s.Append("robot " + robot.index + ": " + robot.state + ", health " + robot.health + ", parts " + robot.GetComponentsInChildren<Part>().Length + "\n");
		}
		return s.ToString();
	}
}
