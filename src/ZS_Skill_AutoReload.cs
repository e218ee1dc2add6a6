/*
 * A skill asset whose value grows linearly with level: BaseValue at level 1 plus Increase for each
 * further level. It feeds this description and ZS_Skill_AutoReloadHelper.
 */
using UnityEngine;
using GameplayIngredients;

[CreateAssetMenu(fileName = "skill_autoRelado.asset", menuName = "SkillTree/AutoReload")]
public class ZS_Skill_AutoReload : ZS_SkillBase
{
    [SerializeField] private DatabaseValueFloat _Increase;
    [SerializeField] private DatabaseValueFloat _baseValue;

    public override string GetFormatableArgument1(int level)
    {
        float result = BaseValue;
        // For example, base 2 and increase 0.5 at level 3 give 2 + 0.5 × 2 = 3; level 0 or 1 shows
        // the base.
        if (level > 1)
            result += Increase * (level - 1);
        return string.Format(formatString, result);
    }

    public float Increase => _Increase;

    public float BaseValue => _baseValue;
}
