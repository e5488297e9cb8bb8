// Stand-in for the engine API (UnityEngine): components, behaviours, scripts, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			gameObject.SendMessage(methodName, value, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			gameObject.BroadcastMessage(methodName, parameter, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			gameObject.SendMessageUpwards(methodName, value, options);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options) { gameObject.SendMessageUpwards(methodName, null, options); }

		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public Collider collider { get { return gameObject.collider; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public HingeJoint hingeJoint { get { return gameObject.hingeJoint; } }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
				{
					return;
				}
				isEnabled = value;
				if (this is MonoBehaviour b && b.awoken && !destroyed && gameObject.activeSelf)
				{
					Host.Call(b, value ? "OnEnable" : "OnDisable");
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal Host.ScriptInfo info;

		public void Invoke(string methodName, float time)
		{
			Host.invokes.Add(new Host.Invocation { target = this, name = methodName, due = Host.time + time, repeat = -1 });
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Host.invokes.Add(new Host.Invocation { target = this, name = methodName, due = Host.time + time, repeat = repeatRate });
		}

		public void CancelInvoke(string methodName)
		{
			foreach (Host.Invocation inv in Host.invokes)
			{
				if (ReferenceEquals(inv.target, this) && inv.name == methodName)
				{
					inv.cancelled = true;
				}
			}
			Host.invokes.RemoveAll(inv => inv.cancelled);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { routine = routine, owner = this };
			if (isAsset || destroyed || !gameObject.activeSelf)
			{
				co.done = true;
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return co;
			}
			Host.Step(co);
			return co;
		}
	}

	public static partial class Host
	{
		internal sealed class Invocation
		{
			public MonoBehaviour target;
			public string name;
			public double due;
			public float repeat;
			public bool cancelled;
		}

		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static List<Coroutine> coroutines = new List<Coroutine>(), endOfFrame = new List<Coroutine>();

		static void RunInvokes()
		{
			foreach (Invocation inv in invokes.Where(i => i.due <= time + Eps).OrderBy(i => i.due).ToArray())
			{
				if (inv.cancelled || inv.target.destroyed)
				{
					inv.cancelled = true;
					continue;
				}
				if (inv.repeat > 0)
				{
					inv.due += inv.repeat;
				}
				else
				{
					inv.cancelled = true;
				}
				if (!Call(inv.target, inv.name))
				{
					Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.name + " couldn't be called.");
				}
			}
			invokes.RemoveAll(i => i.cancelled);
		}

		internal static void Step(Coroutine co)
		{
			if (co.done || co.owner.destroyed || !co.owner.gameObject.activeSelf)
			{
				co.done = true;
				return;
			}
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogError(e.GetType().Name + ": " + e.Message + " (in a coroutine of " + co.owner.GetType().Name + ")");
				Console.Error.WriteLine(e);
				more = false;
			}
			if (!more)
			{
				co.done = true;
				return;
			}
			co.wait = co.routine.Current;
			co.frame = frameCount;
			if (co.wait is WaitForSeconds w)
			{
				co.until = time + w.seconds;
			}
			(co.wait is WaitForEndOfFrame ? endOfFrame : coroutines).Add(co);
		}

		static bool Ready(Coroutine co)
		{
			switch (co.wait)
			{
				case WaitForSeconds _:
					return frameCount > co.frame && time + Eps >= co.until;
				case WWW www:
					return frameCount > co.frame && www.isDone;
				case Coroutine inner:
					return inner.done;
				default:
					return frameCount > co.frame;
			}
		}

		static void RunCoroutines()
		{
			List<Coroutine> list = coroutines;
			coroutines = new List<Coroutine>();
			foreach (Coroutine co in list)
			{
				if (co.done || co.owner.destroyed || !co.owner.gameObject.activeSelf)
				{
					co.done = true;
				}
				else if (Ready(co))
				{
					Step(co);
				}
				else
				{
					coroutines.Add(co);
				}
			}
		}

		static void RunEndOfFrame()
		{
			List<Coroutine> list = endOfFrame;
			endOfFrame = new List<Coroutine>();
			list.ForEach(Step);
		}

		internal static void StopCoroutines(MonoBehaviour b)
		{
			foreach (Coroutine co in coroutines.Concat(endOfFrame))
			{
				if (ReferenceEquals(co.owner, b))
				{
					co.done = true;
				}
			}
		}
	}
}
