/*
 * Shows a prompt made of an optional icon, primary and secondary text, and any number of bottom
 * lines. The bottom lines reuse a pool of clones made from a hidden template. Awake hides both the
 * template and the whole prompt instantly; SetActive then fades the prompt in or out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ZS_PromptDisplay : ZS_MonoBehaviour
{
    [SerializeField]
    private CanvasGroupTransition parent;

    [SerializeField]
    private Image iconImage;
    [SerializeField]
    private Text primaryText;
    [SerializeField]
    private Text secondaryText;
    [SerializeField]
    private RectTransform bottomPrefab;
    private List<RectTransform> bottomParents = new List<RectTransform>();
    protected void Awake()
    {
        // The template is hidden here, so clones made from it start hidden and stay hidden until
        // SetInformation switches them on.
        bottomPrefab.gameObject.SetActive(false);
        parent.EnableInstantly(false);
    }
    protected override void OnValidate()
    {
        base.OnValidate();
    }
    #region Call from playercontrol
    /// <summary>
    /// A null icon hides the image. Every pooled line is hidden first, the pool only grows until it
    /// matches the number of texts, and the first N lines are shown; for example, going from three
    /// lines to two shows two and leaves the third hidden without creating any new clones.
    /// </summary>
    public void SetInformation(Sprite icon, string primary, string secondary, params string[] bottomTexts)
    {
        bool iconActive = icon != null;
        iconImage.sprite = icon;
        iconImage.enabled = iconActive;
        primaryText.text = primary;
        secondaryText.text = secondary;

        foreach (var item in bottomParents)
        {
            item.gameObject.SetActive(false);
        }

        while (bottomParents.Count < bottomTexts.Length)
        {
            RectTransform t = Instantiate(bottomPrefab, bottomPrefab.parent);
            bottomParents.Add(t);
        }

        for (int i = 0; i < bottomTexts.Length; i++)
        {
            Component parent = bottomParents[i];
            parent.gameObject.SetActive(true);
            // Each pooled line takes the first Text found in its children.
            parent.GetComponentInChildren<Text>().text = bottomTexts[i];
        }
    }
    public void SetActive(bool isActive)
    {
        parent.Enable(isActive);
    }
    public void SetCanBeInteracted(bool canBeInteracted)
    {

    }
    #endregion
}
