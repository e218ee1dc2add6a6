/*
 * Extends the base fade by writing the fade percentage to the projector material's _Cutoff
 * property.
 */
using UnityEngine;
using Rand = UnityEngine.Random;

public class ZS_BloodSplatProjector : ZS_ProjectionDecal
{
	protected override void SetPerc (float perc)
	{
		base.SetPerc (perc);
		ProjectorObject.material.SetFloat ("_Cutoff", perc);
	}
}
