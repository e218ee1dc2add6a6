/*
 * Keeps one tooltip, shared through a persistent singleton, for many owners. Owners are stored in
 * a stack. Showing pushes the owner and sets the text, and hiding removes that owner's most recent
 * entry. The tooltip group stays visible while any entry remains. Only the owner on top may move
 * the tooltip, and screen positions are scaled into canvas units first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ZS_TooltipManager : PersistentSingleton<ZS_TooltipManager>
{
    [SerializeField]
    private CanvasGroupTransition group;
    [SerializeField]
    private Text text;
    [SerializeField]
    private RectTransform parent;

    /// <summary>
    /// An owner that shows twice is stored twice, so it has to hide twice before its entries are
    /// gone.
    /// </summary>
    private List<Object> ownerStack = new List<Object>();
    private CanvasScaler scaler;
    protected override void OnAwake()
	{
        base.OnAwake();
        group.EnableInstantly(false);
        // The canvas scaler is taken from a parent; AdjustPositionForScaler needs its rect to
        // convert positions.
        scaler = GetComponentInParent<CanvasScaler>();
		
	}
    protected override void OnValidate()
    {
        base.OnValidate();
    }
    public static void ShowTooltip(Object owner, bool show, string tooltip = null)
    {
        if (show)
        {
            Instance.ownerStack.Add(owner);
            Instance.text.text = tooltip;
        }
        else
        {
            if(Instance != null && Instance.ownerStack != null)
            {
                // The search runs from the end, so it removes the most recent entry for this owner
                // and stops after one.
                for (int i = Instance.ownerStack.Count-1; i >= 0; i--)
                {
                    if(Instance.ownerStack[i] == owner)
                    {
                        Instance.ownerStack.RemoveAt(i);
                        break;
                    }
                }
            }
        }
        if (Instance != null) Instance.group.Enable(Instance.ownerStack.Count > 0);
    }
    public static void MoveTooltipScreen(Object owner, ZS_Vector2 position)
    {
        // Only the latest owner still on the stack may move the tooltip.
        if (Instance.ownerStack[Instance.ownerStack.Count-1] == owner)
        {
            Instance.parent.anchoredPosition = (Vector2)AdjustPositionForScaler(position, Instance.scaler);
        }
    }
    public static ZS_Vector2 AdjustPositionForScaler(ZS_Vector2 position, CanvasScaler scaler)
    {
        RectTransform t = scaler.transform as RectTransform;

        Rect size = t.rect;
        // The ratio of canvas size to screen size converts pixels to canvas units; for example, a
        // 1920-wide canvas on a 960-pixel screen gives 2, so x 100 becomes 200.
        Vector2 sizeToScreenRatio = new Vector2(size.width / Screen.width, size.height / Screen.height);

        ZS_Vector2 newPosition = (ZS_Vector2)Vector2.Scale((Vector2)position, sizeToScreenRatio);
        return newPosition;
    }
}
