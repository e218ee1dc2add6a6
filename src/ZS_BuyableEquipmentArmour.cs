/*
 * Sells an armour refill that is offered whenever current armour differs from maximum armour, and
 * that calls ReplenishArmour on the player's health when bought.
 */
using UnityEngine;

public class ZS_BuyableEquipmentArmour : ZS_BuyableEquipment
{
    public override bool IsAvailable(ZS_PlayerControl activePlayer)
    {
        return activePlayer.Health.MaxArmour != activePlayer.Health.Armour;
    }

    public override void Buy(ZS_PlayerControl activePlayer)
    {
        activePlayer.Health.ReplenishArmour();
    }
}
