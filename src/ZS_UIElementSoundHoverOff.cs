/*
 * Plays the element's sound when the pointer leaves it.
 */
using UnityEngine.EventSystems;

public class ZS_UIElementSoundHoverOff : ZS_UIElementSoundBase, IPointerExitHandler
{
    public void OnPointerExit(PointerEventData eventData)
    {
        Play();
    }
}
