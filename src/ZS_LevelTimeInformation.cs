/*
 * Asset holding a list of times of day, each stored as hours, minutes and seconds, that GetTime
 * turns into a fraction of a day.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "level_time.asset", menuName = "ZombieSurvival/Level/Time Info")]
public class ZS_LevelTimeInformation : ScriptableObject
{
    [Serializable]
    public struct Time
    {
        public float hours;
        public float minutes;
        public float seconds;

        public Time(float hours, float minutes, float seconds)
        {
            this.hours = hours;
            this.minutes = minutes;
            this.seconds = seconds;
        }

        public float GetTime()
        {
            // Each part wraps to its range and is divided by its length in a day. Example: 18 h 30
            // m gives 0.75 + 30/1440, about 0.771; 25 h wraps to 1/24.
            return (hours % 24f) / 24f + (minutes % 60f) / (60f * 24f) + (seconds % 60f) / (60f * 60f * 24f);
        }
    }

    public Time[] timeInfo;
}
