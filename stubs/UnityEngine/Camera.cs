// Stand-in for the engine API (UnityEngine): cameras and their screen/world mapping (nothing is rendered).
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public bool orthographic;
		public float orthographicSize = 5;
		public float nearClipPlane = 0.3f;
		public Rect rect = new Rect(0, 0, 1, 1);

		public static Camera main
		{
			get
			{
				foreach (Camera c in (Camera[])FindObjectsOfType(typeof(Camera)))
					if (c.enabled && c.gameObject.tag == "MainCamera")
						return c;
				return null;
			}
		}

		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }

		public float aspect { get { Rect p = pixelRect; return p.height > 0 ? p.width / p.height : 1; } }

		// Half extents of the view at distance 1 (perspective) or of the view box (orthographic).
		Vector2 HalfView()
		{
			float h = orthographic ? orthographicSize : MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		Vector2 ToNormalized(Vector3 screen)
		{
			Rect p = pixelRect;
			return new Vector2((screen.x - p.x) / p.width * 2 - 1, (screen.y - p.y) / p.height * 2 - 1);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector2 n = ToNormalized(position), h = HalfView();
			Vector3 local = orthographic ? new Vector3(n.x * h.x, n.y * h.y, position.z) : new Vector3(n.x * h.x, n.y * h.y, 1) * position.z;
			return transform.position + transform.rotation * local;
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector2 n = ToNormalized(position), h = HalfView();
			if (orthographic)
				return new Ray(transform.position + transform.rotation * new Vector3(n.x * h.x, n.y * h.y, nearClipPlane), transform.rotation * Vector3.forward);
			Vector3 dir = transform.rotation * new Vector3(n.x * h.x, n.y * h.y, 1);
			return new Ray(transform.position + dir * nearClipPlane, dir);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 h = HalfView();
			float div = orthographic || Mathf.Abs(local.z) < 1e-9f ? 1 : local.z;
			Rect p = pixelRect;
			float nx = local.x / div / h.x, ny = local.y / div / h.y;
			return new Vector3(p.x + (nx + 1) * 0.5f * p.width, p.y + (ny + 1) * 0.5f * p.height, local.z);
		}
	}
}
