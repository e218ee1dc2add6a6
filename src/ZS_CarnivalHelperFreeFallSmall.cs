/*
 * Moves a ride up and down through a repeating cycle: it waits at the bottom, rises in a straight
 * line, holds at the top, then falls in a straight line. The phase is game time modulo the cycle
 * length. A sound plays whenever the phase wraps back to the start.
 */
using UnityEngine;

public class ZS_CarnivalHelperFreeFallSmall : ZS_CarnivalHelper
{
	[SerializeField]
	private Transform parent;

	[SerializeField]
	private float minHeight;

	[SerializeField]
	private float maxHeight;

	[SerializeField]
	private float timeBottom;

	[SerializeField]
	private float timeRising;

	[SerializeField]
	private float timeTop;

	[SerializeField]
	private float timeFall;

	[SerializeField]
	private AudioSource audioSource;

	/// <summary>
	/// Starting at float.MaxValue makes the first update count as a wrap, so the sound plays once
	/// at startup.
	/// </summary>
	private float lastT = float.MaxValue;

	protected override void OnValidate()
	{
		base.OnValidate();
		EnsureNotStatic(parent);
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		float bottomEnd = timeBottom;
		float risingEnd = bottomEnd + timeRising;
		float topEnd = risingEnd + timeTop;
		float cycleLength = topEnd + timeFall;
		// Example with phase times of 2, 3, 1 and 1: the cycle lasts 7 s, so at Time.time 10 the
		// phase is 3. That is one second into the rise, giving a height one third of the way from
		// min to max.
		float t = Time.time % cycleLength;
		if (lastT > t)
		{
			audioSource.Play();
		}
		lastT = t;
		float height;
		if (t < bottomEnd)
		{
			height = minHeight;
		}
		else if (t < risingEnd)
		{
			float risePercent = UnityUtilities.CalculatePercentage(t, bottomEnd, risingEnd);
			height = UnityUtilities.ApplyPercentage(risePercent, minHeight, maxHeight);
		}
		else if (t < topEnd)
		{
			height = maxHeight;
		}
		else
		{
			float fallPercent = UnityUtilities.CalculatePercentage(t, topEnd, cycleLength);
			height = UnityUtilities.ApplyPercentage(fallPercent, maxHeight, minHeight);
		}
		Vector3 localPosition = parent.localPosition;
		localPosition.y = height;
		parent.localPosition = localPosition;
	}
}
