/*
 * Plays footstep clips chosen by surface type and then by walk or run, from nested enum-indexed
 * arrays set in the inspector. For each step the base class reports, one clip is picked at random
 * from the matching list and played once on the audio source.
 */
using System;
using UnityEngine;

public class ZS_FootstepPlayer : ZS_FootstepPlayerBase
{
    [SerializeField]
    private ZS_IndexedEnumArray_SurfaceType audioClips = new ZS_IndexedEnumArray_SurfaceType();

    [Serializable]
    private class ZS_IndexedEnumArray_SurfaceType : ZS_IndexedEnumArray<ZS_HitReactionManager.ESurfaceType, ZS_IndexedEnumArrayElement_SurfaceType>
    {
    }
    
    [Serializable]
    private class ZS_IndexedEnumArray_Type : ZS_IndexedEnumArray<EType, ZS_IndexedEnumArrayElement_Type>
    {

    }

    [Serializable]
    private class ZS_IndexedEnumArrayElement_Type: ZS_IndexedEnumArrayElement<EType>
    {
        public AudioClip[] clips;
    }

    [Serializable]
    private class ZS_IndexedEnumArrayElement_SurfaceType : ZS_IndexedEnumArrayElement<ZS_HitReactionManager.ESurfaceType>
    {
        public ZS_IndexedEnumArray_Type other = new ZS_IndexedEnumArray_Type();

        internal override bool Validate()
        {
            // Because || short-circuits, the nested array is validated only when the element's own
            // check returns false.
            return base.Validate() || other.Validate();
        }

        public int Length
        {
            get { return other.Length; }
        }

        public ZS_IndexedEnumArrayElement_Type this[int key]
        {
            get { return other[key]; }
        }
    }


    protected override void Awake()
    {
        base.Awake();
        foreach (var surfaceType in audioClips)
        {
            if (surfaceType.enumVal != ZS_HitReactionManager.ESurfaceType.Invalid)
            {
                foreach (var type in surfaceType.other)
                {
                }
            }
        }

    }

    protected override void OnValidate()
    {
        base.OnValidate();

        audioClips.Validate();
    }



    protected override void PlayFootstep(EFoot foot, EType type, ZS_HitReactionManager.ESurfaceType surfaceType)
    {
        base.PlayFootstep(foot, type, surfaceType);

        // Surface type selects the outer element and walk or run selects the inner one. For
        // example, a run on a given surface draws from that surface's Run clips.
        var clip = RandWrapper.Random(audioClips[surfaceType].other[type].clips);

        audioSource.PlayOneShot(clip);
    }
}
