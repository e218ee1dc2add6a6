/*
 * Displays frame timing in UI Text fields as a persistent singleton that is created on demand.
 * OnAwake turns the two frame-delta texts on and the CPU and GPU texts off, then allocates a
 * reusable StringBuilder only for the texts active at that moment. LateUpdate refreshes each text
 * that is active in the hierarchy through UpdateText, which clears and refills that text's
 * builder. Show loads the prefab from Resources when no instance exists, then toggles the whole
 * GameObject.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class ShowFPS : PersistentSingleton<ShowFPS> {
	[SerializeField]
	private Text textFrameDelta;
	[SerializeField]
	private Text textFrameDeltaSmooth;
	[SerializeField]
	private Text textCPUTime;
	[SerializeField]
	private Text textGPUTime;
	/// <summary>
	/// Share of the remaining gap that the smoothed delta closes each frame: 0 freezes it, and 1
	/// makes it equal to the raw delta.
	/// </summary>
	[SerializeField, Range(0,1)]
	private float deltaSmoothRate		= 0.01f;

	private float lastDeltaSmooth;

	StringBuilder stringBuilder_frameDelta;
	StringBuilder stringBuilder_frameDeltaSmooth;
	StringBuilder stringBuilder_CPUTime;
	StringBuilder stringBuilder_GPUTime;

	protected override void OnAwake() {
		base.OnAwake();

		textFrameDelta.gameObject.SetActive(true);
		textFrameDeltaSmooth.gameObject.SetActive(true);
		textCPUTime.gameObject.SetActive(false);
		textGPUTime.gameObject.SetActive(false);

		if (textFrameDelta.gameObject.activeInHierarchy) {
			stringBuilder_frameDelta = new StringBuilder(10);
		}
		if (textFrameDeltaSmooth.gameObject.activeInHierarchy) {
			stringBuilder_frameDeltaSmooth = new StringBuilder(10);
		}
		if (textCPUTime.gameObject.activeInHierarchy) {
			stringBuilder_CPUTime = new StringBuilder(10);
		}
		if (textGPUTime.gameObject.activeInHierarchy) {
			stringBuilder_GPUTime = new StringBuilder(10);
		}
	}

	private void ShowInternal(bool show) {
		gameObject.SetActive(show);
	}

	protected void LateUpdate() {
		if (textFrameDelta.gameObject.activeInHierarchy) {
			UpdateText(ref textFrameDelta, ref stringBuilder_frameDelta, "{0:0.00}", Time.unscaledDeltaTime * 1000);
		}
		if (textFrameDeltaSmooth.gameObject.activeInHierarchy) {
			// Exponential smoothing that starts from 0. With rate 0.01, a smoothed 0.016 s and a
			// raw 0.033 s frame give 0.016 + 0.01 * 0.017 = 0.01617, shown as 16.17.
			lastDeltaSmooth = Mathf.Lerp(lastDeltaSmooth, Time.unscaledDeltaTime, deltaSmoothRate);
			UpdateText(ref textFrameDeltaSmooth, ref stringBuilder_frameDeltaSmooth, "{0:0.00}", lastDeltaSmooth * 1000);
		}
		if (textCPUTime.gameObject.activeInHierarchy) {
			UpdateText(ref textCPUTime, ref stringBuilder_CPUTime, "{0}ms", FrameTimingManager.GetCpuTimerFrequency());
		}
		if (textGPUTime.gameObject.activeInHierarchy) {
			UpdateText(ref textGPUTime, ref stringBuilder_GPUTime, "{0}ms", FrameTimingManager.GetGpuTimerFrequency());
		}
	}

	private static void UpdateText(ref Text text, ref StringBuilder stringBuilder, string format, params object[] args) {
		stringBuilder.Clear();
		stringBuilder.AppendFormat(format, args);
		text.text = stringBuilder.ToString();
	}

	public static void Show(bool show) {
		// Does nothing outside play mode. Instance is checked again after the load attempt, so a
		// failed load leaves the call with no effect.
		if(Application.isPlaying == false) {
			return;
		}
		if(SingletonBase<ShowFPS>.Instance == null) {
			var go = Resources.Load<ShowFPS>("Helpers/ShowFPS");
			if(go == null) {
				Debug.LogWarning("Failed to load the showfps object at Helpers/ShowFPS", SingletonBase<ShowFPS>.Instance);
			} else {
				Instantiate(go);
			}
		}
		if(SingletonBase<ShowFPS>.Instance != null) {
			SingletonBase<ShowFPS>.Instance.ShowInternal(show);
		}
	}
}
