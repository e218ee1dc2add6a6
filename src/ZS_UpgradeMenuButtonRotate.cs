/*
 * A rotate button that starts non-interactable and only logs a message when clicked.
 */
using UnityEngine;

public class ZS_UpgradeMenuButtonRotate : ZS_UpgradeMenuButton
{
    protected override void Awake()
    {
        base.Awake();
        SetButtonInteractable(false);
    }


    protected override void OnButtonCalled()
    {
        base.OnButtonCalled();
        Debug.Log("Repair button rotate");
    }
}
