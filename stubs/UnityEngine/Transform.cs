// Stand-in for the engine API (UnityEngine): the transform hierarchy and its local/world pose math.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 lp = Vector3.zero, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		internal Transform par;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = Norm(value); } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }

		public Vector3 position
		{
			get { return par is null ? lp : par.TransformPoint(lp); }
			set { lp = par is null ? value : par.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return par is null ? lr : par.rotation * lr; }
			set { lr = Norm(par is null ? value : Quaternion.Inverse(par.rotation) * value); }
		}

		public Vector3 eulerAngles
		{
			get { return Wrap(rotation.eulerAngles); }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return Wrap(lr.eulerAngles); }
			set { lr = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			// Scale is multiplied per axis and the parent's rotation is ignored. Unity's
			// lossyScale takes rotation into account, so under rotated, non-uniformly scaled
			// parents the two differ.
			get { return par is null ? ls : Vector3.Scale(par.lossyScale, ls); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Transform parent
		{
			get { return par; }
			set
			{
				if (ReferenceEquals(value, par))
				{
					return;
				}
				for (Transform t = value; t is not null; t = t.par)
				{
					if (ReferenceEquals(t, this))
					{
						return;
					}
				}
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				par?.children.Remove(this);
				par = value;
				par?.children.Add(this);
				position = p;
				rotation = r;
				ls = par is null ? s : Divide(s, par.lossyScale);
			}
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.par is not null)
				{
					t = t.par;
				}
				return t;
			}
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(lp, lr, ls);
				return par is null ? m : par.localToWorldMatrix * m;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				Quaternion back = Quaternion.Inverse(lr);
				Matrix4x4 m = Matrix4x4.Scale(Divide(Vector3.one, ls)) * Matrix4x4.TRS(back * -lp, back, Vector3.one);
				return par is null ? m : m * par.worldToLocalMatrix;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			for (Transform t = this; t is not null; t = t.par)
			{
				p = t.lp + t.lr * Vector3.Scale(t.ls, p);
			}
			return p;
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (par is not null)
			{
				p = par.InverseTransformPoint(p);
			}
			return Divide(Quaternion.Inverse(lr) * (p - lp), ls);
		}

		public void Rotate(Vector3 eulerAngles)
		{
			lr = Norm(lr * Quaternion.Euler(eulerAngles));
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		static Quaternion Norm(Quaternion q)
		{
			float m = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return m < 1e-6f ? Quaternion.identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}

		static float Wrap(float a)
		{
			a %= 360f;
			if (a < 0)
			{
				a += 360f;
			}
			return a >= 360f ? 0 : a;
		}

		static Vector3 Wrap(Vector3 e)
		{
			return new Vector3(Wrap(e.x), Wrap(e.y), Wrap(e.z));
		}
	}
}
