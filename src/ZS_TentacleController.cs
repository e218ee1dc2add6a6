/*
 * Stretches a tentacle mesh between two body points, a fixed TentacleFrom and a movable TentacleTo
 * tip. When the player body changes, it looks up those parts, gives the mesh this instance's
 * material copy and applies the stored active flag. UpdateTargetByDistance moves the tip toward a
 * position, capped at a given length. It then centres, scales and orients the mesh between the two
 * points and retiles the texture along its length.
 */
using UnityEngine;

public class ZS_TentacleController : MonoBehaviour, ZS_IOnPlayerBodyChanged, GlobalCallbackSystem.LocalCallbackInterface, GlobalCallbackSystem.CallbackInterface
{
	Transform transformFrom;
	Transform transformTo;
	MeshRenderer meshRenderer;
	[SerializeField]
	Material tentacleMaterial;

	const float meshHeight = 1.0f;
	bool active = false;

	protected void Awake()
	{
		// A per-instance copy, so texture scale changes do not touch the shared material asset.
		tentacleMaterial = Instantiate(tentacleMaterial);
		GetComponent<ZS_CharacterControl>().OnPlayerBodyChanged.Register(this);
	}

	void ZS_IOnPlayerBodyChanged.OnPlayerBodyChanged(ZS_CharacterControl characterControl, ZS_PlayerBodyInfo playerBody)
	{
		Transform transformFrom = playerBody.GetFromCollection("TentacleFrom");
		Transform transformTo = playerBody.GetFromCollection("TentacleTo");
		Transform tentacle = playerBody.GetFromCollection("Tentacle");

		meshRenderer = tentacle.GetComponentInChildren<MeshRenderer>();
		this.transformFrom = transformFrom;
		this.transformTo = transformTo;

		// Reapplies the stored flag, so a SetActive call made before any body arrived still takes
		// effect.
		meshRenderer.gameObject.SetActive(active);
		transformTo.gameObject.SetActive(active);

		meshRenderer.material = tentacleMaterial;
	}


	public bool UpdateTargetByDistance(ZS_Vector3 position, float distance)
	{
		bool hitExactTarget = false;

		ZS_Vector3 dist = position - transformFrom.position;
		float d = dist.magnitude;
		// For example, with distance 5, a target 3 away puts the tip on the target, returns true
		// and uses 3 as the length; a target 8 away puts the tip 5 units along the direction to
		// it.
		if (d <= distance)
		{
			hitExactTarget = true;
			distance = d;
			transformTo.position = position;
		}
		else
		{
			Vector3 start = transformFrom.position;
			ZS_Vector3 vec = position - start;
			ZS_Vector3 dir = vec.normalized;
			transformTo.position = start + dir * distance;
		}

		Vector3 middlePoint = (transformTo.transform.position + transformFrom.transform.position) / 2.0f;
		Transform tentacleTransform = meshRenderer.transform;
		tentacleTransform.position = middlePoint;

		Vector3 tentacleScale = tentacleTransform.localScale;
		// The Y scale is set to half the length between the two points.
		tentacleScale = new Vector3(tentacleScale.x, distance * 0.5f, tentacleScale.z);
		tentacleTransform.localScale = tentacleScale;
		tentacleTransform.LookAt(transformTo);

		// Applied after LookAt, which has just aimed the mesh at the tip.
		tentacleTransform.localEulerAngles = ((ZS_Vector3)meshRenderer.transform.localEulerAngles)
												.AddComponent(ZS_Vector3.Component.X, 90.0f);
		if (Application.isPlaying)
		{
			// The tiling follows the length-to-width scale ratio, so the texture repeats rather
			// than stretching as the tentacle grows; this runs only in play mode.
			float scale = meshRenderer.transform.localScale.y / tentacleTransform.localScale.x;
			Material mat = meshRenderer.material;
			mat.mainTextureScale = new Vector2(mat.mainTextureScale.x, scale);
		}

		return hitExactTarget;
	}

	public bool UpdateTargetByPerc(Vector3 position, float percCompleated)
	{
        // The fraction is of the full distance, so 0.5 puts the tip halfway to the target; it
        // reports a hit only when the fraction reaches the whole distance.
        return UpdateTargetByDistance(position, (position - transformFrom.position).magnitude * percCompleated);
    }

	/// <summary>
	/// Measures from the base to the tip.
	/// </summary>
	public float GetDistanceToHead()
	{
		return (transformFrom.position - transformTo.position).magnitude;
	}
	public float GetPercentageToTarget(Vector3 position)
    {
		Vector3 head = transformFrom.position;
		Vector3 tail = transformTo.position;

		// A ratio of squared distances: a tip 2 from the base with the target 4 away gives 4/16 =
		// 0.25, not 0.5.
		return (head - tail).sqrMagnitude / (head - position).sqrMagnitude;
    }
	/// <summary>
	/// The flag is stored so OnPlayerBodyChanged can apply it later; the null checks cover calls
	/// made before any body is set.
	/// </summary>
	public void SetActive(bool isActive)
	{
		active = isActive;
		if (meshRenderer != null)
			meshRenderer.gameObject.SetActive(isActive);
		if(transformTo != null)
			transformTo.gameObject.SetActive(isActive);
	}

}
