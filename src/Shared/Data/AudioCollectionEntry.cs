using System;
using UnityEngine;

namespace Gameplay.Sound
{
    /// <summary>
    /// One clip of an AudioCollection and the volume it plays at.
    /// </summary>
    [Serializable]
    public struct AudioCollectionEntry
    {
        public AudioClip clip;

        [Range(0.0f, 1.0f)]
        public float volume;
    }
}
