/*
 * Shows details of the building the player selects: name, optional status, health text and bar,
 * and preview image. It also passes the building to each child upgrade button. Building-selected
 * callbacks drive EnableUpgradeMenu, which fills or hides the panel and moves the health
 * subscription from the previous building to the new one before storing it. Health callbacks then
 * update the bar, or hide the panel when the selected building dies. OnEnable and OnDisable pair
 * the global registration with that health registration.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Provides UX for the upgrade menu, build menu adjustments
/// </summary>
public class ZS_UpgradeMenuUI : ZS_UIElementBase, ZS_IOnBuildingSelected, ZS_IOnChangeHealth
{
    [SerializeField]
    private ZS_TextObjectUI nameElement = default;
    [SerializeField]
    private ZS_TextObjectUI tierElement = default;
    [SerializeField]
    private ZS_TextObjectUI hpElement = default;
    [SerializeField]
    private ZS_TextObjectUI statusElement = default;
    [SerializeField]
    private Scrollbar healthBar = default;
    [SerializeField]
    private Image previewImage = default;

    [SerializeField]
    private GameObject childObject = default;

    private ZS_UpgradeMenuButton[] buttonList = null;

    private ZS_BuildingBase currentBuilding;

    protected void Awake()
    {
        nameElement.Start(this, 0);
        tierElement.Start(this, 0);
        hpElement.Start(this, 0);
        statusElement.Start(this, 0);

        // Buttons are collected once here, so only buttons present under this object at Awake
        // receive ActivateButton. Calling EnableUpgradeMenu with null starts the menu hidden.
        buttonList = GetComponentsInChildren<ZS_UpgradeMenuButton>();
        EnableUpgradeMenu(null);
    }

    protected void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback((ZS_IOnBuildingSelected)this);
        // Health changes are received through the selected building's health registration. The
        // building check in OnChangeHealth filters them down to the selected building.
        if (currentBuilding != null)
            currentBuilding.Health.OnHealthChanged.Register(this);

    }

    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback((ZS_IOnBuildingSelected)this);
        if (currentBuilding != null)
            currentBuilding.Health.OnHealthChanged.Unregister(this);
    }

    private void EnableUpgradeMenu(ZS_BuildingBase building)
    {
        if (building != null)
        {
            //Enable menu
            childObject.SetActive(true);

            //Activate buttons
            foreach (ZS_UpgradeMenuButton button in buttonList)
                button.ActivateButton(building);
            //Set names
            nameElement.UpdateText(building.BuildingName);

            // The status element is hidden for buildings that do not show status, and its text is
            // only updated when it is visible.
            bool shouldShowStatus = building.ShouldShowStatus;
            statusElement.Enable(shouldShowStatus);
            if (shouldShowStatus)
            {
                statusElement.UpdateText(building.GetBuildingStatus());
            }

            UpdateHealth(building.Health.Health, building.Health.MaxHealth);

            previewImage.sprite = building.GetPreviewSprite;
            tierElement.UpdateText("TODO - tiers");
        }
        else
        {
            childObject.SetActive(false);
        }

        // The old subscription is removed before the new one is added and before currentBuilding
        // is overwritten, so at most one building feeds health events. Selecting the same building
        // again simply unregisters and re-registers it.
        if (currentBuilding != null)
            currentBuilding.Health.OnHealthChanged.Unregister(this);
        if (building != null)
            building.Health.OnHealthChanged.Register(this);

        currentBuilding = building;
    }

    private void UpdateHealth(float health, float maxHealth)
    {
        hpElement.UpdateText(health);
        // The bar is anchored at 0 and its handle size is the health fraction. For example, 30 of
        // 120 health gives a size of 0.25.
        healthBar.value = 0f;
        healthBar.size = (health / maxHealth);
    }

    public void OnBuildingSelected(ZS_PlayerControl player, ZS_BuildingBase building)
    {
        EnableUpgradeMenu(building);
    }

    void ZS_IOnChangeHealth.OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead, ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
    {
        if (currentBuilding == null)
            return;
        if (targetHealth.gameObject == currentBuilding.gameObject)
        {
            // On death the menu is hidden through EnableUpgradeMenu(null), which also drops the
            // health subscription and clears currentBuilding.
            if (isDead)
                EnableUpgradeMenu(null);
            else
                UpdateHealth(healthTo, targetHealth.MaxHealth);
        }
    }
}
