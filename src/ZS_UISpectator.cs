/*
 * Shows a localised spectator label once a spectator switch is reported. It registers for that
 * callback only while enabled. The label is hidden again on every enable and disable.
 */
using UnityEngine;
using UnityEngine.UI;


public class ZS_UISpectator : ZS_MonoBehaviour, ZS_IOnSwitchSpectator
{
    [SerializeField]
    private LocalisedString     spectatorLocString          = default;

    [SerializeField]
    private Text                spectatorText               = null;


    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected void OnEnable()
    {
        // Hiding the label here means it appears only after a switch event received while this
        // component is enabled.
        spectatorText.gameObject.SetActive(false);

        GlobalCallbackSystem.RegisterCallback<ZS_IOnSwitchSpectator>(this);
    }

    protected void OnDisable()
    {
        spectatorText.gameObject.SetActive(false);

        GlobalCallbackSystem.UnregisterCallback<ZS_IOnSwitchSpectator>(this);
    }

    #region ZS_IOnSwitchSpectator

    void                        ZS_IOnSwitchSpectator.OnSwitchSpectator(ZS_PlayerControl nextPlayer)
    {
        // nextPlayer is not used, so every switch shows the same localised text.
        spectatorText.text = (string)spectatorLocString;
        spectatorText.gameObject.SetActive(true);
    }

    #endregion
}
