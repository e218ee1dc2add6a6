/*
 * Processor asset that yields its prespawned zombies when any are listed and otherwise its plain
 * zombie list, skipping null entries in either array. Whenever the asset is validated, OnValidate
 * calls GetPrefabID for every prespawned zombie and discards the result.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ProcessorCollection.asset", menuName = "ZombieSurvival/ZombieProcessor/Collection")]
public class ZS_ZombieProcessorCollection : ZS_ZombieProcessor
{
    [SerializeField]
    private ZS_ZombieController[]   zombies;
    [SerializeField]
    private ZS_ZombieController[]   zombiesPrespawned;

    protected override void OnValidate()
    {
        base.OnValidate();

        foreach (var zombie in zombiesPrespawned)
        {
            ZS_MultiplayerPrefabContainer.GetPrefabID(zombie);
        }
    }

    public override IEnumerable<ZS_ZombieController> GetZombies()
    {
        // Any non-empty prespawned array wins, even one holding only nulls, which yields an empty
        // sequence.
        if (zombiesPrespawned == null || zombiesPrespawned.Length == 0)
        {
            foreach (var zombie in zombies)
            {
                if (zombie != null)
                {
                    yield return zombie;
                }
            }
        }
        else
        {
            foreach (var zombie in zombiesPrespawned)
            {
                if (zombie != null)
                {
                    yield return zombie;
                }
            }
        }
    }

    /// <summary>
    /// Appears in the asset's context menu, but its body is empty.
    /// </summary>
    [ContextMenu("Prespawn")]
    private void Prespawn()
    {
    }
}
