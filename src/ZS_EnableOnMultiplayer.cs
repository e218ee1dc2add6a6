/*
 * Each time it is enabled, sets its own GameObject's active state from shouldEnableWith.
 */
using UnityEngine;

public class ZS_EnableOnMultiplayer : ZS_MonoBehaviour
{
	[SerializeField]
	private bool shouldEnableWith = true;

	[SerializeField]
	private bool shouldEnableWithout = true;

	protected void OnEnable()
	{
		base.gameObject.SetActive(shouldEnableWith);
	}
}
