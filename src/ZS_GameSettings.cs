/*
 * Game-specific settings asset, created from the Game/Game Settings menu. It adds debug and
 * gameplay toggles, a zombie cap and two nested option groups to the shared settings base.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GameSettings.asset", menuName = "Game/Game Settings")]
public class ZS_GameSettings : CommonGameSettings<ZS_GameSettings>
{
   [Header("Game specific")]
   public bool spawnEnemyDebugUI = false;
   public bool enableZombieMeatChunks;
   public bool enableBuildingPlacementHighlights;

   public DatabaseValueInt maxZombieCount;

   public DisableControl disableControl;

   /// <summary>
   /// Serializable so these fields are shown and saved inside the asset.
   /// </summary>
   [System.Serializable]
   public struct DisableControl
   {
      public bool enabled;
      /// <summary>
      /// resetOnFailure and takeDamageOnFailure are tied to the enabled flag through
      /// ConditionalEnable.
      /// </summary>
      [ConditionalEnable("enabled", true)]
      public bool resetOnFailure;
      [ConditionalEnable("enabled", true)]
      public float takeDamageOnFailure;
   }

   public DebugControls debugControls;

   [System.Serializable]
   public struct DebugControls
   {
      public bool enableNavMeshUpdate;
      public bool enableAiUpdates;
   }
}
