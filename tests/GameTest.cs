using System.Linq;
using UnityEngine;

/// <summary>
/// Each test boots the example host afresh (engine state reset, assets, levels, "Logo" loaded)
/// and plays through its input language.
/// </summary>
public abstract class GameTest
{
	protected GameTest()
	{
		System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		// A static the game never clears; a fresh start has it false.
		Global.isUsingJoystick = false;
		ExampleHost.Boot(null, "http://127.0.0.1:9");
	}

	protected static void Run(params string[] commands)
	{
		foreach (string command in commands)
		{
			ExampleHost.Run(command);
		}
	}

	protected static string Screen()
	{
		return ExampleHost.Screen();
	}

	protected static T Find<T>() where T : Object
	{
		return (T)Object.FindObjectOfType(typeof(T));
	}

	protected static GameObject Named(string name)
	{
		return Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().First(go => go.name == name);
	}
}
