// Stand-in for Unity's Camera: nothing is drawn, but the camera's projection is real maths, so the
// game's conversions between world, viewport and screen points (and its picking rays) work. It is a
// perspective camera over the whole screen (Screen.width x Screen.height) looking along its forward.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private static readonly List<Camera> s_Cameras = new List<Camera>();

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public Color backgroundColor { get; set; }

		public Camera()
		{
			lock (s_Cameras)
			{
				s_Cameras.Add(this);
			}
		}

		// The first enabled camera in the scene tagged MainCamera.
		public static Camera main
		{
			get
			{
				lock (s_Cameras)
				{
					s_Cameras.RemoveAll(c => c == null);
					return s_Cameras.Find(c => c.isActiveAndEnabled && Engine.InScene(c.gameObject) && c.gameObject.CompareTag("MainCamera"));
				}
			}
		}

		private float TanHalfFov
		{
			get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
		}

		private float Aspect
		{
			get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
		}

		// x, y in 0..1 across the screen, z the distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float z = Mathf.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
			return new Vector3(0.5f + 0.5f * local.x / (z * TanHalfFov * Aspect), 0.5f + 0.5f * local.y / (z * TanHalfFov), local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * TanHalfFov * Aspect * position.z, (position.y - 0.5f) * 2f * TanHalfFov * position.z, position.z);
			return transform.position + transform.rotation * local;
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * TanHalfFov * Aspect, (position.y - 0.5f) * 2f * TanHalfFov, 1f);
			Vector3 direction = (transform.rotation * local).normalized;
			return new Ray(transform.position + direction * (nearClipPlane / local.magnitude), direction);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreen(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / Mathf.Max(1, Screen.width), position.y / Mathf.Max(1, Screen.height), position.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}

		private static Vector3 ViewportToScreen(Vector3 position)
		{
			return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
		}
	}
}
