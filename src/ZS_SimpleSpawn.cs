/*
 * Instantiates one object when enabled, or later through DelayedStartManager at the configured
 * order, then removes this component. The copy is placed at this object's position under
 * targetTransform, or under this object when none is set, and made active or inactive according to
 * isEnabled.
 */
using UnityEngine;

public class ZS_SimpleSpawn : ZS_MonoBehaviour
{
	[SerializeField]  private bool               isEnabled      = true;
	[SerializeField]  private GameObject         spawn          = null;
	[SerializeField]  private Transform          targetTransform        = null;
	[SerializeField] private bool                delayedSpawn       = false;
	[SerializeField, ConditionalEnable( "delayedSpawn", true )] private int delayedSpawnOrder;

	protected void OnEnable()
	{
		if ( delayedSpawn )
		{
			DelayedStartManager.Register( DelayedStartCallback, delayedSpawnOrder );
		}
		else
		{
			Spawn();
		}
	}

	protected void OnDisable()
	{
		// Unregistering here covers a disable that happens before the delayed callback has run.
		DelayedStartManager.Unregister( DelayedStartCallback );
	}

	private EDelayedStartStatus DelayedStartCallback( int arg )
	{
		Spawn();
		// Returning UnRegister asks the manager to drop this callback after its one spawn.
		return EDelayedStartStatus.UnRegister;
	}

	private void Spawn()
	{
		if ( spawn != null )
		{
			GameObject go = Instantiate( spawn, targetTransform == null ? transform : targetTransform );
			// Setting the world position afterwards overrides wherever instantiating under the
			// parent placed the copy.
			go.transform.position = transform.position;

			go.gameObject.SetActive( isEnabled );
		}

		// The component removes itself even when no prefab is set, which ends its OnEnable
		// spawning; the destroy also runs OnDisable and so unregisters.
		Destroy( this );
	}
}
