// Stand-in for the engine API (UnityEngine): vectors, rotations, matrices, colours and geometry.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Plain value types for vectors, quaternions, 4x4 matrices, colours, rectangles, rays, planes
	/// and bounds, computed in single precision with MathF; Quaternion builds on Vector3 and Mathf,
	/// and Matrix4x4 builds on Quaternion to form its rotation columns.
	/// </summary>
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static Vector2 up { get { return new Vector2(0, 1); } }

		public float sqrMagnitude { get { return x * x + y * y; } }
		public float magnitude { get { return MathF.Sqrt(sqrMagnitude); } }
		public Vector2 normalized
		{
			get
			{
				float m = magnitude;
				return m > 1e-5f ? this / m : zero;
			}
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
		public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 1e-10f; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }

		public override bool Equals(object o) { return o is Vector2 v && x == v.x && y == v.y; }
		public override int GetHashCode() { return HashCode.Combine(x, y); }
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}


		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return MathF.Sqrt(sqrMagnitude); } }
		public Vector3 normalized
		{
			get
			{
				float m = magnitude;
				return m > 1e-5f ? this / m : zero;
			}
		}

		public void Normalize() { this = normalized; }

		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

		public override bool Equals(object o) { return o is Vector3 v && x == v.x && y == v.y && z == v.z; }
		public override int GetHashCode() { return HashCode.Combine(x, y, z); }
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	/// <summary>
	/// Has no == operator or Equals override, unlike Unity, whose == counts quaternions as equal
	/// when their dot product lies within a small tolerance of 1.
	/// </summary>
	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			axis = axis.normalized;
			float h = angle * Mathf.Deg2Rad * 0.5f, s = MathF.Sin(h);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(h));
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }

		public Vector3 eulerAngles
		{
			get
			{
				Vector3 c0 = this * Vector3.right, c1 = this * Vector3.up, c2 = this * Vector3.forward;
				float cx = MathF.Sqrt(c2.x * c2.x + c2.z * c2.z), ex, ey, ez;
				ex = MathF.Atan2(-c2.y, cx);
				if (cx > 1e-6f)
				{
					ey = MathF.Atan2(c2.x, c2.z);
					ez = MathF.Atan2(c0.y, c1.y);
				}
				else
				{
					ey = MathF.Atan2(-c0.z, c0.x);
					ez = 0;
				}
				return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
			}
		}

		static float Wrap(float a)
		{
			a %= 360f;
			if (a < 0)
				a += 360f;
			return a >= 360f || a == 0 ? 0 : a;
		}

		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
		static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

		public static Quaternion FromToRotation(Vector3 from, Vector3 to)
		{
			from = from.normalized;
			to = to.normalized;
			float d = Vector3.Dot(from, to);
			if (d < -0.999999f)
			{
				Vector3 axis = Vector3.Cross(Vector3.right, from);
				if (axis.sqrMagnitude < 1e-6f)
					axis = Vector3.Cross(Vector3.up, from);
				return AngleAxis(180, axis);
			}
			Vector3 c = Vector3.Cross(from, to);
			return Normalize(new Quaternion(c.x, c.y, c.z, 1 + d));
		}

		public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

		public static Quaternion LookRotation(Vector3 forward, Vector3 up)
		{
			Vector3 f = forward.normalized;
			if (f.sqrMagnitude < 1e-10f)
				return identity;
			Vector3 r = Vector3.Cross(up, f);
			if (r.sqrMagnitude < 1e-10f)
				return FromToRotation(Vector3.forward, f);
			r = r.normalized;
			return FromBasis(r, Vector3.Cross(f, r), f);
		}

		internal static Quaternion FromBasis(Vector3 c0, Vector3 c1, Vector3 c2)
		{
			float tr = c0.x + c1.y + c2.z;
			Quaternion q;
			if (tr > 0)
			{
				float s = MathF.Sqrt(tr + 1) * 2;
				q = new Quaternion((c1.z - c2.y) / s, (c2.x - c0.z) / s, (c0.y - c1.x) / s, 0.25f * s);
			}
			else if (c0.x > c1.y && c0.x > c2.z)
			{
				float s = MathF.Sqrt(1 + c0.x - c1.y - c2.z) * 2;
				q = new Quaternion(0.25f * s, (c1.x + c0.y) / s, (c2.x + c0.z) / s, (c1.z - c2.y) / s);
			}
			else if (c1.y > c2.z)
			{
				float s = MathF.Sqrt(1 + c1.y - c0.x - c2.z) * 2;
				q = new Quaternion((c1.x + c0.y) / s, 0.25f * s, (c2.y + c1.z) / s, (c2.x - c0.z) / s);
			}
			else
			{
				float s = MathF.Sqrt(1 + c2.z - c0.x - c1.y) * 2;
				q = new Quaternion((c2.x + c0.z) / s, (c2.y + c1.z) / s, 0.25f * s, (c0.y - c1.x) / s);
			}
			return Normalize(q);
		}

		static Quaternion Normalize(Quaternion q)
		{
			float m = MathF.Sqrt(Dot(q, q));
			return m < 1e-10f ? identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float d = Dot(a, b);
			if (d < 0)
			{
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
				d = -d;
			}
			float wa = 1 - t, wb = t;
			if (d < 0.9995f)
			{
				float th = MathF.Acos(d), s = MathF.Sin(th);
				wa = MathF.Sin((1 - t) * th) / s;
				wb = MathF.Sin(t * th) / s;
			}
			return Normalize(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = 2f * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}

	public struct Matrix4x4
	{
		public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

		/// <summary>
		/// Private here, whereas Unity exposes the [row, column] and single-index indexers
		/// publicly.
		/// </summary>
		float this[int row, int col]
		{
			get
			{
				switch (row * 4 + col)
				{
					case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
					case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
					case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
					case 12: return m30; case 13: return m31; case 14: return m32; case 15: return m33;
					default: throw new IndexOutOfRangeException();
				}
			}
			set
			{
				switch (row * 4 + col)
				{
					case 0: m00 = value; break; case 1: m01 = value; break; case 2: m02 = value; break; case 3: m03 = value; break;
					case 4: m10 = value; break; case 5: m11 = value; break; case 6: m12 = value; break; case 7: m13 = value; break;
					case 8: m20 = value; break; case 9: m21 = value; break; case 10: m22 = value; break; case 11: m23 = value; break;
					case 12: m30 = value; break; case 13: m31 = value; break; case 14: m32 = value; break; case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException();
				}
			}
		}

		public static Matrix4x4 identity { get { return new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1 }; } }

		public static Matrix4x4 Scale(Vector3 s) { return new Matrix4x4 { m00 = s.x, m11 = s.y, m22 = s.z, m33 = 1 }; }

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 c0 = q * Vector3.right * s.x, c1 = q * Vector3.up * s.y, c2 = q * Vector3.forward * s.z;
			return new Matrix4x4
			{
				m00 = c0.x, m10 = c0.y, m20 = c0.z,
				m01 = c1.x, m11 = c1.y, m21 = c1.z,
				m02 = c2.x, m12 = c2.y, m22 = c2.z,
				m03 = pos.x, m13 = pos.y, m23 = pos.z, m33 = 1
			};
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 r = new Matrix4x4();
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
			return r;
		}

		public Vector3 MultiplyPoint(Vector3 p)
		{
			Vector3 r = MultiplyPoint3x4(p);
			float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
			// A w of exactly 0 leaves the point undivided, unlike Unity, which always divides by
			// w; a w of 1 gives the same result either way.
			return w != 0 && w != 1 ? r / w : r;
		}

		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			return MultiplyVector(p) + new Vector3(m03, m13, m23);
		}

		public Vector3 MultiplyVector(Vector3 v)
		{
			return new Vector3(m00 * v.x + m01 * v.y + m02 * v.z, m10 * v.x + m11 * v.y + m12 * v.z, m20 * v.x + m21 * v.y + m22 * v.z);
		}
	}

	public static class Mathf
	{
		public const float PI = MathF.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = MathF.PI / 180f;
		public const float Rad2Deg = 180f / MathF.PI;

		public static float Abs(float f) { return MathF.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }
		public static float Sign(float f) { return f >= 0 ? 1 : -1; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01(float v) { return Clamp(v, 0, 1); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float Round(float f) { return MathF.Round(f, MidpointRounding.ToEven); }
		public static int RoundToInt(float f) { return (int)Round(f); }
		public static int FloorToInt(float f) { return (int)MathF.Floor(f); }
		public static int CeilToInt(float f) { return (int)MathF.Ceiling(f); }
		public static float Sin(float f) { return MathF.Sin(f); }
		public static float Cos(float f) { return MathF.Cos(f); }
		public static float Sqrt(float f) { return MathF.Sqrt(f); }
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b) : this(r, g, b, 1) { }

		public static Color red { get { return new Color(1, 0, 0); } }
		public static Color green { get { return new Color(0, 1, 0); } }
		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color black { get { return new Color(0, 0, 0); } }
		public static Color yellow { get { return new Color(1, 0.92156863f, 0.015686275f); } }
		public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f); } }

		public static Color Lerp(Color x, Color y, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
		}

		public static Color operator +(Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
		public static Color operator *(Color x, float d) { return new Color(x.r * d, x.g * d, x.b * d, x.a * d); }
		/// <summary>
		/// Compares components exactly, unlike Unity, which compares colours as 4-vectors within a
		/// small tolerance.
		/// </summary>
		public static bool operator ==(Color x, Color y) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }
		public static bool operator !=(Color x, Color y) { return !(x == y); }

		public override bool Equals(object o) { return o is Color c && this == c; }
		public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public bool Contains(Vector2 p) { return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height; }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
		}
	}

	public struct Ray
	{
		Vector3 o, d;

		public Ray(Vector3 origin, Vector3 direction)
		{
			o = origin;
			d = direction.normalized;
		}

		public Vector3 origin { get { return o; } }
		public Vector3 direction { get { return d; } }
		public Vector3 GetPoint(float distance) { return o + d * distance; }
	}

	public struct Plane
	{
		Vector3 n;
		float dist;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			n = inNormal.normalized;
			dist = -Vector3.Dot(n, inPoint);
		}

		public bool Raycast(Ray ray, out float enter)
		{
			float vd = Vector3.Dot(ray.direction, n), od = -Vector3.Dot(ray.origin, n) - dist;
			if (MathF.Abs(vd) < 1e-12f)
			{
				enter = 0;
				return false;
			}
			enter = od / vd;
			return enter > 0;
		}
	}

	public struct Bounds
	{
		Vector3 c, e;

		public Bounds(Vector3 center, Vector3 size)
		{
			c = center;
			e = size * 0.5f;
		}

		public Vector3 center { get { return c; } }
		public Vector3 size { get { return e * 2; } }
		public Vector3 min { get { return c - e; } }
		public Vector3 max { get { return c + e; } }

		void SetMinMax(Vector3 min, Vector3 max)
		{
			e = (max - min) * 0.5f;
			c = min + e;
		}

		public void Encapsulate(Vector3 p) { SetMinMax(new Vector3(MathF.Min(min.x, p.x), MathF.Min(min.y, p.y), MathF.Min(min.z, p.z)), new Vector3(MathF.Max(max.x, p.x), MathF.Max(max.y, p.y), MathF.Max(max.z, p.z))); }
	}
}
