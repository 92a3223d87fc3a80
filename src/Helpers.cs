/*
 * Finds scene objects by tag or exact name beneath a root transform, searching the root and all
 * its descendants. The TransformLocationInfo overloads first look up an active root by name, then
 * hand off to the name-based search. FindComponent adds a GetComponent call on the transform that
 * was found. Failures return null instead of throwing, and most of them also log an error.
 */
using UnityEngine;

public static class Helpers 
{
	/// <summary>
	/// Serializable, so both names can be filled in the Inspector as fields of other components.
	/// </summary>
	[System.Serializable]
	public class TransformLocationInfo
	{
		public string TransformRootActiveName;	// the root active game object in the scene that contains the child we're looking for
		public string TransformToFindName;		// the child transform we're currently looking for
	}

    public static GameObject FindGameObjectWithTag(string tag, Transform root, bool includeInactive = true)
	{
        Transform transform = FindTransformWithTag(tag, root, includeInactive);
        return transform != null ? transform.gameObject : null;
	}

    public static Transform FindTransformWithTag( string tag, Transform root, bool includeInactive = true )
    {
        if (root == null)
        {
            Debug.LogError("FindTransformWithTag root parameter is null!");
            return null;
        }

        // GetComponentsInChildren includes the root itself, so a tagged root wins over any child;
        // with includeInactive, disabled descendants are searched too.
        Transform[] transforms = root.GetComponentsInChildren<Transform>(includeInactive);
        foreach (Transform t in transforms)
        {
            if (t.CompareTag( tag ))
                return t.transform;
        }

        return null;
    }

	public static GameObject FindGameObject(string goName, Transform root, bool includeInactive = true)
	{
		if(goName == string.Empty)
		{
			Debug.LogError("GameObject name not specified!");
			return null;
		}

		Transform transform = FindTransform(goName, root, includeInactive);
		// Unity's bool conversion is false for a null or destroyed Transform.
		if (transform)
		{
			return transform.gameObject;
		}
		// FindTransform has already logged its own miss, so a failed lookup produces two errors.
		Debug.LogError("Gameobject: " + goName + " not found!");
		return null;
	}

	public static GameObject FindGameObject(TransformLocationInfo info, bool includeInactive = true)
	{
		// These checks only log; the lookup still runs with the empty name.
		if(info.TransformRootActiveName == string.Empty)
		{
			Debug.LogError("TransformRootActiveName was never set!");
		}
		if(info.TransformToFindName == string.Empty)
		{ 
			Debug.LogError("TransformToFindName was never set!");
		}
		// GameObject.Find returns only active objects, so the root must be active even when the
		// child search below includes inactive ones.
		GameObject rootgo = GameObject.Find(info.TransformRootActiveName);
		if(rootgo)
		{
			return FindGameObject(info.TransformToFindName, rootgo.transform, includeInactive);
		}
		Debug.LogError("Root transform with name: " + info.TransformRootActiveName + " is not active or does not exist in the scene!");
		return null;
	}

	public static Transform FindTransform(string transformName, Transform root, bool includeInactive = true)
	{
		if(transformName == string.Empty)
		{
			Debug.LogError("Transform name not specified!");
			return null;
		}
		if(!root)
		{
			Debug.LogError("FindTransform root parameter is null!");
			return null;
		}
		Transform[] transforms = root.GetComponentsInChildren<Transform>(includeInactive);
		foreach (Transform t in transforms)
		{
			// Names must match exactly; with duplicates, the first transform in
			// GetComponentsInChildren order, starting at the root, is returned.
			if (t.name.CompareTo(transformName) == 0)
			{
				return t.transform;
			}
		}
		Debug.LogError("FindTransform failed to find: " + transformName);
		return null;
	}

	public static Transform FindTransform(TransformLocationInfo info, bool includeInactive = true)
	{
		if(info.TransformRootActiveName == string.Empty)
		{
			Debug.LogError("TransformRootActiveName was never set!");
		}
		if(info.TransformToFindName == string.Empty)
		{ 
			Debug.LogError("TransformToFindName was never set!");
		}
		GameObject rootgo = GameObject.Find(info.TransformRootActiveName);
		if(rootgo)
		{
			return FindTransform(info.TransformToFindName, rootgo.transform, includeInactive);
		}
		Debug.LogError("Root transform with name: " + info.TransformRootActiveName + " is not active or does not exist in the scene!");
		return null;
	}

	public static T FindComponent<T>(string transformName, Transform root, bool includeInactive = true ) where T : Component
	{
		T component = null;
		// A missing transform is logged by FindTransform; this adds a separate error when the
		// transform exists but lacks T. Both cases return null.
		Transform transform = FindTransform(transformName, root, includeInactive);
		if (transform)
		{
			component = transform.GetComponent<T>();
			if(component == null)
			{
				System.Type componentType = typeof(T);
				Debug.LogError("Transform: " + transform.name + " does not have the component:" + componentType.ToString());
			}
		}
		return component;
	}

	public static T FindComponent<T>(TransformLocationInfo info, bool includeInactive = true) where T : Component
	{
		T component = null;

		if(info.TransformRootActiveName == string.Empty)
			Debug.LogError("TransformRootActiveName was never set!");
		if(info.TransformToFindName == string.Empty)
			Debug.LogError("TransformToFindName was never set!");

		// When the root is not found, component stays null and is returned after the error.
		GameObject rootgo = GameObject.Find(info.TransformRootActiveName);
		if (rootgo)
			component = FindComponent<T>(info.TransformToFindName, rootgo.transform, includeInactive);
		else
			Debug.LogError("Root transform with name: " + info.TransformRootActiveName + " is not active or does not exist in the scene!");

		return component;
	}
}
