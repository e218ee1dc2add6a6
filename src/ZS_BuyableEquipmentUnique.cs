/*
 * Sells a one-time unlock keyed by the whatToUnlock string. It stays on offer until the player's
 * equipment selector reports that key as unlocked, and buying it unlocks that key.
 */
using UnityEngine;

public class ZS_BuyableEquipmentUnique : ZS_BuyableEquipment
{
    [SerializeField] private string whatToUnlock;

    public string Unlocks => whatToUnlock;

    public override bool IsAvailable(ZS_PlayerControl activePlayer)
    {
        return !activePlayer.EquipmentSelector.IsUniqueUnlocked(whatToUnlock);
    }

    public override void Buy(ZS_PlayerControl activePlayer)
    {
        activePlayer.EquipmentSelector.UnlockUnique(Unlocks);
    }
}
