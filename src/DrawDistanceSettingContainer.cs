/*
 * Holds one tier's draw-distance and fog values, registering four of them as database entries
 * under the path "draw-distance" and keyed by the asset name.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DrawDistanceSetting_.asset", menuName = "ZombieSurvival/Options/Sub/DrawDistance")]
public class DrawDistanceSettingContainer : SubSettingContainer, ISubSetting
{
    /// <summary>
    /// Only the fog colour is a plain serialized field with no database entry.
    /// </summary>
    public Color fogColour;
    public DatabaseValueBoolNew _isFogOn;
    public DatabaseValueFloatNew _drawDistanceMin;
    public DatabaseValueFloatNew _drawDistanceMax;
    public DatabaseValueFloatNew _fogDensity;

    public bool isFogOn     { get => _isFogOn; }
    public float drawDistanceMin { get => _drawDistanceMin; }
    public float drawDistanceMax { get => _drawDistanceMax; }
    public float fogDensity { get => _fogDensity; }

    /// <summary>
    /// Accepts any combination, including a minimum above the maximum.
    /// </summary>
    public bool Valid()
    {
        return true;
    }

    protected override void OnCreateDatabase()
    {
        base.OnCreateDatabase();

        // Defaults are fog on, distances 100 to 200, and density 0.1.
        CreateDatabaseEntry(ref _isFogOn, "draw-distance", name, "is-on", true);
        CreateDatabaseEntry(ref _drawDistanceMin, "draw-distance", name, "min", 100.0f);
        CreateDatabaseEntry(ref _drawDistanceMax, "draw-distance", name, "max", 200.0f);
        CreateDatabaseEntry(ref _fogDensity, "draw-distance", name, "density", 0.1f);
    }
}
