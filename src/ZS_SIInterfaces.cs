/*
 * Small contracts for AI, buildings, collisions and items. Both damaging-building interfaces
 * derive from LocalCallbackInterface through the using static import; the rest stand alone. The
 * collision helpers are generic over the collision type: a detection helper registers container
 * helpers, and each container helper receives that collision type through Callback.
 */
using static GlobalCallbackSystem;


using UnityEngine;

public interface ZS_IDisableInterface
{
    void OnDisable(bool shouldDisable);
}

public interface ZS_IDamagingBuildingToggled : LocalCallbackInterface
{
    void OnDamagingBuildingToggled(bool isActive);
}

public interface ZS_IDamagingBuildingDamaging : LocalCallbackInterface
{
    void OnDamagingBuildingEnemyEnter(ZS_CharacterControl enemy);
    void OnDamagingBuildingEnemyExit(ZS_CharacterControl enemy);
}

/// <summary>
/// Implementers must provide both UpdateLogic and UpdateLogicNow as separate entry points,
/// alongside EnterLogic and ExitLogic.
/// </summary>
public interface ZS_IAIMonoBehaviourManager
{
    void EnterLogic();
    void UpdateLogic();
    void UpdateLogicNow();
    void ExitLogic();
}

public interface ZS_ICollisionDetectionContainerHelper<CollisionType>
{
    void Callback(CollisionType collisionType);
}

public interface ZS_ICollisionDetectionHelper<CollisionType>
{
    void Register(ZS_ICollisionDetectionContainerHelper<CollisionType> collisionType);
}

public interface ZS_IDissolve
{
    void StartDissolve();
}

public interface ZS_IItem
{
    string ItemName();
    string ItemDescription();
    int ItemPrice();
    Sprite ItemPreviewFull();
    Sprite ItemPreviewSolid();
    bool IsAvailable(ZS_PlayerControl activePlayer);
}
