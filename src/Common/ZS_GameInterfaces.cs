using UnityEngine;

/// <summary>
/// A pool that may still owe instances; ZS_GlobalPoolingSystemHelper creates them one a frame.
/// </summary>
public interface ZS_IPoolingSystem
{
	int ToInstantiateCount { get; }
	void Instantiate(int count);
	void Kill(GameObject instance);
	void RemoveSelf(ZS_PoolObject instance);
}

/// <summary>
/// A prop that a building placed over it clears away.
/// </summary>
public interface ZS_IReplaceableProps
{
	void BeingReplaced();
}

/// <summary>
/// The handle of one row of the task list: retitle it or dismiss it.
/// </summary>
public interface ZS_IUITaskListCallback
{
	void SetText(string textString);
	void Dismiss();
}

/// <summary>
/// What weapon parts and item behaviours need from a hand-held or mounted weapon.
/// </summary>
public interface ZS_IWeaponBase
{
	float FireRateModifier { get; set; }
	bool IsFiringBlocked { get; set; }
	int Level { get; }
	PlayerIdentity OwnerIdenty { get; }
	Transform GunBarrelConstraintTransform { get; }
	Transform BulletEjectConstraintTransform { get; }
	Transform MagazineEjectConstraint { get; }
}

/// <summary>
/// A weapon fires only while every controller on it allows firing.
/// </summary>
public interface ZS_IWeaponFireController
{
	bool IsFiringAllowed();
}

/// <summary>
/// A decal kept by ZS_WorldDecalManager: KillDecal removes it at once, RemoveDecal fades it and
/// calls onFinish when it is gone.
/// </summary>
public interface ZS_IWorldDecalObject
{
	void KillDecal();
	void RemoveDecal(System.Action onFinish);
}
