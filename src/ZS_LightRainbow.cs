/*
 * Cycles a light's colour through the full hue circle once every speed seconds, with fixed
 * saturation and value. In the editor, it switches the light's GameObject to non-static with a
 * warning.
 */
using UnityEngine;

public class ZS_LightRainbow : ZS_MonoBehaviour
{
	[SerializeField, ReadOnly] private CachedComponent<Light>                            lightComponent;
	[SerializeField] private float      speed;
	[SerializeField, Range(0, 1)] private float colourS;
	[SerializeField, Range(0, 1)] private float colourV;

	private Light LightComponent { get { return lightComponent.GetComponent; } }
	public ZS_LightRainbow()
	{
		// The light reference is created once in the constructor and read through LightComponent.
		lightComponent = new CachedComponent<Light>( this, ESourceOfCachedComponent.ThereAndInChildren, true, true, false, false );
	}
	protected override void OnValidate()
	{
		base.OnValidate();
		if ( LightComponent.gameObject.isStatic )
		{
			Debug.LogWarning( UnityUtilities.GetFullName( LightComponent ) + " is static, changing it to non static" );
			LightComponent.gameObject.isStatic = false;
		}
	}

	protected void Update()
	{
		// The hue is the fraction of the current cycle: with speed 10 at time 25 s, 25 % 10 = 5
		// gives hue 0.5.
		Color c = Color.HSVToRGB( Time.time % speed / speed, colourS, colourV );
		LightComponent.color = c;
	}
}
