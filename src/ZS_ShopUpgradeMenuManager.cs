/*
 * Runs the weapon upgrade menu. An upgrade-weapon event opens it for one weapon, and it passes
 * that weapon on as ZS_UIEvent_AssignUpgradeWeapon and ZS_UIEvent_WeaponLevelChanged to the title,
 * levels and stats elements. The upgrade button only asks ZS_UpgradeManager for the next level.
 * The display changes when the global level-changed callback reports the change for the local
 * player's shown weapon. Closing, by the back button or by deactivation, clears the weapon and
 * hides the canvas group.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_ShopUpgradeMenuManager : ZS_UIElement,
	ZS_IOnWeaponLevelChanged
{
	[SerializeField] CanvasGroupTransition parent;
	[SerializeField] ZS_WeaponPreview weaponPreview;
	[SerializeField] DatabaseValuesColourNew tierColours;
	[SerializeField] Image[] outerRings;
	[SerializeField] ZS_ColourFade weaponBackgroundColourFade;
	[SerializeField] ZS_UIElementSoundBase purchaseAudio;

	/// <summary>
	/// The weapon being upgraded; it is set only while the menu is open and is cleared on close.
	/// </summary>
	ZS_WeaponBase weapon;


	#region Base Overrides
	protected override void OnValidate()
	{
		base.OnValidate();
	}

	protected override void OnInitialse()
	{
		base.OnInitialse();

		// Ring a takes tier colour a, so tierColours needs at least as many entries as there are
		// rings.
		for (int a = 0; a < outerRings.Length; a++)
		{
			outerRings[a].color = tierColours[a];
		}

		ListenForEvent<ZS_UIEvent_UpgradeWeapon>(OnEvent_UpgradeWeapon);
		ListenForEvent<ZS_UIEvent_OnUpgradeButtonPressed>(OnEvent_OnUpgradeButtonPressed);
		ListenForEvent<ZS_UIEvent_ShopUpgradeClose>(OnEvent_OnShopUpgradeBackButtonPressed);
	}

	private void OnEvent_OnShopUpgradeBackButtonPressed(ZS_UIEvent_ShopUpgradeClose arg0)
	{
		weapon = null;
		parent.Enable(false);
	}

	protected override void OnActivate()
	{
		base.OnActivate();

		// The component is registered only while active, so level changes arriving while the menu
		// is inactive are not seen.
		GlobalCallbackSystem.RegisterCallback<ZS_IOnWeaponLevelChanged>(this);
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();
		
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnWeaponLevelChanged>(this);

		// Deactivation also closes the menu, and the close handler ignores its argument, so null
		// is passed.
		OnEvent_OnShopUpgradeBackButtonPressed(null);
	}
	#endregion Base Overrides

	private void OnEvent_OnUpgradeButtonPressed(ZS_UIEvent_OnUpgradeButtonPressed onUpgradeButtonPressed)
	{
		// Requests CurrentLevel + 1 for the current player's identity. Nothing here changes the
		// display, which waits for the level-changed callback below.
		ZS_UpgradeManager.UpgradeLevel(PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity, weapon.OrigPrefab, weapon.CurrentLevel + 1);
	}

	private void OnEvent_UpgradeWeapon(ZS_UIEvent_UpgradeWeapon upgradeWeapon)
	{
		weapon = upgradeWeapon.weapon;
		weaponPreview.SpawnWeapon(weapon);
		parent.Enable(true);

		// Update background
		var currentTier = weapon.CurrentLevel;
		// Clamping keeps the index inside the colour table, so with 4 colours level 6 uses colour
		// 3. This path passes true, where the level-change path passes false.
		weaponBackgroundColourFade.SetColour(tierColours[Mathf.Clamp(currentTier, 0, tierColours.Length - 1)], true);

		// The assign event goes out before the level event so listeners hold the weapon first.
		// Sending the same level as both previous and new lets the levels and stats elements draw
		// the current state.
		CallEvent(new ZS_UIEvent_AssignUpgradeWeapon(weapon));
		CallEvent(new ZS_UIEvent_WeaponLevelChanged(weapon, currentTier, currentTier));
	}

	void ZS_IOnWeaponLevelChanged.OnWeaponLevelChanged(PlayerIdentity player, ZS_WeaponBase weapon, int previousLevel, int newLevel)
	{
		// Without an active player there is no owner to compare against, so the callback is
		// dropped.
		var p = ActivePlayer;
		if (p == null)
		{
			return;
		}

		// Events for other players, or for a weapon that is not on screen, are ignored.
		if (p.CharacterControl.Owner == player && this.weapon == weapon)
		{
			purchaseAudio.Play();

			CallEvent(new ZS_UIEvent_WeaponLevelChanged(weapon, previousLevel, newLevel));

			var index = Mathf.Clamp(newLevel, 0, tierColours.Length - 1);
			weaponBackgroundColourFade.SetColour(tierColours[index], false);
		}
	}
}

public class ZS_UIEvent_AssignUpgradeWeapon : ZS_UIEvent
{
	public ZS_WeaponBase weapon;

	public ZS_UIEvent_AssignUpgradeWeapon(ZS_WeaponBase weapon)
	{
		this.weapon = weapon;
	}
}

public class ZS_UIEvent_WeaponLevelChanged : ZS_UIEvent
{
	public ZS_WeaponBase weapon;
	public int previousLevel;
	public int newLevel;

	public ZS_UIEvent_WeaponLevelChanged(ZS_WeaponBase weapon, int previousLevel, int newLevel)
	{
		this.weapon = weapon;
		this.previousLevel = previousLevel;
		this.newLevel = newLevel;
	}
}
