// Stand-in for the Unity engine's Collider: a component that physics would send trigger and collision messages for.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}
}
