// Stand-in for the path-finding package's Pathfinding.Path and OnPathDelegate: a calculated path as its list of points.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public delegate void OnPathDelegate(Path p);

	public class Path
	{
		public List<Vector3> vectorPath = new List<Vector3>();
	}
}
