/*
 * A skill asset holding berserk tuning: a health limit, damage made of a base plus a per-level
 * increase, and an active timeout and cooldown. Only damage scales with level.
 */
using UnityEngine;
using GameplayIngredients;

[CreateAssetMenu(fileName = "skill_increase.asset", menuName = "SkillTree/Increase")]
public class ZS_Skill_Berserk : ZS_SkillBase
{
    [SerializeField] private DatabaseValueFloat healthLimit;
    [SerializeField] private DatabaseValueFloat _damageIncrease;
    [SerializeField] private DatabaseValueFloat _damageBase;
    [SerializeField] private DatabaseValueFloat timeout;
    [SerializeField] private DatabaseValueFloat cooldown;

    /// <summary>
    /// The first description argument is the health limit, whatever the level.
    /// </summary>
    public override string GetFormatableArgument1(int level)
    {
        return string.Format(formatString, HealthLimit);
    }

    public override string GetFormatableArgument2(int level)
    {
        // For example, DamageBase 10 and DamageIncrease 5 at level 3 give 10 + 5 × 2 = 20.
        float result = DamageBase;
        if (level > 1)
            result += DamageIncrease * (level - 1);
        return string.Format(formatString2, result);
    }

    public float HealthLimit => healthLimit;

    public float DamageIncrease => _damageIncrease;

    public float DamageBase => _damageBase;

    public float Timeout => timeout;

    public float Cooldown => cooldown;
}
