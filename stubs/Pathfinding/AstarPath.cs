// Stand-in for the path-finding package's AstarPath: holds no graphs, so scanning and graph updates have nothing to rebuild (paths are straight lines).
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
	public NavGraph[] graphs = new NavGraph[0];

	public void Scan(NavGraph[] graphsToScan = null)
	{
	}

	public void UpdateGraphs(Bounds bounds)
	{
	}
}
