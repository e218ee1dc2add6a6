/*
 * Decides how many zombies of each kind a wave spawns and which types each group draws from.
 * ZombieCount derives the counts from the wave index and player count, and GetWave turns them into
 * spawn groups, splitting normal zombies into walking and running by a wave-dependent ratio.
 * GetWaveInformation feeds GetWave this instance's serialized type pools, which
 * RemoveNonExistantTypes can prune beforehand. GetTimeForWave picks a time of day for each wave
 * from a level time list.
 */
using UnityEngine;
using System.Collections.Generic;
[System.Serializable]
public class ZS_WaveInformation{

	[SerializeField]
	private	EZombieType[] basicWalkingTypes		= new EZombieType[]{EZombieType.ZombieWalking};
	/// <summary>
	/// Holds one element with the enum's default value unless set in the inspector.
	/// </summary>
	[SerializeField]
	private	EZombieType[] basicRunningTypes		= new EZombieType[1];
	[SerializeField]
	private	EZombieType[] explodingTypes		= new EZombieType[]{EZombieType.ZombieSpecialBoomer};
	[SerializeField]
	private EZombieType[] specialTypes = new EZombieType[]{
		EZombieType.ZombieSpecialArmoured,
		EZombieType.ZombieSpecialBreaker,
		EZombieType.ZombieSpecialButcher,
		EZombieType.ZombieSpecialNun,
		EZombieType.ZombieSpecialPrisoner,
		EZombieType.ZombieSpecialPyro,
		EZombieType.ZombieSpecialSpitter,
		EZombieType.ZombieSpecialSuicider,
		EZombieType.ZombieSpecialTentacle,
	};
	[SerializeField]
	private EZombieType[] bossTypes = new EZombieType[]{
		EZombieType.ZombieSpecialBerserker,
	};
	[SerializeField]
	private DatabaseValueInt	normalZombieWaveMin;
	[SerializeField]
	private DatabaseValueInt	normalZombieWaveMax;
	[SerializeField]
	private DatabaseValueFloat	normalZombieRatioMin;
	[SerializeField]
	private DatabaseValueFloat	normalZombieRatioMax;
	/// <summary>
	/// Removes every listed type from each of the five pools in turn; a pool that would become
	/// empty is reported through DebugWrapper.LogException with its original types.
	/// </summary>
	public void RemoveNonExistantTypes(EZombieType[] zombieTypes){
		List<EZombieType>	list	= new List<EZombieType>();
		System.Func<EZombieType[], EZombieType[]>	check	= delegate(EZombieType[] l){

			// The list is shared across the five calls and cleared first; ToArray copies it, so
			// earlier results are unaffected.
			list.Clear();
			foreach(EZombieType type in l){
				bool found	= false;
				foreach(EZombieType removed in zombieTypes){
					if(type == removed){
						found	= true;
						break;
					}
				}
				if(!found){
					list.Add(type);
				}
			}
			if(list.Count == 0){
				string msg	= "";
				foreach(EZombieType type in l){
					msg	= msg + type.ToString() + ",";
				}
				DebugWrapper.LogException("None of these zombie types is valid '" + msg + "'");
			}
			return list.ToArray();
		};
		basicWalkingTypes	= check(basicWalkingTypes);
		basicRunningTypes	= check(basicRunningTypes);
		explodingTypes		= check(explodingTypes);
		specialTypes		= check(specialTypes);
		bossTypes			= check(bossTypes);
	}
	/// <summary>
	/// Folds exploding and boss zombies into the special count.
	/// </summary>
	public	void	GetZombieCount(int wave, int playerCount, out int countNormal, out int countSpecial){
		int special, normal, exploding, boss;
		ZombieCount(wave, playerCount, out normal, out special, out exploding, out boss);
		countNormal		= normal;
		countSpecial	= special + exploding + boss;
	}
	/// <summary>
	/// Same counts, but bosses are reported separately from special and exploding zombies.
	/// </summary>
	public	void GetZombieCount(int wave, int playerCount, out int countNormal, out int countSpecial, out int countBoss){
		int special, normal, exploding, boss;
		ZombieCount(wave, playerCount, out normal, out special, out exploding, out boss);
		countNormal		= normal;
		countSpecial	= special + exploding;
		countBoss		= boss;
	}
	public static Wave GetWave(int wave, int playerCount, float walkingAndRunningRatio, EZombieType[] walkingZombieTypes, EZombieType[] runningZombieTypes, EZombieType[] explodingTypes, EZombieType[] specialTypes, EZombieType[] bossTypes){
		List<Wave.ToSpawn>	toSpawn	= new List<Wave.ToSpawn>();
		int special, normal, exploding, boss;
		// Groups are added in a fixed order (exploding, walking, running, special, boss), and
		// groups with a zero count are left out.
		ZombieCount(wave, playerCount, out normal, out exploding, out special, out boss);
		if(exploding > 0){
			toSpawn.Add(new Wave.ToSpawn(explodingTypes, exploding));
		}
		if(normal > 0){
			// Running takes the remainder so the two always add up to normal: 86 normal at ratio
			// 0.7 gives 60 walking and 26 running.
			int walking	= Mathf.RoundToInt(normal * walkingAndRunningRatio);
			int running	= normal - walking;
			if(walking > 0){
				toSpawn.Add(new Wave.ToSpawn(walkingZombieTypes, walking));
			}
			if(running > 0){
				toSpawn.Add(new Wave.ToSpawn(runningZombieTypes, running));
			}
		}
		if(special > 0){
			toSpawn.Add(new Wave.ToSpawn(specialTypes, special));
		}
		if(boss > 0){
			toSpawn.Add(new Wave.ToSpawn(bossTypes, boss));
		}
		return new Wave(){
			toSpawn	= toSpawn.ToArray()
		};
	}
	[System.Serializable]
	public struct Wave{
		public ToSpawn[] toSpawn;

		[System.Serializable]
		public struct ToSpawn{
			public EZombieType[] types;
			public int amount;
			public ToSpawn(EZombieType[] types, int amount){
				this.types	= types;
				this.amount	= amount;
			}
			public override string ToString(){
				return "ToSpawn{" + "}";
			}
		}
	}



	private	static	void ZombieCount(int wave, int playerCount, out int normalZombies, out int explodingFellas, out int specialZombies, out int bossCount){
		// wave is zero-based, and realWave is the one-based number used in the growth and boss
		// rules.
		int realWave	= wave + 1;
		// The base size grows by 10 per player, so two players give 55.
		int expectedMax	= 35 + 10 * playerCount;
		int count		= 0;
		normalZombies	= 0;
		explodingFellas	= 0;
		specialZombies	= 0;
		bossCount		= 0;
		// The count ramps by a fifth of the base per wave for waves 0 to 3, holds at the base for
		// waves 4 to 9, then jumps to 0.15 times realWave times the base; with two players wave 3
		// gives 44, wave 9 gives 55 and wave 10 gives 91.
		if(wave < 4){
			//ze grind
			count	= Mathf.RoundToInt(expectedMax * 0.2f * realWave);
		}else if(wave < 10){
			count	= expectedMax;
		}else{
			count	= Mathf.RoundToInt(0.15f * realWave * expectedMax);
		}
		// Five percent of the count explode and the rest are normal, while specials are added on
		// top rather than taken from count: wave 10 with two players gives 5 exploding, 86 normal
		// and 91/30*3 rounded to 9 special.
		explodingFellas	= Mathf.RoundToInt(count*0.05f);
		normalZombies	= count - explodingFellas;
		if(wave >= 5){
			specialZombies	= Mathf.RoundToInt((float)(count/30f) * (playerCount + 1));
		}
		// Bosses appear on every tenth one-based wave, one more each time: wave index 9 gives 1
		// and index 19 gives 2.
		if(realWave % 10 == 0){
			bossCount	= Mathf.FloorToInt(realWave/10.0f);
		}
	}

	/// <summary>
	/// Passes the wave and the two wave bounds to UnityUtilities.CalculatePercentage, then hands
	/// that result with the two ratio bounds to ApplyPercentage; GetWaveInformation uses the value
	/// as the walking share of normal zombies.
	/// </summary>
	public float GetNormalZombieRatio(int wave){
		return UnityUtilities.ApplyPercentage(UnityUtilities.CalculatePercentage((float)wave, (float)normalZombieWaveMin, (float)normalZombieWaveMax, true), (float)normalZombieRatioMin, (float)normalZombieRatioMax);
	}
	[SerializeField]
	private ZS_LevelTimeInformation timeInformation;
	/// <summary>
	/// An empty time list makes the index -1, so the lookup throws.
	/// </summary>
	public ZS_LevelTimeInformation.Time GetTimeForWave(int wave){
		// The time of day for each wave, in order; waves past the end of the list keep the last one.
		ZS_LevelTimeInformation.Time[] times	= timeInformation.timeInfo;
		return times[Mathf.Min(wave, times.Length - 1)];
	}
	public Wave GetWaveInformation(int wave, int playerCount){
		return GetWave(wave, playerCount
			,GetNormalZombieRatio(wave)
			,basicWalkingTypes,
			basicRunningTypes,
			explodingTypes,
			specialTypes,
			bossTypes
		);
	}
}
