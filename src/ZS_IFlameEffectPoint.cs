/*
 * Flame point contract: start with a pooled particle prefab, then pause or stop.
 */
using UnityEngine;

public interface ZS_IFlameEffectPoint
{
	void StartFlames(ZS_PooledParticleSystem prefab);
	void PauseFlames();
	void StopFlames();
}
