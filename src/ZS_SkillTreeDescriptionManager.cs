/*
 * Shows details for the skill under the pointer, or for the selected skill when nothing is
 * hovered, in a panel with a buy button. Hover, select and refresh events all lead to
 * UpdateDescription. It reads the player's skill container for level, max-level, dependency and
 * upgrade state, then fills a top entry (name, formatted description, required skills) and a
 * bottom entry (cost). Entries are pooled: SetTop and SetBottom hide every active entry and
 * re-show one whose content already matches, or else take one from the inactive queue or
 * instantiate the prefab. Update returns entries that report inactive to their queue. The buy
 * button upgrades the same hovered-or-selected skill and broadcasts a refresh.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class ZS_SkillTreeDescriptionManager : ZS_UIElement
{
    [SerializeField]
    private CanvasGroupTransition groupTransitionBuyButtonInactive;

    [SerializeField]
    private CanvasGroupTransition groupTransitionBuyButtonActive;

    [SerializeField]
    private Button buyButton;

    [SerializeField]
    private RectTransform parent;

    [SerializeField]
    private Color colorNegative;

    [SerializeField]
    private Color colorPositive;

    [SerializeField]
    private LocalisedString requiredSkillsString;

    /// <summary>
    /// Set by clicks and kept until the panel is activated again; hoveredElement takes priority
    /// over it wherever both are set.
    /// </summary>
    private ZS_SkillTreeGridElement selectedElement;
    private ZS_SkillTreeGridElement hoveredElement;

    /// <summary>
    /// Rich-text opening tags built in OnInitialse: colourTag1 uses the negative colour and marks a
    /// current value, colourTag2 uses the positive colour and marks a next or only value.
    /// ToHtmlStringRGB drops alpha, so pure red gives "&lt;color=#FF0000&gt;".
    /// </summary>
    private string colourTag1;
    private string colourTag2;

    /// <summary>
    /// Entries that are shown or still hiding stay in the active list until Update sees IsInactive;
    /// the queues hold hidden entries ready for reuse.
    /// </summary>
    private List<ZS_SkillTreeDescriptionEntryTop> activeEntriesTop = new List<ZS_SkillTreeDescriptionEntryTop>();
    private Queue<ZS_SkillTreeDescriptionEntryTop> inactiveEntriesTop = new Queue<ZS_SkillTreeDescriptionEntryTop>();

    private List<ZS_SkillTreeDescriptionEntryBottom> activeEntriesBottom = new List<ZS_SkillTreeDescriptionEntryBottom>();
    private Queue<ZS_SkillTreeDescriptionEntryBottom> inactiveEntriesBottom = new Queue<ZS_SkillTreeDescriptionEntryBottom>();

    [SerializeField]
    private ZS_SkillTreeDescriptionEntryTop prefabTop;

    [SerializeField]
    private ZS_SkillTreeDescriptionEntryBottom prefabBottom;

    protected override void OnInitialse()
    {
        base.OnInitialse();

        this.ListenForEvent<ZS_UIEvent_SkillTree_SkillHoverState>(OnEvent);
        this.ListenForEvent<ZS_UIEvent_SkillTree_SkillSelected>(OnEvent);
        this.ListenForEvent<ZS_UIEvent_SKillTree_Refresh>(OnEvent);

        buyButton.onClick.AddListener(UpgradeButtonClicked);

        colourTag1 = $"<color=#{ColorUtility.ToHtmlStringRGB(colorNegative)}>";
        colourTag2 = $"<color=#{ColorUtility.ToHtmlStringRGB(colorPositive)}>";

        Unset();

        // The prefabs are templates cloned next to themselves under the same parent, so they are
        // hidden to keep the template out of the panel.
        prefabTop.gameObject.SetActive(false);
        prefabBottom.gameObject.SetActive(false);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected void Update()
    {
        for (int i = 0; i < activeEntriesTop.Count; i++)
        {
            ZS_SkillTreeDescriptionEntryTop entry = activeEntriesTop[i];
            if (entry.IsInactive())
            {
                entry.gameObject.SetActive(false);
                inactiveEntriesTop.Enqueue(entry);

                // RemoveAt(i--) moves the index back one so the entry that shifts into slot i is
                // still checked.
                activeEntriesTop.RemoveAt(i--);
            }
        }

        for (int i = 0; i < activeEntriesBottom.Count; i++)
        {
            ZS_SkillTreeDescriptionEntryBottom entry = activeEntriesBottom[i];
            if (entry.IsInactive())
            {
                entry.gameObject.SetActive(false);
                inactiveEntriesBottom.Enqueue(entry);

                activeEntriesBottom.RemoveAt(i--);
            }
        }
    }

    private void OnEvent(ZS_UIEvent_SkillTree_SkillHoverState e)
    {
        // Any exit event clears the hover, whichever cell sent it, so the panel falls back to the
        // selected skill.
        hoveredElement = e.isHovered ? e.element : null;
        UpdateDescription();
    }

    private void OnEvent(ZS_UIEvent_SkillTree_SkillSelected e)
    {
        selectedElement = e.element;
        UpdateDescription();
    }

    private void OnEvent(ZS_UIEvent_SKillTree_Refresh e)
    {
        UpdateDescription();
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        // Clear drops hover and selection, so the panel opens empty each time it is activated.
        Clear();

        // After Clear has called Enable and Disable, this sets the same end state through
        // EnableInstantly.
        groupTransitionBuyButtonInactive.EnableInstantly(true);
        groupTransitionBuyButtonActive.EnableInstantly(false);
    }

    private void UpgradeButtonClicked()
    {
        // Uses the same hovered-then-selected priority as UpdateDescription, so the upgrade
        // applies to the skill the panel is showing.
        ZS_SkillTreeGridElement element = null;
        if (hoveredElement != null)
        {
            element = hoveredElement;
        }
        else if (selectedElement != null)
        {
            element = selectedElement;
        }
        if (element == null)
        {
            DebugWrapper.LogException("There is no valid skill currently selected");
            return;
        }

        ZS_SkillManager.GetPlayerSkillContainer().Upgrade(element.Skill);

        // The grid cells also listen for this event, so both the icons and this panel redraw from
        // the upgraded state.
        CallEvent(new ZS_UIEvent_SKillTree_Refresh());
    }

    private void Clear()
    {
        selectedElement = null;
        hoveredElement = null;

        groupTransitionBuyButtonInactive.Enable();
        groupTransitionBuyButtonActive.Disable();

        UpdateDescription(null);
    }

    private void UpdateDescription()
    {
        ZS_SkillTreeGridElement element = null;
        if (hoveredElement != null)
        {
            element = hoveredElement;
        }
        else if (selectedElement != null)
        {
            element = selectedElement;
        }

        UpdateDescription(element);
    }

    /// <summary>
    /// A null element hides both entries and shows the inactive buy button.
    /// </summary>
    private void UpdateDescription(ZS_SkillTreeGridElement element)
    {
        if (element == null)
        {
            Unset();

            groupTransitionBuyButtonInactive.Enable();
            groupTransitionBuyButtonActive.Disable();

            return;
        }

        ZS_SkillContainer container = ZS_SkillManager.GetPlayerSkillContainer();
        int level = container.GetLevel(element.Skill);
        bool isMaxLevel = element.Skill.IsMaxLevel(container);

        ZS_SkillBase[] dependencies = element.Skill.Dependencies;

        // Dependency names are joined with ", ": for A, B and C this gives "A, B, C", which fills
        // {0} of the required-skills string. With no dependencies the text stays "".
        string dependencyText = "";
        if (dependencies.Length > 0)
        {
            string skillList = "";

            for (int i = 0; i < dependencies.Length; i++)
            {
                skillList += dependencies[i].SkillName;
                if (i != dependencies.Length - 1)
                {
                    skillList += ", ";
                }
            }

            dependencyText = string.Format(requiredSkillsString, skillList);
        }

        bool areDependenciesMet = element.Skill.AreDependenciesMet(container);

        // The required-skills line is drawn in the positive colour only when the dependencies are
        // met.
        SetTop(
            element.Skill.SkillName,
            FormatDescription(element.Skill, level, isMaxLevel),
            dependencyText,
            (areDependenciesMet ? colorPositive : colorNegative));

        bool canBeUpgraded = element.Skill.CanBeUpgraded(container);

        // Below max level the cost is shown, coloured by whether an upgrade is possible now; at
        // max level the cost entry is hidden.
        if (!isMaxLevel)
        {
            SetBottom(
                element.Skill.SkillCost.ToString(),
                canBeUpgraded ? colorPositive : colorNegative);
        }
        else
        {
            UnsetBottom();
        }

        // Exactly one of the two button groups is enabled, chosen by canBeUpgraded.
        groupTransitionBuyButtonInactive.Enable(!canBeUpgraded);
        groupTransitionBuyButtonActive.Enable(canBeUpgraded);
    }

    /// <summary>
    /// Hides every active entry, then re-shows one already holding the same value and colour. For
    /// example, going from skill A to B and back to A while A's entry is still listed reuses that
    /// entry instead of adding another. Otherwise it takes a queued entry or a new clone.
    /// </summary>
    private void SetBottom(string skillPointsValue, Color colour)
    {
        foreach (var inactiveEntry in activeEntriesBottom)
        {
            inactiveEntry.Show(false, false);
        }

        foreach (var activeEntry in activeEntriesBottom)
        {
            if (activeEntry.IsSame(skillPointsValue, colour))
            {
                activeEntry.Show(true, false);
                return;
            }
        }

        ZS_SkillTreeDescriptionEntryBottom newEntry = null;
        if (inactiveEntriesBottom.Count > 0)
        {
            newEntry = inactiveEntriesBottom.Dequeue();
        }
        else
        {
            newEntry = GameObject.Instantiate(prefabBottom, prefabBottom.transform.parent);
        }

        newEntry.Set(skillPointsValue, colour);
        newEntry.Show(true, false);

        // Rebuilds the entry's layout at once, so its size matches the new text now rather than
        // after the normal layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(newEntry.transform as RectTransform);

        activeEntriesBottom.Add(newEntry);
    }

    /// <summary>
    /// Same pooling as SetBottom, matched on all four values.
    /// </summary>
    private void SetTop (string skillText, string descriptionText, string requiredSkillText, Color requiredSkillColor)
    {
        foreach (var inactiveEntry in activeEntriesTop)
        {
            inactiveEntry.Show(false, false);
        }

        foreach (var activeEntry in activeEntriesTop)
        {
            if (activeEntry.IsSame(skillText, descriptionText, requiredSkillText, requiredSkillColor))
            {
                activeEntry.Show(true, false);
                return;
            }
        }

        ZS_SkillTreeDescriptionEntryTop newEntry = null;
        if (inactiveEntriesTop.Count > 0)
        {
            newEntry = inactiveEntriesTop.Dequeue();
        }
        else
        {
            newEntry = GameObject.Instantiate(prefabTop, prefabTop.transform.parent);
        }

        newEntry.Set(skillText, descriptionText, requiredSkillText, requiredSkillColor);
        newEntry.Show(true, false);

        LayoutRebuilder.ForceRebuildLayoutImmediate(newEntry.transform as RectTransform);

        activeEntriesTop.Add(newEntry);
    }

    /// <summary>
    /// Only starts hiding; the entries remain in the active lists until Update moves them to the
    /// queues.
    /// </summary>
    private void Unset()
    {
        UnsetTop();
        UnsetBottom();
    }

    private void UnsetTop()
    {
        foreach (var activeEntry in activeEntriesTop)
        {
            activeEntry.Show(false, false);
        }
    }

    private void UnsetBottom()
    {
        foreach (var activeEntry in activeEntriesBottom)
        {
            activeEntry.Show(false, false);
        }
    }

    /// <summary>
    /// SkillDescription is used as a format string with {0} and, only when the first argument
    /// exists, {1}. On a FormatException the error is logged and the unformatted description is
    /// returned.
    /// </summary>
    private string FormatDescription (ZS_SkillBase skill, int level, bool isMaxLevel)
    {
        string description = skill.SkillDescription;
        if (skill.HasFormatableArgument1)
        {
            string processed1 = ProcessArgument(skill, 0, level, isMaxLevel);

            if (skill.HasFormatableArgument2)
            {
                string processed2 = ProcessArgument(skill, 1, level, isMaxLevel);

                try
                {
                    description = string.Format(description, processed1, processed2);
                }
                catch (FormatException e)
                {
                    DebugWrapper.LogException($"{description}\n{e}", DebugWrapper.ErrorSeverity.Error);
                }
            }
            else
            {
                try
                {
                    description = string.Format(description, processed1);
                }
                catch (FormatException e)
                {
                    DebugWrapper.LogException($"{description}\n{e}", DebugWrapper.ErrorSeverity.Error);
                }
            }
        }

        return description;
    }

    /// <summary>
    /// At level 0 it shows the level-1 value, which buying would give. At max level it shows the
    /// current value. Otherwise, with "10%" at level 2 and "15%" at level 3, it gives "10%" in the
    /// negative colour, then " -&gt; ", then "15%" in the positive colour; equal values show only
    /// the next one.
    /// </summary>
    private string ProcessArgument (ZS_SkillBase skill, int argument, int level, bool isMaxLevel)
    {
        if (level == 0)
        {
            string nextValue = GetFormatableArgument(skill, argument, level + 1);
            return $"{colourTag2}{nextValue}</color>";
        }
        else if (isMaxLevel)
        {
            string currentValue = GetFormatableArgument(skill, argument, level);
            return $"{colourTag2}{currentValue}</color>";
        }
        else
        {
            string currentValue = GetFormatableArgument(skill, argument, level);
            string nextValue = GetFormatableArgument(skill, argument, level + 1);

            if (currentValue == nextValue)
            {
                return $"{colourTag2}{nextValue}</color>";
            }
            else
            {
                return $"{colourTag1}{currentValue}</color> -> {colourTag2}{nextValue}</color>";
            }
        }
    }

    /// <summary>
    /// Argument index 0 maps to the skill's first getter and 1 to its second; any other index
    /// throws.
    /// </summary>
    private static string GetFormatableArgument (ZS_SkillBase skill, int argument, int level)
    {
        switch (argument)
        {
            case 0:
                return skill.GetFormatableArgument1(level);

            case 1:
                return skill.GetFormatableArgument2(level);

            default:
                throw new Exception();
        }
    }
}
