/*
 * Fades a sprite's alpha toward 0 or 1 at a fixed rate per second, or sets it at once. The
 * component enables itself to run the fade and disables itself on arrival, so Update costs nothing
 * while idle.
 */
using UnityEngine;

public class ZS_LerpSpriteAlpha : ZS_MonoBehaviour
{
	[SerializeField] private SpriteRenderer	sprite;
	[SerializeField] private float			change      = 1;

	/// <summary>
	/// Defaults to 0, so a component left enabled in the scene fades the sprite out until Enable or
	/// Disable is called.
	/// </summary>
	private float							targetAlpha;
	

	protected override void OnValidate()
	{
		base.OnValidate();
		// Keeps the rate positive, so a fade always moves and ends.
		if ( change < 0.001f ) change = 0.001f;
	}

	protected void Update()
	{
		float step     =  Time.deltaTime * change;
		float current  = GetAlpha();
		float diff     = targetAlpha - current;

		// Snapping once within one step avoids overshoot. For example, with change 2 and a 0.02 s
		// frame, the step is 0.04, so alpha 0.97 heading to 1 snaps.
		if ( Mathf.Abs( diff ) <= step )
		{
			SetAlpha( targetAlpha );
			enabled = false;
		}
		else
		{
			float alpha = current + Mathf.Sign( diff ) * step;
			SetAlpha( alpha );
		}
	}

	public void	Enable( bool shouldEnable, bool instant )
	{
		if ( shouldEnable )
			Enable( instant );
		else
			Disable( instant );
	}

	public void	Enable( bool instant )
	{
		if ( instant )
		{
			// The instant path leaves targetAlpha unchanged.
			SetAlpha( 1 );
			enabled = false;
		}
		else
		{
			targetAlpha = 1;
			enabled = true;
		}
	}

	public void	Disable( bool instant )
	{
		if ( instant )
		{
			SetAlpha( 0 );
			enabled = false;
		}
		else
		{
			targetAlpha = 0;
			enabled = true;
		}
	}

	private void SetAlpha( float alpha )
	{
		Color newCol = sprite.color;
		newCol.a = alpha;
		sprite.color = newCol;
	}

	private float GetAlpha() { return sprite.color.a; }
}
