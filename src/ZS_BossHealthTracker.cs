/*
 * Announces its zombie as a boss each time the component is enabled, so every enable makes the
 * health manager create another bar.
 */
using UnityEngine;

[RequireComponent(typeof(ZS_ZombieController))]
public class ZS_BossHealthTracker : ZS_MonoBehaviour
{
    protected void OnEnable()
    {
        if ( GlobalCallbackSystem.CallbackSystemHelperBase< ZS_IOnBossSpawned >.ShouldCall() )
		{
			Debug.Log("Called from " + GetFullName());
            ZS_IOnBossSpawnedHelper.Call( GetComponent< ZS_ZombieController >() );
		}
    }
}
