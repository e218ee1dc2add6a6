/*
 * Scripted intro vehicle. Awake shows or hides the lights and siren from serialized flags.
 * PerformIntro locks the player camera to this car's camera point, optionally launches the car and
 * drives it to the first route point. The host then spawns dead players, the camera is released,
 * and the car drives to the second point for at most ten seconds before deactivating. GoToTarget
 * steers the AI controller every frame until it reports arrival and a stop, or time runs out.
 */
using System;
using System.Collections;
using UnityEngine;

public class ZS_PoliceCar : ZS_MonoBehaviour {
	#region Editor
	[Serializable]
	private struct DriveRoute {
		public ZS_Vector2 pos1;
		public ZS_Vector2 pos2;
	}
	[SerializeField]private Transform wheelFR;
	[SerializeField]private Transform wheelFL;
	[SerializeField]private Transform wheelBR;
	[SerializeField]private Transform wheelBL;
	[SerializeField]private Light[] lights;
	[SerializeField]private AudioSource sirenAudio;
	[SerializeField]private Transform cameraTransform;
	[SerializeField]private bool lightsEnabled;
	[SerializeField]private bool sirenEnabled;
	[SerializeField]private ZS_Vector3 initialSpeedDirection;
	[SerializeField]private float initialSpeed;
	[SerializeField]private DriveRoute driverRoute;

	protected void Awake() {
		foreach(var light in lights) {
			light.gameObject.SetActive(lightsEnabled);
		}
		sirenAudio.gameObject.SetActive(sirenEnabled);
	}

	protected void OnDrawGizmosSelected() {
		Gizmos.color = Color.white;
		var currentpos = transform.position;
		Gizmos.DrawLine(currentpos, driverRoute.pos1.XZY(currentpos.y));
		Gizmos.DrawLine(driverRoute.pos1.XZY(currentpos.y), driverRoute.pos2.XZY(currentpos.y));

		if (initialSpeedDirection.sqrMagnitude <= 0) {
			return;
		}

		Gizmos.color = Color.blue;
		// The blue line's length equals initialSpeed, for example 5 units for a speed of 5.
		Gizmos.DrawLine(currentpos, currentpos + (initialSpeedDirection.normalized * initialSpeed));
	}

	#endregion

	public IEnumerator PerformIntro() {
		var playerCam		= SingletonBase<ZS_PlayerCamera>.Instance.GetCameraLock;
		playerCam.LockCamera(cameraTransform);
		yield return new WaitForFixedUpdate();

		if (initialSpeedDirection.sqrMagnitude > 0) {
			GetComponent<Rigidbody>().velocity = initialSpeedDirection.normalized * initialSpeed;
		}

		// No timeout, so the intro waits here until the first point is reached and the car has
		// stopped.
		yield return GoToTarget(driverRoute.pos1.XZY(0), true);
		yield return new WaitForSeconds(1);
		if(PlatformIntegrationBase.Matchmaking.AreWeHost) {
			SingletonBase<ZS_GameManagerClient>.Instance.SpawnDeadPlayers();
		}
		playerCam.UnlockCamera();
		yield return new WaitForSeconds(0.1f);
		yield return StartCoroutine(GoToTarget(driverRoute.pos2.XZY(0), false, 10));
		gameObject.SetActive(false);
	}

	private IEnumerator GoToTarget(ZS_Vector3 target, bool start, float timeout = Mathf.Infinity) {
		// Route points arrive with height 0, so the car's own height replaces it.
		target.y			= transform.position.y;

		var carController	= GetComponent<ZS_CarControllerAI>();
		carController.SetTarget(target, start);
		var timeStarted = Time.time;
		// An infinite timeout stays infinite, so only arrival ends the loop. Otherwise, starting
		// at 12 s with a timeout of 10, the loop ends at 22 s.
		var timeEnded = float.IsInfinity(timeout) ? timeout : timeStarted + timeout;
		do {
			yield return null;
			carController.SetTarget(target);
		} while (!carController.IsTargetReachedAndStopped() && Time.time < timeEnded);
	}
}
