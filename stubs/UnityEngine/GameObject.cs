// Stand-in for the engine API (UnityEngine): game objects, their components, activation and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true, keepOnLoad;

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag here; Unity throws for a tag that is not defined.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public GameObject(string name)
		{
			this.name = name;
			(isAsset ? Host.assets : Host.objects).Add(this);
			transform = (Transform)Host.CreateComponent(this, typeof(Transform));
		}

		public bool active
		{
			get { return activeSelf; }
			set
			{
				if (activeSelf == value)
				{
					return;
				}
				activeSelf = value;
				if (isAsset || destroyed)
				{
					return;
				}
				foreach (Component c in components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b is null)
					{
						continue;
					}
					if (!activeSelf)
					{
						if (b.awoken && b.enabled)
						{
							Host.Call(b, "OnDisable");
						}
						Host.StopCoroutines(b);
					}
					else if (!b.awoken)
					{
						if (!Host.building)
						{
							Host.Awake(b);
						}
					}
					else if (b.enabled)
					{
						Host.Call(b, "OnEnable");
					}
				}
			}
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (Transform child in transform.children.ToArray())
			{
				child.gameObject.SetActiveRecursively(state);
			}
			active = state;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			// Only the first type of each RequireComponent is added here; Unity adds every type
			// the attribute names.
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(req.m_Type0) == null)
				{
					AddComponent(req.m_Type0);
				}
			}
			Component c = Host.CreateComponent(this, type);
			Host.Created(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T t)
				{
					return t;
				}
			}
			return default(T);
		}

		public T GetComponentInChildren<T>()
		{
			var list = new List<T>();
			Collect(list, true);
			return list.Count > 0 ? list[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			var list = new List<T>();
			Collect(list, false);
			return list.ToArray();
		}

		void Collect<T>(List<T> list, bool first)
		{
			if (activeSelf)
			{
				foreach (Component c in components)
				{
					if (c is T t)
					{
						list.Add(t);
						if (first)
						{
							return;
						}
					}
				}
			}
			foreach (Transform child in transform.children)
			{
				child.gameObject.Collect(list, first);
				if (first && list.Count > 0)
				{
					return;
				}
			}
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Require(Deliver(methodName, value), methodName, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Require(Broadcast(methodName, parameter), methodName, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool found = false;
			for (Transform t = transform; t is not null; t = t.parent)
			{
				found |= t.gameObject.Deliver(methodName, value);
			}
			Require(found, methodName, options);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			SendMessageUpwards(methodName, null, options);
		}

		bool Broadcast(string methodName, object value)
		{
			bool found = Deliver(methodName, value);
			foreach (Transform child in transform.children.ToArray())
			{
				found |= child.gameObject.Broadcast(methodName, value);
			}
			return found;
		}

		internal bool Deliver(string methodName, object value)
		{
			bool found = false;
			if (destroyed || isAsset || !activeSelf)
			{
				return false;
			}
			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour b && !b.destroyed)
				{
					found |= Host.Call(b, methodName, value);
				}
			}
			return found;
		}

		static void Require(bool found, string methodName, SendMessageOptions options)
		{
			if (!found && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public HingeJoint hingeJoint { get { return GetComponent<HingeJoint>(); } }
	}
}
