/*
 * Builds a lookup from achievement enum value to achievement asset when initialised, filling it
 * from every AchievementBase asset under the Achievements resources folder. Increment requests are
 * passed on to the matching asset.
 */
using System.Collections.Generic;

public class AchievementManager : SimpleSingleton<AchievementManager>
{
    private Dictionary<EAchievementList, AchievementBase> achievementList;

    protected override void OnInitialise( )
    {
        base.OnInitialise( );
        this.achievementList = new Dictionary<EAchievementList, AchievementBase>( );
        LoadAchievements( ref achievementList );
    }

    /***************************************************
     * Remote Function
     **************************************************/
    public void IncrementAchievement( EAchievementList achievement, int increment = 1 )
    {
        // If no loaded asset carries this enum value, the dictionary indexer throws
        // KeyNotFoundException.
        this.achievementList[achievement].Increment( increment );
    }


    /***************************************************
     * Local static Function
     **************************************************/
    private static void LoadAchievements( ref Dictionary<EAchievementList, AchievementBase> achievementList )
    {
        var achievements = UnityEngine.Resources.LoadAll<AchievementBase>( @"Achievements/" );

        foreach( var achievement in achievements )
        {
            // Assigning through the indexer rather than Add means two assets with the same enum
            // value do not throw; the one loaded last replaces the earlier one.
            achievementList[achievement.achievement] = achievement;
        }
    }
}
