/*
 * Two enums: five zombie flame effect kinds, and seven loading states declared in order from
 * filling to waitingAfterShrinking.
 */
using System;
using UnityEngine;

[Serializable]
public enum ZombieFlameEffect
{
	Fire,
	Ice,
	Fireworks_Rockets,
	Fireworks_Bouque,
	Fireworks_Strobe
}

public enum LoadingStatus
{
	filling,
	waitingAfterTarget,
	waitingAfterFilled,
	increasingRadius,
	waitingAfterRadius,
	shrinking,
	waitingAfterShrinking
}
