using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ZS_BuildingDamaging))]
public class ZS_ElectricFenceEffect : ZS_MonoBehaviour,
   ZS_IDamagingBuildingToggled,
   ZS_IDamagingBuildingDamaging,
   ZS_IOnCharacterDied
{
   #region [Public/Inspector Vars]
   [SerializeField]
   private ZS_AudioController audioController;

   [SerializeField]
   private DatabaseValueInt maxElectrocutions;
   [SerializeField]
   private DatabaseValueFloat damagePerSecond;
   [SerializeField]
   private float electrocutionLength = 1.0f;
   [SerializeField]
   private ZS_Skill_IncreaseHelper skillDamage = new ZS_Skill_IncreaseHelper(true);
   #endregion

   #region [Private/Protected Vars]
   ParticleSystem[] sparkParticleSystems;

   ZS_Health health;

   [SerializeField]
   private BoxCollider boxCollider;

   List<ZS_CharacterControl> affectedCharacters = new List<ZS_CharacterControl>();

   [SerializeField]
   private ZS_Vector3 sizeNormal = new ZS_Vector3(1,1,1);
   [SerializeField]
   private ZS_Vector3 sizeActive = new ZS_Vector3(1, 1, 1);

   [SerializeField]
   private DatabaseValueFloat selfDamageModifier;

   [SerializeField]
   private AudioCollection buzzingIdle;
   [SerializeField]
   private AudioCollection buzzingAcitve;

   [SerializeField]
   private DatabaseValueBool distributeReward;

   enum EState
   {
      Off,
      OnIdle,
      OnDamaging
   }

   [SerializeField]
   [HideInInspector]
   private CachedComponent<ZS_BuildingDamaging> building;
   private ZS_BuildingDamaging Building { get { return building.GetComponent; } }

   private EState currentState;
   #endregion

   #region [Functions]

   #region [MonoBehaviour]

   public ZS_ElectricFenceEffect()
   {
      building = new CachedComponent<ZS_BuildingDamaging>(this);
   }

   protected void Awake()
   {
      GetComponentsInChildren(ref sparkParticleSystems);
      UpdateState(EState.OnIdle);
      GetComponent(out health);
   }

   protected void OnEnable()
   {
      Building.Callback_DamagingBuildingToggled.Register(this);
      Building.Callback_DamagingBuildingDamaging.Register(this);
      GlobalCallbackSystem.RegisterCallback<ZS_IOnCharacterDied>(this);
   }

   protected void OnDisable()
   {
      Building.Callback_DamagingBuildingToggled.Unregister(this);
      Building.Callback_DamagingBuildingDamaging.Unregister(this);
      GlobalCallbackSystem.UnregisterCallback<ZS_IOnCharacterDied>(this);
   }

#if UNITY_EDITOR
   protected override void OnValidate()
   {
      base.OnValidate();
   }
#endif

   protected void FixedUpdate()
   {
      int characterCount = 0;
      if (affectedCharacters.Count > 0)
      {
         float healthCache = health.Health;
         GameObject cachedGameObject = gameObject;
         var player = Building.OwningPlayer;
         float totalDamage = 0;
         float damage = damagePerSecond * Time.fixedDeltaTime * skillDamage.Value(player != null ? player.PlayerIdentity : PlayerIdentity.kInvalidPlayerIdentity);
         int electrocutions = maxElectrocutions;
         for (int i = 0; i < affectedCharacters.Count && characterCount < electrocutions; i++)
         {
            if (healthCache <= totalDamage)
            {
               break;
            }
            var character = affectedCharacters[i];
            bool remove = false;
            if (character == null)
            {
               remove = true;
            }
            else if (character.CanBeElectrocuted)
            {
               var health = character.Health;
               if (health != null)
               {
                  if (health.HealthPerc > 0.0f)
                  {
                     totalDamage += Time.fixedDeltaTime;
                     characterCount++;
                     character.Electrocute(electrocutionLength);
                     health.TakeDamage(player, damage, ZS_Vector3.zero, EDamageType.Electricity, cachedGameObject, EAttackType.Buffered, distributeReward);
                  }
                  else
                  {
                     remove = true;
                  }
               }
               else
               {
                  remove = true;
               }
            }

            if (remove)
            {
               affectedCharacters.RemoveAt(i--);
            }
         }

         if (totalDamage > 0.0f)
         {
            health.TakeDamage(null, totalDamage * selfDamageModifier, ZS_Vector3.zero, EDamageType.Unknown, gameObject, EAttackType.Buffered);
         }
      }

      switch (currentState)
      {
         case EState.OnIdle:
            {
               if (characterCount > 0)
               {
                  UpdateState(EState.OnDamaging);
               }
               break;
            }
         case EState.OnDamaging:
            {
               if (characterCount == 0)
               {
                  UpdateState(EState.OnIdle);
               }
               break;
            }
         case EState.Off:
            {
               break;
            }
      }
   }

   protected void OnDrawGizmosSelected()
   {
      Gizmos.color = new Color(1, 0, 0, 0.25f);
      Gizmos.DrawCube(transform.position + new ZS_Vector3(0, sizeNormal.y * 0.5f, 0), sizeNormal);
      Gizmos.color = new Color(0, 1, 0, 0.25f);
      Gizmos.DrawCube(transform.position + new ZS_Vector3(0, sizeActive.y * 0.5f, 0), sizeActive);
   }
   #endregion


   #region [Other]
   private void SetCollisionNormal()
   {
      boxCollider.center = new Vector3(0, sizeNormal.y * 0.5f, 0);
      boxCollider.size = sizeNormal;
   }

   private void SetCollisionActive()
   {
      boxCollider.center = new Vector3(0, sizeActive.y * 0.5f, 0);
      boxCollider.size = sizeActive;
   }

   private void UpdateState(EState state)
   {
      switch (currentState)
      {
         case EState.Off:
            ExitingState_Off();
            break;
         case EState.OnIdle:
            ExitingState_OnIdle();
            break;
         case EState.OnDamaging:
            ExitingState_OnDamaging();
            break;
      }

      switch (state)
      {
         case EState.Off:
            EnteringState_Off();
            break;
         case EState.OnIdle:
            EnteringState_OnIdle();
            break;
         case EState.OnDamaging:
            EnteringState_OnDamaging();
            break;
      }
      currentState = state;
   }

   private void EnteringState_Off()
   {
   }

   private void ExitingState_Off()
   {

   }

   private void EnteringState_OnIdle()
   {
      audioController.Play(buzzingIdle, -1);
      SetCollisionNormal();
   }

   private void ExitingState_OnIdle()
   {
      audioController.Stop();
   }

   private void EnteringState_OnDamaging()
   {
      foreach (var ps in sparkParticleSystems)
      {
         ps.Play();
      }

      audioController.Play(buzzingAcitve, -1);
      SetCollisionActive();
   }

   private void ExitingState_OnDamaging()
   {
      foreach (var ps in sparkParticleSystems)
      {
         ps.Stop();
      }
      audioController.Stop();
   }

   void ZS_IDamagingBuildingToggled.OnDamagingBuildingToggled(bool isActive)
   {
      if (isActive)
      {
         UpdateState(EState.OnIdle);
      }
      else
      {
         UpdateState(EState.Off);
      }
   }

   void ZS_IDamagingBuildingDamaging.OnDamagingBuildingEnemyEnter(ZS_CharacterControl control)
   {
      affectedCharacters.Add(control);
   }

   void ZS_IDamagingBuildingDamaging.OnDamagingBuildingEnemyExit(ZS_CharacterControl control)
   {
      affectedCharacters.Remove(control);
   }

   void ZS_IOnCharacterDied.OnCharacterDied(ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death)
   {
      affectedCharacters.Remove(character);
   }
   #endregion

   #endregion
}
