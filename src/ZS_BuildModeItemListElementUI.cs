/*
 * One entry in the build-mode item list: it shows a placeable's preview, and its button is not
 * interactable when the local player can't afford it or the placement is at its limit. Hover state
 * and affordability feed one Animator "Active" flag. Hovering fills the shared tooltip and turns
 * on the late-update callback so the tooltip follows the mouse; leaving clears both. Clicking
 * raises the building-icon-pressed callback with the assigned placement.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ZS_BuildModeItemListElementUI : ZS_UIElementBase, IPointerEnterHandler, IPointerExitHandler, IOnExternalLateUpdate
{
	[SerializeField, ReadOnly]
	private CachedComponent<ExternalLateUpdate> externalLateUpdate;
	private ExternalLateUpdate ExternalLateUpdate { get { return externalLateUpdate; } }

	[SerializeField]
	private Image previewImage;
	[SerializeField]
	private Button button;
	[SerializeField]
	private ZS_BuildModeItemTooltip buildingTips;

	private Animator animator;

	private const float alphaWhenSelected = 1f;
	private const float alphaWhenNotSelected = 0.5f;

	private ZS_Placement prefabPlacement;
	private bool canAfford;
	private bool isActive;

	public ZS_BuildModeItemListElementUI()
	{
		// Looks in children for the ExternalLateUpdate component.
		externalLateUpdate = new CachedComponent<ExternalLateUpdate>(this, checkForComponentInChildren: true, cacheChildObjects: true);
	}

	protected void Awake()
	{
		animator = GetComponent<Animator>();

		button.onClick.AddListener(OnPointerClick);

		// Starts inactive, and canAfford defaults to false, so "Active" begins off.
		SetEnabled(false);
	}

	protected override void OnValidate()
	{
		base.OnValidate();
	}

	protected void OnEnable()
	{
		UpdateInteractivity();

		// Cursor following stays off until the pointer enters.
		ExternalLateUpdate.SetCallback(this, false);
	}

	void IOnExternalLateUpdate.OnExternalLateUpdate()
	{
		buildingTips.UpdatePosition(ZS_Input.mousePosition.XY);
	}

	public void AssignPlaceable(ZS_Placement placement)
	{
		prefabPlacement = placement;
		previewImage.sprite = prefabPlacement.GetPreviewSprite;

		SetEnabled(false);
		UpdateInteractivity();
	}

	private void SetEnabled(bool setEnabled)
	{
		isActive = setEnabled;
		// Lit only when hovered and affordable, so an unaffordable entry stays dark under the
		// pointer.
		animator.SetBool("Active", setEnabled && canAfford);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		SetEnabled(true);

		buildingTips.UpdateInformation(prefabPlacement);

		ExternalLateUpdate.SetCallback(this, true);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		SetEnabled(false);

		buildingTips.UpdateInformation(null);

		ExternalLateUpdate.SetCallback(this, false);
	}

	public void OnPointerClick()
	{
		if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuildingIconPressed>.ShouldCall())
		{
			ZS_IOnBuildingIconPressedHelper.Call(prefabPlacement);
		}
	}

	public void UpdateInteractivity()
	{
		// A null placement counts as affordable. Otherwise cash must reach the minimum build cost
		// and the placement must not be limited; e.g. 90 cash against a cost of 100 disables the
		// button.
		canAfford = prefabPlacement == null || (
			SingletonBase<ZS_GameManagerClient>.Instance.CurrentPlayer.cash >= prefabPlacement.CostToBuildMinimum(PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity) && 
			SingletonBase<ZS_BuildingManager>.Instance.IsPlacementLimited(prefabPlacement) == false);
		button.interactable = canAfford;

		// Reapplies the hover state so the animator picks up the new canAfford.
		SetEnabled(isActive);
	}
}
