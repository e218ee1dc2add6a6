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

	private float lastT = float.MaxValue;

	protected override void OnValidate()
	{
		base.OnValidate();
		EnsureNotStatic(parent);
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		// Phase boundaries: with bottom 2, rising 3, top 1, fall 0.5 the cycle is 6.5s and t=5.2
		// lies in the top phase.
		float num = timeBottom;
		float num2 = num + timeRising;
		float num3 = num2 + timeTop;
		float num4 = num3 + timeFall;
		float num5 = Time.time % num4;
		// The cycle time wraps back toward zero once per cycle, so a drop below the previous value
		// marks a new cycle; the float.MaxValue start makes the first frame play too.
		if (lastT > num5)
		{
			audioSource.Play();
		}
		lastT = num5;
		float num6;
		if (num5 < num)
		{
			num6 = minHeight;
		}
		else if (num5 < num2)
		{
			float percent = UnityUtilities.CalculatePercentage(num5, num, num2);
			num6 = UnityUtilities.ApplyPercentage(percent, minHeight, maxHeight);
		}
		else if (num5 < num3)
		{
			num6 = maxHeight;
		}
		else
		{
			float percent2 = UnityUtilities.CalculatePercentage(num5, num3, num4);
			num6 = UnityUtilities.ApplyPercentage(percent2, maxHeight, minHeight);
		}
		Vector3 localPosition = parent.localPosition;
		localPosition.y = num6;
		parent.localPosition = localPosition;
	}
}
