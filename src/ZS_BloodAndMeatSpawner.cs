/*
 * Explode, also on the context menu, spawns toSpawn pooled pieces chosen at random from prefabs
 * under this transform. It pushes each piece with a random-direction impulse scaled by strength
 * and gives it a life drawn from life.
 */
using UnityEngine;

public class ZS_BloodAndMeatSpawner : ZS_MonoBehaviour
{
   #region [Public/Inspector Vars]
   [SerializeField]
   private ZS_BloodAndMeatCollider[] prefabs;

   [SerializeField]
   private int toSpawn = 10;
   [SerializeField]
   private Range strength;
   [SerializeField]
   private Range life;
   #endregion

   #region [Functions]
   [ContextMenu("Explode")]
   public void Explode()
   {
      for (int i = 0; i < toSpawn; i++)
      {
         var ne = ZS_GlobalPoolingSystem.SpawnPrefab(RandWrapper.Random(prefabs), transform);

         ne.transform.localPosition = Vector3.zero;
         ne.gameObject.SetActive(true);
         // Rotating Vector3.right by random Y and Z angles in 0 to 180 gives the throw direction.
         Vector3 direction = Quaternion.Euler(new Vector3(0, RandWrapper.Random(0f, 180f), RandWrapper.Random(0f, 180f))) * Vector3.right;
         float strength = RandWrapper.Random(this.strength.min, this.strength.max);

         ne.ObjectsRigidbody.AddForce(direction * strength, ForceMode.Impulse);
         ne.SetLife(RandWrapper.Random(life.min,life.max));
      }
   }
   #endregion
}
