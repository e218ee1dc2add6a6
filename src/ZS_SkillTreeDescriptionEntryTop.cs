/*
 * Shows the upper part of a skill description: the skill name, the description and a coloured
 * required-skills line. It fades in and out through a CanvasGroupTransition on the same object,
 * which is reached through a cached component. IsSame compares all three texts and the
 * required-skill colour so callers can skip setting identical content. IsInactive reports whether
 * the panel is fully hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_SkillTreeDescriptionEntryTop : ZS_MonoBehaviour
{
    [SerializeField, HideInInspector]
    private CachedComponent<CanvasGroupTransition> canvasGroupTransition;

    [SerializeField]
    private Text skillNameField;

    [SerializeField]
    private Text descriptionField;

    [SerializeField]
    private Text requiredSkillsField;

    private ZS_SkillTreeDescriptionManager manager;

    private CanvasGroupTransition CanvasGroupTransition { get => canvasGroupTransition.GetComponent; }

    public ZS_SkillTreeDescriptionEntryTop()
    {
        // The cached-component wrapper is built at construction, before any Unity callbacks run.
        this.canvasGroupTransition = new CachedComponent<CanvasGroupTransition>(this, ESourceOfCachedComponent.SELF, true, true, false, false);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    public void Initialise(ZS_SkillTreeDescriptionManager manager)
    {
        this.manager = manager;
    }

    public void Set(string skillText, string descriptionText, string requiredSkill, Color requiredSkillColour)
    {
        skillNameField.text = skillText;
        descriptionField.text = descriptionText;
        requiredSkillsField.text = requiredSkill;
        requiredSkillsField.color = requiredSkillColour;
        // Passing an empty string hides the required-skills text, while its text and colour are
        // still stored.
        requiredSkillsField.enabled = requiredSkill != "";
    }

    /// <summary>
    /// Pass instant as true to jump straight to the target state without fading.
    /// </summary>
    public void Show(bool shouldShow, bool instant = false)
    {
        if (instant)
        {
            this.CanvasGroupTransition.EnableInstantly(shouldShow);
        }
        else
        {
            this.CanvasGroupTransition.Enable(shouldShow);
        }
    }

    public bool IsSame(string skillText, string descriptionText, string skillPointsText, Color requiredSkillColour)
    {
        // The third argument, skillPointsText, is compared with the required-skills text, not with
        // any skill-point field.
        return skillNameField.text == skillText && descriptionField.text == descriptionText && requiredSkillsField.text == skillPointsText && requiredSkillsField.color == requiredSkillColour;
    }

    public bool IsInactive()
    {
        CanvasGroupTransition canvasGroupTransition = CanvasGroupTransition;
        // It is inactive only when alpha is exactly 0 and the transition is disabled. An entry
        // still fading out counts as active.
        return canvasGroupTransition.Alpha == 0.0f && !canvasGroupTransition.enabled;
    }
}
