/*
 * Squashes a set of transforms vertically while the wire is in contact. SetAnimationInContact
 * stores the state and enables a late-update callback. Each callback moves a Y scale toward
 * targetY, or back to 1, at a fixed speed, and the callback disables itself once the value
 * arrives.
 */
using System;
using UnityEngine;

public class ZS_BuildingBarbedWireAnimation : ZS_MonoBehaviour, IOnExternalLateUpdate
{
	private float currentY = 1;
	[SerializeField] private float targetY = 0.75f;
	[SerializeField] private MoveTowards moveTowardsParams = new MoveTowards(1);

	[SerializeField] private Transform[] transforms;
	[SerializeField] private ExternalLateUpdate externalLateUpdate;

	protected override void OnValidate()
	{
		base.OnValidate();

		if (externalLateUpdate == null)
		{
			externalLateUpdate = GetOrAddComponent<ExternalLateUpdate>();
		}
	}

	private bool isInContact = false;

	[Serializable]
	private struct MoveTowards
	{
		private float value;
		[SerializeField] private float speed;

		public MoveTowards(float defaultValue)
		{
			this.value = defaultValue;
			speed = 0.0f;
		}

		/// <summary>
		/// Steps value toward target by speed times deltaTime and returns true on arrival. At speed
		/// 1 with 0.1 s steps from 1 toward 0.75, it gives 0.9, then 0.8, then snaps to 0.75.
		/// </summary>
		public bool Update(float deltaTime, float target, out float outVal)
		{
			float EstimatedDirection = target - this.value;
			float DistanceFrom = Mathf.Abs(EstimatedDirection);
			float Direction = Mathf.Sign(EstimatedDirection);

			float ChangeValue = speed * deltaTime;

			// its there
			if (DistanceFrom < ChangeValue)
			{
				value = target;
				outVal = value;

				return true;
			}

			value += ChangeValue * Direction;
			outVal = value;

			return false;
		}
	}

	void IOnExternalLateUpdate.OnExternalLateUpdate()
	{
		float Value;
		bool Stop;

		Stop = moveTowardsParams.Update(Time.deltaTime, isInContact ? targetY : 1.0f, out Value);

		if (Stop)
		{
			externalLateUpdate.SetCallback(this, false);
		}

		foreach (Transform trans in transforms)
		{
			if (trans == null)
			{
				continue;
			}

			Vector3 scale = trans.localScale;
			scale.y = Value;
			trans.localScale = scale;
		}
	}

	public void SetAnimationInContact(bool inContact)
	{
		// A repeated call with the same state does nothing, so the callback is only re-armed on a
		// real change.
		if (this.isInContact == inContact)
		{
			return;
		}

		this.isInContact = inContact;
		externalLateUpdate.SetCallback(this, true);
	}
}
