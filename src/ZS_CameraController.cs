using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// This class handles rotating a camera around some specified target.
/// </summary>
public class ZS_CameraController : ZS_BasicCameraController
{
	[SerializeField]
	private Camera minimapCamera;

	/// <summary>
	/// Only forwards to the base Awake; the minimap camera field is serialised for use by other
	/// code.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
	}
}
