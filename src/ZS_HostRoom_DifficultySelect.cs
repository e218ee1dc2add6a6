/*
 * Drives a difficulty dropdown: at initialisation it clones a hidden template row once per enum
 * value, clicks on the control toggle the window, and a mouse release outside the tracked
 * collection closes it. A chosen row calls LevelSelected, which raises a change request and closes
 * the window. The header icon and name change only when a confirmed difficulty-changed event comes
 * back. Whether the dropdown is open is read straight from the window's active flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_HostRoom_DifficultySelect : ZS_UIElement, UnityEngine.EventSystems.IPointerClickHandler
{
    [SerializeField]
    private Sprite[] difficultyIcons = new Sprite[4];

    [SerializeField]
    private RectTransform dropdownWindow = null;

    [SerializeField]
    private ZS_HostRoom_DifficultySelectEntry difficultyEntryPrefab = null;

    [SerializeField]
    private UnityEngine.UI.Image currentDifficultyIcon = null;

    [SerializeField]
    private UnityEngine.UI.Text currentDifficultyName = null;

    [SerializeField]
    private ImageTransition buttons = null;

    [SerializeField]
    private ZS_TrackMouseOverCollection collection = null;

    private ZS_HostRoom_DifficultySelectEntry[] difficultyEntries = null;

    public bool IsActive { get { return dropdownWindow.gameObject.activeSelf; } }

    protected override void OnInitialse()
    {
        base.OnInitialse();
        // Closing also sets the button fade target to zero, so the control starts fully closed.
        HideMenu();
        // The prefab serves only as a template inside the list; clones copy its inactive state,
        // hence the SetActive(true) below.
        difficultyEntryPrefab.gameObject.SetActive(false);
        difficultyEntries = new ZS_HostRoom_DifficultySelectEntry[5];
        foreach (ZS_LevelInformation.Difficulty diff in EnumHelper<ZS_LevelInformation.Difficulty>.GetValues())
        {
            ZS_HostRoom_DifficultySelectEntry entry = UnityEngine.GameObject.Instantiate(difficultyEntryPrefab, difficultyEntryPrefab.transform.parent);
            // With a four-icon array, a value of 5 clamps to index 3 and a negative value to index
            // 0.
            int clamped = Mathf.Clamp((int)diff, 0, difficultyIcons.Length - 1);
            entry.AssignDifficulty(this, diff, difficultyIcons[clamped]);
            entry.gameObject.SetActive(true);
            difficultyEntries[(int)diff] = entry;
        }

        this.ListenForEvent<ZS_HostRoomEvent_OnDifficultyChanged>(OnEvent_DifficultyChanged);
    }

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

    private void OnEvent_DifficultyChanged(ZS_HostRoomEvent_OnDifficultyChanged difficultyChanged)
    {
        // This index is clamped like the one at creation, so a difficulty past the end of the
        // icon array reuses the last icon.
        currentDifficultyIcon.sprite = difficultyIcons[Mathf.Clamp((int)difficultyChanged.difficulty, 0, difficultyIcons.Length - 1)];
        currentDifficultyName.text = DifficultyToLoc(difficultyChanged.difficulty);
    }

    public void LevelSelected(ZS_LevelInformation.Difficulty difficulty)
    {
        CallEvent(new ZS_HostRoomEvent_RequestDifficultyChanged(difficulty));
        HideMenu();
    }

    private void ToggleMenu()
    {
        if (IsActive)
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

    private void ChangeDifficulty(ZS_LevelInformation.Difficulty difficulty)
    {
        CallEvent(new ZS_HostRoomEvent_RequestDifficultyChanged(difficulty));
    }

    /// <summary>
    /// Builds a placeholder token from the upper-cased enum member name, so a member named Hard
    /// would give ${{DIFFICULTY.HARD}}. The header and each entry label both use this.
    /// </summary>
    public static string DifficultyToLoc(ZS_LevelInformation.Difficulty difficulty)
    {
        string difficultyChangedCapital = difficulty.ToString();
        difficultyChangedCapital = difficultyChangedCapital.ToUpper();

        return "${{DIFFICULTY." + difficultyChangedCapital + "}}";
    }
}
