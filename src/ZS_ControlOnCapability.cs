/*
 * When enabled, keeps its GameObject active only if State equals shouldEnable.
 */
using UnityEngine;

public class ZS_ControlOnCapability : ZS_MonoBehaviour
{
    [SerializeField]
    bool shouldEnable = default;

    protected virtual bool State { get; }

    new protected void OnEnable()
    {
        gameObject.SetActive(shouldEnable == State);
    }
}
