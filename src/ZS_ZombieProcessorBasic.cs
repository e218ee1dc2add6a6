/*
 * Processor asset that yields, in array order, the instances list of every configured structure.
 * Each structure also names a controller, its materials and body info. CreateZombies appears in
 * the asset's context menu, but its body is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ProcessorBasic.asset", menuName = "ZombieSurvival/ZombieProcessor/Basic")]
public class ZS_ZombieProcessorBasic : ZS_ZombieProcessor
{
    [Serializable]
    private class ZombieStructure
    {
        public string                       zombieName;
        public ZS_ZombieController          controller;
        public BundledObject_Material[]     materials;
        public ZS_PlayerBodyInfo            body;

        public List< ZS_ZombieController >  instances;
    }

    private static GameObject   sZombieParent;

    [SerializeField]
    private ZombieStructure[]   zombieStructure;

    [ContextMenu("CreateZombies")]
    public void CreateZombies()
    {
    }

    /// <summary>
    /// The sequence is produced lazily, so a null structure array or a null instances list only
    /// throws once enumeration reaches it.
    /// </summary>
    public override IEnumerable<ZS_ZombieController> GetZombies()
    {
        foreach (var structure in this.zombieStructure)
        {
            foreach (var zombie in structure.instances)
            {
                yield return zombie;
            }
        }
    }
}
