/*
 * Positions a crosshair image, shows or hides it, and restyles it whenever game options change. It
 * listens for option changes only while enabled. The chosen cursor colour maps to a Unity colour,
 * with red for unknown values. The object is scaled uniformly by the cursor size, clamped to 0.1
 * to 3. Changes made while it is disabled are not applied until the next change arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_UICrosshair2 : ZS_MonoBehaviour, ZS_IOnGameOptionsChanged
{
	[SerializeField]
	private RectTransform rect;

	[SerializeField]
	private Image targetImage;

	protected void Awake() {
	}

	protected void OnEnable() {
		GlobalCallbackSystem.RegisterCallback<ZS_IOnGameOptionsChanged>(this);
	}

	protected void OnDisable() {
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnGameOptionsChanged>(this);
	}

	public void SetPosition(ZS_Vector3 screenPoint) {
		// Only x and y of the point are used, as the image's anchored position.
		targetImage.rectTransform.anchoredPosition = screenPoint.XY;
	}

	public void Enable(bool isEnabled) {
		// Deactivating the object also unregisters the options callback through OnDisable.
		if(base.gameObject.activeSelf != isEnabled) {
			gameObject.SetActive(isEnabled);
		}
	}

	void ZS_IOnGameOptionsChanged.OnGameOptionsChanged(GameSettings before, GameSettings after) {
		switch(after.cursorColour) {
			case GameSettings.ECursorColour.Red: {
				targetImage.color = Color.red;
				break;
			}
			case GameSettings.ECursorColour.White: {
				targetImage.color = Color.white;
				break;
			}
			case GameSettings.ECursorColour.Green: {
				targetImage.color = Color.green;
				break;
			}
			case GameSettings.ECursorColour.Blue: {
				targetImage.color = Color.blue;
				break;
			}
			case GameSettings.ECursorColour.Yellow: {
				targetImage.color = Color.yellow;
				break;
			}
			default: {
				Debug.LogWarning("This colour hasn't been implemented '" + after.cursorColour + "', defaulting to red");
				targetImage.color = Color.red;
				break;
			}
		}
		float cursorSize = Mathf.Clamp(after.cursorSize, 0.1f, 3);
		transform.localScale = new Vector3(cursorSize, cursorSize, cursorSize);
	}
}
