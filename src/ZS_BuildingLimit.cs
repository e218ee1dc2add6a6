using UnityEngine;

/// <summary>
/// Every building limit has a maximum amount of buildings it can have.
/// </summary>
[CreateAssetMenu(fileName = "building_limit.asset", menuName = "ZombieSurvival/Building Limit")]
public class ZS_BuildingLimit : SharedScriptableObject
{
    [SerializeField] DatabaseValueInt maxCountNew;

    /// <summary>
    /// The limit is read through the database value each time, not cached.
    /// </summary>
    public int MaxCount { get { return maxCountNew.value; } }
}
