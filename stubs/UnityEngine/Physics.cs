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
			// Unity returns -1 for a name that is no layer; this stub never does, and even an
			// empty name gets a new layer.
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

	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;
		internal bool mSleeping;

		public void Sleep() { mSleeping = true; }

		// Changes velocity as the force would over one physics step; nothing moves by itself.
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			mSleeping = false;
			switch (mode)
			{
				case ForceMode.VelocityChange: velocity += force; break;
				// Force and Impulse act here as if the mass were 1, while Unity divides them by
				// the body's mass. Unity also ignores forces on a kinematic body, which gains
				// velocity here.
				case ForceMode.Impulse: velocity += force; break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				default: velocity += force * Time.fixedDeltaTime; break;
			}
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
		{
			Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
			Vector3 dir = (transform.position - from).normalized;
			float falloff = explosionRadius > 0.0f ? Mathf.Clamp01(1.0f - (transform.position - explosionPosition).magnitude / explosionRadius) : 1.0f;
			AddForce(dir * explosionForce * falloff, ForceMode.Force);
		}
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
	}

	// What physics would pass with OnCollisionEnter; the stand-in's tests build it themselves.
	public class Collision
	{
		public Collision(GameObject other, Vector3 contactPoint, Vector3 relativeVelocity)
		{
			gameObject = other;
			contacts = new[] { new ContactPoint { point = contactPoint } };
			this.relativeVelocity = relativeVelocity;
		}

		public GameObject gameObject { get; private set; }
		public ContactPoint[] contacts { get; private set; }
		public Vector3 relativeVelocity { get; private set; }
	}

	public struct Ray
	{
		private Vector3 mDirection;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			mDirection = direction.normalized;
		}

		public Vector3 origin;

		public Vector3 direction
		{
			get { return mDirection; }
			set { mDirection = value.normalized; }
		}
	}

	public static class Physics
	{
		public static bool Linecast(Vector3 start, Vector3 end) { return false; }

		public static bool SphereCast(Ray ray, float radius, float maxDistance, int layerMask) { return false; }

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask) { return false; }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}
}
