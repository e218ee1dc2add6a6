/*
 * Empty base type for time setters. The constant setter re-sends its fixed hours, minutes and
 * seconds to the weather system every frame.
 */
using UnityEngine;

public class ZS_SetTime : MonoBehaviour
{
}

public class ZS_SetTime_Const : ZS_SetTime
{
    [SerializeField] private float hours;
    [SerializeField] private float minutes;
    [SerializeField] private float seconds;

    protected void Update()
    {
        SingletonBase<ZS_WeatherSystem>.Instance.SetTime_now(new ZS_LevelTimeInformation.Time(hours, minutes, seconds));
    }
}
