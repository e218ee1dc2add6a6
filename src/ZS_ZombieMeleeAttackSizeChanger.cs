/*
 * Switches the BoxCollider on this object between an idle box and a larger attack box, following
 * the parent ZS_ZombieMeleeAttack. It listens on the attack's start/end-called callback system:
 * AttackStart selects the attack box and AttackEnd restores the idle one. Both boxes extend
 * forward along local z by their configured distance. In the editor, both boxes are drawn as
 * gizmos while the object is selected outside play mode.
 */
using System;
using UnityEngine;

public class ZS_ZombieMeleeAttackSizeChanger : ZS_MonoBehaviour, ZS_IOnZombieMeleeAttackStartEndCalled, GlobalCallbackSystem.LocalCallbackInterface, GlobalCallbackSystem.CallbackInterface
{
	[UnityEngine.SerializeField]
	[UnityEngine.HideInInspector]
	private CachedComponent<UnityEngine.BoxCollider> boxCollider;

	[UnityEngine.SerializeField]
	[UnityEngine.HideInInspector]
	private CachedComponent<ZS_ZombieMeleeAttack> zombieMeleeAttack;

	[UnityEngine.SerializeField]
	private ZS_ZombieMeleeAttackSizeChanger.SizeContianer meleeAttackSizeIdle;

	[UnityEngine.SerializeField]
	private ZS_ZombieMeleeAttackSizeChanger.SizeContianer meleeAttackSizeAttack;

	[UnityEngine.SerializeField]
	private DatabaseValueBoolNew allowSizeChanges;

	public ZS_ZombieMeleeAttackSizeChanger()
    {
		boxCollider = new CachedComponent<UnityEngine.BoxCollider>(this, ESourceOfCachedComponent.This, true, true, false, false);
		// The melee attack is looked up on a parent, not on this object.
		zombieMeleeAttack = new CachedComponent<ZS_ZombieMeleeAttack>(this, ESourceOfCachedComponent.Parent, true, true, false, false);
	}

	private UnityEngine.BoxCollider BoxCollider
	{
		get
		{
			return this.boxCollider.GetComponent;
		}
	}

	private ZS_ZombieMeleeAttack ZombieMeleeAttack
	{
		get
		{
			return this.zombieMeleeAttack.GetComponent;
		}
	}

	protected void Awake()
	{
		this.ZombieMeleeAttack.OnZombieMeleeAttackStartEndCalled.Register(this);
	}

	protected void OnDrawGizmosSelected()
	{
		if (Application.isPlaying)
		{
			return;
		}
		// Each box is drawn using this transform's position and euler angles. Idle is green,
		// attack is red.
		ZS_GizmosUtilities.Draw(Color.green, base.transform.position, base.transform.eulerAngles, delegate()
		{
			Gizmos.DrawWireCube((Vector3)this.meleeAttackSizeIdle.Offset, (Vector3)this.meleeAttackSizeIdle.Size);
		});
		ZS_GizmosUtilities.Draw(Color.red, base.transform.position, base.transform.eulerAngles, delegate()
		{
			Gizmos.DrawWireCube((Vector3)this.meleeAttackSizeAttack.Offset, (Vector3)this.meleeAttackSizeAttack.Size);
		});
	}

	protected void OnEnable()
	{
		if (this.allowSizeChanges)
		{
			this.ZombieMeleeAttack.OnZombieMeleeAttackStartEndCalled.Register(this);
		}
		// Every enable starts from the idle box, whatever state the collider was left in.
		this.UpdateBoxCollider(ref this.meleeAttackSizeIdle);
	}

	protected void OnDisable()
	{
		if (this.allowSizeChanges)
		{
			this.ZombieMeleeAttack.OnZombieMeleeAttackStartEndCalled.Unregister(this);
		}
	}

	void ZS_IOnZombieMeleeAttackStartEndCalled.OnZombieMeleeAttackEndCalled()
	{
		// Restores the idle box even when size changes are not allowed.
		this.UpdateBoxCollider(ref this.meleeAttackSizeIdle);
	}

	void ZS_IOnZombieMeleeAttackStartEndCalled.OnZombieMeleeAttackStartCalled()
	{
		// The attack box is used only when allowSizeChanges is set. Otherwise the collider keeps
		// the idle size.
		if (this.allowSizeChanges)
		{
			this.UpdateBoxCollider(ref this.meleeAttackSizeAttack);
		}
	}

	private void UpdateBoxCollider(ref ZS_ZombieMeleeAttackSizeChanger.SizeContianer size)
	{
		// Size and center are both set, so the box's near face stays at local z = 0 while it grows
		// forward.
		this.BoxCollider.size = (Vector3)size.Size;
		this.BoxCollider.center = (Vector3)size.Offset;
	}

	[Serializable]
	private struct SizeContianer
	{
		[UnityEngine.SerializeField]
		private ZS_Vector3 offset;

		[UnityEngine.SerializeField]
		private ZS_Vector3 size;

		[UnityEngine.SerializeField]
		private DatabaseValueFloatNew distance;

		public ZS_Vector3 Offset
		{
			get
			{
				// Centres the box halfway along distance. For example, with distance 2, center z =
				// 1 and size z = 2, so the box spans z = 0 to 2.
				return new ZS_Vector3(this.offset.x, this.offset.y, this.distance * 0.5f);
			}
		}

		public ZS_Vector3 Size
		{
			get
			{
				return new ZS_Vector3(this.size.x, this.size.y, this.distance);
			}
		}
	}
}
