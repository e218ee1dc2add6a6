/*
 * Adds up, per player, the health each one has removed from this target, using the loss figures
 * the base class passes to OnDamageDone; hits with no player are not recorded.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZS_HealthTracked : ZS_Health
{
	private Dictionary<ZS_ConnectedPlayerObject, float>	damageDealt = new Dictionary<ZS_ConnectedPlayerObject, float>();
	public Dictionary<ZS_ConnectedPlayerObject, float>	DamageDealt { get { return damageDealt; } }

	protected override void OnDamageDone(ZS_ConnectedPlayerObject player, float damage)
	{
		base.OnDamageDone(player, damage);

		if (player != null)
		{
			if (damageDealt.ContainsKey(player))
			{
				damageDealt[player] += damage;
			}
			else
			{
				damageDealt[player] = damage;
			}
		};
	}
}
