/*
 * When enabled, removes any mask it spawned earlier. If a current level with a mask container can
 * be found, it may then spawn a random mask from that container as a child. The mask is placed
 * using this component's offset, rotation and scale combined with the mask's own. The level comes
 * from the server manager first and from a level information object otherwise.
 */
using UnityEngine;

public class ZS_MaskUser : ZS_MonoBehaviour
{
	[SerializeField]
	private Vector3 localOffset;

	[SerializeField]
	private Vector3 localRotation;

	[SerializeField]
	private float localScale;

	private ZS_MaskContainer.Mask mask;

	private ZS_PoolObject maskInstance;

	protected void OnEnable()
	{
		GenerateMask();
	}

	private void GenerateMask()
	{
		// The old mask is killed first, so enabling the component again does not leave two masks
		// on the same object.
		if (maskInstance != null)
		{
			maskInstance.Kill();
			maskInstance = null;
			mask = null;
		}
		ZS_LevelInformation level = GetLevel();
		if (level == null)
		{
			return;
		}
		ZS_MaskContainer maskContainer = level.MaskContainer;
		if (maskContainer == null)
		{
			return;
		}
		float maskSpawnChance = level.MaskSpawnChance;
		mask = maskContainer.GetRandomMask(maskSpawnChance);
		if (mask != null)
		{
			maskInstance = ZS_GlobalPoolingSystem.SpawnPrefab<ZS_PoolObject>(mask.bundle.Object, base.transform);
			maskInstance.transform.localPosition = localOffset + mask.offset;
			// Local scale is reset to one, then the world-space scale is set to localScale times
			// the mask's multiplier; for example, 1.2 × 0.5 gives 0.6 on each axis.
			maskInstance.transform.localScale = Vector3.one;
			maskInstance.transform.localEulerAngles = localRotation + mask.rotation;
			float num = localScale * mask.scaleMultiplier;
			ZS_ItemEventBehaviour_Flash.SetLossyScale(maskInstance.transform, new Vector3(num, num, num));
		}
	}

	private ZS_LevelInformation GetLevel()
	{
		// The level information object is used when there is no server manager or it has no
		// current level.
		ZS_ServerManagment instance = SingletonBase<ZS_ServerManagment>.Instance;
		ZS_LevelInformation currentLevel;
		if (instance != null)
		{
			currentLevel = instance.CurrentLevel;
			if (currentLevel != null)
			{
				return currentLevel;
			}
		}
		ZS_LevelInformationObject instance2 = SingletonBase<ZS_LevelInformationObject>.Instance;
		if (instance2 != null)
		{
			return instance2.LevelInformation;
		}
		return null;
	}
}
