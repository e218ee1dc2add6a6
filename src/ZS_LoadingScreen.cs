/*
 * Shows a fading loading overlay with a screenshot preview, a random background pair and a
 * circular progress indicator, using one persistent instance that is created on first use. The
 * static entry points spawn the instance from a Resources prefab if needed, then forward to
 * private methods. Starting sets the state to fade in and ending sets it to fade out. A single
 * coroutine moves the canvas group alpha toward the target; when it stops, it hides the object
 * after a fade out and resets the state. CanEndLoadingScreen reports whether that coroutine is
 * idle, which lets a caller wait for the fade in to finish.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ZS_LoadingScreen : PersistentSingleton<ZS_LoadingScreen>
{
    /// <summary>
    /// Pairs a sharp background with its blurred version so that both layers show the same picture.
    /// </summary>
    [Serializable]
    private struct BackgroundSet
    {
        public Sprite normal;
        public Sprite blurry;
    }
    private enum ECurrentState
    {
        None,
        FadingIn,
        FadingOut
    }

    #region Serialised Variables

#pragma warning disable 649

    [SerializeField]
    private Image progressCircle;

    [SerializeField]
    private ZS_TextObjectUI progressTextElement;

    [SerializeField]
    private Material targetMaterialPrefab;

    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private BackgroundSet[] backgroundSets;

    [SerializeField]
    private Image normalBackground;

    [SerializeField]
    private Image blurryHorizontalBackground;

    [SerializeField]
    private Image blurryVerticalBackground;

#pragma warning restore 649
    #endregion

    #region Private Members

    private Material targetMaterial;

    /// <summary>
    /// Alpha change per second of delta time; at 2.5, a full fade from 0 to 1 takes about 0.4
    /// seconds.
    /// </summary>
    private float fadeSpeed = 2.5f;

    #endregion

    #region Public Methods
    public static void StartLoadingScreen(Texture2D texture)
    {
        InitialiseInternal();
        Instance.StartLoadingScreenInternal(texture);
    }

    public static void EndLoadingScreen()
    {
        InitialiseInternal();
        Instance.EndLoadingScreenInternal();
    }

    public static bool CanEndLoadingScreen()
    {
        InitialiseInternal();
        return Instance.CanEndLoadingScreenInternal();
    }

    public static void UpdateLoadingProgress(float progress)
    {
        InitialiseInternal();
        Instance.UpdateLoadingProgressInternal(progress);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Spawns the manager from the LoadingScreenManager prefab in Resources when none exists, so
    /// every public entry point works without one in the scene.
    /// </summary>
    private static void InitialiseInternal()
    {
        //If we already have a loading screen, don't bother
        if (Instance != null)
        {
            return;
        }

        Instantiate<ZS_LoadingScreen>(Resources.Load<ZS_LoadingScreen>("Helpers/LoadingScreenManager"));
    }

    protected override void OnAwake()
    {
        base.OnAwake();

        progressTextElement.Start(this);
        // Each instance works on its own copy of the material, so setting the progress shader
        // floats does not modify the shared prefab asset.
        targetMaterial = Instantiate(targetMaterialPrefab);
        progressCircle.material = targetMaterial;
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected void OnEnable()
    {
        // A new background pair is picked through RandWrapper each time the object goes from
        // inactive to active, and both blurry images share the same sprite.
        BackgroundSet set = RandWrapper.Random(backgroundSets);

        normalBackground.sprite = set.normal;
        blurryHorizontalBackground.sprite = set.blurry;
        blurryVerticalBackground.sprite = set.blurry;
    }

    #endregion

    #region Fading Logic
    /// <summary>
    /// Direction for the fade coroutine; it is read on every frame, not only at the start, so
    /// changing it mid-fade redirects the running fade.
    /// </summary>
    private ECurrentState currentState = ECurrentState.None;

    /// <summary>
    /// True while an UpdateFade coroutine is running; this keeps a second one from being started.
    /// </summary>
    private bool fading;

    private IEnumerator UpdateFade()
    {
        fading = true;
        gameObject.SetActive(true);

        //Initial Setup
        switch (currentState)
        {
            case ECurrentState.FadingIn:
                canvasGroup.alpha = 0.0f;
                break;

            case ECurrentState.FadingOut:
                canvasGroup.alpha = 1.0f;
                break;

            case ECurrentState.None:
                // Reaching the coroutine with no direction is treated as an error; both callers
                // set currentState before starting it.
                throw new Exception("Unknown starting state");
        }

        bool continueLoop = true;
        while (continueLoop)
        {
            // Yields before each step, so the alpha is reset on the first frame and only starts
            // changing from the next one.
            yield return null;

            // If End is called during a fade in, the next pass reads FadingOut and reverses from
            // the current alpha rather than from 1.
            switch (currentState)
            {
                case ECurrentState.FadingIn:
                    canvasGroup.alpha += TimeWrapper.DeltaTime() * fadeSpeed;

                    if (canvasGroup.alpha >= 1.0f)
                    {
                        continueLoop = false;
                    }
                    break;

                case ECurrentState.FadingOut:
                    canvasGroup.alpha -= TimeWrapper.DeltaTime() * fadeSpeed;

                    if (canvasGroup.alpha <= 0.0f)
                    {
                        continueLoop = false;
                    }
                    break;

                case ECurrentState.None:
                    continueLoop = false;
                    break;
            }
        }

        fading = false;

        // Only a fade out hides the overlay; after a fade in, it stays visible until the loading
        // screen is ended.
        if (currentState == ECurrentState.FadingOut)
        {
            gameObject.SetActive(false);
        }

        currentState = ECurrentState.None;
    }
    #endregion

    #region Menu Methods

    [SerializeField]
    private Image screenshotPreview;

    private void StartLoadingScreenInternal(Texture2D texture)
    {
        screenshotPreview.gameObject.SetActive(true);

        //Convert the texture into a sprite
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        // The sprite covers the whole texture with a centred pivot, and a new one is built on each
        // start.
        screenshotPreview.sprite = sprite;

        //First setup, as we require dimensions
        currentState = ECurrentState.FadingIn;
        gameObject.SetActive(true);

        //Start the fading animation
        if (fading == false)
        {
            // If a fade out is still running, no new coroutine starts; the running one picks up
            // FadingIn on its next frame and reverses.
            StartCoroutine(UpdateFade());
        }

        //Set the starting values
        UpdateLoadingProgressInternal(0.0f);
    }

    private void EndLoadingScreenInternal()
    {
        // While a fade runs, setting the state is enough, because the coroutine reads it on its
        // next frame.
        currentState = ECurrentState.FadingOut;

        if (fading == false)
        {
            // The object is activated before the coroutine starts, because Unity cannot start a
            // coroutine on an inactive GameObject.
            gameObject.SetActive(true);
            StartCoroutine(UpdateFade());
        }
    }

    private bool CanEndLoadingScreenInternal()
    {
        // True whenever no fade is running in either direction, including before any fade has ever
        // started.
        return fading == false;
    }

    private void UpdateLoadingProgressInternal(float progress)
    {
        // Progress is expected in the range 0 to 1, so the text receives it as a percentage; for
        // example, 0.42 becomes 42.
        progressTextElement.UpdateText(progress * 100.0f);
        targetMaterial.SetFloat("_Fillpercentage", progress);
        // The arc grows to its full 360 degrees by progress 0.1; for example, 0.05 gives 0.5 × 360
        // = 180, and from 0.1 upward it stays at 360.
        targetMaterial.SetFloat("_Arcrange", Mathf.Min(1.0f, progress * 10.0f) * 360.0f);
    }

    #endregion
}
