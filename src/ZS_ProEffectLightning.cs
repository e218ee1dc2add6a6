/*
 * Stretches a pooled lightning effect between two points and plays it once. PerformLightning
 * places the effect at the first point and scales its local Z to the distance between the points.
 * It sizes the light, turns the effect toward the target, then runs an enable and disable cycle.
 * That cycle switches the animators' "Enabled" bool and, after disableDelay, returns the effect to
 * the pool through Kill. isEnabled and disablingCoroutine are shared between SetCustomActive and
 * DisableWithDelay.
 */
using System.Collections;
using UnityEngine;


public class ZS_ProEffectLightning : ZS_PoolObject
{
    [SerializeField]
    private Light               lightningLight              = null;

    [SerializeField]
    private Animator[]          lightningAnimators          = null;


    [SerializeField]
    private float               disableDelay                = 0.5f;

    private Vector3             targetPoint                 = default;

    private RaycastHit          hit                         = default;
    private float               elapsedTime                 = 0f;

    private Coroutine           disablingCoroutine          = null;

    private bool                isEnabled                   = false;



    public void                 PerformLightning(Vector3 target1, Vector3 target2)
    {
        transform.position          = target1;
        targetPoint                 = target2;

        float distance              = Vector3.Distance(target1, targetPoint);
        Vector3 localScale          = transform.localScale;

        // Z scale equals the distance and the light range is twice it. For example, points 4 units
        // apart give a Z scale of 4 and a range of 8.
        localScale.z                = distance;
        lightningLight.range        = distance * 2f;

        transform.localScale        = localScale;

        // Enabling and then disabling in the same call sets the animators to true now. The disable
        // coroutine clears them only after waiting one frame.
        SetCustomActive(true);
        SetCustomActive(false);
        transform.LookAt(targetPoint);
    }

    private IEnumerator         DisableWithDelay()
    {
        // Waiting one frame lets the animators see "Enabled" as true before it is cleared.
        yield return null;

        foreach (Animator anim in lightningAnimators)
        {
            anim.SetBool("Enabled", false);
        }

        yield return new WaitForSeconds(disableDelay);

        Kill();
    }

    public void                 SetCustomActive(bool value)
    {
        // A call with the current value does nothing, so a second disable does not start a second
        // coroutine.
        if (isEnabled == value)
        {
            return;
        }

        isEnabled = value;

        if (value == true)
        {
            // Stopping the pending disable keeps an earlier DisableWithDelay from killing the
            // effect after it has been enabled again.
            if (disablingCoroutine != null)
            {
                StopCoroutine(disablingCoroutine);
            }

            gameObject.SetActive(true);

            foreach (Animator anim in lightningAnimators)
            {
                anim.SetBool("Enabled", true);
            }
        }
        else
        {
            disablingCoroutine      = StartCoroutine(DisableWithDelay());
        }
    }
}
