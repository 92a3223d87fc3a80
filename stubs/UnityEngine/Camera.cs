// Stand-in for the Unity engine's Camera, Gizmos and Bounds: cameras are found and placed; nothing is drawn.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60.0f;
		public RenderTexture targetTexture;

		// Renders nothing.
		public void Render() { }

		// A perspective projection onto the screen, in pixels; z is the depth along the view.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = local.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			if (Mathf.Abs(halfHeight) < 1e-6f) halfHeight = 1e-6f;
			float aspect = (float)Screen.width / Screen.height;
			return new Vector3((local.x / (halfHeight * aspect) + 1.0f) * 0.5f * Screen.width, (local.y / halfHeight + 1.0f) * 0.5f * Screen.height, local.z);
		}

		// The first enabled camera on an active object tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled) return cam;
				}
				return null;
			}
		}
	}

	public static class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawWireSphere(Vector3 center, float radius) { }

		public static void DrawLine(Vector3 from, Vector3 to) { }

		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;
	}
}
