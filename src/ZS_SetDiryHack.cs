/*
 * Each time it is enabled, moves the image under this object and then, one frame later, back under
 * the configured parent, so that the layout is refreshed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// RectTransform.anchoredPosition does not update unless we change parent
public class ZS_SetDiryHack : ZS_MonoBehaviour
{
    [SerializeField]
    private RectTransform parent;
    [SerializeField]
    private Image image;

    protected void OnEnable()
    {
        StartCoroutine(Hack());
    }

    private IEnumerator Hack()
    {
        image.transform.SetParent(transform);
        // Yielding for one frame keeps the two SetParent calls in separate frames.
        yield return null;
        image.transform.SetParent(parent);
    }
}
