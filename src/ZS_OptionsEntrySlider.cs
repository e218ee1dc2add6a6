/*
 * Options row that picks one string from a list by index, stepping left or right. Initialise
 * stores the three delegates and builds one hidden Text clone per value. UpdateSettings hides
 * every clone, reads and clamps the index, shows only the clone at that index, and enables the
 * scroll buttons by position. Scrolling wraps the index and writes it through setState. Refresh
 * rebuilds the clones from getValues when the set of values changes.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class ZS_OptionsEntrySlider : ZS_OptionsEntrySingle
{
    [SerializeField] private Text textPrefab = null;
    [SerializeField] private Button scrollLeft = null;
    [SerializeField] private Button scrollRight = null;

    /// <summary>
    /// Use this to return the current setting as an int
    /// </summary>
    private Func<int> getState = null;

    /// <summary>
    /// Use this to change the setting based on an index
    /// </summary>
    private Action<int> setState = null;

    /// <summary>
    /// Use this to get an array of the current values available.
    /// </summary>
    private Func<string[]> getValues = null;

    /// <summary>
    /// textList runs parallel to the values array, and currentIndex selects which entry is visible.
    /// </summary>
    private Text[] textList;
    private int currentIndex = 0;

    protected override void OnInitialse()
    {
        base.OnInitialse();
        // The template stays hidden; the clones are made as its siblings under the same parent.
        textPrefab.gameObject.SetActive(false);
    }

    [ContextMenu(nameof(ScrollRight))]
    public void ScrollRight()
    {
        Scroll(1);
    }

    [ContextMenu("SrollLeft")]
    public void ScrollLeft()
    {
        Scroll(-1);
    }

    private void Scroll(int offset)
    {
        // The new index is wrapped by ZS_Utilities.WrapNumber between 0 and the clone count before
        // it is written to the setting.
        currentIndex = ZS_Utilities.WrapNumber(currentIndex + offset, 0, textList.Length);
        setState(currentIndex);
    }

    public void Initialise(string text, string tooltip, Func<string[]> getValues, Func<int> getCurrentState, Action<int> setCurrentState, Func<bool> isActive)
    {
        BaseInitialise(text, tooltip, isActive);

        setState = setCurrentState;
        getState = getCurrentState;
        this.
            getValues = getValues;

        // Clearing first stops a repeated Initialise from leaving old clones behind.
        CleanupList();
        CreateList(getValues());
    }

    private void CleanupList()
    {
        // Nothing has been built yet on the first call.
        if (textList == null)
            return;

        foreach (var text in textList)
        {
            Destroy(text.gameObject);
        }

        textList = null;
    }

    private void CreateList(string[] values)
    {
        textList = new Text[values.Length];

        for (var index = 0; index < textList.Length; index++)
        {
            textList[index] = Instantiate(textPrefab, textPrefab.transform.parent);
            textList[index].text = values[index];
            textList[index].gameObject.SetActive(false);
        }
    }
    
    public override void UpdateSettings()
    {
        base.UpdateSettings();

        foreach (Text text in textList)
        {
            text.gameObject.SetActive(false);
        }

        // Forces the stored index into range; with 3 values, 7 becomes 2 and -1 becomes 0. With no
        // values the upper bound is Max(0, -1) = 0.
        currentIndex = Mathf.Clamp(getState(), 0, Mathf.Max(0, textList.Length - 1));

        try
        {
            // This check matters for an empty list, where the index is 0 but there is no clone to
            // show.
            if (textList.Length > currentIndex)
            {
                textList[currentIndex].gameObject.SetActive(true);
            }
        }
        catch (IndexOutOfRangeException)
        {
            // Logs the index, the clone count and up to the first five values, to show what was
            // out of range.
            var getValue = getValues();
            string array = "";
            
            for (var index = 0; index < Mathf.Min(getValue.Length, 5); index++)
            {
                var element = getValue[index];
                array += $"'{element}', ";
            }

            DebugWrapper.LogException($"OOB, {currentIndex} {textList.Length} = {array}, {UnityUtilities.GetFullName(this)}");
        }
        catch (Exception e)
        {
            DebugWrapper.LogException(e);
        }

        // Left is disabled at index 0 or when the list is empty; right is disabled at the last
        // index.
        scrollLeft.interactable = currentIndex != 0 && textList.Length != 0;
        scrollRight.interactable = currentIndex != textList.Length - 1;
    }

    /// <summary>
    /// The rebuilt clones start hidden until the next UpdateSettings shows one.
    /// </summary>
    public override void Refresh()
    {
        base.Refresh();

        CleanupList();
        CreateList(getValues());
    }
}
