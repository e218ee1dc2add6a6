using UnityEngine;

/// <summary>
/// A pooled RFX4 effect. Hiding it lets the effect fade out and then returns it to the pool.
/// </summary>
[RequireComponent(typeof(RFX4_EffectSettings))]
public class ZS_RFX4EffectSettings : ZS_PoolObject
{
	[SerializeField]
	[HideInInspector]
	private CachedComponent<RFX4_EffectSettings> effectSettings;

	public ZS_RFX4EffectSettings()
	{
		effectSettings = new CachedComponent<RFX4_EffectSettings>(this, ESourceOfCachedComponent.OnSelf, true, true);
	}

	public bool IsVisible
	{
		get { return effectSettings.GetComponent.IsVisible; }
		set
		{
			RFX4_EffectSettings settings = effectSettings.GetComponent;
			settings.IsVisible = value;
			if (!value)
			{
				SetLife(settings.FadeoutTime);
			}
		}
	}
}
