/*
 * Queues a scene change and plays it behind an image that fades in and out, living on across scene
 * loads. LoadBackgroundLevel records the requested level name and the time of the request. The
 * coroutine started in OnAwake checks every frame; once half a second has passed, or the request
 * asked to go now, it marks loading as pending, fades the image in, loads the scene, and fades the
 * image out. It then clears pending only if no newer request arrived. Pending changes are
 * broadcast through the pending-change helper, and while enabled this object registers a handler
 * that gives each callback the current pending value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ZS_CCTVPending : PersistentSingleton<ZS_CCTVPending> {

    public bool IsPending {
        get {
            return this.pending;
        }
    }

    [SerializeField]
    private CanvasGroupTransition image = default;
    [SerializeField]
    private Camera uiCamera = default;
    [SerializeField]
    private bool initialState = true;

    private string nextLevel = "";
    private float nextLevelSetAt = 0;
    /// <summary>
    /// Starts true, so IsPending stays true until the first requested load finishes with nothing
    /// else queued.
    /// </summary>
    private bool pending = true;
    private bool transitionNow;

    protected override void OnAwake () {
        base.OnAwake ();

        image.EnableInstantly (this.initialState);

        StartCoroutine (this.TransitionLogic ());
    }
    protected override void OnValidate () {
        base.OnValidate ();
    }
    protected void OnEnable () {
        ZS_IOnLevelLoadingPendingChangeHelper.AddInitialState (OnLevelLoadingPendingChange);
    }
    protected void OnDisable () {
        ZS_IOnLevelLoadingPendingChangeHelper.RemoveInitialState (OnLevelLoadingPendingChange);
    }
    private void OnLevelLoadingPendingChange (ZS_IOnLevelLoadingPendingChange callback) {
        callback.OnLevelLoadingPendingChange (this.IsPending);
    }

    private IEnumerator TransitionLogic () {
        while (true) {
            if (this.nextLevel != null && this.nextLevel != "") {
                // The delay counts from the latest request. A request at Time.time 10.0 starts at
                // 10.5 or later, and each new request resets nextLevelSetAt, which pushes the
                // start back again.
                if (this.nextLevelSetAt + 0.5f <= Time.time || transitionNow) {
                    this.UpdatePendingStatus (true);

                    this.Enable (true);
                    // Loading waits until the image is fully opaque, so the scene swap happens
                    // behind it.
                    while (!this.IsEnabled (true)) {
                        yield return null;
                    }

                    var loading = this.nextLevel;
                    yield return ZS_SceneManager.LoadGameSceneCoroutine (loading);

                    // If a new level was requested meanwhile, it is kept and loads on a later
                    // pass; so is this level, requested again once loaded and started.
                    if (this.nextLevel == loading) {
                        this.nextLevel = null;
                    }

                    this.Enable (false);
                    while (!this.IsEnabled (false)) {
                        yield return null;
                    }

                    // When another level is already queued, pending stays true, so listeners see
                    // no false value between back-to-back loads.
                    if (string.IsNullOrEmpty (this.nextLevel)) {
                        this.UpdatePendingStatus (false);
                    }
                }
            }
            yield return null;
        }
    }
    private void UpdatePendingStatus (bool isPending) {
        this.pending = isPending;
        if (ZS_IOnLevelLoadingPendingChangeHelper.ShouldCall ()) {
            ZS_IOnLevelLoadingPendingChangeHelper.Call (this.IsPending);
        }
    }
    private void Enable (bool enable) {
        image.Enable (enable);
    }
    private bool IsEnabled (bool isEnabled) {
        // Uses an exact comparison, so the wait loops above finish only when Alpha lands exactly
        // on 1 or 0.
        return image.Alpha == (isEnabled ? 1 : 0);
    }
    public void LoadBackgroundLevel (string level, bool now, bool force) {
        var scene = ZS_SceneManager.ActiveGameScene ();
        // Returns early only when the requested scene is already the loaded active scene and is
        // also the queued name. Passing force ignores this check.
        if (scene.IsValid () && scene.isLoaded && scene.name == level && this.nextLevel == level && !force) {
            return;
        }
        this.transitionNow = now;
        this.nextLevel = level;
        // Recording the time restarts the half-second wait in TransitionLogic.
        this.nextLevelSetAt = Time.time;
    }
    public void LoadBackgroundLevel (int index, bool now, bool force) {
        ZS_LevelInformation[] allLevels = ZS_GlobalList.GetAllLevels ();
        // Keeps the index in range. With 5 levels, -3 becomes 0 and 99 becomes 4.
        index = Mathf.Clamp (index, 0, allLevels.Length - 1);
        ZS_LevelInformation levelInfo = allLevels[index];
        this.LoadBackgroundLevel (levelInfo.name, now, force);
    }
}
