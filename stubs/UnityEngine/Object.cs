// Stand-in for the Unity engine's UnityEngine.Object: names, destroyed-aware null checks, Destroy, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private static int sNextId = 1;
		private readonly int mId = sNextId++;
		private string mName = "";
		internal bool mDestroyed;
		internal bool mDontDestroyOnLoad;

		public virtual string name { get { return mName; } set { mName = value; } }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && !Alive(this)); }

		public override int GetHashCode() { return mId; }

		internal static bool Alive(Object o) { return (object)o != null && !o.mDestroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool aAlive = Alive(a), bAlive = Alive(b);
			if (!aAlive || !bAlive) return aAlive == bAlive;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return Alive(o); }

		// Destroy takes effect at the end of the frame.
		public static void Destroy(Object obj)
		{
			if (!Alive(obj)) return;
			StandIn.mPendingDestroys.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!Alive(obj)) return;
			obj.DestroyNow();
		}

		internal virtual void DestroyNow() { mDestroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go) go.transform.root.gameObject.mDontDestroyOnLoad = true;
		}

		/// <summary>
		/// Only components on active game objects are gathered here; Unity also returns other
		/// active loaded objects of the type, so FindObjectsOfType&lt;GameObject&gt; there lists
		/// the active game objects.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var found = new List<T>();
			foreach (GameObject go in GameObject.AllObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.mComponents)
						if (c is T t && Alive(c)) found.Add(t);
			return found.ToArray();
		}

		public static Object Instantiate(Object original) { return Clone(original, null, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, position, rotation);
		}

		private static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>();
			GameObject clone = source.CloneTree(null, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				if (pair.Key is Component c && !(c is Transform))
					CopyFields(c, pair.Value, map, c.GetType().Assembly == typeof(Object).Assembly);
				// Whether each behaviour is enabled is copied too, before the clone wakes.
				if (pair.Key is Behaviour b) ((Behaviour)pair.Value).enabled = b.enabled;
			}
			clone.name = source.name + "(Clone)";
			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			clone.ActivateTree();
			return original is GameObject ? clone : (Object)map[original];
		}

		// Copies serialized fields (all fields for the engine's own types); references inside the copied tree map to the copies.
		internal static void CopyFields(object from, object to, Dictionary<object, object> map, bool allFields)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized && !allFields) continue;
					if (!allFields && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (f.Name == "mGameObject" || f.Name.StartsWith("mLife")) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map, allFields));
				}
			}
		}

		private static object CopyValue(object value, Dictionary<object, object> map, bool shallow)
		{
			if (value == null) return null;
			object mapped;
			if (map.TryGetValue(value, out mapped)) return mapped;
			if (value is Object || shallow) return value;
			Type type = value.GetType();
			if (type.IsArray)
			{
				Array src = (Array)value;
				Array dst = Array.CreateInstance(type.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; ++i) dst.SetValue(CopyValue(src.GetValue(i), map, false), i);
				return dst;
			}
			if (value is IList list && type.IsGenericType)
			{
				IList dst = (IList)Activator.CreateInstance(type);
				foreach (object item in list) dst.Add(CopyValue(item, map, false));
				return dst;
			}
			if (type.IsClass && type.IsSerializable && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type))
			{
				object copy = Activator.CreateInstance(type, true);
				// Registering the copy makes a plain object met twice map to one copy, so shared
				// references stay shared; Unity's serializer, without SerializeReference, gives
				// each field its own copy.
				map[value] = copy;
				CopyFields(value, copy, map, false);
				return copy;
			}
			return value;
		}
	}
}
