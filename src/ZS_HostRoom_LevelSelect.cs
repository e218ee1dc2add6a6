/*
 * Level dropdown built the same way as the difficulty one: a hidden template row is cloned once
 * per level from ZS_GlobalList, clicks on the control toggle the window, and a mouse release
 * outside the tracked collection closes it. Picking a row raises a level-change request unless
 * that level is already current. The header text follows only the confirmed level-changed event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ZS_HostRoom_LevelSelect : ZS_UIElement, UnityEngine.EventSystems.IPointerClickHandler
{
    private struct LevelEntry
    {
        public ZS_HostRoom_LevelSelectEntry entry;
        public ZS_LevelInformation levelInformation;
    }

    [SerializeField]
    private RectTransform dropdownWindow = null;

    [SerializeField]
    private ZS_HostRoom_LevelSelectEntry levelEntryPrefab = null;

    [SerializeField]
    private UnityEngine.UI.Text currentLevelName = null;

    [SerializeField]
    private ImageTransition buttons = null;

    [SerializeField]
    private ZS_TrackMouseOverCollection collection = null;

    public bool IsActive { get { return dropdownWindow.gameObject.activeSelf; } }

    protected void Update()
    {
        if (IsActive)
        {
            if (Input.GetKeyUp(KeyCode.Mouse0) ||
                Input.GetKeyUp(KeyCode.Mouse1))
            {
                if (!collection.MouseOver)
                {
                    HideMenu();
                }
            }
        }
    }

    /// <summary>
    /// Pairs each clone with its level, in the order GetAllLevels returned them.
    /// </summary>
    private List<LevelEntry> levelEntries = new List<LevelEntry>();
    protected override void OnInitialse()
    {
        base.OnInitialse();
        HideMenu();
        levelEntryPrefab.gameObject.SetActive(false);
        ZS_LevelInformation[] levels = ZS_GlobalList.GetAllLevels();
        foreach (ZS_LevelInformation level in levels)
        {
            
            // Clones share the template's parent so they join the same list. They start inactive
            // like the template, hence the SetActive(true).
            ZS_HostRoom_LevelSelectEntry entry = UnityEngine.GameObject.Instantiate(levelEntryPrefab, levelEntryPrefab.transform.parent);
            entry.AssignLevel(this, level);
            entry.gameObject.SetActive(true);
            levelEntries.Add(new LevelEntry { entry = entry, levelInformation = level } );
            
           
        }


        this.ListenForEvent<ZS_HostRoomEvent_OnLevelChanged>(OnEvent_LevelChanged);
    }

    private void OnEvent_LevelChanged(ZS_HostRoomEvent_OnLevelChanged levelChanged)
    {
        // Shows the display name of the confirmed level, not the one last requested.
        currentLevelName.text = levelChanged.level.levelDisplayName;
    }

    public void LevelSelected(ZS_LevelInformation levelInformation)
    {
        // Choosing the level the server already has returns early, so no request is raised and the
        // window stays open.
        if(SingletonBase<ZS_ServerManagment>.Instance.CurrentLevel == levelInformation)
        {
            return;
        }

        CallEvent(new ZS_HostRoomEvent_RequestLevelChanged(levelInformation));
        HideMenu();
    }

    private void ToggleMenu()
    {
        if(IsActive)
        {
            HideMenu();
        }
        else
        {
            ShowMenu();
        }
    }

    private void ShowMenu()
    {
        dropdownWindow.gameObject.SetActive(true);
        buttons.SetTargetAlpha(1.0f);
    }

    private void HideMenu()
    {
        dropdownWindow.gameObject.SetActive(false);
        buttons.SetTargetAlpha(0.0f);
    }

    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        ToggleMenu();
    }
}
