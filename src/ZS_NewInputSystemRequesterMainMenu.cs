public class ZS_NewInputSystemRequesterMainMenu : ZS_NewInputSystemRequester {
    public override bool IsRequesterActive {
        get {
            // menu is always active but provides all control bits
            return true;
        }
    }

    public override long UpdateRequester(ZS_NewInputSystemContainer container) {
        base.UpdateRequester(container);

        // Always claims every control bit, whatever the base returned.
        return ControlsSettings.MaxControlBits();
    }
}
