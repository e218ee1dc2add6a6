/*
 * Holds serialized spawn settings only and defines no methods; the class is marked obsolete.
 */
using UnityEngine;


[System.Obsolete]
public class ZS_Spawner : ZS_MonoBehaviour
{
    [SerializeField]
	private EZombieType enemyType;
	public int toSpawn;
	[SerializeField, ReadOnly]
	private int spawned;
	[SerializeField]
	public float spawnTime = 3.0f;
	private float lastSpawned;
}
