/*
 * One selectable row in the character-change list: it shows a character's preview, name and class,
 * and keeps the character index it was created with. Clicking a row that is not selected raises a
 * character-change request carrying that index. When a character-change event for the local player
 * arrives, the row marks itself selected if the index matches. The selected row's button is made
 * non-interactable, so it can't be picked again.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ZS_HostRoom_ChangeCharacterEntry : ZS_UIElement
{
    [SerializeField]
    private Button button;

    [SerializeField]
    private Text nameElement;

    [SerializeField]
    private Text classElement;

    [SerializeField]
    private Image classImageElement;

    private Image previewIamge;

    private int index;

    private bool active;

    #region Initalisation

    protected override void OnInitialse()
    {
        base.OnInitialse();
        previewIamge = button.GetComponent<Image>();

        button.onClick.AddListener(OnPointerClick);
        SetActive(false);

        ListenForEvent<ZS_HostRoomEvent_OnCharacterChange>(OnCharacterChange);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    public void Initialise(int index, Sprite preview, string name, int classID)
    {
        Initialise();

        this.index = index;
        previewIamge.sprite = preview;
        nameElement.text = name;

        ZS_SkillManager.SkillClass skillClass = ZS_SkillManager.GetClass(classID);

        // An unknown class ID hides both class widgets. A known one fills only the widgets that
        // are currently active, so a row whose class widgets are switched off stays that way.
        if (skillClass != null)
        {
            if (classElement.gameObject.activeSelf)
            {
                classElement.text = (string)skillClass.classLocalisedName;
            }

            if (classImageElement.gameObject.activeSelf)
            {
                classImageElement.sprite = skillClass.backgroundInfo.icon;
            }
        }
        else
        {
            classElement.gameObject.SetActive(false);
            classImageElement.gameObject.SetActive(false);
        }
    }
    #endregion

    #region (Un)Register Events
    private void OnCharacterChange(ZS_HostRoomEvent_OnCharacterChange bodyChange)
    {
        // Events with no player are applied as if they were for the local player; events for any
        // other player are ignored.
        if (bodyChange.player != null)
        {
            if (!bodyChange.player.PlayerIdentity.IsCurrent)
            {
                return;
            }
        }

        active = bodyChange.characterIndex == index;
        UpdateActiveState();
    }
    #endregion

    private void UpdateActiveState()
    {
        SetActive(active);
    }

    private void SetActive(bool isActive)
    {
        button.interactable = !isActive;
    }

    public void OnPointerClick()
    {
        if (!active)
        {
            var bodyChange = new ZS_HostRoomEvent_RequestCharacterChange(index);
            CallEvent(bodyChange);
        }
    }
}
