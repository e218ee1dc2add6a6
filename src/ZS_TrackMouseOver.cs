/*
 * Records whether the pointer is over this UI object: true from the enter event until the exit
 * event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ZS_TrackMouseOver : ZS_MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	bool			mouseOver;

	public bool MouseOver { get { return mouseOver; } }

	// Methods
	public void OnPointerEnter(PointerEventData eventData)
	{
		mouseOver = true;
	}

	// Methods
	public void OnPointerExit(PointerEventData eventData)
	{
		mouseOver = false;
	}
}
