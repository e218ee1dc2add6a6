/*
 * Asset with a light tier's pixel-light count and unimportant-light toggle; it has no database
 * entries, and Valid accepts every value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LightQualitySetting_.asset", menuName = "ZombieSurvival/Options/Sub/Lights")]
public class LightQualitySettingContainer : ScriptableObject, ISubSetting
{
    public int pixelLights;
    public bool enableUnimportantLights;

    public bool Valid()
    {
        return true;
    }

}
