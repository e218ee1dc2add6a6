/*
 * Plays the element's sound when the pointer enters it.
 */
using UnityEngine.EventSystems;

public class ZS_UIElementSoundHoverOn : ZS_UIElementSoundBase, IPointerEnterHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        Play();
    }
}
