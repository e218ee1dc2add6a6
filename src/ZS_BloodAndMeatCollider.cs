/*
 * On its first hit against a collider tagged BloodAndMeatObject, sends its position, with a random
 * w in -3 to 3, to the manager, then stops reporting.
 */
using UnityEngine;

public class ZS_BloodAndMeatCollider : ZS_PoolObject
{
   private bool on = true;
   private void OnCollisionEnter(Collision collision)
   {
      if (on && collision.transform.tag == "BloodAndMeatObject")
      {
         Vector4 transformWithTime = transform.position;
         transformWithTime.w = Random.Range(-3.0f, 3.0f);

         SingletonBase<ZS_BloodAndMeatManager>.Instance.AddPiece(transformWithTime);
         on = false;
      }
   }
}
