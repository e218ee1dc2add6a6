/*
 * A sell button that shows how much the selected building would return and asks the building
 * manager to sell it for the current player when clicked. The value is refreshed on activation, on
 * any cash change and on health changes of that building. This button never changes whether it is
 * interactable.
 */
using System;
using UnityEngine;

public class ZS_UpgradeMenuButtonSell : ZS_UpgradeMenuButton, ZS_IOnCashChanged, ZS_IOnChangeHealth
{
    protected override void OnButtonCalled()
    {
        base.OnButtonCalled();

        SingletonBase<ZS_BuildingManager>.Instance.SellBuilding(SingletonBase<ZS_ServerManagment>.Instance.GetCurrentPlayer(false), currentBuilding);
    }

    protected override void OnActivatedButton()
    {
        base.OnActivatedButton();
        UpdatePrice();
    }

    private int CalculateCost()
    {
        float fullPrice = currentBuilding.CostToBuild;
        float percentage = currentBuilding.Health.HealthPerc;
        // The refund is half the build cost scaled by the remaining health, rounded up. With
        // CostToBuild 100 and HealthPerc 0.25: 100 × 0.25 × 0.5 = 12.5, which gives 13.
        return Mathf.CeilToInt(fullPrice * percentage * 0.5f);
    }

    private void UpdatePrice()
    {
        textObject.UpdateText(CalculateCost());
    }

    void ZS_IOnChangeHealth.OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead, ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
    {
        // Only health changes on the selected building refresh the shown refund.
        if (currentBuilding.gameObject == targetHealth.gameObject)
        {
            UpdatePrice();
        }
    }

    void ZS_IOnCashChanged.OnCashChanged(ZS_GameManagerClient.ConnectedPlayer player, ZS_ResourceCash from, ZS_ResourceCash to)
    {
        UpdatePrice();
    }
}
