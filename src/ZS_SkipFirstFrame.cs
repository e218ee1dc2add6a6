/*
 * Each time it is enabled, deactivates the listed objects and reactivates them one frame later
 * through a coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

public class ZS_SkipFirstFrame : ZS_MonoBehaviour
{
	[SerializeField]
	private GameObject[] toControl;

	protected void OnEnable() {
		// Stops any earlier pending reactivation before scheduling a new one.
		StopAllCoroutines();
		Activate(false);
		StartCoroutine(Perform());
	}

	private IEnumerator Perform() {
		for(int i = 0;i < 1;++i) {
			yield return null;
		}
		Activate(true);
	}

	private void Activate(Boolean toActivate) {
		foreach(GameObject item in toControl) {
			item.SetActive(toActivate);
		}
	}
}
