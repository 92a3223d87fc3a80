// Stand-in for the Unity engine's Component: the link to its GameObject and the lookups it forwards there.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject mGameObject;

		public GameObject gameObject { get { return mGameObject; } }

		public Transform transform { get { return mGameObject.transform; } }

		public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }

		public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }

		/// <summary>
		/// Plain string comparison, so an undefined tag just gives false, where Unity reports an
		/// error for it.
		/// </summary>
		public bool CompareTag(string t) { return mGameObject.tag == t; }

		public Component GetComponent(System.Type type) { return mGameObject.GetComponent(type); }

		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }

		public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }

		public T GetComponentInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentInChildren<T>(includeInactive); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			mGameObject.SendMessage(methodName, value, options);
		}

		public void SendMessage(string methodName, SendMessageOptions options) { mGameObject.SendMessage(methodName, null, options); }

		internal virtual void OnObjectActivated() { }

		internal virtual void OnObjectDeactivated() { }

		internal override void DestroyNow()
		{
			OnObjectDeactivated();
			OnDestroyed();
			mDestroyed = true;
			mGameObject.mComponents.Remove(this);
		}

		internal virtual void OnDestroyed() { }
	}

	public class Behaviour : Component
	{
		private bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				if (mGameObject != null) UpdateLive();
			}
		}

		internal virtual void UpdateLive() { }
	}
}
