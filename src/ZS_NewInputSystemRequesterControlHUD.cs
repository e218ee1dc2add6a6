/// <summary>
/// Keeps a static HUD-visibility flag and shares it with ZS_IOnEnableHUD listeners through the
/// callback system rather than through an input key. OnEnable resets the flag to true, registers
/// InitialState as the initial-state provider, and broadcasts the flag at once when ShouldCall
/// allows; OnDisable removes that provider.
/// </summary>
public class ZS_NewInputSystemRequesterControlHUD : ZS_NewInputSystemRequester {
    // wir verwalten die HUD sichtbarkeit auch mit einem event statt mit einem eingabe zeichen
    public static bool sIsHUDEnabled = true;

	protected override void OnEnable()
    {   
        base.OnEnable();

        // Every enable resets visibility to true, whatever an earlier session left in the static
        // field.
        sIsHUDEnabled = true;
        GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnEnableHUD>.AddInitialState(new CallbackSystem<ZS_IOnEnableHUD>.InitialCallback(InitialState));

        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnEnableHUD>.ShouldCall()) {
            ZS_IOnEnableHUDHelper.Call(sIsHUDEnabled);
        }
    }

    protected override void OnDisable() {
        base.OnDisable();

        GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnEnableHUD>.RemoveInitialState(new CallbackSystem<ZS_IOnEnableHUD>.InitialCallback(InitialState));
    }

    /// <summary>
    /// Hands the current static flag to one listener; this is the delegate given to AddInitialState
    /// and RemoveInitialState.
    /// </summary>
    void InitialState(ZS_IOnEnableHUD callback) {
        callback.OnEnableHUD(sIsHUDEnabled);
    }

    public override long UpdateRequester(ZS_NewInputSystemContainer container)
	{
		return base.UpdateRequester(container);
    }
}
