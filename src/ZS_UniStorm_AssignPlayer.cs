/*
 * Registers this object's transform as the weather system's player. After the end of the frame, it
 * moves the children named UniStorm Sounds and UniStorm Effects to the scene root and keeps them
 * across scene loads. On disable it tells the weather system that the transform is gone, if the
 * system still exists.
 */
using System.Collections;
using UnityEngine;

public class ZS_UniStorm_AssignPlayer : ZS_MonoBehaviour
{
    protected void OnEnable()
    {
        SingletonBase<ZS_WeatherSystem>.Instance.SetPlayerTransform(transform);

        StartCoroutine(FixupChildUniStormTransforms());
    }

    protected void OnDisable()
    {
        if (SingletonBase<ZS_WeatherSystem>.Instance != null)
        {
            SingletonBase<ZS_WeatherSystem>.Instance.OnPlayerTransformDestroyed(transform);
        }
    }

    private IEnumerator FixupChildUniStormTransforms()
    {
        yield return new WaitForEndOfFrame();

        Transform childTransform = transform.Find("UniStorm Sounds");
        if (childTransform != null)
        {
            childTransform.transform.SetParent(null);
            DontDestroyOnLoad(childTransform);
        }

        childTransform = transform.Find("UniStorm Effects");
        if (childTransform != null)
        {
            childTransform.transform.SetParent(null);
            DontDestroyOnLoad(childTransform);
        }
    }
}
