// Stand-in for the engine API (UnityEngine): the base Object, null semantics of destroyed objects, destroy, instantiate and find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Base type whose == and bool treat a destroyed object as null, with Destroy queued on the
	/// host and lookups scanning the host's GameObjects.
	/// </summary>
	public class Object
	{
		string objectName = "";
		internal bool destroyed;
		internal bool isAsset = Host.makingAsset;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		internal static bool IsNull(Object o)
		{
			return o is null || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override bool Equals(object o)
		{
			return o == null ? destroyed : ReferenceEquals(this, o);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return destroyed ? "null" : name + " (" + GetType().FullName + ")";
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj))
			{
				Host.destroys.Add((obj, Host.time + t));
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go is not null)
			{
				// Marks the root even when given a child, whereas Unity only keeps root objects
				// and warns for others.
				go.transform.root.gameObject.keepOnLoad = true;
			}
		}

		public static Object Instantiate(Object original)
		{
			return Serialization.Instantiate(original, null, default(Quaternion));
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Serialization.Instantiate(original, position, rotation);
		}

		internal Object ShallowCopy()
		{
			return (Object)MemberwiseClone();
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in Host.objects)
			{
				if (go.destroyed || !go.activeSelf)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					list.Add(go);
				}
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c))
					{
						list.Add(c);
					}
				}
			}
			Array result = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				result.SetValue(list[i], i);
			}
			return (Object[])result;
		}
	}
}
