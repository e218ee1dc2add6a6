/*
 * Floating label placed over objects: callers toggle its container, set its text and colour, and
 * move it to a screen position adjusted for the parent canvas's scaler.
 */
using UnityEngine;
using UnityEngine.UI;

// To display things above certain objects.
public class ZS_FloatingTooltip : ZS_MonoBehaviour
{
    [SerializeField]
    private RectTransform parent;

    [SerializeField]
    private Text textElement;

    private CanvasScaler scaler;

    protected void Awake()
    {
        // The scaler comes from the enclosing canvas and is passed to
        // ZS_TooltipManager.AdjustPositionForScaler each time the position is set.
        scaler = GetComponentInParent<CanvasScaler>();
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    public void Activate(bool isActive)
    {
        // Only the parent container is toggled, so this component keeps running while hidden.
        parent.gameObject.SetActive(isActive);
    }

    // Methods.
    public void SetPositionScreen(ZS_Vector2 screenPos)
    {
        (base.transform as RectTransform).anchoredPosition = (Vector2)ZS_TooltipManager.AdjustPositionForScaler(screenPos, scaler);
    }

    public void SetText(string text)
    {
        textElement.text = text;
    }

    public void SetColour(Color colour)
    {
        textElement.color = colour;
    }
}
