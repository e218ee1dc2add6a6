/*
 * A move button that starts non-interactable and only logs a message when clicked.
 */
using UnityEngine;

public class ZS_UpgradeMenuButtonMove : ZS_UpgradeMenuButton
{
    protected override void Awake()
    {
        base.Awake();
        SetButtonInteractable(false);
    }


    protected override void OnButtonCalled()
    {
        base.OnButtonCalled();
        Debug.Log("Repair button move");
    }
}
