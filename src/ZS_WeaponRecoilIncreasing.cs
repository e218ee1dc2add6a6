/*
 * Produces recoil that grows with each shot and recovers over time. currentRecoil starts at the
 * minimum. Each IncreaseRecoil raises it by a per-level step, up to the maximum, and switches on a
 * late-update callback. Each late update then lowers it by the recovery rate until it is back at
 * the minimum, at which point the callback is switched off again.
 */
using UnityEngine;

public class ZS_WeaponRecoilIncreasing : ZS_WeaponRecoilControl, IOnExternalLateUpdate
{
    [SerializeField]
    private DatabaseValuesFloat _recoilMin;

    [SerializeField]
    private DatabaseValuesFloat _recoilMax;

    [SerializeField]
    private DatabaseValuesFloat _recoilRecovery = default;

    [SerializeField]
    private DatabaseValuesFloat _increaseRecoilPershot = default;


    [SerializeField]
    private ZS_Skill_IncreaseHelper skillIncreaseAccuracy = new ZS_Skill_IncreaseHelper(false, 1f);


    /// <summary>
    /// The smaller and larger of the two table entries are used, so they may be entered in either
    /// order, and both are multiplied by the owner's accuracy skill.
    /// </summary>
    private float recoilMin => ApplySkill(Mathf.Min(_recoilMin[100], _recoilMax[100]));
    private float recoilMax => ApplySkill(Mathf.Max(_recoilMin[100], _recoilMax[100]));
    private float recoilRecovery => _recoilRecovery[Level];
    private float increaseRecoilPershot => _increaseRecoilPershot[Level];

    private float ApplySkill(float f)
    {
        ZS_WeaponBase weapon = Weapon;
        if (weapon != null)
            return f * skillIncreaseAccuracy.Value(weapon.OwningPlayer ? weapon.OwningPlayer.PlayerIdentity : PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity);
        return f;
    }

    private int Level
    {
        get
        {
            ZS_WeaponBase weapon = Weapon;
            if (weapon != null)
                return weapon.CurrentLevel;
            return 0;
        }
    }



    private float currentRecoil;

    [SerializeField]
    private ExternalLateUpdate externalLateUpdate;



    protected override void OnInitialise()
    {
        base.OnInitialise();

        if (recoilMax < recoilMin)
        {
            Debug.LogWarning($"The recoilMin is smaller than recoilMax, undesired behaviour will occur {gameObject}", this);
        }
        currentRecoil = recoilMin;
    }

    protected override void OnValidate()
    {
        base.OnValidate();

        if (externalLateUpdate == null)
        {
            // Adds the late-update driver in the editor if none is assigned, because
            // IncreaseRecoil and recovery call into it.
            externalLateUpdate = GetOrAddComponent<ExternalLateUpdate>();
        }
    }

    void IOnExternalLateUpdate.OnExternalLateUpdate()
    {
        if (currentRecoil > recoilMin)
        {
            RecoilRecovery();
        }
        else
        {
            externalLateUpdate.SetCallback(this, false);
        }
    }

    private void RecoilRecovery()
    {
        // Example: with a minimum of 0.001, a current recoil of 0.004 and recovery of 0.002 per
        // second, one second lowers it to 0.002; another half second reaches the minimum and ends
        // recovery.
        float newRecoil = Mathf.Max(currentRecoil - recoilRecovery * Time.deltaTime, recoilMin);
        float recoilReduction = currentRecoil - newRecoil;
        currentRecoil = newRecoil;

        RecoilReduced(recoilReduction);
    }

    private void RecoilReduced(float delta)
    {

    }

    public override void IncreaseRecoil()
    {
        // Clamped to the maximum, so firing past it holds recoil at that level.
        currentRecoil = Mathf.Min(recoilMax, currentRecoil + increaseRecoilPershot);

        externalLateUpdate.SetCallback(this, true);
    }

    public override ZS_Vector3 Recoil(ZS_Vector3 direction)
    {
        return CalculateRecoil(direction, currentRecoil);
    }
}
