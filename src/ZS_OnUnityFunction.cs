/*
 * Base for components that forward a Unity message to a UnityEvent; each subclass calls Call from
 * its own message method.
 */
using UnityEngine;
using UnityEngine.Events;


public class ZS_OnUnityFunction : ZS_MonoBehaviour
{
    public UnityEvent           OnCallback;

    protected void              Call()
    {
        OnCallback.Invoke();
    }

    /// <summary>
    /// An existing T on the object is reused, so repeated calls add listeners to one component
    /// instead of adding more components.
    /// </summary>
    protected static void       ListenOn<T>(GameObject gameObject, UnityAction action) where T : ZS_OnUnityFunction
    {
        T funcInstance = gameObject.GetComponent<T>();
        if (funcInstance == null)
        {
            funcInstance = gameObject.AddComponent<T>();
        }

        funcInstance.OnCallback.AddListener(action);
    }
}
