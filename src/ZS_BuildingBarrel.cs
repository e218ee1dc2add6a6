/*
 * Barrel building that explodes at its own position when its health reports death, passing the
 * damage's owner object along; a context menu entry triggers the same explosion by hand without an
 * owner object.
 */
using UnityEngine;

public class ZS_BuildingBarrel : ZS_BuildingExplosive
{
	protected override void OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead, ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
	{
		base.OnChangeHealth(player, targetHealth, isDead, direction, damage, healthFrom, healthTo, damageType, ownerObject, info);

		if (isDead)
		{
			ExplodeThis(transform.position, null, ownerObject);
		}
	}

	[ContextMenu("Explode")]
	private void Explode()
	{
		ExplodeThis(transform.position, null);
	}
}
