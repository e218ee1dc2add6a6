/*
 * A pooled fragment that asks the world decal manager for one blood decal at its position on its
 * first collision with an object tagged "BloodAndMeatObject". It then stays inert until OnRevive
 * reopens it.
 */
using System;
using UnityEngine;


public class ZS_BloodSplatCollider : ZS_PoolObject
{
	[SerializeField] ZS_WorldDecalManager.EBloodType bloodType;
	bool on = true;
	[SerializeField] ZS_Vector2 scale = ZS_Vector2.one;
	[SerializeField] Range scaleRandom = new Range (0, 0.5f);
	public override void OnRevive ()
	{
		base.OnRevive ();
		// Reopens the one-shot gate so a reused pooled object can splat again.
		on = true;
	}
	void OnCollisionEnter (Collision collision)
	{
		if (on && collision.transform.tag == "BloodAndMeatObject")
		{
			// One random extra between -min and max is added to both axes, keeping the scale's
			// proportions; the red gizmo boxes draw those two bounds.
			float randExtra = RandWrapper.Random (-scaleRandom.min, scaleRandom.max);
			SingletonBase<ZS_WorldDecalManager>.Instance.AddPiece (bloodType, transform.position,
				new Vector2 (scale.x + randExtra, scale.y + randExtra));
			on = false;
		}
	}
	protected void OnDrawGizmosSelected ()
	{
		Gizmos.color = Color.green;
		var pos = transform.position;
		Gizmos.DrawWireCube (pos, new Vector3 (scale.x, 0.1f, scale.y));
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube (pos, new Vector3 (scale.x - scaleRandom.min, 0.1f, scale.y - scaleRandom.min));
		Gizmos.DrawWireCube (pos, new Vector3 (scale.x + scaleRandom.max, 0.1f, scale.y + scaleRandom.max));
	}
}
