// Stand-in for the Unity engine's colliders: components that physics would send trigger and collision messages for.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
	}

	public class CharacterController : Collider { }

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}
}
