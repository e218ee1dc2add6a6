/*
 * A skill asset whose effect per level comes from a table of percent increases. The table is read
 * at index level - 1, both for the description and by ZS_Skill_IncreaseHelper.
 */
using GameplayIngredients;
using Unity.Profiling;
using UnityEngine;

[CreateAssetMenu(fileName = "skill_increase.asset", menuName = "SkillTree/Increase")]
public class ZS_Skill_Increase : ZS_SkillBase
{
    [SerializeField] DatabaseValuesFloat percentIncreases;

    public override string GetFormatableArgument1(int level)
    {
        return string.Format(formatString, PercentIncreases(level - 1));
    }

    protected override void OnValidate()
    {
        base.OnValidate();

        // Level L reads index L - 1, so the table needs at least MaxLevel entries; for example,
        // MaxLevel 5 needs indexes 0 to 4.
        if (percentIncreases.Length < MaxLevel)
        {
            DebugWrapper.LogException("The attached database entry does not have enough levels for this skill " + SkillNameKey);
        }
    }

    /// <summary>
    /// The argument is a zero-based table index, not the skill level.
    /// </summary>
    public float PercentIncreases(int level)
    {
        return percentIncreases[level];
    }

    public static void Upgrade(SharedScriptableObject scriptableObject, ref DatabaseValueFloat from, ref DatabaseValuesFloat to, float baseVal, float increaseVal, int maxLevel)
    {
    }
}
