/*
 * Keeps a text element showing the local player's cash. It listens for cash changes only while
 * active and refreshes once on activation, because changes made while it was inactive were not
 * heard.
 */
using CountryConstants;
using UnityEngine;

public class ZS_ShopSystemShowCurrency : ZS_UIElement, ZS_IOnCashChanged
{
    [SerializeField]
    private ZS_TextObjectUI textElement;

    protected override void Awake()
    {
        base.Awake();
        textElement.Start(this);
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        GlobalCallbackSystem.RegisterCallback<ZS_IOnCashChanged>(this);
        UpdateValue();
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnCashChanged>(this);
    }

    /// <summary>
    /// The player argument is ignored: the text always reads the current player's cash, so a change
    /// for any player triggers a refresh.
    /// </summary>
    void ZS_IOnCashChanged.OnCashChanged(ZS_GameManagerClient.ConnectedPlayer player, ZS_ResourceCash from, ZS_ResourceCash to)
    {
        UpdateValue();
    }

    private void UpdateValue()
    {
        ZS_ResourceCash cash = SingletonBase<ZS_GameManagerClient>.Instance.CurrentPlayer.cash;

        textElement.UpdateText(cash.Value);
    }
}
