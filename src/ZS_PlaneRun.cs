/*
 * Runs one plane-run strike between this object's position and a target. A projector marks a
 * width-by-length strip toward the target. StartBarrage launches three coroutines in parallel: one
 * lays alternating flares along the strip, one fires the weapon at random points inside it, and
 * one sweeps a jet projector across. Each coroutine sets its own finished flag and calls
 * StageFinished, and the object destroys itself once all three are done. SetStartPosition supplies
 * the owning player that every shot is credited to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class spawns all effects associated with the plane run support ability
/// </summary>
public class ZS_PlaneRun : ZS_MonoBehaviour
{
	[SerializeField]
	private Projector projector;
	[SerializeField]
	private Transform target;
	[SerializeField]
	private float width = 10f;
	[SerializeField]
	private float length = 10f;

	[SerializeField]
	private ZS_PooledParticleSystem particleSystemPrefab;

	[SerializeField]
	private FlareInfo flareInfo;
	[SerializeField]
	private FiringInfo firingInfo;
	[SerializeField]
	private JetInfo jetInfo;

	public ZS_PlaneWeaponBase weapon;

	[Serializable]
	private class FlareInfo
	{
		public bool finished;
		public float spawnEvery = 1f;
		public float spacingPadding = 0.5f;
		public float initDelay = 1f;

		public float spawnEverySeconds = 0.5f;
		public float flareLife = 10f;
	}
	[Serializable]
	private class FiringInfo
	{
		public bool finished;
		public int count = 10;
		public float initDelay = 1f;

		public float spawnEverySeconds = 0.5f;
	}
	[Serializable]
	private class JetInfo
	{
		public Projector jetProjector;

		public bool finished;
		public float initDelay = 1f;

		public float speed = 10f;
		public float startDistance = 100f;
		public float endDistance = 100f;
	}

	protected void Awake()
	{
		UpdateProjector();

		// turn off projector:
		jetInfo.jetProjector.gameObject.SetActive(false);
	}

	private ZS_ConnectedPlayerObject owningPlayer;
	public void SetStartPosition(ZS_ConnectedPlayerObject player, ZS_Vector3 position)
	{
		owningPlayer = player;

		transform.position = position;

		// Also moves the target to the same point before refreshing the projector.
		SetTargetPosition(position);
	}
	public void SetTargetPosition(ZS_Vector3 position)
	{
		target.position = position;
		UpdateProjector();
	}

	[ContextMenu("Start Barrage")]
	public void StartBarrage()
	{
		StartCoroutine(SpawnFlares());
		StartCoroutine(FireOrdonnance());
		StartCoroutine(PerformJet());
	}

	private void UpdateProjector()
	{
		ZS_Vector3 dir3 = target.localPosition.normalized;
		// A normalized target direction whose planar part is zero, such as a target straight
		// above, falls back to +z.
		if (new ZS_Vector2(dir3.x, dir3.z).magnitude <= 0f)
		{
			// use a default direction as the target is at the projectors exact position
			dir3 = new ZS_Vector3(0f, 0f, 1f);
		}

		// The projector sits halfway along the strip at height 20, with orthographic size half the
		// length and aspect width over length; width 10 and length 20 give size 10 and aspect 0.5.
		ZS_Vector3 newProjectorPosition = dir3 * length * 0.5f;
		projector.transform.localPosition = new ZS_Vector3(newProjectorPosition.x, 20f, newProjectorPosition.z);

		float yRotation = ZS_Utilities.CalculateAngleDegAdjusted(new ZS_Vector2(dir3.x, dir3.z));
		projector.transform.localEulerAngles = new Vector3(projector.transform.localEulerAngles.x, yRotation, projector.transform.localEulerAngles.z);

		projector.orthographicSize = length * 0.5f;
		projector.aspectRatio = width / length;
	}

	/// <summary>
	/// Picks a point inside the quad by bilinear interpolation: percHori 1 gives the left edge and
	/// 0 the right, percVert 1 the top edge and 0 the bottom. For example, 0.25 and 0.5 land a
	/// quarter of the way from right to left, midway between top and bottom.
	/// </summary>
	private static Vector3 RandomPosition(Vector3 topLeft, Vector3 topRight, Vector3 bottomRight, Vector3 bottomLeft, out float percVert)
	{
		percVert = RandWrapper.Random(0f, 1f);
		float percHori = RandWrapper.Random(0f, 1f);

		Vector3 a = topLeft * percHori + (topRight * (1f - percHori));
		Vector3 b = bottomLeft * percHori + (bottomRight * (1f - percHori));

		return a * percVert + b * (1f - percVert);
	}

	private void StageFinished()
	{
		// Only the last of the three stages to finish passes this check and destroys the object.
		if (firingInfo.finished && flareInfo.finished && jetInfo.finished)
		{
			OnFinished();
		}
	}
	private void OnFinished()
	{
		Destroy(gameObject);
	}

	private IEnumerator PerformJet()
	{
		jetInfo.jetProjector.gameObject.SetActive(true);

		Vector3 forwardVector = new Vector3(target.localPosition.x, 0f, target.localPosition.z).normalized;
		// Starts startDistance behind the origin at the projector's current height; 100 plus 100
		// at speed 10 takes about 20 seconds.
		Vector3 startPosition = forwardVector * -jetInfo.startDistance;
		startPosition.y = jetInfo.jetProjector.transform.localPosition.y;
		float distanceTraveled = 0f;
		float totalDistance = jetInfo.startDistance + jetInfo.endDistance;

		float yRotation = ZS_Utilities.CalculateAngleDegAdjusted(new ZS_Vector2(forwardVector.x, forwardVector.z));
		jetInfo.jetProjector.transform.localEulerAngles = new Vector3(jetInfo.jetProjector.transform.localEulerAngles.x, yRotation, jetInfo.jetProjector.transform.localEulerAngles.z);

		while (distanceTraveled < totalDistance)
		{
			distanceTraveled += Time.deltaTime * jetInfo.speed;

			jetInfo.jetProjector.transform.localPosition = startPosition + (forwardVector * distanceTraveled);

			yield return null;
		}

		jetInfo.finished = true;
		StageFinished();
	}
	private IEnumerator FireOrdonnance()
	{
		yield return new WaitForSeconds(firingInfo.initDelay);

		// The strip runs length along the target direction from this object's position and width
		// across it; each shot comes down from the projector's height onto a random point of it.
		Vector3 forwardOffset = target.localPosition.normalized * length;
		Vector3 sideOffset = Vector3.Cross(target.localPosition.normalized, Vector3.up) * (width * 0.5f);
		Vector3 start = transform.position;

		for (int i = 0; i < firingInfo.count; i++)
		{
			// The far corners are start plus forwardOffset and the near corners are start, each
			// widened by sideOffset; with the defaults, shots land over about 1 + 10 × 0.5 = 6
			// seconds.
			Vector3 position = RandomPosition(start + forwardOffset - sideOffset, start + forwardOffset + sideOffset, start + sideOffset, start - sideOffset, out _);
			Vector3 from = new Vector3(position.x, projector.transform.position.y, position.z);
			weapon.Fire(owningPlayer, gameObject, ZS_EFaction.Human, from, position, ZS_WeaponTrigger.TriggerState.Pressed);

			yield return new WaitForSeconds(firingInfo.spawnEverySeconds);
		}

		firingInfo.finished = true;
		StageFinished();
	}
	private IEnumerator SpawnFlares()
	{
		yield return new WaitForSeconds(flareInfo.initDelay);

		Vector3 forwardOffset = target.localPosition.normalized;
		// for simplicity sake simply jump along the main line and hop from left to right and back, a small w
		Vector3 sideOffset = Vector3.Cross(forwardOffset, Vector3.up);

		Gizmos.color = Color.yellow;
		
		// A step of zero or less would never advance the loop below, so it is forced to a small
		// positive value.
		if (flareInfo.spawnEvery <= 0f)
		{
			flareInfo.spawnEvery = 0.01f;
		}
		
		// Example: length 10, padding 0.5 and step 1 spawn flares at 0.5 through 9.5, ten flares
		// alternating one unit to each side. If length is under twice the padding, no flare spawns
		// and the stage finishes after the delay.
		for (float forwardDistance = flareInfo.spacingPadding; forwardDistance <= length - flareInfo.spacingPadding; forwardDistance += flareInfo.spawnEvery)
		{
			Vector3 position = transform.position + (forwardOffset * forwardDistance) + sideOffset;

			// invert sideoffset to move the particle to the other side
			sideOffset = -sideOffset;
			
			var ps = ZS_GlobalPoolingSystem.SpawnPrefab(particleSystemPrefab, position);
			ps.SetLife(flareInfo.flareLife);
			
			yield return new WaitForSeconds(flareInfo.spawnEverySeconds);
		}

		flareInfo.finished = true;
		StageFinished();
	}
}
