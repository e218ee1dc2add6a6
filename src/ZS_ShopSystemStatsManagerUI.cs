/*
 * Builds one stat row per configured stat container by cloning a template row, then feeds every
 * row the weapon stats of shop items. The selected or hovered shop item goes to the right side of
 * each row and the equipped item to the left side, so each row compares the two. When a hover
 * ends, the remembered selected weapon is restored.
 */
using UnityEngine;

public class ZS_ShopSystemStatsManagerUI : ZS_UIElement
{
    [SerializeField]
    private ZS_StatsContainer[] newStatContainers;
    [SerializeField]
    private ZS_ShopSystemStatsUI prefabParent;

    private ZS_ShopSystemStatsUI[] statsElements;
    private ZS_WeaponBase selectedWeapon;

    protected override void OnInitialse()
    {
        base.OnInitialse();
        statsElements = new ZS_ShopSystemStatsUI[newStatContainers.Length];
        for (int i = 0; i < newStatContainers.Length; i++)
        {
            // Each clone is placed as a sibling of the template under the same parent and takes
            // the template's name, to which AssignStat then appends the stat key.
            ZS_ShopSystemStatsUI element = Instantiate(prefabParent, prefabParent.transform.parent);
            element.gameObject.name = prefabParent.gameObject.name;
            element.AssignStat(newStatContainers[i]);
            statsElements[i] = element;
        }

        UpdateChildElementList();
        // The template is hidden only after cloning, so the clones keep the active state they
        // copied from it.
        prefabParent.gameObject.SetActive(false);

        ListenForEvent<ZS_UIEvent_ShopItemSelected>(ProcessEventShopItemSelected);
        ListenForEvent<ZS_UIEvent_ShopItemHovered>(ProcessEventShopItemHovered);
        ListenForEvent<ZS_UIEvent_ShowEquippedItem>(ProcessEventInventoryItemSelected);
    }

    private void ProcessEventShopItemSelected(ZS_UIEvent_ShopItemSelected uiEvent)
    {
        UpdateStat(selectedWeapon = uiEvent.item as ZS_WeaponBase, true);
    }

    private void ProcessEventInventoryItemSelected(ZS_UIEvent_ShowEquippedItem uiEvent)
    {
        UpdateStat(uiEvent.item as ZS_WeaponBase, false);
    }

    private void ProcessEventShopItemHovered(ZS_UIEvent_ShopItemHovered uiEvent)
    {
        if (uiEvent.hovered)
        {
            UpdateStat(uiEvent.item as ZS_WeaponBase, true);

        }
        else
        {
            UpdateStat(selectedWeapon, true);
        }
    }

    /// <summary>
    /// Items that are not weapons arrive here as null and are passed with level 0; each row turns a
    /// null weapon into a stat value of 0.
    /// </summary>
    private void UpdateStat(ZS_WeaponBase weapon, bool selected)
    {
        foreach (ZS_ShopSystemStatsUI ui in statsElements)
        {
            ui.UpdateStat(weapon, selected ? ZS_ShopSystemStatsUI.EStatSide.Right : ZS_ShopSystemStatsUI.EStatSide.Left, weapon == null ? 0 : weapon.CurrentLevel);
        }
    }
}
