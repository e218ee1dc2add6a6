/*
 * Shows or hides a target object to match the disco-lights game option, listening for option
 * changes only while it is enabled.
 */
using UnityEngine;

public class ZS_ControlDiscoLights : ZS_MonoBehaviour, ZS_IOnGameOptionsChanged, GlobalCallbackSystem.GlobalCallbackInterface, GlobalCallbackSystem.LocalCallbackInterface, GlobalCallbackSystem.CallbackInterface
{
	[SerializeField]
	private GameObject targetObject;

	protected override void OnValidate()
	{
		base.OnValidate();
		ObjectAssigned(targetObject, "targetObject");
	}

	protected void OnEnable()
	{
		// Registering in OnEnable and unregistering in OnDisable means a disabled component gets
		// no option-change calls and leaves no registration behind.
		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnGameOptionsChanged>.Register(this);
	}

	protected void OnDisable()
	{
		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnGameOptionsChanged>.Unregister(this);
	}

	void ZS_IOnGameOptionsChanged.OnGameOptionsChanged(GameSettings before, GameSettings after)
	{
		// Only the new settings are read, so the object follows after.enableDiscoLights whatever
		// the old value was.
		targetObject.SetActive(after.enableDiscoLights);
	}
}
