// Stand-in for the path-finding package's Pathfinding.Seeker: a path is the straight line from start to end, handed to the callback at once.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public class Seeker : MonoBehaviour
	{
		public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
		{
			var path = new Path { vectorPath = new List<Vector3> { start, end } };
			if (callback != null) callback(path);
			return path;
		}
	}
}
