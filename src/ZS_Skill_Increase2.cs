/*
 * A skill asset with two percentages that scale linearly with level and have no base: each is
 * multiplied by the level. ZS_Skill_Increase2Helper sums these products over several skills.
 */
using GameplayIngredients;
using UnityEngine;

[CreateAssetMenu(fileName = "skill_increase2.asset", menuName = "SkillTree/Increase2")]
public class ZS_Skill_Increase2 : ZS_SkillBase
{
    [SerializeField] DatabaseValueFloat _percentIncrease;
    [SerializeField] DatabaseValueFloat _percentIncrease2;

    public override string GetFormatableArgument1(int level)
    {
        // For example, 5 at level 3 shows 15, and level 0 shows 0.
        return string.Format(formatString, PercentIncrease * level);
    }

    public override string GetFormatableArgument2(int level)
    {
        return string.Format(formatString, PercentIncrease2 * level);
    }

    public float PercentIncrease => _percentIncrease;

    public float PercentIncrease2 => _percentIncrease2;
}
