/*
 * Stores splat points in a fixed array used as a ring. Each LateUpdate pushes the points and a
 * count to every registered material, sending a count of 0 while on is false. Materials are
 * reference-counted, so each one is kept once however many tags register it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZS_BloodAndMeatManager : Singleton<ZS_BloodAndMeatManager>
{
   /// <summary>
   /// The inspector limit keeps maxSplats within the 40-slot array that AddPiece writes into.
   /// </summary>
   [Range(0, kMaxBloodSplats)]
   [SerializeField]
   private int maxSplats = 30;
   private const int kMaxBloodSplats = 40;
   [SerializeField]
   private bool on = false;
   private int currentIndex;
   private int currentSize;

   string kLengthArray = "LengthArray";
   string kBloodPointArray = "BloodPointArray";
   List<MaterialPair> material = new List<MaterialPair>();
   Vector4[] VectorAdd = new Vector4[kMaxBloodSplats];

   protected void LateUpdate()
   {
      if (on)
      {
         // currentSize only grows, so the count is capped here. The whole array is sent
         // regardless.
         int size = Mathf.Min(currentSize,maxSplats);
         for (int i = 0; i < material.Count; i++)
         {
            material[i].Material.SetInt(kLengthArray, size);
            material[i].Material.SetVectorArray(kBloodPointArray, VectorAdd);
         }
      }
      else
      {
         for (int i = 0; i < material.Count; i++)
         {
            material[i].Material.SetInt(kLengthArray, 0);
         }
      }
   }

   public void AddPiece(Vector4 vector)
   {
      VectorAdd[currentIndex++] = vector;
      // WrapNumber keeps the write index inside 0..maxSplats, so later pieces overwrite earlier
      // slots.
      currentIndex = ZS_Utilities.WrapNumber(currentIndex, 0, maxSplats);
      currentSize++;
   }

   public void Register(Material m)
   {
      bool found = false;
      // A new pair is added only when no entry matches, so each material appears at most once.
      for (int i = 0; i < material.Count; i++)
      {
         if (material[i].Material == m)
         {
            material[i].Count++;
            found = true;
         }
      }

      if (!found)
      {
         material.Add(new MaterialPair(m, 1));
      }
   }
   public void Unregister(Material m)
   {
      for (int i = 0; i < material.Count; i++)
      {
         if (material[i].Material == m)
         {
            material[i].Count--;
            if (material[i].Count == 0)
            {
               // The break right after RemoveAt stops the loop from reading the shifted index.
               material.RemoveAt(i);
            }
            break;
         }
      }
   }


   /// <summary>
   /// Pairs a material with how many registrations it still holds.
   /// </summary>
   class MaterialPair
   {
      public MaterialPair(Material material, int count = 1)
      {
         Material = material;
         Count = count;
      }
      public Material Material;
      public int Count;
   }
}
