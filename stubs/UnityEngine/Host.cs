// Stand-in for the engine's host side (not engine API): levels, assets, the frame loop and lifecycle messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>(), assets = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		internal static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
		static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
		static readonly List<string> levelNames = new List<string>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal static bool makingAsset, building;
		internal static double time, realTime, levelLoadTime;
		internal static int frameCount;
		internal static string pendingLevel;
		const double Eps = 1e-5;

		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
			{
				DestroyNow(go);
			}
			foreach (GameObject go in assets)
			{
				go.destroyed = true;
				go.components.ForEach(c => c.destroyed = true);
			}
			objects.Clear();
			assets.Clear();
			behaviours.Clear();
			pendingStart.Clear();
			pendingAwake.Clear();
			destroys.Clear();
			invokes.Clear();
			coroutines.Clear();
			endOfFrame.Clear();
			levels.Clear();
			levelNames.Clear();
			resources.Clear();
			makingAsset = building = false;
			pendingLevel = null;
			Application.loadedLevelName = "";
			Application.loadedLevel = 0;
			Application.targetFrameRate = -1;
			time = realTime = levelLoadTime = 0;
			frameCount = 0;
			Time.timeScale = 1;
			Time.deltaTime = 0.02f;
			Input.Clear();
			PlayerPrefs.DeleteAll();
			SetScreen(1024, 768);
			SeedRandom(0);
			Physics.Reset();
			GUI.Reset();
		}

		public static void RegisterLevel(string name, Action build)
		{
			if (!levels.ContainsKey(name))
			{
				levelNames.Add(name);
			}
			levels[name] = build;
		}

		public static void RegisterResource(string name, Object asset)
		{
			resources[name] = asset;
		}

		public static GameObject MakeAsset(Func<GameObject> make)
		{
			bool was = makingAsset;
			makingAsset = true;
			try
			{
				return make();
			}
			finally
			{
				makingAsset = was;
			}
		}

		public static void Start(string firstLevel)
		{
			LoadLevelNow(firstLevel, false);
		}

		/// <summary>
		/// Waits (up to 5 s) for the web requests still being sent, as a player's quit would.
		/// </summary>
		public static void FinishRequests()
		{
			WWW.Finish(5000);
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				Frame();
			}
		}

		public static void Frame()
		{
			frameCount++;
			// Every frame here is one fixed step. deltaTime is always fixedDeltaTime times
			// timeScale, and FixedUpdate runs exactly once when timeScale is above zero. In Unity,
			// frame time varies and FixedUpdate may run zero or several times per frame.
			Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
			time += Time.deltaTime;
			// realTime advances by fixedDeltaTime each frame, unlike the engine's real-time clock,
			// which follows elapsed wall-clock time.
			realTime += Time.fixedDeltaTime;
			RunStarts();
			if (Time.timeScale > 0)
			{
				Pass(i => i.fixedUpdate);
				Physics.Step();
			}
			Pass(i => i.update);
			RunInvokes();
			RunCoroutines();
			Pass(i => i.lateUpdate);
			GUI.BeginFrame();
			// OnGUI runs once per frame here with no separate layout, repaint or input events,
			// unlike Unity, which calls it at least once for each GUI event.
			Pass(i => i.onGUI, () => GUI.matrix = Matrix4x4.identity);
			GUI.EndFrame();
			RunEndOfFrame();
			RunDestroys();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadLevelNow(level, true);
			}
			Input.EndFrame();
			objects.RemoveAll(go => go.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		static void Pass(Func<ScriptInfo, Method[]> pick, Action before = null)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				Method[] ms = pick(b.info);
				if (ms != null && b.started && !b.destroyed && b.enabled && b.gameObject.activeSelf)
				{
					before?.Invoke();
					Call(b, ms, null);
				}
			}
		}

		static void RunStarts()
		{
			for (bool again = true; again && pendingStart.Count > 0;)
			{
				again = false;
				List<MonoBehaviour> list = pendingStart;
				pendingStart = new List<MonoBehaviour>();
				foreach (MonoBehaviour b in list)
				{
					if (b.destroyed)
					{
						continue;
					}
					if (b.enabled && b.gameObject.activeSelf)
					{
						b.started = again = true;
						Call(b, "Start");
					}
					else
					{
						pendingStart.Add(b);
					}
				}
			}
		}

		static void RunDestroys()
		{
			var due = new List<Object>();
			destroys.RemoveAll(d =>
			{
				if (d.due > time + Eps)
				{
					return false;
				}
				due.Add(d.obj);
				return true;
			});
			due.ForEach(DestroyNow);
		}

		internal static void LoadLevel(string name)
		{
			pendingLevel = name;
		}

		static void LoadLevelNow(string name, bool notify)
		{
			Action build;
			if (!levels.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.destroyed && go.transform.par is null && !go.keepOnLoad)
				{
					DestroyNow(go);
				}
			}
			Application.loadedLevelName = name;
			Application.loadedLevel = levelNames.IndexOf(name);
			levelLoadTime = time;
			building = true;
			try
			{
				build();
			}
			finally
			{
				building = false;
			}
			MonoBehaviour[] made = pendingAwake.ToArray();
			pendingAwake.Clear();
			foreach (MonoBehaviour b in made)
			{
				if (!b.destroyed && b.gameObject.activeSelf)
				{
					Awake(b);
				}
			}
			if (notify)
			{
				foreach (MonoBehaviour b in behaviours.ToArray())
				{
					if (!b.destroyed && b.gameObject.activeSelf)
					{
						Call(b, "OnLevelWasLoaded", Application.loadedLevel);
					}
				}
			}
			RunDestroys();
		}

		internal static Component CreateComponent(GameObject go, Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = go;
			c.isAsset = go.isAsset;
			go.components.Add(c);
			if (c is MonoBehaviour b)
			{
				b.info = ScriptInfo.Get(type);
				if (!b.isAsset)
				{
					behaviours.Add(b);
				}
			}
			Serialization.FillNulls(c);
			return c;
		}

		internal static void Created(Component c)
		{
			if (c is MonoBehaviour b && !b.isAsset)
			{
				if (building)
				{
					pendingAwake.Add(b);
				}
				else if (b.gameObject.activeSelf)
				{
					Awake(b);
				}
			}
		}

		internal static void Awake(MonoBehaviour b)
		{
			if (b.awoken || b.destroyed || b.isAsset)
			{
				return;
			}
			b.awoken = true;
			pendingStart.Add(b);
			Call(b, "Awake");
			if (b.enabled && b.gameObject.activeSelf)
			{
				Call(b, "OnEnable");
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (Object.IsNull(o))
			{
				return;
			}
			if (o is GameObject go)
			{
				go.transform.par?.children.Remove(go.transform);
				DestroyTree(go);
			}
			else if (o is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (o is Component c)
			{
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
			else
			{
				o.destroyed = true;
			}
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				DestroyComponent(c);
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				DestroyTree(child.gameObject);
			}
			go.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed)
			{
				return;
			}
			if (c is MonoBehaviour b && b.awoken)
			{
				if (b.enabled && b.gameObject.activeSelf)
				{
					Call(b, "OnDisable");
				}
				Call(b, "OnDestroy");
				StopCoroutines(b);
			}
			c.destroyed = true;
		}

		internal static bool Call(MonoBehaviour b, string name, object arg = null)
		{
			return Call(b, b.info.Find(name), arg);
		}

		static bool Call(MonoBehaviour b, Method[] ms, object arg)
		{
			if (ms == null)
			{
				return false;
			}
			Method m = ms[0];
			for (int i = 0; arg != null && i < ms.Length; i++)
			{
				if (ms[i].param != null && ms[i].param.IsInstanceOfType(arg))
				{
					m = ms[i];
					break;
				}
			}
			try
			{
				object[] args = m.param == null ? null : new[] { Convert(arg, m.param) };
				if (m.info.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null) is IEnumerator routine)
				{
					b.StartCoroutine(routine);
				}
			}
			catch (Exception e)
			{
				Debug.LogError(e.GetType().Name + ": " + e.Message + " (in " + b.GetType().Name + "." + m.info.Name + ")");
				Console.Error.WriteLine(e);
			}
			return true;
		}

		static object Convert(object arg, Type type)
		{
			if (arg == null || type.IsInstanceOfType(arg))
			{
				return arg == null && type.IsValueType ? Activator.CreateInstance(type) : arg;
			}
			if (type.IsEnum)
			{
				return Enum.ToObject(type, arg);
			}
			return arg is IConvertible && type.IsPrimitive ? System.Convert.ChangeType(arg, type) : arg;
		}

		internal struct Method
		{
			public MethodInfo info;
			public Type param;
		}

		internal sealed class ScriptInfo
		{
			static readonly Dictionary<Type, ScriptInfo> cache = new Dictionary<Type, ScriptInfo>();
			readonly Type type;
			readonly Dictionary<string, Method[]> methods = new Dictionary<string, Method[]>();
			internal Method[] update, fixedUpdate, lateUpdate, onGUI;

			ScriptInfo(Type type)
			{
				this.type = type;
				update = Find("Update");
				fixedUpdate = Find("FixedUpdate");
				lateUpdate = Find("LateUpdate");
				onGUI = Find("OnGUI");
			}

			internal static ScriptInfo Get(Type type)
			{
				ScriptInfo info;
				if (!cache.TryGetValue(type, out info))
				{
					cache[type] = info = new ScriptInfo(type);
				}
				return info;
			}

			internal Method[] Find(string name)
			{
				Method[] found;
				if (methods.TryGetValue(name, out found))
				{
					return found;
				}
				const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				{
					found = t.GetMethods(flags).Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
						.Select(m => new Method { info = m, param = m.GetParameters().Select(p => p.ParameterType).FirstOrDefault() })
						.OrderBy(m => m.param == null ? 0 : 1).ToArray();
					found = found.Length > 0 ? found : null;
				}
				methods[name] = found;
				return found;
			}
		}

		public static void SetKey(KeyCode key, bool held) { Input.Set(Input.keys, (int)key, held); }
		public static void SetMouseButton(int button, bool held) { Input.Set(Input.keys, (int)KeyCode.Mouse0 + button, held); }
		public static void SetMousePosition(Vector3 p) { Input.mousePosition = p; }
		public static void SetAxis(string name, float value) { Input.axes[name] = value; }
		public static void SetInputString(string s) { Input.inputString = s ?? ""; }

		public static void SetScreen(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		public static void SeedRandom(int seed)
		{
			Random.rng = new System.Random(seed);
		}

		public static void LoadPrefs(string path)
		{
			if (File.Exists(path))
			{
				PlayerPrefs.Load(File.ReadAllLines(path));
			}
		}

		public static void SavePrefs(string path)
		{
			File.WriteAllLines(path, PlayerPrefs.Lines());
		}
	}
}
