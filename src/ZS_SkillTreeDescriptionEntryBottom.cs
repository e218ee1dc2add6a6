/*
 * Shows the lower part of a skill description, with the skill-point value, the cost label and an
 * upgrade icon, all tinted one colour. Visibility fades through a CanvasGroupTransition on the
 * same object, which is reached through a cached component. IsSame lets callers skip redundant
 * updates, and IsInactive reports a fully hidden state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_SkillTreeDescriptionEntryBottom : ZS_MonoBehaviour
{
    [SerializeField, HideInInspector]
    private CachedComponent<CanvasGroupTransition> canvasGroupTransition;

    [SerializeField]
    private Text costField;

    [SerializeField]
    private Text skillPointsTextField;

    [SerializeField]
    private Text skillPointValueField;

    [SerializeField]
    private Image upgradeIcon;

    private ZS_SkillTreeDescriptionManager manager;

    private CanvasGroupTransition CanvasGroupTransition { get => canvasGroupTransition.GetComponent; }

    /// <summary>
    /// The cached-component wrapper is created in the constructor, so it exists before any Unity
    /// callback uses the property.
    /// </summary>
    public ZS_SkillTreeDescriptionEntryBottom()
    {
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

    /// <summary>
    /// Only the value text changes. The cost and points labels keep their text and are only
    /// recoloured.
    /// </summary>
    public void Set(string skillPointsValue, Color colour)
    {
        this.skillPointValueField.text = skillPointsValue;
        this.costField.color = colour;
        this.skillPointsTextField.color = colour;
        this.skillPointValueField.color = colour;
        this.upgradeIcon.color = colour;
    }

    /// <summary>
    /// With instant set, the fade is skipped.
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

    public bool IsSame(string skillPointsValue, Color colour)
    {
        // Checks the value field alone. Set gives every element the same colour, so this is enough
        // only if nothing else recolours them.
        return this.skillPointValueField.text == skillPointsValue && this.skillPointValueField.color == colour;
    }

    public bool IsInactive()
    {
        CanvasGroupTransition canvasGroupTransition = CanvasGroupTransition;
        // It counts as inactive only when alpha is exactly 0 and the transition component is
        // disabled. A half-faded entry counts as active.
        return canvasGroupTransition.Alpha == 0.0f && !canvasGroupTransition.enabled;
    }
}
