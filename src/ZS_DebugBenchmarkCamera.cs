/*
 * Holds two inspector-assigned cameras, a main and a benchmark camera, with no behaviour of its
 * own.
 */
using UnityEngine;

public class ZS_DebugBenchmarkCamera : MonoBehaviour
{
    [SerializeField]
    private Camera  mainCamera;
    [SerializeField]
    private Camera  benchmarkCamera;
}
