/*
 * Links the character's animation to the equipped weapon. Each LateUpdate reads the AimWeight
 * curve from the Animator. When the item selector's current weapon has a barrel-end helper, it
 * points the FinalIK aim solver through that helper with that weight; otherwise it switches the
 * aim components off. Animation events arrive through the public event methods and are forwarded
 * to the current weapon, doing nothing when none is equipped. OverrideController swaps the runtime
 * controller and records the Upper layer index that FireGun checks.
 */
using UnityEngine;

public class ZS_AnimationWeaponReceiver : ZS_MonoBehaviour
{
    #region Cached Components
    [SerializeField]
    private ZS_ItemSelector itemSelection;

    [SerializeField, HideInInspector]
    CachedComponent<Animator>               _animator;
    Animator                                animator
    {
        get { return _animator.GetComponent; }
    }
    #endregion

    [SerializeField]
    private bool    weaponOverridesAnimator = true;

    [SerializeField]
    private bool    affectTargetWeight      = true;
    [SerializeField]
    private bool    affectPoleWeight        = false;

    [SerializeField]
    private RootMotion.FinalIK.AimIK     weaponAiming;

    [SerializeField]
    private RootMotion.FinalIK.AimIK     headAiming;

    /// <summary>
    /// Set by OverrideController; it stays 0, the base layer, until that method first runs.
    /// </summary>
    int upperLayerIndex;
    int idWeight;

    public ZS_AnimationWeaponReceiver()
    {
        _animator = new CachedComponent<Animator>(this, ESourceOfCachedComponent.Self, true, true, false, false);
    }

    protected void Start()
    {
        // Hashed once here so LateUpdate can read the parameter by id every frame.
        idWeight    = Animator.StringToHash("AimWeight");
    }

    protected void LateUpdate()
    {
        // LateUpdate runs after the Animator has evaluated this frame, so the weight follows the
        // current animation pose.
        float   weight = animator.GetFloat(idWeight);

        ZS_WeaponBase data = itemSelection.GetCurrentWeapon();

        // A weapon with a barrel end but no weaponAiming assigned changes nothing here; the else
        // branch runs only when there is no weapon or no barrel end.
        if (data != null && data.helperBarrelEnd != null)
        {
            // if the wepaon does not have aiming then force the solvers weight to 0
            // otherwise update it, there is no need to worry about forced weppaon position
            // because FinalIK does it's own magic
            if (
                data.helperBarrelEnd != null &&
                weaponAiming != null
                )
            {
                weaponAiming.enabled = true;

                if (headAiming != null)
                {
                    headAiming.enabled = true;
                }

                RootMotion.FinalIK.IKSolverAim solver = weaponAiming.solver;

                // AimIK turns the bone chain so that this transform points at its target, so using
                // the barrel end lines up the muzzle rather than the hand.
                solver.transform = data.helperBarrelEnd;

                // affectTargetWeight and affectPoleWeight choose which solver weights follow
                // AimWeight, and both may apply in the same frame.
                if (affectTargetWeight)
                {
                    solver.SetIKPositionWeight(weight);
                }
                
                if (affectPoleWeight)
                {
                    solver.poleWeight       = weight;
                }

                if (solver.poleTarget != null)
                {
                    // Keeps the pole target 10 units straight above the barrel end every frame, so
                    // a barrel end at (2, 1, 5) puts it at (2, 11, 5).
                    solver.poleTarget.position = data.helperBarrelEnd.position + new ZS_Vector3(0, 10, 0);
                }
            }
        }
        else
        {
            if (weaponAiming != null)
            {
                weaponAiming.enabled = false;

                if (headAiming != null)
                {
                    headAiming.enabled = false;
                }

                // Clearing the aiming transform leaves the solver with nothing to point until a
                // weapon with a barrel end returns.
                weaponAiming.solver.transform = null;
            }
        }
    }

    public void     Trigger_Reload()
    {
        animator.SetTrigger("Reload");
    }

    public void     Trigger_Draw()
    {
        animator.SetTrigger("Draw");
    }

    public void     Trigger_GrenadeThrow()
    {
        animator.SetTrigger("ThrowGrenade");
    }

    public void     OverrideController(AnimatorOverrideController weaponOverrideController)
    {
        if (weaponOverridesAnimator)
        {
            animator.runtimeAnimatorController = weaponOverrideController;
            // Read after the swap because the new controller decides where the Upper layer is;
            // GetLayerIndex returns -1 when the controller has no such layer.
            upperLayerIndex = animator.GetLayerIndex("Upper");

            // make sure that the bind pose isn't overriden during event
            animator.Rebind();

            // otherwise the next method call resets it immediately
            if (animator.gameObject.activeInHierarchy)
            {
                // Animator.Update(0) evaluates the new controller at once without moving time
                // forward, and it is skipped on inactive objects.
                animator.Update(0);
            }
        }
    }

    // 0 hides the gun, otherwise shows
    public void    Event_ShowGun(int i)
    {
        itemSelection.ShowEquippedItem(i != 0);
    }

    public void FireGun()
    {
        // Fire events that land while the Upper layer is blending between states are dropped.
        if (animator.IsInTransition(upperLayerIndex))
        {
            return;
        }
        ZS_WeaponBase weapon = itemSelection.GetCurrentWeapon();

        if (weapon != null)
        {
            weapon.OnEvent_Fire();
        }
    }

    public void ReloadGun()
    {
        ZS_WeaponBase weapon = itemSelection.GetCurrentWeapon();

        if (weapon != null)
        {
            weapon.OnEvent_Reload();
        }
    }

    public void ReloadEvent(string state)
    {
        ZS_WeaponBase weapon = itemSelection.GetCurrentWeapon();

        if (weapon != null)
        {
            weapon.OnEventState_Reload(state);
        }
    }
    
    public void EquipEvent(string state)
    {
        ZS_WeaponBase weapon = itemSelection.GetCurrentWeapon();

        if (weapon != null)
        {
            weapon.OnEventState_Equip(state);
        }
    }

    public void     SetTargetFireSpeed(float delay)
    {
        // Passes the value unchanged into the FireSpeedMultiplier float.
        animator.SetFloat("FireSpeedMultiplier", delay);
    }
        
    public void     FiringStart()
    {
        ZS_WeaponBase weapon = itemSelection.GetCurrentWeapon();

        if (weapon != null)
        {
            // FiringStart and FiringEnd pass fixed state names to the weapon's fire state handler.
            weapon.OnEventState_Fire("FireStart");
        }
    }

    public void     FiringEnd()
    {
        ZS_WeaponBase weapon = itemSelection.GetCurrentWeapon();

        if (weapon != null)
        {
            weapon.OnEventState_Fire("FireEnd");
        }
    }
}
