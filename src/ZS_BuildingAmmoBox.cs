using JetBrains.Annotations;
using System.Collections.Generic;
using UnityEngine;

public class ZS_BuildingAmmoBox : ZS_BuildingBase
{
   [SerializeField]
   private float magazinesCanRefillMax = 10;

   [SerializeField]
   private ZS_AudioController worldEffect;

   [SerializeField]
   private AudioCollection rearmSounds;

   [Tooltip("Only used for editor for preview")]
   [SerializeField]
   [Range(0.0f,1.0f)]
   private float ammoFullness;

   private float magazinesCanRefill;

   ZS_AmmoBoxState[] states;

   // Use this for initialization
   protected override void Awake()
   {
      base.Awake();
      magazinesCanRefill = magazinesCanRefillMax;
      UpdateState(1);

      Interactible.OnInteract.AddListener(OnInteract);
      Interactible.OnVerify = OnVerify;
   }

   private bool OnVerify(ZS_PlayerControl player)
   {
      return MagazinesMissing(player.ItemSelection) > 0.0f;
   }

#if UNITY_EDITOR
   protected override void OnValidate()
   {
      base.OnValidate();

      if (!Application.isPlaying)
      {
         UpdateState(ammoFullness);
      }
   }
#endif
   private static void GetComponentEvenIfDisabled<T>(ref List<T> list, GameObject g) where T : MonoBehaviour
   {
      var t = g.GetComponent<T>();
      if (t != null)
      {
         list.Add(t);
      }
      foreach (var thi in g.transform)
      {
         GetComponentEvenIfDisabled(ref list, (thi as Transform).gameObject);
      }
   }

   private void UpdateState(float perc)
   {
      if (!Application.isPlaying || states == null)
      {
         List<ZS_AmmoBoxState> list = new List<ZS_AmmoBoxState>();
         GetComponentEvenIfDisabled(ref list, gameObject);

         states = list.ToArray();
      }

      foreach (var state in states)
      {
         state.UpdateState(perc);
      }
   }

   private void OnInteract(ZS_PlayerControl player)
   {
      ReplenishAmmo(player.ItemSelection);
   }

   private static float CalcMissingMags(ZS_WeaponBase weapon)
   {
      return (float)(weapon.Magazine.StoredAmmoMax - weapon.Magazine.StoredAmmo) / weapon.Magazine.MagazineSize;
   }

   private float MagazinesMissing(ZS_ItemSelector itemSelection)
   {
      float missingMags = 0;
      var weapons = itemSelection.GetWeaponList();
      foreach (ZS_WeaponBase weapon in weapons)
      {
         if (weapon != null && !weapon.Magazine.IsInfinite)
         {
            missingMags += CalcMissingMags(weapon);
         }
      }

      return missingMags;
   }

   public void ReplenishAmmo(ZS_ItemSelector itemSelection)
   {
      var weapons = itemSelection.GetWeaponList();
      
      // Calc
      float missingMags = MagazinesMissing(itemSelection);

      if (missingMags > 0.0f)
      {
         bool overused = false;
         float refillScale = 1.0f;
         if (magazinesCanRefill < missingMags)
         {
            overused = true;
            refillScale = magazinesCanRefill / missingMags;
         }

         foreach (ZS_WeaponBase weapon in weapons)
         {
            if (weapon != null && !weapon.Magazine.IsInfinite)
            {
               float mags = CalcMissingMags(weapon) * refillScale;
               weapon.Magazine.ReplenishMags(mags);
            }
         }

         magazinesCanRefill -= missingMags * refillScale;
         UpdateState(magazinesCanRefill / magazinesCanRefillMax);
         worldEffect.PlayOneShot(rearmSounds, -1);
         if (overused)
         {
            Health.TakeDamage(null, float.MaxValue, ZS_Vector3.zero, EDamageType.Unknown);
         }
      }
   }
}
