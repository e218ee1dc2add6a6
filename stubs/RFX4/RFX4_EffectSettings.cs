// Stand-in for the effects package's RFX4_EffectSettings: whether an effect shows and how long it fades out; nothing is drawn.
using UnityEngine;

public class RFX4_EffectSettings : MonoBehaviour
{
	public bool IsVisible = true;
	public float FadeoutTime = 1.5f;
}
