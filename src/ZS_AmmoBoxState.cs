/*
 * Base for ammo box visuals driven by one value; the default UpdateState does nothing.
 */
using UnityEngine;

public class ZS_AmmoBoxState : ZS_MonoBehaviour
{
   public virtual void UpdateState(float percentage)
   {

   }
}
