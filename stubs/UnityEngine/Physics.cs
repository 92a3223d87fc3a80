// Stand-in for the Unity engine's physics: casts hit nothing; Rigidbody keeps its values and moves nothing by itself.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly List<string> sNames = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
		private int mMask;

		public int value { get { return mMask; } set { mMask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.mMask; }

		public static implicit operator LayerMask(int intVal) { return new LayerMask { mMask = intVal }; }

		// Unity's built-in layers; any other name gets the next free layer from 8 on first use.
		public static int NameToLayer(string layerName)
		{
			int layer = sNames.IndexOf(layerName);
			if (layer >= 0 && layerName != "") return layer;
			sNames.Add(layerName);
			return sNames.Count - 1;
		}

		public static string LayerToName(int layer) { return layer >= 0 && layer < sNames.Count ? sNames[layer] : ""; }
	}

	public struct RaycastHit
	{
		public float distance;
		public Collider collider;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;
	}

	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}
}
