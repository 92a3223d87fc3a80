using UnityEngine;

/// <summary>
/// A clip's reference to a scene object: the object itself, or, when that is not set, the active
/// object found by name (Spawn Object renames what it creates for later clips).
/// </summary>
[System.Serializable]
public class CinemaObject
{
	public GameObject Object;
	public string Name = string.Empty;

	public GameObject GameObject
	{
		get
		{
			if (Object != null)
				return Object;
			return string.IsNullOrEmpty(Name) ? null : GameObject.Find(Name);
		}
	}
}
