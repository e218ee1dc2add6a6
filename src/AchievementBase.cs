/*
 * Holds one achievement's progress as an editor-created asset. Increment adds to a counter and, on
 * the call that first brings it to maxValue or above, marks it unlocked and reports its name to
 * the platform stats service.
 */
using UnityEngine;

[CreateAssetMenu( fileName = "achievement.asset", menuName = "PlatformIntegration/Achievement" )]
public class AchievementBase : ScriptableObject
{
    public EAchievementList achievement = new EAchievementList();

    public string achievementName;
    public bool isHidden;
    public int maxValue = 1;

    public int currentValue;
    public bool isUnlocked = false;

    internal void Increment( int increment )
    {
        if( this.isUnlocked == false )
        {
            this.currentValue += increment;
            // With maxValue 3, three calls of Increment(1) unlock it on the third. Once unlocked,
            // the check above ignores further increments, so the unlock is reported only once.
            this.isUnlocked = this.currentValue >= this.maxValue;

            if( this.isUnlocked )
            {
                PlatformIntegrationBase.Stats.UnlockAchievement( this.achievementName );
            }
        }
    }
}
