/*
 * Draws a laser line from this object along its forward axis and, in LateUpdate, cuts it at the
 * first blocking surface within MaxLength. With passThroughSmallHit on, hits are sorted by
 * distance, and the first that has no ZS_PhysicsProperties or whose hitSmall.canBeHit matches the
 * flag stops the beam. Otherwise a single raycast against checkAgainst decides.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class ZS_Laser : ZS_MonoBehaviour
{
	[SerializeField][HideInInspector] private CachedComponent<LineRenderer>	lineRenderer;
	[SerializeField] private LayerMask			checkAgainst;

	private LineRenderer						LineRenderer			{ get { return lineRenderer.GetComponent; } }
	[SerializeField] private bool passThroughSmallHit = true;

	private float								maxLength				= 500;
	public float								MaxLength				{ get { return maxLength;} set {  maxLength = value; } }

	public Material								CurrentMaterial	{ set { LineRenderer.material = value; } }

	private float currentDistance = float.MaxValue;

	public ZS_Laser()
	{
		lineRenderer = new CachedComponent<LineRenderer>(this, default(ESourceOfCachedComponent), true, true, false, false);
	}

	protected void	LateUpdate()
	{
		LineRenderer	line = LineRenderer;
		if(line.enabled)
		{
			Transform	t = transform;
			Vector3		origin = t.position;
			Vector3		forward = t.forward;
			Ray			ray = new Ray(origin, forward);

			float dis = maxLength;
			if (passThroughSmallHit)
			{
				ZS_RaycastCache cache = ObjectPoolingSystem.GetInstance<ZS_RaycastCache>();

				int hitCount = Physics.RaycastNonAlloc(ray, cache.hits, maxLength, checkAgainst);
				cache.SortByDistance(hitCount);

				for (int i = 0; i < hitCount; i++)
				{
					ZS_PhysicsProperties physics = cache.hits[i].collider.GetComponent<ZS_PhysicsProperties>();
					if(!physics)
					{
						dis = cache.hits[i].distance;
						break;
					}
					else if (physics.hitSmall.canBeHit == passThroughSmallHit)
					{
						dis = cache.hits[i].distance;
						break;
					}
				}

				cache.Release();
			}
			else
			{
				RaycastHit	hit;
				if (Physics.Raycast(ray, out hit, maxLength, checkAgainst))
				{
					dis = hit.distance;
				}
			}

			// The end point is moved into local space so its z is the beam length along the local
			// forward axis; with no hit it stays at maxLength.
			Vector3 point = transform.InverseTransformPoint(origin + forward * dis);

			// currentDistance starts at float.MaxValue, so the first frame always sets the end
			// point; later frames touch the line only when the length changes.
			if(currentDistance != point.z)
			{
				line.SetPosition(1, new Vector3(0, 0, currentDistance = point.z));
			}
		}
	}
}
