using System.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>Zombies and waves: the zombie list, the zombie AI and its melee attack, the wave system.</summary>
public class ZombiesTests
{
    /// <summary>The objects of the game scene that zombies and waves need, as the level holds them.</summary>
    static GameObject CreateGameManagers()
    {
        var go = new GameObject("GameManager");
        go.AddComponent<ZS_NetworkedMonoBehaviour>();
        go.AddComponent<ZS_ZombieManagerClient>();
        go.AddComponent<ZS_ZombieManagerServer>();
        return go;
    }

    /// <summary>A plain damageable human the zombie AI accepts as a target.</summary>
    static ZS_Health CreateTarget(Vector3 position)
    {
        var go = new GameObject("Target");
        go.SetActive(false);
        go.transform.position = position;
        go.AddComponent<Rigidbody>();
        var capsule = go.AddComponent<CapsuleCollider>();
        capsule.center = new Vector3(0f, 1f, 0f);
        go.AddComponent<ZS_Faction>().Faction = ZS_EFaction.Human;
        var health = go.AddComponent<ZS_Health>();
        go.AddComponent<ZS_PhysicsProperties>();
        go.AddComponent<ZS_CharacterControl>();
        go.SetActive(true);
        health.SetMaxHealth(100f, 100f);
        return health;
    }

    [Test]
    public void SpawnedZombieFindsAHumanSteppingIntoItsReach()
    {
        TestGame.Boot();
        CreateGameManagers();
        EngineLoop.RunFrames(1);
        // The zombie list as loaded from Resources now (the global list keeps what an earlier test loaded).
        var zombie = ZS_GlobalPoolingSystem.SpawnPrefab(ZS_GlobalList.GatherAllZombies(false).First(z => z.ZombieType == EZombieType.ZombieWalking));
        zombie.ApplyHealth(100, 1);
        EngineLoop.RunFrames(2);
        // A human steps into the zombie's reach: its melee reach reports it as a valid target.
        var target = CreateTarget(new Vector3(0f, 0f, 1.2f));
        EngineLoop.RunFrames(5);
        var melee = zombie.GetComponent<ZS_ZombieMeleeAttack>();
        Assert.That(melee.GetValidTarget(), Is.Not.Null);
    }
}
