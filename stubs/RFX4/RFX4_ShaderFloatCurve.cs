// Stand-in for the effects package's RFX4_ShaderFloatCurve: the time multiplier of a shader value's curve; nothing is drawn.
using UnityEngine;

public class RFX4_ShaderFloatCurve : MonoBehaviour
{
	public float GraphTimeMultiplier = 1f;
}
