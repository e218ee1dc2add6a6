/*
 * Active while its AlertManager shows an alert. While active it claims every control bit, which
 * blocks input to all lower-priority requesters that frame, and it cancels the top alert on
 * CancelUI.
 */
using UnityEngine;

public class ZS_NewInputSystemRequesterAlertManager : ZS_NewInputSystemRequester
{
    AlertManager AlertManager { get { return alertManager.GetComponent; } }
    [SerializeField]
    [HideInInspector]
    CachedComponent<AlertManager> alertManager;
    public override bool IsRequesterActive { get { return AlertManager.CurrentlyShown; } }
    public ZS_NewInputSystemRequesterAlertManager() {
        // The AlertManager is looked up on this object or a parent.
        alertManager = new CachedComponent<AlertManager> (this, ESourceOfCachedComponent.InThisGameObjectOrParent, false, false, false, false);
    }
    public override long UpdateRequester(ZS_NewInputSystemContainer container)
    {
        var input = base.UpdateRequester(container);
        if (IsRequesterActive){
            // Every bit is claimed even when CancelUI is not pressed.
            input |= ControlsSettings.MaxControlBits();
            // This read respects the mask, so CancelUI claimed by a higher requester never reaches
            // here.
            if(container.GetButtonDown(ControlsSettings.ControlType.CancelUI))
            {
                AlertManager.CancelAlertTop();
            }
        }
        return input;
    }
}
