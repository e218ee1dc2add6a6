using System.Collections;
using UnityEngine;


public class ZS_HudElementController : ZS_MonoBehaviour, ZS_IOnHudElementEnabled
{
    [SerializeField]
    ZS_HudElement[] associatedElements;
    [SerializeField]
    CanvasGroupTransition transition;
    [SerializeField]
    float delay;

#if UNITY_EDITOR
    protected override void OnValidate()
    {
        base.OnValidate ();
    }
#endif

    protected void OnEnable ()
    {
        GlobalCallbackSystem.RegisterCallback<ZS_IOnHudElementEnabled> (this);
    }
    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnHudElementEnabled>(this);
    }
    IEnumerator EnableCoroutineDelayed(ZS_HudElement[] elementList, bool enabled, float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds (delay);
        }

        EnableInternal (elementList, enabled);
    }
    void EnableInternal(ZS_HudElement[] elementList, bool enabled)
    {
        if (enabled)
        {
            bool contains = false;
            foreach(var a in associatedElements)
            {
                foreach(var b in elementList)
                {
                    if(a == b)
                    {
                        contains = true;
                        break;
                    }
                }
                if(contains)
                {
                    break;
                }
            }

            Enable (contains);
        }
    }
    void ZS_IOnHudElementEnabled.OnHudElementEnabled(ZS_HudElement[] elementList, bool enabled)
    {
        if(delay > 0f)
        {
            StartCoroutine (EnableCoroutineDelayed (elementList, enabled, delay));
        }
        else
        {
            EnableInternal (elementList, enabled);
        }
    }
    void Enable(bool enable)
    {
        transition.Enable (enable);
    }
}
