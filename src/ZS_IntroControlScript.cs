/*
 * Drives an intro Timeline through a PlayableDirector. Awake asks the callback system to spawn
 * players and then deactivates this object. Start clears and stops the director before assigning
 * the timeline asset and playing it.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using System.Collections.Generic;

public class ZS_IntroControlScript : ZS_MonoBehaviour
{
    [System.Serializable]
    struct AnimCurves
    {
        public AnimationCurveVector3 translation;
        public AnimationCurveVector3 rotation;
        public float endTime;
    }
    [SerializeField]
    PlayableDirector director;
    [SerializeField]
    TimelineAsset timelineAsset;
    List<ZS_PlayerControl> playersHidden = new List<ZS_PlayerControl> ();
    protected void Awake()
    {
        ShowAllPlayers ();
        EndOfIntro ();
    }
	protected void Start()
    {
        // Clearing the asset and stopping first means the later Play starts timelineAsset from the
        // beginning rather than resuming an earlier playable.
        director.playOnAwake = false;
        director.playableAsset = null;
        director.Stop ();
        PlayDirector ();
    }
    protected void LateUpdate()
    {
    }
    void PlayDirector()
    {
        director.playableAsset = timelineAsset;
        director.Play ();

    }
    public void ShowAllPlayers()
    {
        // The spawn helper is called only when the callback system reports that
        // ZS_ISpawnDeadPlayers should be called.
        if(GlobalCallbackSystem.CallbackSystemHelperBase<ZS_ISpawnDeadPlayers>.ShouldCall())
        {
            ZS_ISpawnDeadPlayersHelper.Call();
        }
    }
    public void EndOfIntro()
    {
        // Deactivating the object is the whole end-of-intro step here.
        gameObject.SetActive(false);
    }
}
