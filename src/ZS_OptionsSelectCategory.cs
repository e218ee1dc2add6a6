/*
 * Category buttons for the options menu and the event they broadcast. A click broadcasts
 * ZS_OptionsMenuEvent_SelectCategory with the button's type. Every button listens and marks itself
 * selected only when the type matches, and the matching button copies its label into the shared
 * header. A button's background fades in while it is hovered or selected. AssignOptionsType must
 * be called before use.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Names the category that was clicked; every category button receives it.
/// </summary>
public class ZS_OptionsMenuEvent_SelectCategory : ZS_UIEvent
{
    public ZS_OptionsMenu.OptionsType optionsType;

    public ZS_OptionsMenuEvent_SelectCategory(ZS_OptionsMenu.OptionsType optionsType)
    {
        this.optionsType = optionsType;
    }
}

public class ZS_OptionsSelectCategory : ZS_UIElement, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    /// <summary>
    /// Shared header text, written only by the button that becomes selected.
    /// </summary>
    [SerializeField] private Text header;

    private ZS_OptionsMenu.OptionsType optionsType;
    private ImageTransition transition;
    private Text buttonText;

    private bool selected;
    private bool hover;

    protected override void OnInitialse()
    {
        base.OnInitialse();

        GetComponent(out transition);
        // The buttons are clones of a hidden template, so they are still inactive here.
        GetComponentInChildren(ref buttonText, true);

        ListenForEvent<ZS_OptionsMenuEvent_SelectCategory>(OnEvent_SelectCategory);
    }

    public void AssignOptionsType(ZS_OptionsMenu.OptionsType i)
    {
        // Initialises first because buttonText is looked up during initialisation and used below.
        Initialise();

        optionsType = i;
        // For example, the Sound type gives the GameObject name "Button_Sound".
        gameObject.name = $"Button_{optionsType}";
        // Produces a localisation key such as "${{UI.OPTIONS.CATEGORY_SOUND}}" for the Sound type;
        // each doubled brace emits one literal brace.
        buttonText.text = $"${{{{UI.OPTIONS.CATEGORY_{optionsType.ToString().ToUpper()}}}}}";
    }

    private void OnEvent_SelectCategory(ZS_OptionsMenuEvent_SelectCategory selectCategory)
    {
        // Recomputed on every event, so a button that was selected before is cleared when another
        // category is chosen.
        selected = selectCategory.optionsType == optionsType;
        if (selected)
        {
            header.text = buttonText.text;
        }
        UpdateState();
    }

    /// <summary>
    /// Explicit interface implementation, so it runs only through the event system and not through
    /// a direct call on the class.
    /// </summary>
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        CallEvent(new ZS_OptionsMenuEvent_SelectCategory(optionsType));
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        hover = true;
        UpdateState();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        hover = false;
        UpdateState();
    }

    private void UpdateState()
    {
        if (hover || selected)
        {
            transition.SetTargetAlpha(1);
        }
        else
        {
            transition.SetTargetAlpha(0);
        }
    }
}
