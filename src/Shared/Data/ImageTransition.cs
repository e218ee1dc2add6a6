using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades an image towards a target colour and alpha, a little every frame.
/// </summary>
public class ImageTransition : MonoBehaviour
{
    [SerializeField]
    private float fadeSpeed = 5.0f;

    private Image image;
    private Color targetColour = Color.white;
    private float targetAlpha = 1.0f;
    private bool targetRead;

    protected Image Image
    {
        get
        {
            if (image == null)
            {
                image = GetComponent<Image>();
            }
            return image;
        }
    }

    /// <summary>
    /// The targets start from the image's own colour, so a transition changes only what it is told.
    /// </summary>
    private void ReadTarget()
    {
        if (!targetRead && Image != null)
        {
            targetColour = Image.color;
            targetAlpha = Image.color.a;
        }
        targetRead = true;
    }

    public void SetTargetAlpha(float alpha)
    {
        ReadTarget();
        targetAlpha = alpha;
    }

    public void SetTargetColour(Color colour)
    {
        ReadTarget();
        targetColour = colour;
    }

    protected virtual void Update()
    {
        if (!targetRead || Image == null)
        {
            return;
        }
        Color target = new Color(targetColour.r, targetColour.g, targetColour.b, targetAlpha);
        Color current = Image.color;
        float step = fadeSpeed * Time.unscaledDeltaTime;
        Image.color = new Color(
            Mathf.MoveTowards(current.r, target.r, step),
            Mathf.MoveTowards(current.g, target.g, step),
            Mathf.MoveTowards(current.b, target.b, step),
            Mathf.MoveTowards(current.a, target.a, step));
    }
}
