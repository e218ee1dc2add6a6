/// <summary>
/// Zombie kinds with fixed integer values, so each kind keeps the same stored number even if
/// members are reordered. InvalidZombieType is -1, and some numbers are skipped: 2, 3, 6 and 8.
/// </summary>
[System.Serializable]
public enum EZombieType
{
	InvalidZombieType = -1,
	ZombieRunning = 0,
	ZombieWalking = 1,
	ZombieSpecialBoomer = 4,
	ZombieSpecialBerserker = 5,
	ZombieSpecialBreaker = 7,
	ZombieSpecialButcher = 9,
	ZombieSpecialArmoured = 10,
	ZombieSpecialSpitter = 11,
	ZombieSpecialNun = 12,
	ZombieSpecialSuicider = 13,
	ZombieSpecialPyro = 14,
	ZombieSpecialPrisoner = 15,
	ZombieSpecialTentacle = 16,
	ZombieSpecialSoupex = 17,
	ZombieSpecialSoupex_Mini = 18,
	ZombieSpecialSoupex_Macro = 19,
	ZombieSpecialBarkrex = 20,
	ZombieSpecialHellDog = 21,
	ZombieSpecialKillerClown = 22,
	ZombieSpecialHalloweenBarkrex = 23,
	ZombieSpecialHalloweenBarkrexDog = 24,
}
