/*
 * Grows or shrinks a pooled explosion over its lifetime: each frame the elapsed fraction of Life
 * is looked up on sizeCurve and multiplied by the range.
 */
using UnityEngine;

public class ZS_ExplosiveEffect : ZS_PoolObject
{
	// Fields
	[ SerializeField ]
	private AnimationCurve sizeCurve;

	private float range;

	private float delta;

	// Methods
	protected void Update ()
	{
		delta += Time.deltaTime;
		// Elapsed time is normalised by Life, so with a Life of 2 and 1 s elapsed the curve is
		// read at 0.5.
		float _normalizedDelta = delta / Life;
		float _sizeMultiplier = sizeCurve.Evaluate ( _normalizedDelta );
		transform.localScale = new Vector3 ( _sizeMultiplier, _sizeMultiplier, _sizeMultiplier ) * range;
	}

	public void StartExplosive ( float _life, float _range )
	{
		// Resetting delta is required because pooled instances are reused and would otherwise
		// start partway along the curve.
		delta = 0;
		SetLife ( _life );
		range = _range;
	}
}
