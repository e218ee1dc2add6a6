/*
 * Every LateUpdate finds the player and fills an ammo image by the current weapon's remaining
 * magazine fraction, or by a fixed fill. It tints the image from colour stops keyed by the spent
 * fraction. It then rotates the crosshair about z by the horizontal direction from the crosshair
 * to the player.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ZS_UICrosshair1 : MonoBehaviour {

	[SerializeField]
	private bool useFillFromWeapon = true;
	[SerializeField]
	private float targetFill = 1f;

	[SerializeField]
	private RectTransform rect;

	[SerializeField]
	private Image ammoFiller;
	[SerializeField]
	private float minValue;
	[SerializeField]
	private float maxValue = 1f;

	[SerializeField]
	private Colour[] colours;

    /// <summary>
    /// Linear remap; for example, 0.5 from 0..1 into 0.2..0.6 gives 0.4.
    /// </summary>
    private float RemapNumber(float value, float from1, float to1, float from2, float to2)
    {
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }

    [Serializable]
	private struct Colour
	{
		public Color c;
		public float t;
	}

	protected void LateUpdate() {

		ZS_PlayerControl player = FindObjectOfType<ZS_PlayerControl>();
		if(player == null) {
			return;
		}
		ZS_ItemSelector itemSelection = player.ItemSelection;
		if(itemSelection == null) {
			return;
		}
		ZS_WeaponBase weapon = itemSelection.GetCurrentWeapon();
		
		int curAmmo = weapon.Magazine.CurrentAmmo;
		int magSize = weapon.Magazine.MagazineSize;

		// Example: 12 of 30 rounds gives a fill of 0.4, and the colour is picked at 1 - 0.4 = 0.6.
		float targetFillVal = useFillFromWeapon ? (float)curAmmo/(float)magSize : targetFill;

        ammoFiller.fillAmount = RemapNumber(targetFillVal, 0, 1, minValue, maxValue);
		ammoFiller.color = GetColor((1-targetFillVal));

		Vector3 diff = player.transform.position - rect.position;

		float angle = ZS_Utilities.CalculateAngleDegAdjusted(new Vector2(diff.x, diff.z));
		Vector3 eulers = rect.localEulerAngles;
		eulers.z = 180 - angle;
		rect.localEulerAngles = eulers;
	}

	/// <summary>
	/// Narrows from both ends to the pair of stops around perc and blends between them. It needs at
	/// least two stops sorted by ascending t. Example: stops at t 0, 0.5 and 1 with perc 0.6 select
	/// stops 1 and 2, blending by the position of 0.6 between 0.5 and 1.
	/// </summary>
	private Color GetColor(float perc) {
		int index = 0;
		int desiredEnd = colours.Length - 1;
		while(index != desiredEnd - 1) {
			if(colours[index + 1].t >= perc) {
				break;
			}
			index++;
		}
		while(index + 1 != desiredEnd) {
			if(colours[desiredEnd - 1].t <= perc) {
				break;
			}
			desiredEnd--;
		}

		float percent = UnityUtilities.CalculatePercentage(perc, colours[index].t, colours[desiredEnd].t);
		return Color.Lerp(colours[index].c, colours[desiredEnd].c, percent);
	}
}
