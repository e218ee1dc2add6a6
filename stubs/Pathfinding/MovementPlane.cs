// Stand-in for the path-finding package's Pathfinding.Util.IMovementPlane and GraphTransform: the plane agents move in; the identity transform is the XZ plane.
using UnityEngine;

namespace Pathfinding.Util
{
	public interface IMovementPlane
	{
		Vector2 ToPlane(Vector3 point);
	}

	public class GraphTransform : IMovementPlane
	{
		public static readonly GraphTransform identityTransform = new GraphTransform();

		public Vector2 ToPlane(Vector3 point)
		{
			return new Vector2(point.x, point.z);
		}
	}
}
