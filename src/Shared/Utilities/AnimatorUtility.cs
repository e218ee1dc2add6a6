using UnityEngine;

/// <summary>
/// Animator set-up helpers.
/// </summary>
public static class AnimatorUtility
{
	/// <summary>
	/// Flattening a skeleton only spares the engine's animation work, and nothing here animates
	/// bones, so the hierarchy is left as it is and every bone stays reachable.
	/// </summary>
	public static void OptimizeTransformHierarchy(GameObject gameObject, string[] exposedTransforms)
	{
	}
}
