/*
 * Plays sounds when the animator fires a "PlayAudio" event with a string. Each configured entry
 * whose name equals that string plays one clip. The clip is chosen at random from the entry's
 * audio collection with that clip's volume, or otherwise from its plain clip list at full volume.
 */
using UnityEngine;

public class ZS_PlayOnAnimatorEvent : ZS_MonoBehaviour
{
    [System.Serializable]
    private struct AudioStruct
    {
        /// <summary>
        /// Compared exactly with the event's string argument.
        /// </summary>
        public string name;
        public AudioCollection audioCollection;
        public BundledObject_AudioClip[] audioClips;
    }

    [SerializeField] private AnimatorEvents animatorEvents;
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioStruct[] audioStructs;

    protected void Awake()
    {
        foreach ( AudioStruct audioStruct in audioStructs )
        {

        }
    }

    protected void Start()
    {
        // Subscribed in Start, so events fired before the first frame are not handled.
        animatorEvents.ListenForEvent<string>( "PlayAudio", PlayAudio );
    }

    protected override void OnBuildRestore()
    {
        base.OnBuildRestore();

        foreach ( AudioStruct audioStruct in audioStructs )
        {
            foreach ( BundledObject_AudioClip audioClip in audioStruct.audioClips )
            {

            }
        }
    }

    protected override void OnBuildSave()
    {
        base.OnBuildSave();

        foreach ( AudioStruct audioStruct in audioStructs )
        {
            foreach ( BundledObject_AudioClip audioClip in audioStruct.audioClips )
            {

            }
        }
    }

    private void PlayAudio( string audio )
    {
        // There is no break after a match, so every entry sharing the name plays its own clip.
        for ( int i=0; i < audioStructs.Length; ++i )
        {
            AudioStruct audioStruct = audioStructs[i];
            if ( audioStruct.name != audio )
                continue;

            AudioClip clip = null;
            float volume = 1f;

            // A non-empty collection takes priority over audioClips.
            if ( audioStruct.audioCollection != null && audioStruct.audioCollection.Length > 0 )
            {
                int randIndex = RandWrapper.RandomExclusive( 0, audioStruct.audioCollection.Length );

                clip = audioStruct.audioCollection[ randIndex ];
                volume = audioStruct.audioCollection.ClipVolume(randIndex);

                // A zero or negative volume is logged and replaced by full volume, so the clip is
                // still heard.
                if (volume <= 0f )
                {
                    DebugWrapper.LogException( "volume == 0 - " + audioStruct.audioCollection.GetFullName(), DebugWrapper.ErrorSeverity.HIGH );
                    volume = 1f;
                }
            }
            else
            {
                // Picks one entry of audioClips at random and plays its object at volume 1.
                clip = RandWrapper.Random( audioStruct.audioClips ).Object;
            }
            

            audioSource.PlayOneShot( clip, volume );
        }
    }
}
