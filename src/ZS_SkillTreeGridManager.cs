/*
 * Places skill cells and the lines between them on a width-by-height grid stored as one flat
 * array. Each cell is positioned by anchors as a fraction of the parent. Initialise must run
 * first, because it sets the size and allocates the array that GetGrid and SetGrid index. Callers
 * count y from the top, and both public methods flip it so row 0 is the bottom of anchor space.
 * UpdateConnections links a cell to each side neighbour where one skill depends on the other. It
 * reuses a line the neighbour already holds and stores each new line in both cells, so a
 * connection is drawn once.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class ZS_SkillTreeGridManager : ZS_UIElement
{
    [SerializeField]
    private ZS_SkillTreeGridElement elementPrefab;

    [SerializeField]
    private Image linePrefab;

    /// <summary>
    /// Row-major flat array indexed by x + y * gridWidth: with a width of 4, cell (1, 2) is index
    /// 9.
    /// </summary>
    [SerializeField, ReadOnly]
    private GridElement[] grid;

    private int gridWidth;
    private int gridHeight;

    /// <summary>
    /// A struct, so a value read from the grid is a copy and changes take effect only after
    /// SetGrid.
    /// </summary>
    [Serializable]
    private struct GridElement
    {
        public ZS_SkillTreeGridElement element;
        
        public Image lineLeft;
        public Image lineRight;
        public Image lineUp;
        public Image lineDown;
    }

    protected override void OnInitialse()
    {
        base.OnInitialse();

        // The prefabs are kept as hidden templates; each clone is activated on its own.
        elementPrefab.gameObject.SetActive(false);
        linePrefab.gameObject.SetActive(false);
    }

    public void Initialise (int gridWidth, int gridHeight)
    {
        this.gridWidth = gridWidth;
        this.gridHeight = gridHeight;

        // Every slot starts with a null element and null lines.
        grid = new GridElement[gridWidth * gridHeight];
    }

    private GridElement GetGrid (int x, int y)
    {
        try
        {
            // An out-of-range index logs the coordinates and the exception is thrown again.
            return grid[x + y * gridWidth];
        }
        catch (Exception e)
        {
            DebugWrapper.LogException(string.Format("{0}:{1}", x, y));

            throw e;
        }
    }

    private void SetGrid (GridElement element, int x, int y)
    {
        grid[x + y * gridWidth] = element;
    }

    public void CreateElement(int x, int y, ZS_SkillBase skill)
    {
        // Flips the row because anchor y grows upward: with a height of 5, caller row 0 becomes
        // row 4, the top band.
        y = gridHeight - 1 - y;

        GridElement gridElement = GetGrid(x, y);

        float xInterval = 1f / gridWidth;
        float yInterval = 1f / gridHeight;

        ZS_SkillTreeGridElement newElement = Instantiate(elementPrefab, elementPrefab.transform.parent);
        newElement.gameObject.SetActive(true);
        newElement.SetSkill(skill);
        newElement.name = string.Format("element_{0}_{1}", x, y);

        gridElement.element = newElement;

        SetGrid(gridElement, x, y);
        
        RectTransform newTransform = newElement.transform as RectTransform;
        // With a width of 4 and a height of 5, cell (1, 4) gets anchors (0.25, 0.8) to (0.5, 1.0),
        // filling its own fraction of the parent.
        newTransform.anchorMin = new Vector2(x * xInterval, y * yInterval);
        newTransform.anchorMax = new Vector2((x + 1) * xInterval, (y + 1) * yInterval);
    }

    public void UpdateConnections (int x, int y)
    {
        y = gridHeight - 1 - y;

        GridElement gridElement = GetGrid(x, y);

        float xInterval = 1f / gridWidth;
        float yInterval = 1f / gridHeight;

        float xMid = xInterval * 0.5f;
        float yMid = yInterval * 0.5f;

        // Lines that neighbours already hold are copied in first, so IsOffsetValid rejects those
        // sides and no duplicate is created.
        if (y - 1 >= 0)
        {
            gridElement.lineDown = GetGrid(x, y - 1).lineUp;
        }

        if (x - 1 >= 0)
        {
            gridElement.lineLeft = GetGrid(x - 1, y).lineRight;
        }

        if (y + 1 < gridHeight)
        {
            gridElement.lineUp = GetGrid(x, y + 1).lineDown;
        }

        if (x + 1 < gridWidth)
        {
            gridElement.lineRight = GetGrid(x + 1, y).lineLeft;
        }
        
        // The down line runs from the centre of row y-1 to the centre of row y. Its x anchors are
        // equal, so sizeDelta gives it a width of 2 while its height spans the anchors.
        if (IsOffsetValid(ref gridElement, x, y, 0, -1))
        {
            Image newLineDown = gridElement.lineDown = Instantiate(linePrefab, linePrefab.transform.parent);
            newLineDown.gameObject.SetActive(true);
            newLineDown.transform.SetSiblingIndex(2);
            newLineDown.name = string.Format("down_{0}_{1}", x, y);

            RectTransform newTransform = newLineDown.rectTransform;
            newTransform.anchorMin = new Vector2(x * xInterval + xMid, (y - 1) * yInterval + yMid);
            newTransform.anchorMax = new Vector2(x * xInterval + xMid, y * yInterval + yMid);
            newTransform.anchoredPosition = Vector2.zero;
            newTransform.sizeDelta = new Vector2(2f, 0f);

            // The neighbour's matching slot gets the same Image, so later calls for that neighbour
            // see the line and skip that side.
            GridElement gridElementDown = GetGrid(x, y - 1);
            gridElementDown.lineUp = newLineDown;
            SetGrid(gridElementDown, x, y - 1);
        }

        if (IsOffsetValid(ref gridElement, x, y, 0, 1))
        {
            Image newLineUp = gridElement.lineUp = Instantiate(linePrefab, linePrefab.transform.parent);
            newLineUp.gameObject.SetActive(true);
            newLineUp.transform.SetSiblingIndex(2);
            newLineUp.name = string.Format("up_{0}_{1}", x, y);

            RectTransform newTransform = newLineUp.rectTransform;
            newTransform.anchorMin = new Vector2(x * xInterval + xMid, y * yInterval + yMid);
            newTransform.anchorMax = new Vector2(x * xInterval + xMid, (y + 1) * yInterval + yMid);
            newTransform.anchoredPosition = Vector2.zero;
            newTransform.sizeDelta = new Vector2(2f, 0f);

            GridElement gridElementUp = GetGrid(x, y + 1);
            gridElementUp.lineDown = newLineUp;
            SetGrid(gridElementUp, x, y + 1);
        }

        if (IsOffsetValid(ref gridElement, x, y, -1, 0))
        {
            Image newLineLeft = gridElement.lineLeft = Instantiate(linePrefab, linePrefab.transform.parent);
            newLineLeft.gameObject.SetActive(true);
            newLineLeft.transform.SetSiblingIndex(2);
            newLineLeft.name = string.Format("left_{0}_{1}", x, y);

            RectTransform newTransform = newLineLeft.rectTransform;
            newTransform.anchorMin = new Vector2((x - 1) * xInterval + xMid, y * yInterval + yMid);
            newTransform.anchorMax = new Vector2(x * xInterval + xMid, y * yInterval + yMid);
            newTransform.anchoredPosition = Vector2.zero;
            newTransform.sizeDelta = new Vector2(0f, 2f);

            GridElement gridElementLeft = GetGrid(x - 1, y);
            gridElementLeft.lineRight = newLineLeft;
            SetGrid(gridElementLeft, x - 1, y);
        }

        if (IsOffsetValid(ref gridElement, x, y, 1, 0))
        {
            Image newLineRight = gridElement.lineRight = Instantiate(linePrefab, linePrefab.transform.parent);
            newLineRight.gameObject.SetActive(true);
            newLineRight.transform.SetSiblingIndex(2);
            newLineRight.name = string.Format("right_{0}_{1}", x, y);

            RectTransform newTransform = newLineRight.rectTransform;
            newTransform.anchorMin = new Vector2(x * xInterval + xMid, y * yInterval + yMid);
            // anchorMax uses (x + 1) * xInterval + xMid, the centre of the cell to the right, so
            // the line joins the two cell centres.
            newTransform.anchorMax = new Vector2((x + 1) * xInterval + xMid, y * yInterval + yMid);
            newTransform.anchoredPosition = Vector2.zero;
            newTransform.sizeDelta = new Vector2(0f, 2f);

            GridElement gridElementRight = GetGrid(x + 1, y);
            gridElementRight.lineLeft = newLineRight;
            SetGrid(gridElementRight, x + 1, y);
        }

        // The current cell is written back last, because the local copy holds both the copied
        // lines and the new ones.
        SetGrid(gridElement, x, y);
    }

    /// <summary>
    /// Offsets choose the slot: negative x is left, positive x is right, negative y is down, and
    /// anything else is up. The method returns false when a line exists, the neighbour is outside
    /// the grid or the neighbour cell is empty. It reads grid.element.Skill, so the cell at x, y
    /// must hold an element whenever a neighbour does.
    /// </summary>
    private bool IsOffsetValid (ref GridElement grid, int x, int y, int xOffset, int yOffset)
    {
        Image existingLine = xOffset < 0 ? grid.lineLeft : xOffset > 0 ? grid.lineRight : yOffset < 0 ? grid.lineDown : grid.lineUp;

        if (existingLine != null)
        {
            return false;
        }

        int newX = x + xOffset;
        int newY = y + yOffset;

        if (newX < 0 || newX >= gridWidth)
        {
            return false;
        }

        if (newY < 0 || newY >= gridHeight)
        {
            return false;
        }

        GridElement offsetElement = GetGrid(newX, newY);

        if (offsetElement.element == null)
        {
            return false;
        }

        return offsetElement.element.Skill.IsDependency(grid.element.Skill) || grid.element.Skill.IsDependency(offsetElement.element.Skill);
    }
}
