/*
 * Card for another game. It grows toward highlightScale while the pointer is over it and shrinks
 * back to normalScale when the pointer leaves. Clicking it opens the package's page through the
 * DLC integration. The pointer callbacks wired in Awake only set targetScale. Update moves
 * currentScale toward it at a constant rate and writes it to targetTransform.
 */
using UnityEngine;
using UnityEngine.Events;


public class ZS_UpcomingGame : ZS_MonoBehaviour
{
    [SerializeField]
    private ZS_OnPointerEnter   onPointerEnter                      = null;

    [SerializeField]
    private ZS_OnPointerExit    onPointerExit                       = null;

    [SerializeField]
    private ZS_OnPointerClick   onPointerClick                      = null;

    [SerializeField]
    private RectTransform       targetTransform                     = null;

    [SerializeField]
    private float               normalScale                         = 1.0f;

    [SerializeField]
    private float               highlightScale                      = 2.0f;

    [SerializeField]
    private float               transitionSpeedIn                   = 1.0f;

    [SerializeField]
    private float               transitionSpeedOut                  = 1.0f;

    [SerializeField]
    private PlatformPackage     gameInfo                            = default;

    private float               currentScale                        = 0f;
    private float               targetScale                         = 0f;

    protected void              Awake()
    {
        onPointerEnter.Callback.AddListener(CBOnPointerEnter);
        onPointerExit.Callback.AddListener(CBOnPointerExit);
        onPointerClick.Callback.AddListener(CBOnPointerClick);

        // Both values start at 1 rather than normalScale, so no transition runs until the first
        // pointer event.
        currentScale = targetScale = 1.0f;
    }

    protected void              Update()
    {
        // Equality becomes exact once the snap below applies, so a settled card skips all work.
        if (currentScale == targetScale)
        {
            return;
        }

        float deltaScale = targetScale - currentScale;
        float absDelta = Maths.Abs(deltaScale);
        // Growing uses transitionSpeedIn and shrinking uses transitionSpeedOut, both in scale
        // units per second.
        float maxDelta = deltaScale > 0f ? transitionSpeedIn : transitionSpeedOut;
        maxDelta *= Time.deltaTime;

        // The value snaps to the target when the remaining gap is smaller than this frame's step,
        // which prevents overshoot. For example, at speed 1 and 60 fps the step is about 0.0167,
        // so going from 1 to 2 takes about one second.
        if (absDelta < maxDelta)
        {
            currentScale = targetScale;
        }
        else
        {
            currentScale += maxDelta * Maths.Sign(deltaScale);
        }

        targetTransform.transform.localScale            = new Vector3(currentScale, currentScale, currentScale);
    }

    private void                CBOnPointerEnter()
    {
        targetScale                                     = highlightScale;
    }

    private void                CBOnPointerExit()
    {
        targetScale                                     = normalScale;
    }

    private void                CBOnPointerClick()
    {
        PlatformIntegrationBase.DLC.OpenToPackagePage(gameInfo, false);
    }
}
