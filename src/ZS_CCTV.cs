/*
 * Turns every direct child of this object on or off with one call.
 */
using UnityEngine;
using UnityEngine.Playables;

public class ZS_CCTV : Singleton<ZS_CCTV> {

	public void Activate (bool isActive) {
		foreach (Transform child in this.transform) {
			child.gameObject.SetActive (isActive);
		}
	}
}
