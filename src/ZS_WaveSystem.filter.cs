/*
 * Base type for wave filters that reshape a wave's zombie list in place and add extras such as
 * sounds, spawn pacing and worth overrides.
 */
using System.Collections.Generic;

using UnityEngine;

public class ZS_WaveZombieFilter : SharedScriptableObject
{
   public struct AdditionalInfo
   {
      public AudioCollection                                   playOnWaveBegin;
      public int                                               spawnCount;
      public float                                             spawnDelay;
      
      public List<KeyValuePair<EZombieType, ZS_Score>>         scoreWorthOverrides;
      public List<KeyValuePair<EZombieType, ZS_ResourceCash>>  cashWorthOverrides;
   }
   
   /// <summary>
   /// Always returns false here. Derived filters call it first and stop when it returns true. The
   /// struct is passed by ref so their edits reach the caller.
   /// </summary>
   public virtual bool Process(int wave, List<EZombieType> list, ref AdditionalInfo additionalInfo)
   {
      return false;
   }
}
