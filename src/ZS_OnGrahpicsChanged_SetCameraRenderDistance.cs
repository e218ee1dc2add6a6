/*
 * Sets the camera's far clip plane to the new settings' maximum draw distance times multiplier
 * whenever graphics options change; for example, 200 with a multiplier of 1.5 gives 300.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ZS_OnGrahpicsChanged_SetCameraRenderDistance : ZS_OnGraphicsChanged {
	#region Editor
	[SerializeField, HideInInspector]
	private CachedComponent<Camera> cameraObj;

	public Camera CameraObj { get { return cameraObj.GetComponent; } }

	[SerializeField]
	private	float multiplier = 1;

	public ZS_OnGrahpicsChanged_SetCameraRenderDistance() : base() {
		cameraObj = new CachedComponent<Camera>(this, ESourceOfCachedComponent.GetComponentThroughThis);
	}

	#endregion

	public override void OnGraphicsOptionsChanged(GraphicsSettings before, GraphicsSettings after) {
		base.OnGraphicsOptionsChanged(before, after);

		var camera = CameraObj;
		// The cached camera can be null, in which case nothing changes.
		if(camera != null) {
			camera.farClipPlane = after.DrawDistance.drawDistanceMax * multiplier;
		}
	}
}
