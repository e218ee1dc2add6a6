/*
 * Deactivates its own GameObject in Awake, hiding it when play starts.
 */
using UnityEngine;

public class ZS_MainMenuCameraGuidance : ZS_MonoBehaviour
{
	protected void Awake()
	{
		gameObject.SetActive(false);
	}
}
