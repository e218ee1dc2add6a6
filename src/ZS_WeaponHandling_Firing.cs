/*
 * Animator state behaviour that sends FiringStart when its state is entered and FiringEnd when the
 * state is left.
 */
using UnityEngine;

public class ZS_WeaponHandling_Firing : StateMachineBehaviour
{
     
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SendMessage("FiringStart");
    }
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SendMessage("FiringEnd");
    }
}
