/*
 * Base type for events sent through ZS_UIElement.CallEvent; handlers select events by subclass.
 */
using UnityEngine;

public class ZS_UIEvent
{
}
