/*
 * Wraps the character's Animator behind named trigger, bool and float calls, so other components
 * can drive hit, death, dive, heal, attack and movement states without knowing parameter names.
 * The parameter names live in static AnimatorVariable fields shared by every instance. The
 * Animator and AnimatorEvents come from cached lookups on the same GameObject. Movement is written
 * through AnimatorEvents but read back straight from the Animator, and the query methods report
 * current or next state tags for a given layer.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class ZS_AnimationCharacterReceiver : ZS_MonoBehaviour
{
    static AnimatorVariable     animatorHit = "Hit";
    static AnimatorVariable     animatorDead = "Dead";
    static AnimatorVariable     animatorDie = "Die";
    static AnimatorVariable     animatorVertical = "Vertical";
    static AnimatorVariable     animatorHorizontal = "Horizontal";

    static AnimatorVariable     animatorIsWalking = "IsWalking";
    static AnimatorVariable     animatorIsAttacking = "IsAttacking";
    static AnimatorVariable     animatorDive = "Dive";

    static AnimatorVariable     animatorWalkAggressive = "WalkAggressive";
    /// <summary>
    /// The only parameter name exposed publicly; the rest stay private to this class.
    /// </summary>
    public static AnimatorVariable     animatorWalkSpeed = "WalkSpeed";

    static AnimatorVariable     animatorHeal = "Heal";

    #region Cached Components
    [SerializeField, HideInInspector]
    CachedComponent<Animator>               animator;
    public Animator                         Animator
    {
        get { return animator.GetComponent; }
    }
    [SerializeField, HideInInspector]
    CachedComponent<AnimatorEvents>         animatorEvents;
    public AnimatorEvents                   AnimatorEvents
    {
        get { return animatorEvents.GetComponent; }
    }
    #endregion

    public ZS_AnimationCharacterReceiver()
    {
        // Both caches resolve from this GameObject itself (Self) and are created in the
        // constructor, before any Unity callback runs.
        animator        = new CachedComponent<Animator>(this, ESourceOfCachedComponent.Self, true, true, false, false);
        animatorEvents  = new CachedComponent<AnimatorEvents>(this, ESourceOfCachedComponent.Self, true, true, false, false);
    }

    public float GetAnimationVelocity()
    {
        // Drops the vertical part so only ground-plane speed counts: a root-motion velocity of (3,
        // 5, 4) gives 5.
        ZS_Vector3    velocity = Animator.velocity;

        velocity.y = 0f;
        return velocity.magnitude;
    }

    public bool   IsCurrentAnimationTag(int index, string tag)
    {
        return Animator.GetCurrentAnimatorStateInfo(index).IsTag(tag);
    }

    public bool   IsNextAnimationTag(int index, string tag)
    {
        // Outside a transition there is no next state, so this returns false rather than reading
        // one.
        if (Animator.IsInTransition(index))
        {
            return Animator.GetNextAnimatorStateInfo(index).IsTag(tag);
        }
        return false;
    }

    public bool   IsInTransit(int index)
    {
        return Animator.IsInTransition(index);
    }

    public void Trigger_Hit()
    {
        Animator.SetTrigger(animatorHit);
    }

    public void Trigger_Die()
    {
        Animator.SetTrigger(animatorDie);
    }

    public void Bool_Dead(bool dead)
    {
        Animator.SetBool(animatorDead, dead);
    }

    public void     Bool_MeleeAttack(bool attacking)
    {
        Animator.SetBool(animatorIsAttacking, attacking);
    }

    public void SetMovement(float h, float v, float dampness = 0.0f, float time = 0.0f)
    {
        AnimatorEvents ae = AnimatorEvents;

        // Written through AnimatorEvents rather than the Animator directly, while GetMovement
        // reads the same two parameters back from the Animator.
        ae.SetFloat(ref animatorHorizontal, h, dampness, time);
        ae.SetFloat(ref animatorVertical, v, dampness, time);

        // Either axis beyond 0.05 in size counts as walking: h = 0.03 and v = 0.04 set IsWalking
        // false, while h = -0.06 sets it true.
        bool isWalking = (Mathf.Abs(h) > 0.05f || Mathf.Abs(v) > 0.05f);
        ae.SetBool(ref animatorIsWalking, isWalking);
    }

    public ZS_Vector2 GetMovement()
    {
        Animator animator = Animator;
        float h = animator.GetFloat(animatorHorizontal);
        float v = animator.GetFloat(animatorVertical);

        return new ZS_Vector2(h, v);
    }

    public void Trigger_Dive()
    {
        Animator.SetTrigger(animatorDive);
    }

    public void SetMovementAggressivness(float value)
    {
        Animator.SetFloat(animatorWalkAggressive, value);
    }

    public void SetMovementSpeed(float value)
    {
        Animator.SetFloat(animatorWalkSpeed, value);
    }

    public void Trigger_Heal()
    {
        Animator.SetTrigger(animatorHeal);
    }
    
    /// <summary>
    /// Sets the caller-named bool parameter to isEnabled; SetFloat and SetBool below do the same
    /// for any float or bool parameter the caller names.
    /// </summary>
    public void     SetDisableType(ref AnimatorVariable disable, bool isEnabled)
    {
        Animator.SetBool(disable, isEnabled);
    }

    public void     SetFloat(ref AnimatorVariable name, float value)
    {
        Animator.SetFloat(name, value);
    }

    public void     SetBool(ref AnimatorVariable name, bool  value)
    {
        Animator.SetBool(name, value);
    }
}
