using UnityEngine;

/// <summary>
/// Physics queries made with a collider's own shape.
/// </summary>
public static class PhysicsWrapper
{
	/// <summary>
	/// Fills results with the colliders on layerMask that overlap the capsule where it stands;
	/// returns how many were found.
	/// </summary>
	public static int OverlapCapsuleNonAlloc(CapsuleCollider capsule, Collider[] results, int layerMask)
	{
		return OverlapCapsuleNonAlloc(capsule, capsule.transform.position, results, layerMask);
	}

	/// <summary>
	/// As above, with the capsule's transform moved to position.
	/// </summary>
	public static int OverlapCapsuleNonAlloc(CapsuleCollider capsule, Vector3 position, Collider[] results, int layerMask)
	{
		Transform transform = capsule.transform;
		Vector3 lossyScale = transform.lossyScale;
		Vector3 scale = new Vector3(Mathf.Abs(lossyScale.x), Mathf.Abs(lossyScale.y), Mathf.Abs(lossyScale.z));

		// direction 0, 1 and 2 run the capsule along local x, y and z; the radius scales with the
		// larger of the other two axes.
		Vector3 axis;
		float axisScale;
		float radiusScale;
		switch (capsule.direction)
		{
		case 0:
			axis = Vector3.right;
			axisScale = scale.x;
			radiusScale = Mathf.Max(scale.y, scale.z);
			break;
		case 2:
			axis = Vector3.forward;
			axisScale = scale.z;
			radiusScale = Mathf.Max(scale.x, scale.y);
			break;
		default:
			axis = Vector3.up;
			axisScale = scale.y;
			radiusScale = Mathf.Max(scale.x, scale.z);
			break;
		}

		float radius = capsule.radius * radiusScale;
		float halfLine = Mathf.Max(capsule.height * axisScale * 0.5f - radius, 0f);
		Quaternion rotation = transform.rotation;
		Vector3 centre = position + rotation * Vector3.Scale(capsule.center, lossyScale);
		Vector3 offset = rotation * axis * halfLine;
		return Physics.OverlapCapsuleNonAlloc(centre - offset, centre + offset, radius, results, layerMask);
	}
}
