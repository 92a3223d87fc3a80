// Stand-in for the Unity engine's Android bridge (AndroidJavaObject/Class): a plain device stand-in.
// Each call is recorded and logged; calls that return a value give that type's default.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		protected readonly string mClassName;

		public AndroidJavaObject(string className, params object[] args)
		{
			mClassName = className;
		}

		protected void Record(string call, object[] args)
		{
			string line = mClassName + "." + call;
			if (args != null) line += "(" + string.Join(", ", System.Array.ConvertAll(args, a => a == null ? "null" : a.ToString())) + ")";
			StandIn.mAndroidCalls.Add(line);
			Debug.Log("Android bridge: " + line);
		}

		public void Call(string methodName, params object[] args) { Record(methodName, args); }

		public T Call<T>(string methodName, params object[] args)
		{
			Record(methodName, args);
			return default(T);
		}

		public void CallStatic(string methodName, params object[] args) { Record(methodName, args); }

		public T CallStatic<T>(string methodName, params object[] args)
		{
			Record(methodName, args);
			return default(T);
		}

		public T Get<T>(string fieldName)
		{
			Record(fieldName, null);
			return default(T);
		}

		public T GetStatic<T>(string fieldName)
		{
			Record(fieldName, null);
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
