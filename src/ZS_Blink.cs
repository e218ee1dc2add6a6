/*
 * Turns a child object on and off in a loop while this component is enabled, with an optional
 * random start delay and random jitter on each phase.
 */
using System.Collections;
using UnityEngine;

public class ZS_Blink : ZS_MonoBehaviour
{
	[SerializeField]
	private Transform parent;

	[SerializeField]
	private float eachDelayOffset = 0.1f;

	[SerializeField]
	private float blinkOn = 1f;

	[SerializeField]
	private float blinkOff = 1f;

	[SerializeField]
	private float randomStartOffsetMin;

	[SerializeField]
	private float randomStartOffsetMax;

	protected void OnEnable()
	{
		// Any loop already running is stopped and the child is hidden, so each enable starts a
		// fresh cycle from the hidden state.
		StopAllCoroutines();
		parent.gameObject.SetActive(false);
		StartCoroutine(Blink());
	}

	private IEnumerator Blink()
	{
		// The start delay is used when either bound is zero or above.
		if (randomStartOffsetMin >= 0f || randomStartOffsetMax >= 0f)
		{
			yield return new WaitForSeconds(RandWrapper.Random(randomStartOffsetMin, randomStartOffsetMax));
		}
		while (true)
		{
			parent.gameObject.SetActive(true);
			// Each phase is shifted by up to eachDelayOffset either way; with blinkOn 1 and an
			// offset of 0.1, the child stays visible for 0.9 to 1.1 seconds.
			yield return new WaitForSeconds(blinkOn + RandWrapper.Random(-eachDelayOffset, eachDelayOffset));
			parent.gameObject.SetActive(false);
			yield return new WaitForSeconds(blinkOff + RandWrapper.Random(-eachDelayOffset, eachDelayOffset));
		}
	}
}
