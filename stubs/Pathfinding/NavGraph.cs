// Stand-in for the path-finding package's Pathfinding.NavGraph: the type AstarPath's graph list holds; no graph is ever made.
namespace Pathfinding
{
	public abstract class NavGraph
	{
	}
}
