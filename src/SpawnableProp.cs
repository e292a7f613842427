/*
 * Gives pooled scene objects a shared lifecycle. OnSpawned stores the owning pool, and Despawn
 * fires a one-shot callback and then hands the object back to that pool. ExpireRoutine waits for
 * DurationRoutine and then despawns.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

public class SpawnableProp : MonoBehaviour
{
	public delegate void EventHandler();
	
	protected SpawnPool pool;
	/// <summary>
	/// These hide the inherited properties and are filled once in Awake, so later code reads stored
	/// references.
	/// </summary>
	protected Transform transform;
	protected GameObject gameObject;
	
	public EventHandler onDespawn;		// event handler for when we despawn this object
	
	protected virtual void Awake()
	{
		transform = base.transform;
		gameObject = base.gameObject;
	}
	
	protected virtual void OnSpawned( SpawnPool pool )
	{
		this.pool = pool;
	}
	
	protected virtual void OnDespawned()
	{
	}
	
	public virtual void Despawn()
	{
		if( onDespawn != null )
		{
			onDespawn();
			// Cleared after the call, so a listener fires once per spawn and is not carried over
			// to the next reuse.
			onDespawn = null;
		}
		
		// Needs OnSpawned to have run first, because pool is null until then.
		pool.Despawn( transform, pool.transform );
	}
	
	
	protected virtual IEnumerator ExpireRoutine()
	{
		yield return StartCoroutine( DurationRoutine() );
		Despawn();
	}
	
	
	protected virtual IEnumerator DurationRoutine()
	{
		// The base duration waits a single frame, so ExpireRoutine despawns on the next frame
		// unless a subclass lengthens this.
		yield return null;
	}
}
