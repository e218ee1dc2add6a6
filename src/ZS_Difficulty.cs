/*
 * Difficulty settings asset that exposes five database-backed values as floats, converting each
 * field on read.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "difficulty.asset", menuName = "ZombieSurvival/Level/difficulty")]
public class ZS_Difficulty : ScriptableObject
{
    public float HealthModifier { get { return _HealthModifier; } }
    public float DamageModifier { get { return _DamageModifier; } }
    /// <summary>
    /// Builds a new ZS_ResourceCash from the float value each time it is read, so callers never
    /// share one cash object.
    /// </summary>
    public ZS_ResourceCash StartingCash { get { return new ZS_ResourceCash((float)_StartingCash); } }
    public float CashMultiplier { get { return _CashMultiplier; } }
    public float ScoreMultiplier { get { return _ScoreMultiplier; } }

    [SerializeField]
    private DatabaseValueFloat _HealthModifier;
    [SerializeField]
    private DatabaseValueFloat _DamageModifier;
    [SerializeField]
    private DatabaseValueFloat _StartingCash;
    [SerializeField]
    private DatabaseValueFloat _CashMultiplier;
    [SerializeField]
    private DatabaseValueFloat _ScoreMultiplier;
};
