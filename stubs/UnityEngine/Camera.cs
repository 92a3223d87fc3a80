// Stand-in for the Unity engine's Camera, Gizmos and Bounds: cameras are found and placed; nothing is drawn.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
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
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;
	}
}
