/*
 * Melee zombie attack that damages the target on every hit and, for swing patterns, also launches
 * it. For pattern indexes listed as left, right or up swings, the launch is a ZS_OnBerserkerThrow
 * effect added to the target's effects manager. OnApplyPatternIndex picks the swing type from the
 * serialized index arrays, Attack reads it, and AttackEnded sets it back to NormalAttack. The
 * effect tells ZS_IOnBerserkerThrow receivers when it starts and ends. When at least one receiver
 * exists, it also turns the victim toward the throw's horizontal direction, moves it by its
 * velocity each update with gravity added, and destroys itself once falling at or below ground
 * height.
 */
using System;
using UnityEngine;

public class ZS_ZombieMeleeThrowingAttack : ZS_ZombieMeleeAttack
{
    public class ZS_OnBerserkerThrow : ZS_EffectsManager.ZS_NonStackEffect
    {
        /// <summary>
        /// Velocity in units per second; gravity is added every update, so the victim follows a
        /// parabola.
        /// </summary>
        private ZS_Vector3 currentSpeed;

        private ZS_CharacterControl characterControl;

        public ZS_OnBerserkerThrow(ZS_Vector3 force)
        {
            currentSpeed = force;
        }

        public override void Start(ZS_EffectsManager _ownedManager)
        {
            base.Start(_ownedManager);
            // characterControl is only fetched when a receiver exists; otherwise it stays null and
            // Update moves nothing and never ends the effect itself.
            if (GetNumberOfReceivers<Effects.ZS_IOnBerserkerThrow>() > 0)
            {
                characterControl = (_ownedManager.GetComponent<ZS_CharacterControl>());
                characterControl.RotateTowards(currentSpeed.XZ);
            }

            ForEach<Effects.ZS_IOnBerserkerThrow>(delegate (Effects.ZS_IOnBerserkerThrow effect)
            {
                effect.OnBerserkerThrowStart();
            });
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            if (characterControl != null)
            {
                // Example: currentSpeed (0, 5, 3) with deltaTime 0.1 moves by (0, 0.5, 0.3), and
                // gravity of -9.81 then lowers the vertical speed to about 4.02.
                ZS_Vector3 targetPos = characterControl.MovePlayerRelative(currentSpeed * deltaTime);

                // Ground is tested only once vertical speed is zero or downward, so the rising
                // part of the arc cannot end the effect.
                if (currentSpeed.y <= 0.0f)
                {
                    float heightAtPos = characterControl.GetHeightAtPosition(targetPos.x, targetPos.z);
                    if (targetPos.y <= heightAtPos)
                    {
                        DestroySelf();
                    }

                }

                // Uses the world gravity vector, so the arc bends toward world down whatever the
                // victim's facing.
                currentSpeed += Physics.gravity * deltaTime;
            }
        }

        public override void End()
        {
            base.End();
            ForEach<Effects.ZS_IOnBerserkerThrow>(delegate (Effects.ZS_IOnBerserkerThrow effect)
            {
                effect.OnBerserkerThrowEnd();
            });
        }
    }
	public const string kThrowingDisableType = "berserker_throw";
    /// <summary>
    /// NormalAttack means damage only; the other values select the direction of the launch force.
    /// </summary>
    private enum EAttackType
    {
        NormalAttack = 0,
        SwingAttackLeft = 1,
        SwingAttackRight,
        SwingAttackUp
    }

    /// <summary>
    /// Pattern indexes counted as each swing type; an index found in more than one array is taken
    /// as left first, then right, then up.
    /// </summary>
    [Header("Throwing")] [SerializeField]
    private int[] swingingAttackIndexesLeft;
	[SerializeField]
	private int[] swingingAttackIndexesRight;
	[SerializeField]
	private int[] swingingAttackIndexesUp;

	private EAttackType attackType;

    [SerializeField] private DatabaseValueFloat _verticalSpeed;
    [SerializeField] private DatabaseValueFloat _horizontalSpeed;
    [SerializeField] private DatabaseValueFloat _backSpeed;
    /// <summary>
    /// Scales the whole launch force after the speeds are combined; zero or less cancels the
    /// launch.
    /// </summary>
    [SerializeField] private DatabaseValueFloat multiplier;

    private float verticalSpeed => _verticalSpeed;
    private float horizontalSpeed => _horizontalSpeed;
    private float backSpeed => _backSpeed;

    /// <summary>
    /// Needed because OnApplyPatternIndex leaves the type unchanged for indexes in no array, so a
    /// stale swing type would otherwise carry into the next attack.
    /// </summary>
    protected override void AttackEnded()
	{
		base.AttackEnded();
		attackType = EAttackType.NormalAttack;
	}

	protected override void OnApplyPatternIndex(int index)
	{
		base.OnApplyPatternIndex(index);

		if (Array.Exists(swingingAttackIndexesLeft, (int i) => i == index))
		{
			attackType = EAttackType.SwingAttackLeft;
		}
		else if (Array.Exists(swingingAttackIndexesRight, (int i) => i == index))
		{
			attackType = EAttackType.SwingAttackRight;
		}
		else if (Array.Exists(swingingAttackIndexesUp, (int i) => i == index))
		{
			attackType = EAttackType.SwingAttackUp;
		}
	}

	protected override void Attack(ZS_PhysicsProperties physics, ZS_HealthDelegate target)
	{
		// Normal attacks only deal damage and need no physics properties.
		if (attackType == EAttackType.NormalAttack)
		{
			if (target)
			{
				target.TakeDamage(null, DamageLight, ZS_Vector3.zero, EDamageType.Physical, base.gameObject, global::EAttackType.Direct, false, DamageLightCharacterMod + ZS_WaveSystemClient.GetCharacterModifierIncrease(), DamageLightBuildingMod + ZS_WaveSystemClient.GetBuildingModifierIncrease(), 1f);
			}
		}
		else if (physics != null)
		{
			// The force is built from this zombie's own axes, so left, right and back follow the
			// way it faces.
			Transform t = base.transform;
            if (target)
            {
                target.TakeDamage(null, DamageLight, ZS_Vector3.zero, EDamageType.Physical, base.gameObject, global::EAttackType.Direct, false, DamageLightCharacterMod + ZS_WaveSystemClient.GetCharacterModifierIncrease(), DamageLightBuildingMod + ZS_WaveSystemClient.GetBuildingModifierIncrease(), 1f);
            }
			// Damage has already been applied, so the early returns below skip only the launch,
			// not the hit.
			if (physics.EffectsManager != null)
			{
                // Example: a left swing with horizontalSpeed 4, verticalSpeed 6 and multiplier 1.5
                // gives -right * 6 + up * 9.
                if (multiplier <= 0f) return;
                if (verticalSpeed <= 0f) return;

                ZS_Vector3 force;
				switch (attackType)
				{
				case EAttackType.SwingAttackLeft:
                    if (horizontalSpeed <= 0f) return;
					force = (-t.right * horizontalSpeed + t.up * verticalSpeed) * multiplier;
					break;
				case EAttackType.SwingAttackRight:
                    if (horizontalSpeed <= 0f) return;
					force = (t.right * horizontalSpeed + t.up * verticalSpeed) * multiplier;
					break;
				case EAttackType.SwingAttackUp:
                    if (backSpeed <= 0f) return;
					force = (t.forward * backSpeed + t.up * verticalSpeed) * multiplier;
					break;
				default:
					throw new NotImplementedException(attackType.ToString());
				}

				// The effect is created and added only when the manager accepts one of this type.
				if (physics.EffectsManager.CanAddEffect<ZS_OnBerserkerThrow>())
				{
					ZS_OnBerserkerThrow effect = new ZS_OnBerserkerThrow(force);
					physics.EffectsManager.AddEffect(effect);
				}
			}
		}
	}
}
