using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.AI;
using UnityEngine.Assertions;
using Invector.vCharacterController.AI;
using Invector.vCharacterController.AI.FSMBehaviour;
using Invector;
using UnityEngine.Events;
using Invector.vCharacterController;
using Invector.vMelee;

/// <summary>
/// Tells who caused a death and whether the zombie was removed rather than killed. The manager
/// passes removed as true both for server removal and for the build-phase clear.
/// </summary>
public struct DeathCircumstance
{
    // is zombie removed?
    public bool removed;
    // the GameObject responsible for the death
    public GameObject ownerPlayer;
    // player responsible for the death
    public PlayerIdentity player;

    public DeathCircumstance(bool removed, GameObject ownerPlayer, PlayerIdentity player)
    {
        this.removed = removed;
        this.ownerPlayer = ownerPlayer;
        this.player = player;
    }
}
