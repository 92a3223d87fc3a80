// Stand-in for the Unity engine's GameObject: components, activation and the life cycle messages it triggers, tags, Find, SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		private static readonly List<GameObject> sAll = new List<GameObject>();
		internal readonly List<Component> mComponents = new List<Component>();
		private readonly Transform mTransform;
		private bool mActiveSelf = true;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			sAll.Add(this);
			foreach (Type t in components) AddComponent(t);
		}

		internal static List<GameObject> AllObjects() { return new List<GameObject>(sAll); }

		internal static void ForgetAll() { sAll.Clear(); }

		public Transform transform { get { return mTransform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return mActiveSelf; } }

		public bool activeInHierarchy
		{
			get { return !mDestroyed && mActiveSelf && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (mActiveSelf == value) return;
			mActiveSelf = value;
			if (value) ActivateTree();
			else DeactivateTree();
		}

		// Awake and OnEnable for each newly active object, parent first.
		internal void ActivateTree()
		{
			if (!activeInHierarchy) return;
			foreach (Component c in mComponents.ToArray()) c.OnObjectActivated();
			foreach (Transform child in mTransform.Children()) child.gameObject.ActivateTree();
		}

		internal void DeactivateTree()
		{
			foreach (Component c in mComponents.ToArray()) c.OnObjectDeactivated();
			foreach (Transform child in mTransform.Children())
				if (child.gameObject.mActiveSelf) child.gameObject.DeactivateTree();
		}

		public bool CompareTag(string t) { return tag == t; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (needed != null && GetComponent(needed) == null) AddComponent(needed);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.mGameObject = this;
			mComponents.Add(c);
			c.OnObjectActivated();
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents)
				if (type.IsInstanceOfType(c) && Alive(c)) return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in mComponents)
				if (c is T t && Alive(c)) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			CollectInChildren(list, includeInactive);
			return list.ToArray();
		}

		private void CollectInChildren<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			list.AddRange(GetComponents<T>());
			foreach (Transform child in mTransform.Children()) child.gameObject.CollectInChildren(list, includeInactive);
		}

		/// <summary>
		/// Walks up from this object without checking whether each one is active, where Unity's
		/// GetComponentInParent skips inactive objects by default.
		/// </summary>
		internal T GetComponentInParent<T>()
		{
			for (Transform t = mTransform; t != null; t = t.parent)
			{
				T found = t.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (Component c in mComponents.ToArray())
				if (c is MonoBehaviour mb && Alive(c)) received |= mb.CallMessage(methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		/// <summary>
		/// Matches the whole name only, while Unity also treats a name containing '/' as a path
		/// through the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in sAll)
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>
		/// Any string works as a tag, so an undefined one gives an empty array, where Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return sAll.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
		}

		internal override void DestroyNow()
		{
			foreach (Transform child in mTransform.Children()) child.gameObject.DestroyNow();
			foreach (Component c in mComponents.ToArray())
				if (!(c is Transform)) c.DestroyNow();
			if (mTransform.parent != null) mTransform.parent.RemoveChild(mTransform);
			mTransform.mDestroyed = true;
			mDestroyed = true;
			sAll.Remove(this);
		}

		// A copy of this tree, not yet activated; map links each original object and component to its copy.
		internal GameObject CloneTree(Transform parent, Dictionary<object, object> map)
		{
			var copy = new GameObject(name);
			copy.tag = tag;
			copy.layer = layer;
			copy.mActiveSelf = mActiveSelf;
			map[this] = copy;
			map[mTransform] = copy.mTransform;
			if (parent != null) parent.AddChild(copy.mTransform);
			copy.mTransform.CopyLocalPose(mTransform);
			foreach (Component c in mComponents)
			{
				if (c is Transform) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.mGameObject = copy;
				copy.mComponents.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in mTransform.Children()) child.gameObject.CloneTree(copy.mTransform, map);
			return copy;
		}
	}
}
