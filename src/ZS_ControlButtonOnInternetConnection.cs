/*
 * Enables or greys out a menu button as internet connectivity changes. While the component is
 * enabled it is registered for connection-change callbacks, and each callback sets the button's
 * colour, hover animation and click acceptance together.
 */
using PlatformIntegration_Internet;
using UnityEngine;

public class ZS_ControlButtonOnInternetConnection : ZS_MonoBehaviour, IPlatformIntegration_OnConnectionChange
{
    CachedComponent<MainMenuButton> button;
    public MainMenuButton Button { get { return button.GetComponent; } }

    [SerializeField]
    bool enableOnInternet = default;

    [SerializeField]
    Color enableColour = default;

    [SerializeField]
    Color disableColour = default;

    public ZS_ControlButtonOnInternetConnection()
    {
        button = new CachedComponent<MainMenuButton>(this, ESourceOfCachedComponent.ThisGameObject, true, true, false, false);
    }

    new protected void OnEnable()
    {
        GlobalCallbackSystem.CallbackSystemHelperBase<IPlatformIntegration_OnConnectionChange>.Register(this);
    }
    new protected void OnDisable()
    {
        GlobalCallbackSystem.CallbackSystemHelperBase<IPlatformIntegration_OnConnectionChange>.Unregister(this);
    }

    void IPlatformIntegration_OnConnectionChange.OnConnectionChange(bool isConnected)
    {
        // The button is active when the connection state matches enableOnInternet, so with
        // enableOnInternet false, being offline enables it.
        bool isEnabled = isConnected == enableOnInternet;

        Button.SetTargetColour(isEnabled ? enableColour : disableColour);
        Button.AnimatedOnHover = isEnabled;
        Button.ClicksAccepted = isEnabled;
    }
}
