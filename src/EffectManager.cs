/*
 * Keeps pools of pre-instantiated effect objects, one pool per named record, and plays, stops or
 * detaches them by name. Start builds each pool and wraps every instance in an IActivateableEffect
 * adapter. It then plays or stops each record according to PlayAutomatically, sets mInitialized
 * and fires the instantiated callback. Lookups that miss are forwarded to Child when one is set.
 * Each pool is a rotating queue, so its instances are reused round-robin. OnDestroy destroys every
 * pooled instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class EffectManager : MonoBehaviour
{
	public delegate void OnEffectsInstantiated();
	/// <summary>
	/// Invoked once at the end of Start, after every pool is built and auto-play is applied, so it
	/// must be assigned before Start runs.
	/// </summary>
	public OnEffectsInstantiated mOnEffectsInstantiatedCallback = null;
	
	public EffectRecord[] Effects;
	
	/// <summary>
	/// Becomes true at the end of Start; until then OnEnable and OnDisable leave the pools alone,
	/// which matters because OnEnable runs before Start.
	/// </summary>
	private bool mInitialized = false;
	/// <summary>
	/// Keyed by record name. A later record with the same name overwrites an earlier one.
	/// </summary>
	private Dictionary<string, EffectRecord> mEffectLookup = new Dictionary<string, EffectRecord>();

	/// <summary>
	/// Receives Emit, EmitDetached and Stop calls for names that are missing from this manager's
	/// lookup.
	/// </summary>
	public EffectManager Child { get; set; } //referenced if child instances exist to handle on play/disable events
	
	/// <summary>
	/// Runs to completion in the first frame, because the only yield is the final yield break.
	/// </summary>
	private IEnumerator Start()
	{
		if( Effects != null )
		{
			foreach( EffectRecord er in Effects )
			{
				if( er.EffectGoPrefab == null )
				{
					Debug.LogError("Prefab missing for effect: " + er.Name);
					continue;
				}
				
				// Only a record with a prefab is registered, so a record without one is not found
				// by name.
				mEffectLookup[ er.Name ] = er;
				
				// Clamps the pool size to at least 1; for example, 0 or -3 becomes 1.
				er.NumEffectsInPool = (er.NumEffectsInPool >= 1) ? er.NumEffectsInPool : 1;
				er.EffectPool = new Queue<EffectRecord.EffectData>( er.NumEffectsInPool );
					
				for( int i = 0; i < er.NumEffectsInPool; ++i )
				{		
					GameObject go = Instantiate( er.EffectGoPrefab, Vector3.zero, Quaternion.identity ) as GameObject;
					EffectRecord.EffectData ed = new EffectRecord.EffectData();
					ed.EffectGo = go;
						
					if( er.AttachPointName.Length > 0 )
					{
						//test first if its present in parent
						if( transform.name.CompareTo( er.AttachPointName ) == 0 )
							er.AttachPoint = transform;
						else
						{
							// The search includes inactive descendants (the true argument), and
							// the first transform whose name matches wins.
							Transform[] childTransforms = GetComponentsInChildren<Transform>(true);
							foreach( Transform child in childTransforms )
							{
								if( child.transform.name.CompareTo( er.AttachPointName ) == 0 )
								{
									er.AttachPoint = child.transform;
									break;
								}
							}
						}
						
						// If no match is found, AttachPoint stays null and the instance stays
						// unparented at the world origin.
						if( er.AttachPoint != null )
						{
							go.transform.parent = er.AttachPoint;
							go.transform.localPosition = er.Offset;
							go.transform.localRotation = Quaternion.identity;
						}
						else
						{
							Debug.LogError( string.Format( "Couldn't locate effect attach point '{0}", er.AttachPointName ) );
						}
					}
					else
					{
						// With no parent, Offset is used as a world position.
						go.transform.parent = null;
						go.transform.localPosition = er.Offset;
						go.transform.localRotation = Quaternion.identity;
					}
						
					// Adapter choice: a legacy ParticleEmitter first, then a ParticleSystem, else
					// the first component implementing IActivateableEffect. If none is found,
					// Effect stays null and later calls skip that instance.
					if( go.GetComponent<ParticleEmitter>() )
					{
						ed.Effect = new LegacyActivateableEffectAdapter( go.GetComponent<ParticleEmitter>() );
					}
					else if( go.GetComponent<ParticleSystem>() )
					{
						ed.Effect = new ShurikenActivateableEffectAdapter( go.GetComponent<ParticleSystem>() );
					}
					else
					{
						foreach( Component cmp in go.GetComponents<Component>() )
						{
							if( cmp is IActivateableEffect )
							{
								ed.Effect = cmp as IActivateableEffect;
								break;
							}
						}
					}
					
					if( ed.Effect == null )
					{
						Debug.LogError( "IActivateable Effect component not found for effect gameobject " + ed.EffectGo.name + "! Make sure there is an effect instance manager attached on the game object if it doesn't have particle in it" );
					}
					
					// The instance is enqueued even when Effect is null, so the pool size always
					// equals NumEffectsInPool.
					er.EffectPool.Enqueue( ed );
				}
			}
			
			// This runs as a second pass, after every pool exists. Records skipped for a missing
			// prefab are not in the lookup, so Emit and Stop forward them to Child or log "not
			// found".
			foreach( EffectRecord er in Effects )
			{
				if( er.PlayAutomatically )
					Emit( er.Name, er.Loop ); 
				else
					Stop( er.Name, true );
			}
		}
		
		mInitialized = true;
		
		if( mOnEffectsInstantiatedCallback != null )
		{
			mOnEffectsInstantiatedCallback();
		}
		
		yield break;
	}
	
	/// <summary>
	/// Emits every pooled instance once at a far-off point, waits half a second, then stops and
	/// clears all effects.
	/// </summary>
	private IEnumerator WarmUpEffects()
	{
		yield return new WaitForSeconds( 0.5f );
		
		foreach( EffectRecord er in Effects )
		{			
			// Each EmitDetached call rotates the queue by one, so Count iterations reach each
			// instance exactly once.
			for(int i = 0; i < er.EffectPool.Count; ++i)
			{
				EmitDetached( er.Name, new Vector3(0,9999.9f, 0), Quaternion.identity );
			}
				
		}
		
		yield return new WaitForSeconds( 0.5f );
		
		foreach( EffectRecord er in Effects )
		{	
			Stop( er.Name, true );
		}
		yield break;
	}
	
	/// <summary>
	/// Places the next pooled instance at the given world pose, activates it, then unparents it.
	/// Unlike Emit, it returns early when the pool is empty.
	/// </summary>
	public void EmitDetached( string effect, Vector3 position, Quaternion rotation, bool loop = false )
	{
		EffectRecord er;
		if( mEffectLookup.TryGetValue( effect, out er ) )
		{
			if( er.EffectPool.Count == 0)
			{
				Debug.LogError( "Effect cannot be emitted because there are no effects in the pool. Make sure NumEffectsInPool property is higher than 0!" );
				return;
			}
			
			// Rotation: a pool [A,B,C] uses A and becomes [B,C,A]. The fourth emit reuses A and
			// restarts it even if it is still playing.
			EffectRecord.EffectData ed = er.EffectPool.Dequeue();// can't emit if there are no  effects in the pool
			er.EffectPool.Enqueue( ed );
			
			ed.EffectGo.transform.position = position;
			ed.EffectGo.transform.rotation = rotation;
				
			if( ed.Effect != null )
			{
				ed.Effect.Activate( loop );
				ed.Effect.Detach();
			}
		}
		else if( Child != null )
		{
			Child.EmitDetached( effect, position, rotation, loop );
		}
	}
	
	public void Emit( string effect, bool loop = false )
	{
		EffectRecord er;
		
		if( mEffectLookup.TryGetValue( effect, out er ) )
		{
			if( er.EffectPool.Count == 0)
			{
				Debug.LogError( "Effect cannot be emitted because there are no effects in the pool. Make sure NumEffectsInPool property is higher than 0!" );
			}
			
			EffectRecord.EffectData ed = er.EffectPool.Dequeue(); //can't emit if there are no effects in the pool
			er.EffectPool.Enqueue( ed );

			
			// Placement depends on the record: detach at the attach point, stay parented to it, or
			// use the manager's own transform.
			if( er.AttachPoint != null ) //attach to specified attach points(or be child to )
			{
				if( er.DetachFromPointAtEmit )
				{
					// TransformDirection rotates Offset into the attach point's orientation,
					// ignoring scale. For example, Offset (0,0,1) on a point facing +X lands one
					// unit along +X.
					ed.EffectGo.transform.position = er.AttachPoint.position + er.AttachPoint.TransformDirection( er.Offset );
					
					if( !er.IgnoreAttachPointRotationOnDetach )
						ed.EffectGo.transform.rotation = er.AttachPoint.rotation;
					else
						ed.EffectGo.transform.rotation = Quaternion.identity;
					if( ed.Effect != null )
						ed.Effect.Detach();
				}
				else
				{	
					// The instance is re-parented on every emit because an earlier Detach may have
					// cleared its parent.
					ed.EffectGo.transform.parent = er.AttachPoint;
					ed.EffectGo.transform.localPosition = er.Offset;
					ed.EffectGo.transform.localRotation = Quaternion.identity;
				}
			}
			else // no attachpoints ( look at effectmanager's position and orientation)
			{
				// The offset is rotated by the manager's rotation and added to its position. The
				// instance is not parented, so it does not follow the manager afterwards.
				ed.EffectGo.transform.position = gameObject.transform.position + gameObject.transform.TransformDirection( er.Offset );
				ed.EffectGo.transform.rotation = gameObject.transform.rotation;
			}
			
			if(ed.Effect != null)
				ed.Effect.Activate( loop );
		}
		else if( Child != null )
		{
			Child.Emit( effect, loop );
		}
		else
			Debug.LogError( "Effect with name " + effect + " not found!");
	}
	
	public void Stop( string effect, bool clear = false )
	{
		EffectRecord er;
		
		if( mEffectLookup.TryGetValue( effect, out er ) )
		{
			// Dequeue and Enqueue keep Count constant, so each instance is visited once and the
			// queue order is unchanged.
			for( int i = 0; i < er.EffectPool.Count; ++i )
			{
				EffectRecord.EffectData ed = er.EffectPool.Dequeue();
				if( ed.Effect != null )
					ed.Effect.Deactivate( clear );
				er.EffectPool.Enqueue( ed );
			}
		}
		else if( Child != null )
		{
			Child.Stop( effect, clear );
		}
		else
			Debug.LogError( "Effect with name " + effect + " not found!" );
	}
	
	public void Detach( string effect )
	{
		EffectRecord er;
		if( mEffectLookup.TryGetValue( effect, out er ) )
		{
			if( er.EffectPool.Count == 0 )
			{
				Debug.LogError( "Effect cannot be detached because there are no effects in the pool. Make sure NumEffectsInPool property is higher than 0!" );
				return;
			}
			
			// Unparents every instance in the pool, not just the front one.
			for( int i = 0; i < er.EffectPool.Count; ++i )
			{
				EffectRecord.EffectData ed = er.EffectPool.Dequeue();
				er.EffectPool.Enqueue( ed );
				if( ed.Effect != null )
					ed.Effect.Detach();
			}
		}
	}
	
	public GameObject GetEffectGo( string effect )
	{
		EffectRecord er;
		
		if( mEffectLookup.TryGetValue( effect, out er ) )
		{
			// Returns the front instance, which is the one the next Emit or EmitDetached will use.
			return er.EffectPool.Peek().EffectGo;
		}
		return null;
	}
	
	public GameObject GetEffectPrefab( string effect )
	{
		EffectRecord er;
		
		if( mEffectLookup.TryGetValue( effect, out er ) )
		{
			return er.EffectGoPrefab;
		}
		return null;
	}
	
	/// <summary>
	/// On re-enable, only auto-play records restart; the others stay stopped.
	/// </summary>
	void OnEnable()
	{
		if( mInitialized && Effects != null)
		{
			for( int i = 0; i < Effects.Length; ++i )
			{
				EffectRecord er = Effects[i];
				
				if( er.PlayAutomatically )
					Emit( er.Name, er.Loop ); 
			}
		}
	}
	
	void OnDisable()
	{
		if( mInitialized && Effects != null)
		{
			for( int i = 0; i < Effects.Length; ++i )
			{
				EffectRecord er = Effects[i];
				// Stops and clears every record, whether or not it was playing.
				Stop( er.Name, true ); 
			}
		}
	}
	
	void OnDestroy()
	{
		foreach( KeyValuePair<string, EffectRecord> pair in mEffectLookup )
		{
			EffectRecord er = pair.Value;
			// Drains the pool completely, leaving it empty after the objects are destroyed.
			while( er.EffectPool.Count > 0 )
			{
				EffectRecord.EffectData ed = er.EffectPool.Dequeue();
				if( ed.EffectGo != null )
				{
					Destroy( ed.EffectGo );
				}
			}
		}
	}
}
