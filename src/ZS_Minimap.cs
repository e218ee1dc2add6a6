/*
 * Drives a minimap camera: it sizes the orthographic view to scanDistance and keeps a set of
 * expanding pulse rings in step with time. Each LateUpdate it also pulls minimap blips that lie
 * beyond blipRangeLimit onto the edge of that circle.
 */
using System.Collections.Generic;

using UnityEngine;

public class ZS_Minimap : ZS_MonoBehaviour
{
	[SerializeField]
	private float scanSpeed = 1f;
	[SerializeField]
	private float blipRangeLimit = 5f;
	[SerializeField]
	private float scanDistance = 5f;
	[SerializeField]
	private float pulseDistance = 5f;
	[SerializeField]
	private float pulseEvery = 2f;
	[SerializeField]
	private Transform root;

	[SerializeField]
	private ZS_MinimapPulse prefabPulse;
	private List<ZS_MinimapPulse> pulses = new List<ZS_MinimapPulse>();

	private Camera minimapCamera;

	private float lastPulse = float.MinValue;
	private float relativeTime;

	protected void Awake()
	{
		// Example: scanDistance 5, scanSpeed 1 and pulseEvery 2 give ceil(2.5) = 3 rings, and the
		// prefab itself serves as the first ring.
		int totalCirclesNeeded = Mathf.CeilToInt(scanDistance / scanSpeed / pulseEvery);

		Transform pulseParent = prefabPulse.transform.parent;
		pulses.Add(prefabPulse);
		for (int i = 1; i < totalCirclesNeeded; i++)
		{
			pulses.Add(Instantiate(prefabPulse, pulseParent));
		}

		foreach (var item in pulses)
		{
			item.gameObject.SetActive(true);
			item.Create(root);
		}

		GetComponent(out minimapCamera);
		minimapCamera.orthographicSize = scanDistance;
	}

	protected override void OnValidate()
	{
		base.OnValidate();
	}

	private void UpdatePulsePositions()
	{
		int count = pulses.Count;
		if (count == 0)
		{
			return;
		}

		float curr = Time.time;
		curr %= pulseEvery;


		Vector3 pos = transform.position;

		for (int j = 0; j < count; j++)
		{
			var current = pulses[j];

			// Rings are spaced pulseEvery seconds apart: with Time.time % 2 = 0.5, speed 1 and
			// pulseDistance 5, the radii are 0.5, 2.5 and 4.5.
			float time = curr + (pulseEvery * j);
			current.currentScanDistance = time * scanSpeed;
			current.currentScanDistance = Mathf.Clamp(current.currentScanDistance, 0f, pulseDistance);

			current.transform.position = pos;
			current.UpdateCircle();
		}
	}

	protected void LateUpdate()
	{
		UpdatePulsePositions();

		//update our blips
		var pos = transform.position;
		var pos2 = new ZS_Vector2(pos.x, pos.z);

		float sqrLimit = blipRangeLimit * blipRangeLimit;
		
		foreach (var item in ZS_MinimapBlip.MinimapBlips)
		{
			var blipPos = item.GetCurrentPositions();
			var blipPos2 = new ZS_Vector2(blipPos.x, blipPos.z);

			var diff2D = blipPos2 - pos2;
			// Blips past the limit go onto the circle: a limit of 5 and an offset of (6,8) give
			// direction (0.6,0.8) and a position of centre plus (3,4). Closer blips get local
			// position (0,0).
			if (diff2D.sqrMagnitude > sqrLimit)
			{
				var dir = diff2D.normalized;
				item.SetPosition(pos2 + (dir * blipRangeLimit));
			}
			else
			{
				item.SetLocalPosition(0f, 0f);
			}
		}
	}
}
