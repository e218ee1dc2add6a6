/*
 * Option row with two hover areas, a top image and a bottom image. During OnInitialse it adds
 * pointer enter and exit components to both images and routes them to handlers. Entering either
 * area fades that image to full alpha and shows the entry's tooltip; leaving fades it out.
 */
using UnityEngine;

public class ZS_OptionsEntryMulti : ZS_OptionsEntry
{
    [SerializeField] private ImageTransition imageTransitionTop;
    [SerializeField] private ImageTransition imageTransitionBottom;

    private ZS_OnPointerEnter topPointerEnter;
    private ZS_OnPointerEnter bottomPointerEnter;
    private ZS_OnPointerExit topPointerExit;
    private ZS_OnPointerExit bottomPointerExit;

    protected override void OnInitialse()
    {
        base.OnInitialse();

        // The pointer components are added at runtime, so the prefab needs only the two
        // ImageTransition references.
        topPointerEnter = imageTransitionTop.gameObject.AddComponent<ZS_OnPointerEnter>();
        bottomPointerEnter = imageTransitionBottom.gameObject.AddComponent<ZS_OnPointerEnter>();
        topPointerExit = imageTransitionTop.gameObject.AddComponent<ZS_OnPointerExit>();
        bottomPointerExit = imageTransitionBottom.gameObject.AddComponent<ZS_OnPointerExit>();

        topPointerEnter.Callback.AddListener(() => { OnPointerEnter_Top(); });
        topPointerExit.Callback.AddListener(() => { OnPointerExit_Top(); });
        bottomPointerEnter.Callback.AddListener(() => { OnPointerEnter_Bottom(); });
        bottomPointerExit.Callback.AddListener(() => { OnPointerExit_Bottom(); });
    }

    private void OnPointerEnter_Top()
    {
        imageTransitionTop.SetTargetAlpha(1);
        // Both areas raise the same tooltip, since OnSelected uses the entry's single Id and
        // tooltip.
        OnSelected(true);
    }

    private void OnPointerExit_Top()
    {
        imageTransitionTop.SetTargetAlpha(0);
        // OnSelected(false) raises nothing in the base class, so only the highlight fades on exit.
        OnSelected(false);
    }

    private void OnPointerEnter_Bottom()
    {
        imageTransitionBottom.SetTargetAlpha(1);
        OnSelected(true);
    }

    private void OnPointerExit_Bottom()
    {
        imageTransitionBottom.SetTargetAlpha(0);
        OnSelected(false);
    }
}
