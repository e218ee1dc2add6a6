/*
 * Turns four animator foot events into footstep playback. Awake finds the AnimatorEvents in a
 * parent and subscribes, and Start records whether the avatar is humanoid. Each event passes its
 * foot and gait to IkFoot, which may filter by walk speed, finds where the foot is, looks up the
 * surface there, and calls PlayFootstep only for a valid surface. The base PlayFootstep only
 * triggers a camera shake, and subclasses add the sound.
 */
using UnityEngine;

public abstract class ZS_FootstepPlayerBase : ZS_MonoBehaviour
{
    [SerializeField]
    protected AudioSource audioSource;

    [SerializeField]
    private ZS_EngageCameraShake startCameraShake;
    [SerializeField]
    private bool checkForAnimatorWalkSpeed;

    private AnimatorEvents animatorEvents;

    private bool isHumanoid;

    protected enum EFoot
    {
        Left,
        Right
    }

    protected enum EType
    {
        Walk,
        Run
    }

    protected virtual void Awake()
    {
        GetComponentInParent(out animatorEvents);

        animatorEvents.ListenForEvent("IKFootLeftWalk", IKFootLeftWalk);
        animatorEvents.ListenForEvent("IKFootRightWalk", IKFootRightWalk);
        animatorEvents.ListenForEvent("IKFootLeftRun", IKFootLeftRun);
        animatorEvents.ListenForEvent("IKFootRightRun", IKFootRightRun);
    }

    protected void Start()
    {
        // Read in Start, after Awake has found animatorEvents. IkFoot relies on it to choose
        // between a foot bone and the object's own position.
        isHumanoid = animatorEvents.Animator.avatar.isHuman;
    }


    private void IkFoot(EFoot foot, EType type)
    {
        if (checkForAnimatorWalkSpeed)
        {
            // A speed of 0.5 splits the gaits. At 0.3 walk events play and run events are dropped,
            // at 0.8 the reverse happens, and at exactly 0.5 both are dropped.
            var animatorWalkSpeed = animatorEvents.GetFloat(ref ZS_AnimationCharacterReceiver.animatorWalkSpeed);

            switch (type)
            {
                case EType.Walk:
                    if (animatorWalkSpeed >= 0.5f)
                        return;
                    break;
                case EType.Run:
                    if (animatorWalkSpeed <= 0.5f)
                        return;
                    break;
                default:
                    throw new System.ArgumentException();
            }
        }

        ZS_Vector3 footPosition;


        // Humanoid rigs use the actual foot bone. Other rigs fall back to this object's position
        // for both feet.
        if (isHumanoid)
        {
            switch (foot)
            {
                case EFoot.Left:
                    footPosition = (ZS_Vector3) animatorEvents.Animator.GetBoneTransform(HumanBodyBones.LeftFoot).position;
                    break;
                case EFoot.Right:
                    footPosition = (ZS_Vector3)animatorEvents.Animator.GetBoneTransform(HumanBodyBones.RightFoot).position;
                    break;
                default:
                    throw new System.ArgumentException();
            }
        }
        else
        {
            footPosition = (ZS_Vector3)transform.position;
        }

        
        // Only x and z are passed, so the surface is looked up on the ground plane whatever the
        // foot's height.
        var surfaceType = ZS_SurfaceTypeInformation.Instance.GetSurfaceType(footPosition.x, footPosition.z);

        if (surfaceType != ZS_HitReactionManager.ESurfaceType.Invalid)
        {
            PlayFootstep(foot, type, surfaceType);
        }
    }

    protected virtual void PlayFootstep(EFoot foot, EType type, ZS_HitReactionManager.ESurfaceType surfaceType)
    {
        if (startCameraShake != null)
        {
            startCameraShake.Engage();
        }
    }


    private void IKFootLeftWalk()
    {
        IkFoot(EFoot.Left, EType.Walk);
    }

    private void IKFootRightWalk()
    {
        IkFoot(EFoot.Right, EType.Walk);
    }

    private void IKFootLeftRun()
    {
        IkFoot(EFoot.Left, EType.Run);
    }

    private void IKFootRightRun()
    {
        IkFoot(EFoot.Right, EType.Run);
    }
}
