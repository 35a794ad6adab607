// Stand-in for the Unity engine's RectTransformUtility (the engine can't be had here): maps screen points to a
// RectTransform's plane. Without a camera a screen point is a world point (as for an overlay canvas).
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
				return new Vector2(worldPoint.x, worldPoint.y);
			Vector3 screen = cam.WorldToScreenPoint(worldPoint);
			return new Vector2(screen.x, screen.y);
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector3.zero;
			Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, -100f);
			Vector3 direction = Vector3.forward;
			if (cam != null)
			{
				Ray ray = cam.ScreenPointToRay(new Vector3(screenPoint.x, screenPoint.y, 0f));
				origin = ray.origin;
				direction = ray.direction;
			}
			// Where the ray meets the rectangle's plane.
			Vector3 normal = rect.rotation * Vector3.back;
			float along = Vector3.Dot(direction, normal);
			if (Mathf.Abs(along) < 1e-6f)
				return false;
			float distance = Vector3.Dot(rect.position - origin, normal) / along;
			if (distance < 0f)
				return false;
			worldPoint = origin + direction * distance;
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 worldPoint;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint))
				return false;
			Vector3 local = rect.InverseTransformPoint(worldPoint);
			localPoint = new Vector2(local.x, local.y);
			return true;
		}
	}
}
