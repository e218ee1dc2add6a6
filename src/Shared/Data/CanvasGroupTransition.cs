using UnityEngine;

/// <summary>
/// Fades a canvas group in and out. Enabling turns the game object on and fades to 1; disabling
/// fades to 0 and then turns the object off (unless DisableObjectOnDisable is cleared). The
/// component switches itself off while no fade runs.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class CanvasGroupTransition : MonoBehaviour
{
    [SerializeField]
    private float fadeSpeed = 5.0f;

    [SerializeField]
    private bool disableObjectOnDisable = true;

    private CanvasGroup canvasGroup;
    private float targetAlpha;

    public bool DisableObjectOnDisable
    {
        get { return disableObjectOnDisable; }
        set { disableObjectOnDisable = value; }
    }

    private CanvasGroup Group
    {
        get
        {
            if (canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }
            return canvasGroup;
        }
    }

    public float Alpha { get { return Group.alpha; } }

    public void Enable(bool enable = true)
    {
        SetTargetAlpha(enable ? 1.0f : 0.0f);
    }

    public void Disable()
    {
        Enable(false);
    }

    public void EnableInstantly(bool enable)
    {
        targetAlpha = enable ? 1.0f : 0.0f;
        if (enable)
        {
            gameObject.SetActive(true);
        }
        Group.alpha = targetAlpha;
        Finish();
    }

    public void SetTargetAlpha(float alpha)
    {
        targetAlpha = alpha;
        if (alpha > 0.0f)
        {
            gameObject.SetActive(true);
        }
        if (!gameObject.activeInHierarchy)
        {
            // Nothing runs on a hidden object: the fade ends at once.
            Group.alpha = alpha;
            Finish();
            return;
        }
        enabled = true;
    }

    protected void Update()
    {
        Group.alpha = Mathf.MoveTowards(Group.alpha, targetAlpha, fadeSpeed * Time.unscaledDeltaTime);
        if (Group.alpha == targetAlpha)
        {
            Finish();
        }
    }

    private void Finish()
    {
        enabled = false;
        if (targetAlpha == 0.0f && disableObjectOnDisable)
        {
            gameObject.SetActive(false);
        }
    }
}
