/*
 * Holds the hits from one pointer ray query, plus a separate above-ground hit, and picks single
 * hits out of them for floor, gun and nearest or farthest use. SetMouseCollisions and
 * SetAboveGround store references that the getters read later. GetFloorPoint and GetGunPoint walk
 * the stored array without a null check, so they expect SetMouseCollisions to have run first.
 * Being a struct, copies share the same array and hit objects.
 */
using UnityEngine;

[System.Serializable]
public struct WorldCollisionContainer
{
   [System.Serializable]
   public class WorldCollision
   {
      public ZS_Vector3    position;
      public ZS_Vector3    realPosition;
      public float         distance;
      public Collider      collider;
      public Rigidbody     rigidbody;
   }

   private WorldCollision[]      mouseCollisions;
   private WorldCollision        aboveGround;

   public WorldCollision AboveGround { get { return aboveGround; } }

   public void SetAboveGround(WorldCollision collision)
   {
      aboveGround = collision;
   }

   public void SetMouseCollisions(WorldCollision[] collisions)
   {
      mouseCollisions = collisions;
   }

   public WorldCollision GetWorldPoint()
   {
      return aboveGround;
   }

   public WorldCollision GetFloorPoint()
   {
      // Returns the first non-trigger hit whose collider carries a ZS_FloorScript, skipping
      // entries with no collider, or null if none match.
      foreach (WorldCollision c in mouseCollisions)
      {
         if (c.collider == null)
         {
            continue;
         }

         if (c.collider.isTrigger)
         {
            continue;
         }

         if (c.collider.GetComponent<ZS_FloorScript>() != null)
         {
            return c;
         }
      }

      return null;
   }

   public WorldCollision GetGunPoint(bool allowTriggers)
   {
      foreach (WorldCollision c in mouseCollisions)
      {
         // The non-short-circuit | is plain boolean OR here: with allowTriggers true any hit with
         // a collider qualifies, with false a trigger at index 0 is skipped and index 1 is tried.
         if (c.collider != null && (!c.collider.isTrigger | allowTriggers))
         {
            return c;
         }
      }

      return null;
   }

   public WorldCollision GetClosest(bool allowTriggers)
   {
      // Works like GetGunPoint, but returns null instead of failing when the array is null or
      // empty.
      if (mouseCollisions != null && mouseCollisions.Length > 0)
      {
         for (int i = 0; i < mouseCollisions.Length; i++)
         {
            WorldCollision c = mouseCollisions[i];
            if (c.collider != null && (!c.collider.isTrigger | allowTriggers))
            {
               return c;
            }
         }
      }

      return null;
   }

   public WorldCollision GetFurthest(bool allowTriggers)
   {
      if (mouseCollisions != null && mouseCollisions.Length > 0)
      {
         // Scans from the last index down, so it returns the last qualifying entry in the array's
         // stored order.
         for (int i = mouseCollisions.Length - 1; i >= 0; i--)
         {
            WorldCollision c = mouseCollisions[i];
            if (c.collider != null && (!c.collider.isTrigger | allowTriggers))
            {
               return c;
            }
         }
      }

      return null;
   }
}
