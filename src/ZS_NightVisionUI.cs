/*
 * Shows a night-vision overlay child while night vision is on for the local player's character,
 * and hides it at Awake.
 */
using UnityEngine;

public class ZS_NightVisionUI : ZS_MonoBehaviour, ZS_IOnEnableNightvision
{
	[SerializeField]
	private RectTransform childObject;

	protected void Awake()
	{
		childObject.gameObject.SetActive(false);
	}

	protected void OnEnable()
	{
		GlobalCallbackSystem.RegisterCallback<ZS_IOnEnableNightvision>(this);
	}

	protected void OnDisable()
	{
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnEnableNightvision>(this);
	}

	public void OnEnableNightvision(ZS_CharacterControl characterControl, bool isEnabled)
	{
		// A null character applies the change directly; another player's character is ignored.
		if(characterControl != null)
		{
			if(characterControl.Owner.IsCurrent == false)
			{
				return;
			}
		}

		childObject.gameObject.SetActive(isEnabled);
	}
}
