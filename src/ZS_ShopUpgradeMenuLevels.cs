/*
 * Shows the weapon's tier as a number and eases a radial fill toward the share of levels reached,
 * both driven by ZS_UIEvent_WeaponLevelChanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_ShopUpgradeMenuLevels : ZS_UIElement
{
	[SerializeField] private ZS_TextObjectUI currentTier;
	[SerializeField] private Image innerProgressCircle;
	[SerializeField] private float innerCircleProgressLerp = 1;

	private float innerCircleProgressTarget;


	#region Base Overrides
	protected override void OnValidate()
	{
		base.OnValidate();
	}

	protected override void OnInitialse()
	{
		base.OnInitialse();

		currentTier.Start(this);

		ListenForEvent<ZS_UIEvent_WeaponLevelChanged>(OnWeaponLevelChanged);
	}

	protected void LateUpdate()
	{
		if (innerProgressCircle.fillAmount != innerCircleProgressTarget)
		{
			// Mathf.Lerp clamps t to 0..1, so each frame covers that fraction of the remaining
			// gap. With a rate of 1 at 60 fps the fill moves about 1.7% closer per frame, so it
			// eases out instead of finishing at a fixed time.
			float t = innerCircleProgressLerp * Time.deltaTime;

			innerProgressCircle.fillAmount = Mathf.Lerp(innerProgressCircle.fillAmount, innerCircleProgressTarget, t);
		}
	}
	#endregion Base Overrides

	private void OnWeaponLevelChanged(ZS_UIEvent_WeaponLevelChanged assignUpgradeWeapon)
	{
		UpdateInnerCircle(assignUpgradeWeapon.weapon);
	}


	private void UpdateInnerCircle(ZS_WeaponBase weapon)
	{
		// Levels are zero-based, so CurrentLevel 2 of MaxLevels 5 shows tier 3 and targets a fill
		// of 0.6, and the last level fills the circle.
		var tier = weapon.CurrentLevel + 1;
		innerCircleProgressTarget = (float)tier / (float)weapon.MaxLevels;
		currentTier.UpdateText(tier);
	}
}
