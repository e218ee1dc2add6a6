/*
 * Switches the weather system to real time on Start. Only the first instance started since the
 * static flag was reset passes true; every later one passes false. The flag is static, so it
 * persists across scene loads.
 */
using UnityEngine;

public class ZS_SetTime_Realtime : ZS_SetTime
{
    private static bool firstTime = true;

    protected void Start()
    {
        if (firstTime)
        {
            firstTime = false;
            SingletonBase<ZS_WeatherSystem>.Instance.SetTime_Realtime(true);
        }
        else
        {
            SingletonBase<ZS_WeatherSystem>.Instance.SetTime_Realtime(false);
        }
    }
}
