/*
 * Stores the blood-splat limit for one quality tier as a database-backed integer; the limit also
 * acts as the on/off switch.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BloodQualitySetting_.asset", menuName = "ZombieSurvival/Options/Sub/Blood")]
public class BloodQualitySettingContainer : SubSettingContainer, ISubSetting
{
    [SerializeField]
    private DatabaseValueIntNew _hardBloodSplatLimit;
    /// <summary>
    /// Any limit above zero turns blood on, so the default of 0 leaves it off.
    /// </summary>
    public bool Enabled { get => HardBloodSplatLimit > 0; }
    public int HardBloodSplatLimit { get => _hardBloodSplatLimit; }

    public bool Valid()
    {
        DatabaseValueIntNew hardLimit = _hardBloodSplatLimit;

        // Only negative limits are rejected; zero passes and simply disables blood.
        if (hardLimit < 0)
        {
            DebugWrapper.LogException(string.Format("Hard limit should be at least 1 or above, current value is '{0}'", hardLimit));
            return false;
        }

        return true;
    }

    protected override void OnCreateDatabase()
    {
        base.OnCreateDatabase();

        // Keyed by the path "blood", this asset's own name and the element "splat-limit", with a
        // default of 0.
        CreateDatabaseEntry(ref _hardBloodSplatLimit, "blood", name, "splat-limit", 0);
    }
}
