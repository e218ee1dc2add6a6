/*
 * Base for build-mode side buttons that show a tooltip on hover and fade their child images
 * between transparent and opaque. Awake collects the child ImageTransitions and adds pointer
 * enter, exit and click relays. Subclasses supply Cost and ButtonPressed, and call SetSelected to
 * keep the images lit after the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class ZS_BuildModeExtra : ZS_MonoBehaviour
{
	[SerializeField]
	private LocalisedString tooltip;

	private bool selected;

	private ZS_OnPointerEnter pointerEnter;
	private ZS_OnPointerExit pointerExit;
	private ZS_OnPointerClick pointerClick;

	private ImageTransition[] buttons;

	private const float kMinAlpha = 0f;
	private const float kMaxAlpha = 1f;

	protected void Awake()
	{
		// buttons is filled here and read by every SetTargetAlpha, including the one in OnEnable,
		// which Unity runs after Awake.
		GetComponentsInChildren(out buttons);

		pointerEnter = gameObject.AddComponent<ZS_OnPointerEnter>();
		pointerExit = gameObject.AddComponent<ZS_OnPointerExit>();
		pointerClick = gameObject.AddComponent<ZS_OnPointerClick>();

		pointerEnter.Callback.AddListener(OnPointerEnter);
		pointerExit.Callback.AddListener(OnPointerExit);
		pointerClick.Callback.AddListener(ButtonPressed);
	}

	protected virtual void OnEnable()
	{
		SetTargetAlpha(kMinAlpha);
	}

	/// <summary>
	/// A negative cost means nothing to show, and the tooltip is used unformatted.
	/// </summary>
	protected virtual int Cost()
	{
		return -1;
	}

	protected virtual void ButtonPressed()
	{

	}

	private void OnPointerEnter()
	{
		int cost = Cost();
		string tooltipMessage = tooltip;
		// With a cost of 25, a tooltip containing {0} shows 25 in that place.
		if(cost >= 0)
		{
			tooltipMessage = string.Format(tooltip, cost);
		}
		ZS_TooltipManager.ShowTooltip(this, true, tooltipMessage);
		ZS_TooltipManager.MoveTooltipScreen(this, ZS_Input.mousePosition.XY + new ZS_Vector2(0f, 15f));

		SetTargetAlpha(kMaxAlpha);
	}

	private void OnPointerExit()
	{
		ZS_TooltipManager.ShowTooltip(this, false, null);
		// On leaving, the images stay lit only while this button is selected.
		SetTargetAlpha(selected ? kMaxAlpha : kMinAlpha);
	}

	protected void SetSelected(bool selected)
	{
		this.selected = selected;
		SetTargetAlpha(selected ? kMaxAlpha : kMinAlpha);
	}

	private void SetTargetAlpha(float alpha)
	{
		foreach(ImageTransition image in buttons)
		{
			image.SetTargetAlpha(alpha);
		}
	}
}
