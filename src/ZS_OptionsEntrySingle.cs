/*
 * Options row base that reacts to the pointer itself. Entering fades in an optional
 * ImageTransition on the same GameObject and reports OnSelected(true); leaving fades it out and
 * reports false.
 */
using UnityEngine.EventSystems;

public class ZS_OptionsEntrySingle : ZS_OptionsEntry, IPointerEnterHandler, IPointerExitHandler
{
    private ImageTransition imageTransition;

    protected override void OnInitialse()
    {
        base.OnInitialse();

        // The ImageTransition may be absent, so both handlers check it for null.
        GetComponent(out imageTransition);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (imageTransition != null)
            imageTransition.SetTargetAlpha(1);

        OnSelected(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (imageTransition != null)
        imageTransition.SetTargetAlpha(0);

        OnSelected(false);

    }
}
