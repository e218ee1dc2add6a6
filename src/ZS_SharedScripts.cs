/*
 * Three components that set their own GameObject's active state once, in Awake, from a serialized
 * flag. The achievements one activates when the flag is false; the leaderboard and skill-tree ones
 * activate when it is true.
 */
using UnityEngine;

public class ZS_ControlEnable_FeatureAchievements : ZS_MonoBehaviour
{
    [SerializeField]
    private bool enableIfDefined = true;

    protected void Awake()
    {
        gameObject.SetActive(!enableIfDefined);
    }
}

public class ZS_ControlEnable_FeatureLeaderboard : ZS_MonoBehaviour
{
    [SerializeField]
    private bool enableIfDefined = true;

    protected void Awake()
    {
        gameObject.SetActive(enableIfDefined);
    }
}

public class ZS_ControlEnable_FeatureSkillTree : ZS_MonoBehaviour
{
    [SerializeField]
    private bool enableIfDefined = true;

    protected void Awake()
    {
        gameObject.SetActive(enableIfDefined);
    }
}
