/*
 * Instantiates copies of the listed objects as children of this object, stopping once amount
 * copies exist. With spawnAll set, Awake spawns up to the full amount at once. Otherwise Update
 * adds one copy per frame. Each copy gets a random point from spawnArea, centred on this object's
 * horizontal position, and XZY receives this object's height for the missing axis.
 */
using System;
using UnityEngine;

public class ZS_AdvancedSpawn : ZS_MonoBehaviour
{
	[SerializeField] private uint amount = 1;
	[SerializeField] private GameObject[]	          spawnList;
	[SerializeField] private ZS_SquaredDonut          spawnArea;
	[SerializeField, ReadOnly] private int spawned;
	

	private int     spawnIndex;
	[ SerializeField]
	private bool spawnAll;
	

	protected void Awake()
	{
		foreach ( GameObject g in spawnList )
		{
		}

		if ( spawnAll )
		{
			// int.MaxValue only removes the per-call limit; the loop in Spawn still stops when
			// spawned reaches amount.
			Spawn( int.MaxValue );
		}
	}

	protected void Update()
	{
		Spawn( 1 );
	}

	private void Spawn( int spawnCount )
	{
		int i = 0;
		while ( spawned < amount && i++ < spawnCount )
		{
			spawned++;

			// WrapNumber keeps the ever-growing spawnIndex inside the array, so with three entries
			// the order runs 0, 1, 2, 0, 1 and so on.
			GameObject newObject = UnityEngine.Object.Instantiate( spawnList[ ZS_Utilities.WrapNumber( spawnIndex, 0, spawnList.Length ) ] );
			newObject.SetActive( true );
			newObject.transform.SetParent( transform );

			ZS_Vector3 pos = transform.position;
			newObject.transform.position = spawnArea.GetRandomPosition( pos.XZ ).XZY( pos.y );
			spawnIndex++;
		}
	}

	protected void OnDrawGizmosSelected()
	{
		spawnArea.DrawGizmo( transform.position, Color.blue );
	}
}
