/*
 * Holds a single inspector flag, expectedStaticState, which defaults to true.
 */
using UnityEngine;

public class ZS_EnsureAllObjectsStaticState : ZS_MonoBehaviour
{
    [SerializeField]
    private bool        expectedStaticState = true;
}
