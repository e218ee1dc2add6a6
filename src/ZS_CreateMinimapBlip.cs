/*
 * Routes the disable interface to the virtual OnDisableInternal, which turns this component off or
 * on; subclasses extend it to manage their blips.
 */
using UnityEngine;

public class ZS_CreateMinimapBlip : ZS_MonoBehaviour, ZS_IDisableInterface
{
	void ZS_IDisableInterface.OnDisable(bool shouldDisable)
	{
		OnDisableInternal(shouldDisable);
	}

	[SerializeField]
	protected float zOffset;

	protected virtual void OnDisableInternal(bool shouldDisable)
	{
		enabled = !shouldDisable;
	}

	[SerializeField]
	protected Color colour = Color.white;
}
