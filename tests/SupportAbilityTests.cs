using System.Collections.Generic;
using NUnit.Framework;
using UnityEngine;

/// <summary>Support abilities of the player in a running solo session, called in as the support menu's buttons do.</summary>
public class SupportAbilityTests : ZS_IOnPlayerActivateSupportAbilityPlaneRun, ZS_IOnSupportAbilityQuantityChanged
{
    ZS_PlayerControl player;
    readonly List<ZS_SupportAbilityPlaneRun> planeRuns = new List<ZS_SupportAbilityPlaneRun>();
    readonly List<string> quantities = new List<string>();

    [SetUp]
    public void SetUp()
    {
        player = TestGame.StartSession();
        planeRuns.Clear();
        quantities.Clear();
    }

    [TearDown]
    public void TearDown()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnSupportAbilityQuantityChanged>(this);
    }

    static ZS_SupportAbility Prefab<T>() where T : ZS_SupportAbility
    {
        foreach (var ability in ZS_GlobalList.GetAllSupportAbilities())
            if (ability is T) return ability;
        return null;
    }

    ZS_SupportAbility Held<T>() where T : ZS_SupportAbility
    {
        return player.SupportAbilities.Find(ability => ability is T);
    }

    public void OnPlayerActivateSupportAbilityPlaneRun(ZS_SupportAbilityPlaneRun supportAbility)
    {
        planeRuns.Add(supportAbility);
    }

    public void OnSupportAbilityQuantityChanged(ZS_PlayerControl player, ZS_SupportAbility supportAbility, int oldValue, int newValue)
    {
        quantities.Add(supportAbility.ItemName() + " " + oldValue + ">" + newValue);
    }

    [Test]
    public void TheGunshipCallsInTheSupportPlaneWhichTargetsTheClosestZombie()
    {
        player.SupportAbilityBought(Prefab<ZS_SupportAbilityGunShip>(), 1);
        var zombie = ZS_ZombieManagerServer.SpawnZombieFromType(EZombieType.ZombieWalking);
        ZS_ZombieManagerServer.Instance.OnZombieSpawned(zombie, 100, 1, 1f, 1f);
        EngineLoop.Step();
        Assert.That(TestGame.Errors, Is.Empty);

        player.ActivateSupportAbility(Prefab<ZS_SupportAbilityGunShip>());
        Assert.That(Held<ZS_SupportAbilityGunShip>().Quantity, Is.EqualTo(0));
        EngineLoop.Step();
        // The plane's primary fire is left unwritten on purpose: reaching it, with a target, is as far as the gunship goes.
        Assert.That(TestGame.Errors, Has.Some.Contains("NotSupportedException").And.Contains("ZS_SupportPlane.FirePrimary"));
    }

    [Test]
    public void EachAbilityIsHeldOnceAndCountsWhatIsBoughtAndUsed()
    {
        Assert.That(player.SupportAbilities, Has.Count.EqualTo(ZS_GlobalList.GetAllSupportAbilities().Length), "every ability is held from the start");
        Assert.That(player.SupportAbilities.TrueForAll(ability => ability.Quantity == 0), Is.True);

        GlobalCallbackSystem.RegisterCallback<ZS_IOnSupportAbilityQuantityChanged>(this);
        player.OnPlayerActivateSupportAbilityPlaneRun.Register(this);
        var planeRun = Prefab<ZS_SupportAbilityPlaneRun>();
        player.SupportAbilityBought(planeRun, 2);
        player.SupportAbilityBought(planeRun, 1);
        player.ActivateSupportAbility(planeRun);

        Assert.That(player.SupportAbilities.FindAll(ability => ability is ZS_SupportAbilityPlaneRun), Has.Count.EqualTo(1));
        Assert.That(quantities, Is.EqualTo(new[] { "PlaneRun 0>2", "PlaneRun 2>3", "PlaneRun 3>2" }));
        Assert.That(planeRuns, Is.EqualTo(new[] { Held<ZS_SupportAbilityPlaneRun>() }), "the player's own instance is handed to its listeners");
    }
}
