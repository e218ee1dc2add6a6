/*
 * An upgrade button that starts non-interactable, logs when clicked, and shows the fixed value 200
 * whenever a building is activated.
 */
using UnityEngine;

public class ZS_UpgradeMenuButtonUpgrade : ZS_UpgradeMenuButton
{
    protected override void Awake()
    {
        base.Awake();
        SetButtonInteractable(false);
    }


    protected override void OnButtonCalled()
    {
        base.OnButtonCalled();
        Debug.Log("Repair button upgrade");
    }

    protected override void OnActivatedButton()
    {
        base.OnActivatedButton();
        textObject.UpdateText(200);
    }
}
