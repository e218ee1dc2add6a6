/*
 * Singleton whose scripts run before nearly all others in each frame, because of its very low
 * execution order.
 */
using UnityEngine;

[DefaultExecutionOrder(-100000)]
public class ZS_Scene : Singleton<ZS_Scene>
{
}
