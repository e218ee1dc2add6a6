/*
 * Turns a Light component on or off from three inputs: the light mode pushed through the global
 * callback system, the unimportant-lights graphics setting, and the light's own enabled state,
 * captured the first time Initialise runs. OnEnable records that state and registers for mode
 * changes, and each mode or graphics change recomputes the result in UpdateLight. Flat mode always
 * switches the light off.
 */
using System;
using UnityEngine;
// ReSharper disable MemberCanBePrivate.Global

[RequireComponent(typeof(Light))]
[DisallowMultipleComponent]
public class ZS_IngameLight : ZS_OnGraphicsChanged, ZS_IOnChangeLightMode
{
	[SerializeField, HideInInspector] private CachedComponent<Light> lightBehaviour;

	[SerializeField] private bool isLightUnimportant = false;
	private ELightMode currentMode;
	private bool isLightEnabled;
	private bool areUnimportantLightsEnabled;

	public ZS_IngameLight()
	{
		lightBehaviour = new CachedComponent<Light>(this, ESourceOfCachedComponent.Self, true, true, false, false);
	}

	private Light LightBehaviour { get { return lightBehaviour.GetComponent; } }

	bool isSet = false;
	void Initialise()
	{
		if (isSet)
			return;

		isSet = true;

		isLightEnabled = LightBehaviour.enabled;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		Initialise();
		GlobalCallbackSystem.RegisterCallback<ZS_IOnChangeLightMode>(this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnChangeLightMode>(this);
	}

	protected void UpdateLight()
	{
		Initialise();

		switch (currentMode)
		{
			case ELightMode.Default:
				// Example: an unimportant light that started enabled stays on only while the
				// graphics setting allows unimportant lights, while an important one ignores that
				// setting.
				LightBehaviour.enabled = isLightEnabled && (!isLightUnimportant || areUnimportantLightsEnabled);
				break;
			case ELightMode.Flat:
				LightBehaviour.enabled = false;
				break;
			default:
				throw new NotImplementedException(currentMode.ToString());
		}
	}
	
	void ZS_IOnChangeLightMode.OnChangeLightMode( ELightMode lightMode )
	{
		currentMode = lightMode;

		UpdateLight();
	}

	public override void OnGraphicsOptionsChanged(GraphicsSettings before, GraphicsSettings after)
	{
		base.OnGraphicsOptionsChanged(before, after);

		areUnimportantLightsEnabled = after.LightQuality.enableUnimportantLights;
		UpdateLight();
	}
}
