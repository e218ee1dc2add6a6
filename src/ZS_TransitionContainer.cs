/*
 * Moves a float towards a target on each Update, either at a fixed rate per second or by a
 * fraction of the remaining gap, and hands every new value to the callback. The result reports
 * whether the target was reached and whether it was zero.
 */
using UnityEngine;
using System;

[Serializable]
public struct ZS_TransitionContainer
{
	public enum EResult
	{
		FinishedDisable,
		FinishedEnable,
		Progressed,
	}

	enum EUpdateType
	{
		Time,
		Dampen,
	}




	float									currentVal;
	float									targetVal;
	Action<float>							valueCallback;

	public Action<float> Callback { set { valueCallback = value; } }


	[SerializeField]
	EUpdateType								updateType;

	[SerializeField]
	[ConditionalEnable("updateType", EUpdateType.Time)]
	float									transitionSpeedTime;

	[SerializeField]
	[ConditionalEnable("updateType", EUpdateType.Dampen)]
	float									dampen;

	[SerializeField]
	[ConditionalEnable("updateType", EUpdateType.Dampen)]
	float									dampenSnap;


	public EResult Update(float t)
	{
		switch (updateType)
		{
			case EUpdateType.Time: return UpdateTime(t);
			case EUpdateType.Dampen: return UpdateDampen(t);
			default: throw new NotImplementedException(updateType.ToString());
		}
	}

	EResult UpdateTime(float t)
	{
		float diff = targetVal - currentVal;
		float absDiff = Mathf.Abs(diff);
		float speed = transitionSpeedTime * t;

		// Snaps once the gap is smaller than one step: at speed 2 and 0.1 s per step, a gap of
		// 0.15 finishes, while a gap of 0.3 moves by 0.2.
		if (absDiff < speed)
		{
			UpdateValue(targetVal);

			if (currentVal == 0.0f) // 0 == closed == disable panel
				return EResult.FinishedDisable;
			else
				return EResult.FinishedEnable;
		}
		else
		{
			UpdateValue(currentVal + (speed * Mathf.Sign(diff)));
			return EResult.Progressed;
		}
	}

	EResult UpdateDampen(float t)
	{
		float diff = targetVal - currentVal;
		if (Mathf.Abs(diff) < dampenSnap)
		{
			UpdateValue(targetVal);

			if (currentVal == 0.0f) // 0 == closed == disable panel
				return EResult.FinishedDisable;
			else
				return EResult.FinishedEnable;
		}
		else
		{
			// Each call moves a fixed fraction of the gap regardless of t: with dampen 0.5, a gap
			// of 1 becomes 0.5, then 0.25, until it drops under dampenSnap.
			UpdateValue(currentVal + (diff * dampen));
			return EResult.Progressed;
		}
	}

	public void SetTarget(float val, bool instantanious = false)
	{
		targetVal = val;

		if (instantanious)
		{
			UpdateValue(val);
		}
	}

	void UpdateValue(float val)
	{
		currentVal = val;

		if (valueCallback != null)
			valueCallback(val);
	}
}
