/*
 * Raises the inherited callback event whenever the object is disabled; ListenOn attaches the
 * component when needed and subscribes the action.
 */
using UnityEngine;
using UnityEngine.Events;


public class ZS_OnDisable : ZS_OnUnityFunction
{
    protected void              OnDisable()
    {
        Call();
    }

    public static new void       ListenOn(GameObject gameObject, UnityAction action)
    {
        ZS_OnUnityFunction.ListenOn<ZS_OnDisable>(gameObject, action);
    }
}
