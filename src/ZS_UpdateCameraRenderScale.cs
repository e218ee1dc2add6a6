/*
 * Listens for options changes and checks the camera's render target against the new screen width,
 * height and rendering scale. Width, height and scale are cached and nothing happens until one of
 * them changes or no render texture exists. At a scale of 1 any render texture is released, the
 * raw image hidden and the camera renders straight to the screen; other scales would make a
 * texture of the scaled size, show it in the raw image and render the camera into it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_UpdateCameraRenderScale : ZS_MonoBehaviour, ZS_IOnOptionsChanged, GlobalCallbackSystem.GlobalCallbackInterface, GlobalCallbackSystem.LocalCallbackInterface, GlobalCallbackSystem.CallbackInterface
{
	[SerializeField]
	[HideInInspector]
	private CachedComponent<Camera> localCamera;

	[SerializeField]
	private RawImage rawImage;

	private RenderTexture renderTexture;

	private int previousResolutionWidth;

	private int previousResolutionHeight;

	private float previousScale;

	private Camera LocalCamera
	{
		get
		{
			return localCamera.GetComponent;
		}
	}

	public ZS_UpdateCameraRenderScale()
	{
		// Looks for the Camera among this object's children.
		localCamera = new CachedComponent<Camera>(this, ESourceOfCachedComponent.Children, true, true, false, false);
	}

	protected void OnEnable()
	{
		// Hidden until a scaled render texture exists to show.
		rawImage.gameObject.SetActive(value: false);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnOptionsChanged>(this);
	}

	protected void OnDisable()
	{
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnOptionsChanged>(this);
	}

	void ZS_IOnOptionsChanged.OnOptionsChanged(OptionsContainer before, OptionsContainer after)
	{
		UpdateRenderTarget(after.windowSettings.resolutionWidth, after.windowSettings.resolutionHeight, after.graphicsSettings.renderingScale);
	}

	private void UpdateRenderTarget(int resolutionWidth, int resolutionHeight, float scale)
	{
		if (renderTexture == null || previousResolutionWidth != resolutionWidth || previousResolutionHeight != resolutionHeight || previousScale != scale)
		{
			// The values are cached before the clamp, so the next check compares against what the
			// options asked for.
			previousResolutionWidth = resolutionWidth;
			previousResolutionHeight = resolutionHeight;
			previousScale = scale;
			// Both bounds are 1, so the scale used below is 1 whatever the options set.
			scale = Mathf.Clamp(scale, 1f, 1f);
			if (scale == 1f)
			{
				if (renderTexture != null)
				{
					rawImage.texture = null;
					renderTexture = null;
					rawImage.gameObject.SetActive(value: false);
					LocalCamera.targetTexture = null;
				}
				return;
			}
			int width = Mathf.FloorToInt((float)resolutionWidth * scale);
			int height = Mathf.FloorToInt((float)resolutionHeight * scale);
			renderTexture = new RenderTexture(width, height, 32, RenderTextureFormat.ARGB32);
			renderTexture.Create();
			rawImage.texture = renderTexture;
			rawImage.gameObject.SetActive(value: true);
			LocalCamera.targetTexture = renderTexture;
		}
	}
}
