/*
 * Maps the value through CalculatePercentage over the percentage pair, then through
 * ApplyPercentage over the angle pair. It writes the result into the chosen component of the local
 * Euler angles.
 */
using UnityEngine;

public class ZS_AmmoBoxStateRotate : ZS_AmmoBoxState
{
   [SerializeField]
   private Vector2 angle;
   [SerializeField]
   private Vector2 percentage;
   [SerializeField]
   private ZS_Vector3.Component component;

   public override void UpdateState(float perc)
   {
      base.UpdateState(perc);

      float percent = UnityUtilities.CalculatePercentage(perc, percentage.x, percentage.y);
      float ans = UnityUtilities.ApplyPercentage(percent, angle.x, angle.y);
      ZS_Vector3 angles = transform.localEulerAngles;
      angles = angles.SetComponent(component, ans);

      transform.localEulerAngles = angles;
   }
}
