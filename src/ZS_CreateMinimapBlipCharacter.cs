/*
 * Spawns a pooled blip as a child of the character each time the character is enabled, and kills
 * it when the disable interface asks to disable.
 */
using UnityEngine;

public class ZS_CreateMinimapBlipCharacter : ZS_CreateMinimapBlip
{
	[SerializeField]
	private float blipSize = 1f;

	[SerializeField]
	protected ZS_MinimapBlip prefab;
	private ZS_MinimapBlip instance;

	protected void Awake()
	{
	}

	protected void OnEnable()
	{
		// Placed 0.1 plus zOffset above the character's origin, in local space.
		instance = ZS_GlobalPoolingSystem.SpawnPrefab(prefab, new ZS_Vector3(0f, 0.1f + zOffset, 0f), Quaternion.identity, transform);
		instance.Initialise(GetComponent<ZS_Health>(), zOffset);
		instance.transform.localScale = new ZS_Vector3(blipSize);
		instance.gameObject.SetActive(true);

		instance.SetColour(colour);
	}

	protected override void OnDisableInternal(bool shouldDisable)
	{
		base.OnDisableInternal(shouldDisable);

		if (instance && shouldDisable)
		{
			instance.Kill();
			instance = null;
		}
	}
}
