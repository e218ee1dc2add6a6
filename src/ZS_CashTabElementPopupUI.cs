/*
 * Pooled popup that shows one signed cash change. Awake starts the two text elements with this
 * component. Each time the object is enabled, it fires the animator's DoAnim trigger.
 */
using UnityEngine;

public class ZS_CashTabElementPopupUI : ZS_PoolObject
{
    [SerializeField]
    private Animator animator;

    [SerializeField]
    private Color positiveValue = Color.green;

    [SerializeField]
    private Color negativeValue = Color.red;

    [SerializeField]
    private ZS_TextObjectUI popupElement;

    [SerializeField]
    private ZS_TextObjectUI symbolElement;

    protected override void Awake()
    {
        base.Awake();
        // The text elements are started here, before any UpdateText call.
        popupElement.Start(this);
        symbolElement.Start(this);
    }

    protected void OnEnable()
    {
        this.animator.SetTrigger("DoAnim");
    }

    public void UpdateText(int value)
    {
        // Zero counts as positive. For example, -25 shows a red 25 with a separate "-" symbol,
        // because only the magnitude goes into the number text.
        popupElement.SetColour(value >= 0 ? this.positiveValue : this.negativeValue);
        popupElement.UpdateText(Mathf.Abs(value));
        symbolElement.UpdateText(value >= 0 ? "+" : "-");
    }
}
