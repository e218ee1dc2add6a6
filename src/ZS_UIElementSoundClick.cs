/*
 * Plays the element's sound when the pointer clicks on it.
 */
using UnityEngine.EventSystems;

public class ZS_UIElementSoundClick : ZS_UIElementSoundBase, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        Play();
    }
}
