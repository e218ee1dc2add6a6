using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One inventory slot icon that fades between focused and unfocused colours.
/// </summary>
public class ZS_InventoryElementUI : ZS_MonoBehaviour
{
	// Token: 0x06000232 RID: 562 RVA: 0x0000C170 File Offset: 0x0000A370
	protected void Awake()
	{
		// Starts a fade to the unfocused colour from whatever colour the image has in the scene.
		this.SetFocus(false);
	}

	// Token: 0x06000233 RID: 563 RVA: 0x0000C194 File Offset: 0x0000A394
	protected void LateUpdate()
	{
		if (this.lerping)
		{
			// Fraction of the 0.1 second fade; for example, 0.05 s after the start gives 0.5.
			float num = (Time.time - this.lerpStartTime) / lerpTime;
			num = Mathf.Clamp(num, 0f, 1f);
			this.iconImage.color = Color.Lerp(this.startingColour, this.targetColour, num);
			if (num >= 1f)
			{
				this.lerping = false;
			}
		}
	}

	// Token: 0x06000234 RID: 564 RVA: 0x0000C1FC File Offset: 0x0000A3FC
	public void AssignItem(ZS_Holdableitem item)
	{
		this.assignedItem = item;
		// A null item hides the icon, so an empty slot shows nothing.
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

	// Token: 0x06000235 RID: 565 RVA: 0x0000C250 File Offset: 0x0000A450
	public void SetFocus(bool setFocus)
	{
		// The fade starts from the current colour, so a focus change in mid-fade continues
		// smoothly.
		this.lerpStartTime = Time.time;
		this.startingColour = this.iconImage.color;
		this.targetColour = ((!setFocus) ? this.notFocusedColour : this.focusColour);
		this.lerping = true;
	}

	// Token: 0x06000236 RID: 566 RVA: 0x0000C298 File Offset: 0x0000A498
	public void SetIndex(int v)
	{
		if (this.indexElement != null)
		{
			// Shows the slot number with a leading dot; for example, 2 gives ".2".
			this.indexElement.text = string.Format(".{0}", v);
		}
	}

	// Token: 0x04000255 RID: 597
	[SerializeField]
	private Image iconImage;

	// Token: 0x04000256 RID: 598
	[SerializeField]
	private Text indexElement;

	// Token: 0x04000257 RID: 599
	[SerializeField]
	private Color focusColour = Color.white;

	// Token: 0x04000258 RID: 600
	[SerializeField]
	private Color notFocusedColour = Color.grey;

	// Token: 0x04000259 RID: 601
	private Color startingColour;

	// Token: 0x0400025A RID: 602
	private Color targetColour;

	// Token: 0x0400025B RID: 603
	private const float lerpTime = 0.1f;

	// Token: 0x0400025C RID: 604
	private float lerpStartTime;

	// Token: 0x0400025D RID: 605
	private bool lerping;

	// Token: 0x0400025E RID: 606
	private ZS_Holdableitem assignedItem;
}
