/*
 * While enabled, registers the materials of this object's MeshRenderer with the blood manager. It
 * keeps its own list so that OnDisable releases the same materials.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZS_BloodAndMeatTag : ZS_MonoBehaviour
{
   List<Material> registeredObjects = new List<Material>();

   #region [Functions]

   #region [MonoBehaviour]
   protected void OnEnable()
   {
      // Without a manager nothing is stored, so OnDisable has nothing to unregister.
      if (SingletonBase<ZS_BloodAndMeatManager>.Instance != null)
      {
         MeshRenderer meshRenderer;
         GetComponent(out meshRenderer);
         if (meshRenderer)
         {
            registeredObjects.AddRange(meshRenderer.materials);
            foreach (var m in registeredObjects)
            {
               SingletonBase<ZS_BloodAndMeatManager>.Instance.Register(m);
            }
         }
      }
   }

   protected void OnDisable()
   {
      foreach (Material m in registeredObjects)
      {
         SingletonBase<ZS_BloodAndMeatManager>.Instance.Unregister(m);
      }

      // Clearing lets the next OnEnable start from an empty list instead of registering the same
      // materials twice.
      registeredObjects.Clear();
   }
   #endregion

   #endregion
}
