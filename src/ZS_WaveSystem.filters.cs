/*
 * Two wave filters. One shrinks a wave to a single configured zombie type. The other turns waves
 * 5, 15, 25 and so on into either a dog wave or a single special unit. Its chance of choosing dogs
 * moves between waves through an instance field.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "wave_filter.asset", menuName = "ZombieSurvival/WaveFilter/SingleZombieType")]
public class ZS_WaveZombieFilterSingleZombie : ZS_WaveZombieFilter
{
   [SerializeField]
   private EZombieType   zombieType;

   public override bool Process(int wave, List<EZombieType> list, ref AdditionalInfo additionalInfo)
   {
      // Stops here if the base filter asks for it.
      if (base.Process(wave, list, ref additionalInfo))
      {
         return true;
      }
      
      // Only acts when the type is present: [A, B, A] with A becomes [A]. A list without A is left
      // unchanged.
      if (list.Contains(zombieType))
      {
         list.Clear();
         list.Add(zombieType);
      }

      return false;
   }
}

[CreateAssetMenu(fileName = "DogWave.asset", menuName = "ZombieSurvival/WaveFilter/DogWave")]
public class ZS_WaveZombieDogWave : ZS_WaveZombieFilter
{
   [SerializeField] 
   [Range(0f, 1f)]
   private float              spawnChance_dog_barkrex  = 0f;
   [SerializeField]
   private float              spawnDogsPercentage      = 0.1f;
   [SerializeField]
   private float              spawnDogsDelay           = 5f;
   [SerializeField]
   private AudioCollection    startingSound            = null;
   [SerializeField]
   private AudioCollection    startingSoundHalloween   = null;
   [SerializeField]
   private DatabaseValueBool  isHalloween              = null;

   /// <summary>
   /// Runtime state kept across waves: halved after each dog wave and doubled after each
   /// special-unit wave.
   /// </summary>
   private float              chanceModifier = 1f;

   public override bool Process(int wave, List<EZombieType> list, ref AdditionalInfo additionalInfo)
   {
      if (base.Process(wave, list, ref additionalInfo))
      {
         return true;
      }
      
      // Wave 0 and multiples of 10 fail the second test, so only 5, 15, 25 and so on pass.
      if (wave % 5 == 0 && wave % 10 != 0)
      {
         // Keeps a sound already chosen by an earlier filter.
         if (additionalInfo.playOnWaveBegin == null)
         {
            if (isHalloween)
            {
               if (startingSoundHalloween != null)
               {
                  additionalInfo.playOnWaveBegin = startingSoundHalloween;
               }
            }
            else
            {
               if (startingSound != null)
               {
                  additionalInfo.playOnWaveBegin = startingSound;
               }
            }
         }
         
         // With a spawn chance of 0.4 and a modifier of 1 the odds are 40 percent. After one dog
         // wave they drop to 20 percent.
         if (RandWrapper.Random(0.0f, 1.0f) < (spawnChance_dog_barkrex * chanceModifier))
         {
            EZombieType replacement = isHalloween ? EZombieType.ZombieSpecialHalloweenBarkrexDog : EZombieType.ZombieSpecialHellDog;
            chanceModifier *= 0.5f;
            int count = list.Count;
            list.Clear();
            
            // Refills the list with the same number of entries, all the dog type.
            for (int i = 0; i < count; i++)
            {
               list.Add(replacement);
            }

            // A count of 23 and a percentage of 0.1 give 2.3, rounded up to 3.
            additionalInfo.spawnCount = Mathf.CeilToInt(count * spawnDogsPercentage);
            additionalInfo.spawnDelay = spawnDogsDelay;
         }
         else
         {
            // Other branch: the whole wave becomes one special unit that is worth as much as the
            // dogs it replaces.
            EZombieType replacement, replacementResult;

            if (isHalloween)
            {
               replacement = EZombieType.ZombieSpecialHalloweenBarkrex;
               replacementResult = EZombieType.ZombieSpecialHalloweenBarkrexDog;
            }
            else
            {
               replacement = EZombieType.ZombieSpecialBarkrex;
               replacementResult = EZombieType.ZombieSpecialHellDog;   
            }

            // No upper bound is applied, so repeated special-unit waves keep raising the next dog
            // chance.
            chanceModifier *= 2;
            
            int count = list.Count;

            // Looks up the per-unit worth of the dog type from the wave server singleton.
            ZS_ResourceCash cashWorth = SingletonBase<ZS_WaveSystemServer>.Instance.GetCashWorth(replacementResult);
            ZS_Score scoreWorth = SingletonBase<ZS_WaveSystemServer>.Instance.GetScoreWorth(replacementResult);


            if (additionalInfo.cashWorthOverrides == null)
            {
               additionalInfo.cashWorthOverrides = new List<KeyValuePair<EZombieType, ZS_ResourceCash>>();
            }

            if (additionalInfo.scoreWorthOverrides == null)
            {
               additionalInfo.scoreWorthOverrides = new List<KeyValuePair<EZombieType, ZS_Score>>();
            }

            // Overrides are keyed by the special unit's type. For example, 20 dogs at 10 cash each
            // give 200 for that one unit.
            additionalInfo.cashWorthOverrides.Add(new KeyValuePair<EZombieType, ZS_ResourceCash>(replacement, cashWorth * count));
            additionalInfo.scoreWorthOverrides.Add(new KeyValuePair<EZombieType, ZS_Score>(replacement, scoreWorth * count));
            
            // Reduces the list to a single entry. This runs after count was read, so the worth
            // above uses the original size.
            list.Clear();
            list.Add(replacement);
         }
      }

      return false;
   }
}
