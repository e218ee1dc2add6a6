// Stand-in for the path-finding package's Pathfinding.PathInterpolator: a point moving along a path's segments.
using System.Collections.Generic;
using Pathfinding.Util;
using UnityEngine;

namespace Pathfinding
{
	public class PathInterpolator
	{
		List<Vector3> path;
		int segmentIndex;
		// Distance from the start of the current segment.
		float distanceAlongSegment;

		public bool valid
		{
			get { return path != null && path.Count >= 2; }
		}

		Vector3 SegmentStart { get { return path[segmentIndex]; } }
		Vector3 SegmentEnd { get { return path[segmentIndex + 1]; } }

		public Vector3 position
		{
			get
			{
				Vector3 delta = SegmentEnd - SegmentStart;
				float length = delta.magnitude;
				return length > 0.00001f ? SegmentStart + delta * (distanceAlongSegment / length) : SegmentStart;
			}
		}

		public float remainingDistance
		{
			get
			{
				float distance = (SegmentEnd - SegmentStart).magnitude - distanceAlongSegment;
				for (int i = segmentIndex + 1; i < path.Count - 1; i++)
				{
					distance += (path[i + 1] - path[i]).magnitude;
				}
				return distance;
			}
		}

		public void SetPath(List<Vector3> path)
		{
			this.path = path;
			segmentIndex = 0;
			distanceAlongSegment = 0;
		}

		/// <summary>
		/// Moves to the point where the path leaves the circle around circleCenter3D, measured in the
		/// movement plane; stays at the path's end when the end is inside the circle.
		/// </summary>
		public void MoveToCircleIntersection2D(Vector3 circleCenter3D, float radius, IMovementPlane transform)
		{
			if (!valid)
			{
				return;
			}
			Vector2 center = transform.ToPlane(circleCenter3D);
			while (segmentIndex < path.Count - 2 && (transform.ToPlane(SegmentEnd) - center).sqrMagnitude <= radius * radius)
			{
				segmentIndex++;
				distanceAlongSegment = 0;
			}
			Vector2 start = transform.ToPlane(SegmentStart);
			Vector2 direction = transform.ToPlane(SegmentEnd) - start;
			float planeLength = direction.magnitude;
			float fraction = 1f;
			if (planeLength > 0.00001f)
			{
				direction /= planeLength;
				Vector2 toStart = start - center;
				float dot = toStart.x * direction.x + toStart.y * direction.y;
				float discriminant = Mathf.Max(0f, dot * dot - (toStart.sqrMagnitude - radius * radius));
				fraction = Mathf.Clamp01((-dot + Mathf.Sqrt(discriminant)) / planeLength);
			}
			distanceAlongSegment = fraction * (SegmentEnd - SegmentStart).magnitude;
		}
	}
}
