/*
 * A projector decal run by a small state machine: enabling starts a fade-in, and RemoveDecal
 * starts a fade-out whose callback fires when it completes. Each frame currentFade advances by
 * deltaTime divided by the fade time, the matching curve is evaluated, and the result goes to
 * SetPerc, which subclasses override to drive material properties. The projector material is
 * cloned once per instance so those changes stay off the shared asset.
 */
using System;
using UnityEngine;

public class ZS_ProjectionDecal : ZS_PooledProjection, ZS_IWorldDecalObject
{
	enum EState
	{
		Off, FadeIn, FadeOut
	}
	EState state;
	[SerializeField] float fadeInTime = 0.1f;
	[SerializeField] float fadeOutTime = 0.1f;
	[SerializeField] AnimationCurve fadeInCurve;
	[SerializeField] AnimationCurve fadeOutCurve;
	float currentFade;
	System.Action onFinishFadeOut;
	protected override void Awake ()
	{
		base.Awake ();
		Initialise ();
		// Applies a zero percentage before any fade, so the decal starts hidden.
		SetPerc (0);
	}
	protected virtual void OnEnable ()
	{
		state = EState.FadeIn;
		currentFade = 0;
		Initialise ();
	}
	bool isInitialised;
	void Initialise ()
	{
		if (!isInitialised)
		{
			isInitialised = true;
			// The isInitialised guard ensures only one copy is made, although both Awake and
			// OnEnable call this.
			ProjectorObject.material = Instantiate(ProjectorObject.material);
			OnInitialise ();
		}
	}
	protected virtual void OnInitialise ()
	{ }
	protected void Update ()
	{
		switch (state)
		{
			case EState.FadeIn:
				// With fadeInTime 0.1 at 60 fps, each frame adds about 0.167, so the fade-in takes
				// about six frames.
				currentFade += Time.deltaTime / fadeInTime;
				if (currentFade >= 1)
				{
					// Clamped to 1 and switched off; SetPerc below still applies the curve's end
					// value.
					currentFade = 1;
					state = EState.Off;
				}
				SetPerc (fadeInCurve.Evaluate (currentFade));
				return;
			case EState.FadeOut:
				currentFade += Time.deltaTime / fadeOutTime;
				if (currentFade >= 1)
				{
					currentFade = 1;
					state = EState.Off;
					if (onFinishFadeOut != null)
					{
						onFinishFadeOut ();
						onFinishFadeOut = null;
					}
				}
				SetPerc (fadeOutCurve.Evaluate (currentFade));
				return;
			default:
				throw new System.NotImplementedException (state.ToString ());
			case EState.Off:
				return;
		}
	}
	protected virtual void SetPerc (float perc)
	{ }
	void ZS_IWorldDecalObject.KillDecal ()
	{
		Kill ();
	}
	void ZS_IWorldDecalObject.RemoveDecal (System.Action onFinish)
	{
		// Restarts from zero even mid-fade-in, so the fade-out curve always runs in full.
		state = EState.FadeOut;
		currentFade = 0;
		onFinishFadeOut = onFinish;
	}
}
