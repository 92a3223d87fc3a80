// Stand-in for the Unity engine's Matrix4x4: the identity and translation-rotation-scale matrices, for real.
namespace UnityEngine
{
	public struct Matrix4x4
	{
		private readonly float[] mValues;

		private Matrix4x4(float[] values) { mValues = values; }

		public static Matrix4x4 identity { get { return new Matrix4x4(new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }); } }

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 x = q * Vector3.right * s.x, y = q * Vector3.up * s.y, z = q * Vector3.forward * s.z;
			return new Matrix4x4(new float[] { x.x, y.x, z.x, pos.x, x.y, y.y, z.y, pos.y, x.z, y.z, z.z, pos.z, 0, 0, 0, 1 });
		}
	}
}
