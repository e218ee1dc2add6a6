/*
 * Cycles through a set of camera objects, showing one at a time and playing a switch sound at each
 * change. While the controller is enabled the ingame light manager uses its flat colour, and it
 * returns to default on disable. Start picks a random first camera and starts the switching
 * coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

public class ZS_CCTV_Controller : ZS_MonoBehaviour
{
	[SerializeField]
	private GameObject[] cctvCamObjects;

	[SerializeField]
	private int switchTime = 0;

	[SerializeField]
	private AudioClip switchSound;

	[SerializeField]
	private AudioMixerGroup audioMixerGroup;

	protected void Awake() {
		ZS_UISoundManager.ReserveInstances(switchSound, audioMixerGroup, 4);
	}

	[SerializeField] private int camCounter; 

	private bool hasStarted;

	protected void Start() {
		// Range(0, 9) gives 0 to 8; an index past the last camera is wrapped to 0 inside
		// SwitchCam.
		camCounter = UnityEngine.Random.Range(0, 9);
		hasStarted = true;
		StartCoroutine(SwitchCam());
	}

	protected void OnEnable() {
		// OnEnable runs before Start on the first enable, so the flag stops the coroutine from
		// being started twice then.
		if(hasStarted) {
			StartCoroutine(SwitchCam());
		}
		ZS_IngameLightManager manager = SingletonBase<ZS_IngameLightManager>.Instance;
		if(manager) {
			manager.SetFlatColour();
		}		
	}

	protected void OnDisable() {
		ZS_IngameLightManager manager = SingletonBase<ZS_IngameLightManager>.Instance;
		if(manager) {
			manager.SetDefault();
		}
	}

	private IEnumerator SwitchCam() {
		for (int i = 0; i < cctvCamObjects.Length; i++)
		{
			cctvCamObjects[i].gameObject.SetActive(false);
		}
		
		if(camCounter >= cctvCamObjects.Length)
		{
			camCounter = 0;
		}

		ZS_UISoundManager.Play(switchSound, this);

		cctvCamObjects[camCounter].SetActive(true);
		
		// Integer Range excludes its upper bound, so each camera stays up for a whole number of
		// seconds from 6 to 19.
		yield return new WaitForSeconds(Random.Range(6, 20));
		camCounter++;
		StartCoroutine(SwitchCam());
		
	}
}
