/*
 * A projection decal that picks a random cookie texture on each enable. It fades by scaling the
 * alpha of the _Colour captured from the cloned material.
 */
using System;
using UnityEngine;
using Rand = UnityEngine.Random;
using Object = UnityEngine.Object;

public class ZS_ScorchMarks : ZS_ProjectionDecal
{
	const string kTextureName = "_Cookie";
	[SerializeField] Texture[] decals;
	const string kColourName = "_Colour";
	Color colour;
	protected override void OnInitialise ()
	{
		base.OnInitialise ();
		// Captured once, so each fade multiplies the original alpha and not an already faded one.
		colour = ProjectorObject.material.GetColor (kColourName);
	}
	protected override void OnEnable ()
	{
		base.OnEnable ();
		ProjectorObject.material.SetTexture (kTextureName, RandWrapper.Random (decals));
	}
	protected override void SetPerc (float perc)
	{
		base.SetPerc (perc);
		var c = colour;
		c.a *= perc;
		ProjectorObject.material.SetColor (kColourName, c);
	}
	public void TargetSize (float size)
	{
		// The orthographic size sets how far the projection extends.
		ProjectorObject.orthographicSize = size;
	}
}
