/*
 * Processor asset that always yields exactly one item, its serialized zombie.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ProcessorReturn.asset", menuName = "ZombieSurvival/ZombieProcessor/Return")]
public class ZS_ZombieProcessorReturn : ZS_ZombieProcessor
{
    [SerializeField]
    private ZS_ZombieController     zombie;

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    /// <summary>
    /// The single item is yielded even when the zombie field is unset.
    /// </summary>
    public override IEnumerable<ZS_ZombieController> GetZombies()
    {
        yield return zombie;
    }
}
