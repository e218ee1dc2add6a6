/*
 * Treats the children as a fill gauge. Below or above the range, every child takes one fixed
 * state. Inside the range, each child switches at its own evenly spaced threshold.
 */
using UnityEngine;

public class ZS_AmmoBoxStateEnableChildren : ZS_AmmoBoxState
{
   [SerializeField]
   private Range range;

   [SerializeField]
   private bool stateWhenInRange;

   [SerializeField]
   private bool stateWhenBelowRange;

   [SerializeField]
   private bool stateWhenAboveRange;

   public override void UpdateState(float perc)
   {
      base.UpdateState(perc);

      // Checked before the stepping loop, so values outside the range never reach the per-child
      // thresholds.
      if (range.min > perc)
      {
         for (int i = 0, count = transform.childCount; i < count; i++)
         {
            transform.GetChild(i).gameObject.SetActive(stateWhenBelowRange);
         }
         return;
      }

      if (range.max < perc)
      {
         for (int i = 0, count = transform.childCount; i < count; i++)
         {
            transform.GetChild(i).gameObject.SetActive(stateWhenAboveRange);
         }
         return;
      }


      // Splits the range evenly among the children. With no children the loop below never runs.
      float step = (range.max - range.min) / transform.childCount;
      int c = 0;
      // With min 0, max 1, 4 children: step 0.25 and thresholds 0, 0.25, 0.5, 0.75, one per
      // child.
      for (float i = range.min; c < transform.childCount; i+=step)
      {
         // Child c is met once perc reaches its threshold. With perc 0.6 in the example, the first
         // three children are met and the fourth is not.
         bool rangeMet = perc >= i && perc <= range.max;
         transform.GetChild(c++).gameObject.SetActive(rangeMet == stateWhenInRange);
      }
   }
}
