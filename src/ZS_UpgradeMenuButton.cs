/*
 * Base for the upgrade menu's buttons. Awake links the Button's click to the virtual
 * OnButtonCalled and starts textObject. ActivateButton stores the selected building and then calls
 * the virtual OnActivatedButton, which subclasses override to refresh their price or state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_UpgradeMenuButton : ZS_UIElementBase
{
    private Button button;

    protected ZS_TextObjectUI textObject;
    protected ZS_BuildingBase currentBuilding;

    protected virtual void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(OnClicked);
        Text text = GetComponentInChildren<Text>();
        // If a child Text exists, its authored text becomes the format used by later UpdateText
        // calls. Otherwise the text object is started against this component instead.
        if (text != null)
        {
            textObject.format = text.text;
            textObject.Start(gameObject, text);
        }
        else
            textObject.Start(this, 0);

    }

    private void OnClicked()
    {
        OnButtonCalled();
    }

    public void ActivateButton(ZS_BuildingBase building)
    {
        currentBuilding = building;
        OnActivatedButton();
    }

    protected void SetButtonInteractable(bool interactable)
    {
        button.interactable = interactable;

    }

    protected virtual void OnButtonCalled()
    {

    }

    protected virtual void OnActivatedButton()
    {

    }
}
