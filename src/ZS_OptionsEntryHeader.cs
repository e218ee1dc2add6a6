/*
 * Header row: label, tooltip and activity predicate only, with no setting behind it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ZS_OptionsEntryHeader : ZS_OptionsEntry
{
    public void Initialise(string text, string tooltip, Func<bool> isActive)
    {
        BaseInitialise(text, tooltip, isActive);
    }
}
