/*
 * Makes a character's materials pulse with an emissive colour. When the body changes, each
 * renderer's material is paired with a copy whose emission map is a white texture. EnableBlink
 * swaps in the copies, and Update, which runs only while the component is enabled, fades the pulse
 * in over half a second. When blinking is turned off, Update fades the pulse out and then puts the
 * original materials back and disables itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZS_CharacterMaterialBlink : ZS_MonoBehaviour, ZS_IOnPlayerBodyChanged, GlobalCallbackSystem.LocalCallbackInterface, GlobalCallbackSystem.CallbackInterface
{
	private ZS_CharacterMaterialBlink()
	{
		this.characterControl = new CachedComponent<ZS_CharacterControl>(this, ESourceOfCachedComponent.Self, true, true, false, false);
	}

	private ZS_CharacterControl CharacterControl
	{
		get
		{
			return this.characterControl.GetComponent;
		}
	}

	protected void Awake()
	{
		// Registers in Awake rather than OnEnable because the component turns itself on and off
		// while it blinks.
		this.CharacterControl.OnPlayerBodyChanged.Register(this);
	}

	protected void Update()
	{
		// If blinking has never been turned on, there is nothing to animate, so the component
		// switches itself off.
		if (this.blinkTimeOn <= 0f)
		{
			base.enabled = false;
			return;
		}
		float timeElapsedOn = Time.time - this.blinkTimeOn;
		float lerpValue;
		if (this.isBlinkEnabled)
		{
			lerpValue = UnityUtilities.CalculatePercentage(timeElapsedOn, 0f, kEnableTime, true);
		}
		else
		{
			// The fade-out is measured from the off time, but the pulse phase below still counts
			// from the on time, so the wave keeps going as it fades.
			lerpValue = 1f - UnityUtilities.CalculatePercentage(Time.time - this.blinkTimeOff, 0f, kEnableTime, true);
			if (lerpValue <= 0f)
			{
				base.enabled = false;
			}
		}
		// Also catches the case where the fade-out above has just reached zero, so the original
		// materials are restored in that same frame.
		if (base.enabled)
		{
			// The sine is mapped from -1..1 to 0..1; when blinking starts the value is 0.5, and it
			// goes through a full cycle about every 1.57 seconds (2π × 0.25).
			float t = (Mathf.Sin(timeElapsedOn / ZS_CharacterMaterialBlink.kBlinkSpeed) + 1f) * 0.5f;
			Color b = Color.Lerp(Color.black, this.blinkColour, t * lerpValue);
			foreach (ZS_CharacterMaterialBlink.RendererContainer rendererContainer in this.rendererContainers)
			{
				rendererContainer.renderer.material = rendererContainer.instMaterial;
				rendererContainer.instMaterial.SetColor(ZS_CharacterMaterialBlink.kShaderColor, b);
			}
		}
		else
		{
			foreach (ZS_CharacterMaterialBlink.RendererContainer rendererContainer2 in this.rendererContainers)
			{
				rendererContainer2.renderer.material = rendererContainer2.originalMaterial;
			}
		}
	}

	void ZS_IOnPlayerBodyChanged.OnPlayerBodyChanged(ZS_CharacterControl characterControl, ZS_PlayerBodyInfo playerBody)
	{
		// Looks for renderers under the parent of the body's transform, so sibling objects such as
		// attachments blink as well.
		Renderer[] componentsInChildren = playerBody.transform.parent.GetComponentsInChildren<Renderer>();
		if (this.rendererContainers == null)
		{
			this.rendererContainers = new List<ZS_CharacterMaterialBlink.RendererContainer>();
		}
		this.rendererContainers.Clear();
		// Rebuilt from scratch on each body change, so renderers from the previous body are
		// dropped.
		this.rendererContainers.Capacity = componentsInChildren.Length;
		foreach (Renderer renderer in componentsInChildren)
		{
			ZS_CharacterMaterialBlink.RendererContainer item = new ZS_CharacterMaterialBlink.RendererContainer
			{
				renderer = renderer,
				originalMaterial = renderer.material,
				instMaterial = UnityEngine.Object.Instantiate<Material>(renderer.material)
			};
			// A white emission map lets the emission colour alone decide the glow across the whole
			// surface.
			item.instMaterial.SetTexture(ZS_CharacterMaterialBlink.kShaderTexture, this.whiteTexture);
			this.rendererContainers.Add(item);
		}
	}

	public void EnableBlink(bool enable, Color colour)
	{
		if (this.isBlinkEnabled && enable)
		{
			DebugWrapper.LogException("The blinking is already enabled somewhow", DebugWrapper.ErrorSeverity.Developer);
		}
		this.isBlinkEnabled = enable;
		if (enable)
		{
			this.blinkTimeOn = Time.time;
			this.blinkColour = colour;
			foreach (ZS_CharacterMaterialBlink.RendererContainer rendererContainer in this.rendererContainers)
			{
				rendererContainer.renderer.material = rendererContainer.instMaterial;
				// Starts from black so the fade-in begins with no glow.
				rendererContainer.instMaterial.SetColor(ZS_CharacterMaterialBlink.kShaderColor, Color.black);
			}
		}
		else
		{
			this.blinkTimeOff = Time.time;
		}
		// Enabled in both cases: turning on starts the pulse and turning off runs the fade-out,
		// which then disables the component.
		base.enabled = true;
	}

	private static int kShaderColor = Shader.PropertyToID("_EmissionColor");

	private static int kShaderTexture = Shader.PropertyToID("_EmissionMap");

	[SerializeField]
	[HideInInspector]
	private CachedComponent<ZS_CharacterControl> characterControl;

	[SerializeField]
	private Texture whiteTexture;

	private List<ZS_CharacterMaterialBlink.RendererContainer> rendererContainers;

	private bool isBlinkEnabled;

	private Color blinkColour;

	private float blinkTimeOn;

	private float blinkTimeOff;

	private const float kEnableTime = 0.5f;

	private const float kBlinkSpeed = 0.25f;

	private struct RendererContainer
	{
		public Renderer renderer;

		public Material originalMaterial;

		public Material instMaterial;
	}
}
