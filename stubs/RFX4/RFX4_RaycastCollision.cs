// Stand-in for the effects package's RFX4_RaycastCollision: the point where a ray along the object's forward axis hits a collider.
using UnityEngine;

public class RFX4_RaycastCollision : MonoBehaviour
{
	public float RaycastDistance = 100f;

	public bool GetPosition(out Vector3 pos)
	{
		RaycastHit hit;
		if (Physics.Raycast(transform.position, transform.forward, out hit, RaycastDistance))
		{
			pos = hit.point;
			return true;
		}
		pos = Vector3.zero;
		return false;
	}
}
