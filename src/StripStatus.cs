/*
 * Four strip states with explicit values, filling 0 to waiting 3.
 */
using UnityEngine;
using UnityEngine.UI;

public enum StripStatus
{
	filling = 0,
	filled = 1,
	shrinking = 2,
	waiting = 3
}
