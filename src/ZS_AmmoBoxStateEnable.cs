/*
 * Shows or hides its own GameObject depending on whether the value lies inside range, inclusive at
 * both ends.
 */
using UnityEngine;

public class ZS_AmmoBoxStateEnable : ZS_AmmoBoxState
{
   [SerializeField]
   private Range range;

   [SerializeField]
   private bool stateWhenInRange;

   public override void UpdateState(float perc)
   {
      base.UpdateState(perc);

      bool rangeMet = perc >= range.min && perc <= range.max;

      // With stateWhenInRange false, the object is active only outside the range.
      gameObject.SetActive(rangeMet == stateWhenInRange);
   }

}
