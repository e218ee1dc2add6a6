/*
 * Abstract ranged zombie attack. Awake routes the animator's DoRangedAttack event to an
 * overridable hook, and AttackStart stores the done callback for subclasses. AttackRange reads the
 * database value _range, not the serialized range field.
 */
using UnityEngine;

public abstract class ZS_ZombieRangedAttack : ZS_ZombieAttack
{
	[SerializeField]
	private float range = 10f;

	[SerializeField]
	private DatabaseValueFloat _range;

    public float AttackRange
    {
        get
        {
            return _range;
        }
    }

    protected override void Awake()
	{
		base.Awake();
		CharacterControl.AnimatorEvents.ListenForEvent("DoRangedAttack", DoRangedAttack);
	}

	public virtual void AttackStart(System.Action doneCallback)
	{
		this.doneCallback = doneCallback;
	}

	public virtual void AttackEnd()
	{
	}

	protected virtual void DoRangedAttack()
	{
	}

	public virtual void SetTarget(ZS_CharacterControl target)
	{
	}
}
