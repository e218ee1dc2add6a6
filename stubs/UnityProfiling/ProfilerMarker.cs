// Stand-in for the engine's Unity.Profiling namespace: the game only imports it, so it holds ProfilerMarker, which measures nothing.
namespace Unity.Profiling
{
	public struct ProfilerMarker
	{
	}
}
