// Stand-in for the engine's serializer (UnityEngine): Instantiate's deep copy and the empty values of null serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serialization
	{
		const int MaxDepth = 7;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static Object Instantiate(Object original, Vector3? position, Quaternion rotation)
		{
			if (Object.IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src is null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				copy.isAsset = Host.makingAsset;
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var made = new List<(Component from, Component to)>();
			GameObject root = CloneTree(src, null, map, made);
			foreach (var pair in made)
			{
				CopyFields(pair.from, pair.to, map);
			}
			root.name = src.name + "(Clone)";
			root.transform.position = position ?? src.transform.position;
			root.transform.rotation = position.HasValue ? rotation : src.transform.rotation;
			foreach (var pair in made)
			{
				Host.Created(pair.to);
			}
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> made)
		{
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			go.activeSelf = src.activeSelf;
			Transform t = go.transform, st = src.transform;
			map[src] = go;
			map[st] = t;
			t.lp = st.lp;
			t.lr = st.lr;
			t.ls = st.ls;
			if (parent is not null)
			{
				t.par = parent;
				parent.children.Add(t);
			}
			foreach (Component c in src.components)
			{
				if (!(c is Transform))
				{
					Component copy = Host.CreateComponent(go, c.GetType());
					map[c] = copy;
					made.Add((c, copy));
				}
			}
			foreach (Transform child in st.children)
			{
				CloneTree(child.gameObject, t, map, made);
			}
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
			{
				f.SetValue(to, Copy(f.GetValue(from), map, 0, f.GetValue(to)));
			}
			if (from is Behaviour b)
			{
				((Behaviour)to).enabled = b.enabled;
			}
			if (from is Renderer r)
			{
				((Renderer)to).sharedMaterial = r.sharedMaterial;
			}
			if (from is MeshFilter mf)
			{
				((MeshFilter)to).sharedMesh = mf.sharedMesh;
			}
			FillNulls(to);
		}

		static object Copy(object v, Dictionary<Object, Object> map, int depth, object into = null)
		{
			if (v == null)
			{
				return null;
			}
			if (v is Object o)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string)
			{
				return v;
			}
			if (v is Array a)
			{
				Type e = t.GetElementType();
				if (e.IsPrimitive || e.IsEnum || e == typeof(string))
				{
					return a.Clone();
				}
				Array n = Array.CreateInstance(e, a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					n.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				}
				return n;
			}
			if (IsList(t))
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v)
				{
					n.Add(Copy(e, map, depth + 1));
				}
				return n;
			}
			bool user = IsUserClass(t);
			if (!user && (!t.IsValueType || t.Assembly == typeof(Object).Assembly))
			{
				return v;
			}
			if (depth >= MaxDepth)
			{
				return user ? null : v;
			}
			// A class instance the copy's own constructor made is kept and filled, so what the
			// serializer leaves out (an auto-property's value) stays as that constructor set it.
			object copy = !user ? v : into != null && into.GetType() == t ? into : Create(t);
			foreach (FieldInfo f in Fields(t))
			{
				f.SetValue(copy, Copy(f.GetValue(v), map, depth + 1, user ? f.GetValue(copy) : null));
			}
			return copy;
		}

		internal static void FillNulls(object o, int depth = 0)
		{
			foreach (FieldInfo f in Fields(o.GetType()))
			{
				object v = f.GetValue(o);
				Type t = f.FieldType;
				if (v == null)
				{
					v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0)
						: IsList(t) ? Activator.CreateInstance(t) : IsUserClass(t) && depth < MaxDepth ? Create(t) : null;
					if (v != null)
					{
						f.SetValue(o, v);
					}
				}
				if (v != null && IsUserClass(t) && depth < MaxDepth)
				{
					FillNulls(v, depth + 1);
				}
			}
		}

		static object Create(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}

		static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		static bool IsUserClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
				&& !typeof(Object).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			}
			if (IsList(t))
			{
				return IsSerializable(t.GetGenericArguments()[0]);
			}
			// Every value type counts as serializable in this stub, so its fields are copied and
			// cloned, while Unity leaves out structs it cannot serialize, such as a custom struct
			// without [Serializable].
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsUserClass(t);
		}

		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] fields;
			if (fieldCache.TryGetValue(type, out fields))
			{
				return fields;
			}
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
					{
						list.Add(f);
					}
				}
			}
			return fieldCache[type] = list.ToArray();
		}
	}
}
