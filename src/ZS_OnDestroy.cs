/*
 * Raises the inherited callback event when Unity destroys the object; ListenOn attaches the
 * component when needed and subscribes the action.
 */
using UnityEngine;
using UnityEngine.Events;


public class ZS_OnDestroy : ZS_OnUnityFunction
{
    protected void              OnDestroy()
    {
        Call();
    }

    public static new void       ListenOn(GameObject gameObject, UnityAction action)
    {
        ZS_OnUnityFunction.ListenOn<ZS_OnDestroy>(gameObject, action);
    }
}
