/*
 * Shows one inventory slot: an icon for the assigned item plus an optional number label, and fades
 * the icon's tint between a focused and an unfocused colour. SetFocus only records the start
 * colour, target colour and start time. LateUpdate then blends each frame until the fade
 * completes, so a focus change spans lerpTime seconds instead of snapping.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_InventoryElementUI : ZS_MonoBehaviour
{
	protected void Awake()
	{
		this.SetFocus(false);
	}

	protected void LateUpdate()
	{
		if (this.lerping)
		{
			// Fraction of the fade elapsed. For example, 0.05 s after SetFocus with lerpTime 0.1
			// this gives 0.5, a half-way blend; the clamp stops a long frame from overshooting.
			float num = (Time.time - this.lerpStartTime) / lerpTime;
			num = Mathf.Clamp(num, 0f, 1f);
			this.iconImage.color = Color.Lerp(this.startingColour, this.targetColour, num);
			if (num >= 1f)
			{
				this.lerping = false;
			}
		}
	}

	public void AssignItem(ZS_Holdableitem item)
	{
		this.assignedItem = item;
		if (item == null)
		{
			this.iconImage.sprite = null;
			this.iconImage.enabled = false;
		}
		else
		{
			this.iconImage.sprite = item.ItemPreviewSolid();
			this.iconImage.enabled = true;
		}
	}

	public void SetFocus(bool setFocus)
	{
		this.lerpStartTime = Time.time;
		// Starting from the current colour, not the old target, lets a focus change that arrives
		// mid-fade continue from wherever the tint is.
		this.startingColour = this.iconImage.color;
		this.targetColour = ((!setFocus) ? this.notFocusedColour : this.focusColour);
		this.lerping = true;
	}

	public void SetIndex(int v)
	{
		if (this.indexElement != null)
		{
			// For example, v = 2 shows ".2".
			this.indexElement.text = string.Format(".{0}", v);
		}
	}

	[SerializeField]
	private Image iconImage;

	[SerializeField]
	private Text indexElement;

	[SerializeField]
	private Color focusColour = Color.white;

	[SerializeField]
	private Color notFocusedColour = Color.grey;

	private Color startingColour;

	private Color targetColour;

	private const float lerpTime = 0.1f;

	private float lerpStartTime;

	private bool lerping;

	private ZS_Holdableitem assignedItem;
}
