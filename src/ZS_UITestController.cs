/*
 * Holds a reference to UI test parameters and a target transform, with no behaviour defined here.
 */
using UnityEngine;

public class ZS_UITestController : ZS_MonoBehaviour
{
	[ SerializeField ]
	private ZS_UITestParameters testParameters;

	[ SerializeField ]
	private Transform targetTransform;
}
