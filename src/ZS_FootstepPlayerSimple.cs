/*
 * Plays a random sound for each step from a separate collection per foot, ignoring surface type
 * and gait beyond the base class's filtering.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class ZS_FootstepPlayerSimple : ZS_FootstepPlayerBase
{
    [SerializeField]
    private AudioCollection leftFootSounds;

    [SerializeField]
    private AudioCollection rightFootSounds;

    protected override void OnValidate()
    {
        base.OnValidate();

        ObjectAssigned(leftFootSounds, "leftFootSounds");
        ObjectAssigned(rightFootSounds, "rightFootSounds");
    }

    protected override void PlayFootstep(EFoot foot, EType type, ZS_HitReactionManager.ESurfaceType surfaceType)
    {
        base.PlayFootstep(foot, type, surfaceType);

        switch (foot)
        {
            case EFoot.Left:
                Play(leftFootSounds);
                break;
            case EFoot.Right:
                Play(rightFootSounds);
                break;
            default:
                throw new Exception();
        }
    }

    private void Play(AudioCollection collection)
    {
        // An empty collection plays nothing. Otherwise a random index below Length is chosen, for
        // example 0, 1 or 2 for three clips, and played at that clip's own volume.
        if (collection.Length > 0)
        {
            var index = RandWrapper.RandomExclusive(0, collection.Length);

            audioSource.PlayOneShot(collection[index], collection.ClipVolume(index));
        }
    }
}
