/*
 * Relays EventSystem pointer callbacks to serialised UnityEvents and records hover from enter and
 * exit. Each Update eases the scale toward either the rest size or the hovered size.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A menu button: raises ClickEvent when clicked (while ClicksAccepted), PointerEnterEvent and
/// PointerExitEvent on hover, and grows a little while hovered when AnimatedOnHover is set.
/// </summary>
public class MainMenuButton : ImageTransition, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private float hoverScale = 1.05f;

    [SerializeField]
    private float scaleSpeed = 2.0f;

    [SerializeField]
    private UnityEvent clickEvent = new UnityEvent();

    [SerializeField]
    private UnityEvent pointerEnterEvent = new UnityEvent();

    [SerializeField]
    private UnityEvent pointerExitEvent = new UnityEvent();

    private bool hovered;
    private Vector3 baseScale;
    private bool baseScaleRead;

    public UnityEvent ClickEvent { get { return clickEvent; } }
    public UnityEvent PointerEnterEvent { get { return pointerEnterEvent; } }
    public UnityEvent PointerExitEvent { get { return pointerExitEvent; } }

    public bool ClicksAccepted { get; set; } = true;

    public bool AnimatedOnHover { get; set; } = true;

    public void OnPointerClick(PointerEventData eventData)
    {
        // Only the click is gated; the enter and exit events fire whatever ClicksAccepted says.
        if (ClicksAccepted)
        {
            clickEvent.Invoke();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        hovered = true;
        pointerEnterEvent.Invoke();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        hovered = false;
        pointerExitEvent.Invoke();
    }

    protected override void Update()
    {
        base.Update();

        // The rest size is taken once, on the first Update, so any scale set by other code before
        // then counts as the base.
        if (!baseScaleRead)
        {
            baseScale = transform.localScale;
            baseScaleRead = true;
        }
        Vector3 target = hovered && AnimatedOnHover ? baseScale * hoverScale : baseScale;
        // unscaledDeltaTime keeps the animation going when Time.timeScale is 0. MoveTowards limits
        // the step by vector length, so going from (1,1,1) to (1.05,1.05,1.05), a distance of
        // about 0.087, takes about 0.043 s at scaleSpeed 2.
        transform.localScale = Vector3.MoveTowards(transform.localScale, target, scaleSpeed * Time.unscaledDeltaTime);
    }
}
