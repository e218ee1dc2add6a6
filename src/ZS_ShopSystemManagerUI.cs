/*
 * Root shop element that publishes itself as the static sInstance while active. It plays the
 * purchase sound on every ItemBought event. It tracks whether the upgrade menu is open from the
 * UpgradeWeapon and ShopUpgradeClose events. Close notifies ZS_IOnShowShop listeners with false
 * for the active player. CloseUpgradeMenu raises the close event instead of clearing the flag
 * directly.
 */
using UnityEngine;

public class ZS_ShopSystemManagerUI : ZS_UIElement
{
    public static ZS_ShopSystemManagerUI sInstance;

    [SerializeField]
    private ZS_UIElementSoundBase purchaseAudio;

    private bool isUpgradeMenuOpen;

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected override void OnInitialse()
    {
        base.OnInitialse();
        ListenForEvent<ZS_UIEvent_ItemBought>(ProcessEvent_ItemBought);
        ListenForEvent<ZS_UIEvent_ShopUpgradeClose>(ProcessEvent);
        ListenForEvent<ZS_UIEvent_UpgradeWeapon>(ProcessEvent);
    }

    private void ProcessEvent(ZS_UIEvent_UpgradeWeapon a)
    {
        isUpgradeMenuOpen = true;
    }

    private void ProcessEvent(ZS_UIEvent_ShopUpgradeClose a)
    {
        isUpgradeMenuOpen = false;
    }

    private void ProcessEvent_ItemBought(ZS_UIEvent_ItemBought uiEvent)
    {
        purchaseAudio.Play();
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        sInstance = this;
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        // The slot is cleared only if it still points here, so deactivating one element does not
        // wipe another that activated after it.
        if (sInstance == this)
        {
            sInstance = null;
        }
        isUpgradeMenuOpen = false;
    }

    public void Close()
    {
        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnShowShop>.ShouldCall())
        {
            ZS_IOnShowShopHelper.Call(ActivePlayer, false);
        }
    }

    public bool IsUpgradeOpen()
    {
        return isUpgradeMenuOpen;
    }

    public void CloseUpgradeMenu()
    {
        CallEvent(new ZS_UIEvent_ShopUpgradeClose());
    }
}
