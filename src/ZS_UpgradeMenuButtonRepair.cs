/*
 * A repair button that shows the repair cost of the selected building and is interactable only
 * when the current player's cash covers that cost. The cost is recomputed on activation, on any
 * cash change and on health changes of the selected building. A click asks the building manager to
 * repair that building for the current player.
 */
using System;
using UnityEngine;

public class ZS_UpgradeMenuButtonRepair : ZS_UpgradeMenuButton, ZS_IOnCashChanged, ZS_IOnChangeHealth
{
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnButtonCalled()
    {
        base.OnButtonCalled();

        SingletonBase<ZS_BuildingManager>.Instance.RepairBuilding(SingletonBase<ZS_ServerManagment>.Instance.GetCurrentPlayer(false), currentBuilding, 1f);
    }

    protected override void OnActivatedButton()
    {
        base.OnActivatedButton();
        UpdatePrice();
    }

    private void UpdatePrice()
    {
        int cost = CalculateCost();

        textObject.UpdateText(cost);

        ZS_ResourceCash cash = ZS_GameManagerClient.Instance.CurrentPlayer.cash;
        // Cash is compared against the cost as a float, so a cost exactly equal to the player's
        // cash still enables the button.
        SetButtonInteractable(cash >= (float)cost);
    }

    private int CalculateCost()
    {
        float fullPrice = currentBuilding.CostToBuild;
        float percentage = currentBuilding.Health.HealthPerc;
        float removeCustomRepair = 0.5f;
        // Cost is half the build cost scaled by the missing health, rounded up. With CostToBuild
        // 100 and HealthPerc 0.25: 100 × 0.75 × 0.5 = 37.5, which gives 38. With HealthPerc 1 the
        // cost is 0.
        return Mathf.CeilToInt(fullPrice * (1f - percentage) * removeCustomRepair);
    }

    void ZS_IOnChangeHealth.OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead, ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
    {
        // Health events for other objects are ignored, so only the selected building changes the
        // price.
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
