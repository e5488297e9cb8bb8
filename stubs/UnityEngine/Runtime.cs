// Stand-in for the engine API (UnityEngine): time, application, screen, system info, resources, logging, saves, random, attributes and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; } = 0.02f;
		/// <summary>
		/// Fixed at 0.02 with no setter in this stub, while Unity lets fixedDeltaTime be set.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float timeScale { get; set; } = 1;
		public static float time { get { return (float)Host.time; } }
		public static float timeSinceLevelLoad { get { return (float)(Host.time - Host.levelLoadTime); } }
		public static float realtimeSinceStartup { get { return (float)Host.realTime; } }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8
	}

	public enum SystemLanguage
	{
		English = 10, Unknown = 42
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; }
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// These give fixed values on any machine, unlike Unity, which reports the real platform,
		/// editor state, engine version and system language.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string unityVersion { get { return "3.5.0"; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data").Replace('\\', '/'); } }

		public static void LoadLevel(string name)
		{
			Host.LoadLevel(name);
		}
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1024;
		public static int height { get; internal set; } = 768;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get { return string.Concat(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName)).Select(b => b.ToString("x2"))); }
		}

		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static string graphicsDeviceName { get { return "Null Device"; } }

		public static string processorType
		{
			get
			{
				const string info = "/proc/cpuinfo";
				string line = File.Exists(info) ? File.ReadLines(info).FirstOrDefault(l => l.StartsWith("model name")) : null;
				return line != null ? line.Substring(line.IndexOf(':') + 1).Trim() : RuntimeInformation.ProcessArchitecture.ToString();
			}
		}
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			Object found;
			return Host.resources.TryGetValue(path, out found) ? found : null;
		}
	}

	public static class Debug
	{
		static void Write(string prefix, object message)
		{
			Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()).Replace("\r", "").Replace('\n', ' '));
		}

		public static void Log(object message) { Write("", message); }
		/// <summary>
		/// Prints exactly as Log does, with no warning mark, where Unity records the message as a
		/// warning.
		/// </summary>
		public static void LogWarning(object message) { Write("", message); }
		public static void LogError(object message) { Write("Error: ", message); }
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

		public static void SetString(string key, string value) { prefs[key] = value ?? ""; }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static void DeleteKey(string key) { prefs.Remove(key); }
		public static void DeleteAll() { prefs.Clear(); }

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return prefs.TryGetValue(key, out v) && v is T t ? t : defaultValue;
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t"); }

		static string Unescape(string s)
		{
			var sb = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					c = s[++i];
					c = c == 'n' ? '\n' : c == 'r' ? '\r' : c == 't' ? '\t' : c;
				}
				sb.Append(c);
			}
			return sb.ToString();
		}

		internal static IEnumerable<string> Lines()
		{
			foreach (var p in prefs)
			{
				string type = p.Value is int ? "int" : "string";
				yield return type + "\t" + Escape(p.Key) + "\t" + Escape(Convert.ToString(p.Value, CultureInfo.InvariantCulture));
			}
		}

		internal static void Load(IEnumerable<string> lines)
		{
			foreach (string line in lines)
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
				{
					continue;
				}
				string key = Unescape(parts[1]), value = Unescape(parts[2]);
				if (parts[0] == "int")
				{
					prefs[key] = int.Parse(value, CultureInfo.InvariantCulture);
				}
				else
				{
					prefs[key] = value;
				}
			}
		}
	}

	public static class Random
	{
		/// <summary>
		/// Seeded with 0, so every run yields the same sequence, unlike Unity, which picks a
		/// different seed at each start.
		/// </summary>
		internal static System.Random rng = new System.Random(0);

		public static float value { get { return (float)rng.NextDouble(); } }
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0, DontRequireReceiver = 1
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ContextMenu : Attribute
	{
		public ContextMenu(string name) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done;
		internal object wait;
		internal int frame;
		internal double until;

		internal Coroutine() { }
	}
}
