/*
 * Each time it is enabled, sets its own GameObject's active state from allowOnGold.
 */
using UnityEngine;

public class ZS_EnableObjectOn : ZS_MonoBehaviour
{
	[SerializeField]
	private bool allowOnEditor = true;

	[SerializeField]
	private bool allowOnDevelopment = true;

	[SerializeField]
	private bool allowOnGold = true;

	protected void OnEnable()
	{
		base.gameObject.SetActive(allowOnGold);
	}
}
