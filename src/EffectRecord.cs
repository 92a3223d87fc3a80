using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EffectRecord
{
	/// <summary>
	/// Key of EffectManager's lookup. A duplicate name replaces the earlier record there.
	/// </summary>
	public string Name; //must be unique
	public GameObject EffectGoPrefab;
	/// <summary>
	/// Values below 1 are raised to 1 when the pool is built.
	/// </summary>
	public int NumEffectsInPool = 1;
	
	[HideInInspector]
	public Transform AttachPoint;
	public string AttachPointName; //specify an attach point to emit effects relative at designated them. If it's empty then effect will be emitted at instantiation spot.
	
	public bool DetachFromPointAtEmit; //optional: detaches the effect from it's attachpoint immediately after emitting.
	public bool IgnoreAttachPointRotationOnDetach; //optional: only works if DetachFromPointAtEmit is true. On effect emit, for models you may not want to use the object(to which the
													//effect is attached to) 's orientation. Specifying this true, emits the effect with it's prefab orientation. 
	
	public Vector3 Offset; //offset applied on local space. If Attach point is not defined then it's world  space
	public bool PlayAutomatically; // if true, emits the effect instantaneously after Awake() is done.
	public bool Loop;
	
	[HideInInspector]
	public IActivateableEffect mPlayingEffect;
	/// <summary>
	/// Built in EffectManager.Start. It stays null for a record whose prefab is missing.
	/// </summary>
	public Queue<EffectData> EffectPool { get; set; }

	[HideInInspector]
	public class EffectData
	{
		public GameObject EffectGo;
		public IActivateableEffect Effect;
	}
}
