/*
 * Holds the current light mode, broadcasts it to registered ZS_IOnChangeLightMode listeners and,
 * on each LateUpdate, makes the render settings' ambient mode and colour match it. The handler
 * passed to AddInitialState gives a listener the current mode directly. SetDefault and
 * SetFlatColour change the mode and broadcast it through a pooled helper object.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
// ReSharper disable CommentTypo

public class ZS_IngameLightManager : Singleton<ZS_IngameLightManager>
{
	private AmbientMode defaultAmbientMode = AmbientMode.Skybox;
	private Color defaultAmbientLight;

	private ELightMode currentLightMode;
	
	protected override void OnEnable()
	{
		base.OnEnable();
		defaultAmbientMode = AmbientMode.Skybox;
		// The ambient colour is captured on enable so that Default mode can restore it after Flat
		// mode has replaced it with white.
		defaultAmbientLight = RenderSettings.ambientLight;

		GlobalCallbackSystem.AddInitialState<ZS_IOnChangeLightMode>(OnChangeLightModeInit);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GlobalCallbackSystem.RemoveInitialState<ZS_IOnChangeLightMode>(OnChangeLightModeInit);
	}
	
	[ContextMenu("SetDefault")]
	public void SetDefault()
	{
		currentLightMode = ELightMode.Default;
		SendCallback();
	}

	[ContextMenu("SetFlatColour")]
	public void SetFlatColour()
	{
		currentLightMode = ELightMode.Flat;
		SendCallback();
	}

	private void SendCallback()
	{
		if (GlobalCallbackSystem.ShouldCall<ZS_IOnChangeLightMode>())
		{
			ZS_OnChangeLightModeHelper obj =
				ObjectPoolingSystem.GetInstance<ZS_OnChangeLightModeHelper>();
			obj.Update(currentLightMode);
			GlobalCallbackSystem.CallCallback(obj);
			// The helper returns to the pool only after all callbacks have run, so listeners
			// should not hold on to it.
			obj.Release();
		}
	}

	protected void LateUpdate()
	{
		AmbientMode mode;
		Color col;

		switch (currentLightMode)
		{
			case ELightMode.Default:
				mode = defaultAmbientMode;
				col = defaultAmbientLight;
				break;
			case ELightMode.Flat:
				mode = AmbientMode.Flat;
				col = Color.white;
				break;
			default:
				throw new NotImplementedException(currentLightMode.ToString());
		}

		// Writing only on change means a frame whose mode and colour already match leaves the
		// render settings untouched.
		if (RenderSettings.ambientMode != mode)
			RenderSettings.ambientMode = mode;

		if (RenderSettings.ambientLight != col)
			RenderSettings.ambientLight = col;
	}
	
	private void OnChangeLightModeInit(ZS_IOnChangeLightMode callback)
	{
		callback.OnChangeLightMode(currentLightMode);
	}

	public class ZS_OnChangeLightModeHelper : PooledObject, ICallbackSystemStruct<ZS_IOnChangeLightMode>
	{
		private ELightMode lightMode;

		public void Update(ELightMode lightMode)
		{
			this.lightMode = lightMode;
		}

		void ICallbackSystemStruct<ZS_IOnChangeLightMode>.Call(ZS_IOnChangeLightMode callback)
		{
			callback.OnChangeLightMode(lightMode);
		}
	}
}
