/*
 * Button for one support ability in the support menu. SetSupportAbility binds the ability and sets
 * the active and inactive preview images. Clicking asks the active player to activate it. While
 * active, quantity-change callbacks update the count label and whether the button can be pressed.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ZS_SupportMenuItemUI : ZS_UIElement, ZS_IOnSupportAbilityQuantityChanged
{
	public ZS_SupportAbility supportAbility { get; private set; }

	[SerializeField]
	private Image previewImageActive;
	[SerializeField]
	private Image previewImageInactive;

	[SerializeField]
	private Text numberDigits;

	private Button buttonElement;
	private ImageTransition imageTransition;

	protected override void OnInitialse()
	{
		base.OnInitialse();

		GetComponent(out buttonElement);
		buttonElement.onClick.AddListener(() =>
		{
			ButtonPressed();
		});

		GetComponent(out imageTransition);
	}

	protected override void OnActivate()
	{
		base.OnActivate();
		
		GlobalCallbackSystem.RegisterCallback<ZS_IOnSupportAbilityQuantityChanged>(this);
		
		// Refreshes the count only if the bound ability is among the active player's abilities.
		foreach(ZS_SupportAbility m_supportAbility in ActivePlayer.SupportAbilities)
		{
			if(supportAbility == m_supportAbility)
			{
				UpdateQuantity(supportAbility.Quantity);
				break;
			}
		}
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();

		GlobalCallbackSystem.UnregisterCallback<ZS_IOnSupportAbilityQuantityChanged>(this);
	}

	private void ButtonPressed()
	{
		ActivePlayer.ActivateSupportAbility(supportAbility);
	}

	public void SetSupportAbility(ZS_SupportAbility supportAbility)
	{
		Initialise();

		this.supportAbility = supportAbility;

		previewImageActive.sprite = this.supportAbility.ItemPreviewFull();
		previewImageInactive.sprite = this.supportAbility.ItemPreviewInactive();

		buttonElement.targetGraphic = previewImageActive;

		UpdateQuantity(this.supportAbility.Quantity);
	}

	public void OnSupportAbilityQuantityChanged(ZS_PlayerControl player, ZS_SupportAbility supportAbility, int oldValue, int newValue)
	{
		// Changes to other abilities are ignored; the player argument is not checked.
		if(this.supportAbility == supportAbility)
		{
			UpdateQuantity(newValue);
		}
	}

	private void UpdateQuantity(int value)
	{
		// Zero or less disables the button and fades its image to transparent.
		buttonElement.interactable = value > 0;
		imageTransition.SetTargetAlpha(buttonElement.interactable ? 1 : 0);
		// Counts above 9 show "9+", e.g. 12 shows 9+ and 7 shows 7.
		if(value > 9)
		{
			numberDigits.text = "9+";
		}
		else
		{
			numberDigits.text = value.ToString();
		}
	}
}
