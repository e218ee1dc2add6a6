// Stand-in for the path-finding package's Pathfinding.GraphUpdateScene: the penalty a region adds and the bounds it covers (its collider's, else its renderer's).
using UnityEngine;

namespace Pathfinding
{
	public class GraphUpdateScene : MonoBehaviour
	{
		public int penaltyDelta;

		public Bounds GetBounds()
		{
			Collider collider = GetComponent<Collider>();
			if (collider != null)
			{
				return collider.bounds;
			}
			Renderer renderer = GetComponent<Renderer>();
			if (renderer != null)
			{
				return renderer.bounds;
			}
			return new Bounds(transform.position, Vector3.zero);
		}
	}
}
