/*
 * A pooled decal that grows from zero to a target footprint when enabled and shrinks back to zero
 * after RemoveDecal, then calls the remover's callback. OnEnable captures the current local X/Z
 * scale as the target and records the start time. Update lerps localScale from that start time
 * while enabling or disabling; RemoveDecal clears enabling, so only one branch runs per frame. The
 * Y scale stays at kConstHeight throughout.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ZS_BloodSplatDecal : ZS_PoolObject, ZS_IWorldDecalObject
{
	[SerializeField] bool ScreenSpaceDecals = true;
	const float kConstHeight = 0.5f;
	[SerializeField] float transitionToTarget = 0;
	[SerializeField] float transitionToDisable = 4;
	bool enabling = true;
	Vector2 targetSize;
	float timeStarted;
	bool disabling;
	System.Action onFinish;
	public Vector2 TargetSize
	{ set { targetSize = value; } }
	public override void OnRevive ()
	{
		base.OnRevive ();
		enabling = true;
		disabling = false;
		onFinish = null;
	}
	protected void Update ()
	{
		if (enabling)
		{
			float perc = UnityUtilities.CalculatePercentage (Time.time, timeStarted,
						timeStarted + transitionToTarget);
			var newSize = Vector3.Lerp (new Vector3 (0, kConstHeight, 0),
				new Vector3 (targetSize.x, kConstHeight, targetSize.y),
				perc);
			transform.localScale = newSize;
			if (perc >= 1)
				enabling = false;
		}
		if (disabling)
		{
			float perc = UnityUtilities.CalculatePercentage (Time.time, timeStarted,
						timeStarted + transitionToDisable);
			var newSize = Vector3.Lerp (new Vector3 (targetSize.x, kConstHeight, targetSize.y), 
				new Vector3 (0, kConstHeight, 0), 
				perc);
			transform.localScale = newSize;
			if (perc >= 1)
			{
				// RemoveDecal is the only path that sets disabling and stores this callback;
				// callers must pass a non-null action, because it is invoked here directly.
				onFinish ();
				// Cleared so a reused pooled object does not keep the last caller's callback.
				onFinish = null;
				disabling = false;
			}
		}
	}
	protected void OnEnable ()
	{
		var scale = transform.localScale;
		targetSize = new Vector2 (scale.x, scale.z);
		timeStarted = Time.time;
		var meshRenderer = GetComponent<MeshRenderer> ();
		if (meshRenderer != null)
		{
			meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
			meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			// This is the shared material, so the keyword and ZTest change affect every renderer
			// using it, not only this decal.
			var sharedMat = meshRenderer.sharedMaterial;
			if (ScreenSpaceDecals)
			{
				sharedMat.DisableKeyword ("USE_QUAD_DECAL");
				sharedMat.SetInt ("_ZTest1", (int)UnityEngine.Rendering.CompareFunction.Greater);
			}
			else
			{
				sharedMat.EnableKeyword ("USE_QUAD_DECAL");
				sharedMat.SetInt ("_ZTest1", (int)UnityEngine.Rendering.CompareFunction.LessEqual);
			}
		}
		// Any other depth mode on the main camera, such as DepthNormals, is replaced with plain
		// Depth.
		var cam = Camera.main;
		if (cam != null && cam.depthTextureMode != DepthTextureMode.Depth)
		{
			cam.depthTextureMode = DepthTextureMode.Depth;
		}
	}
	protected void OnDrawGizmosSelected ()
	{
		Transform t = transform;
		// Draws the unit cube in the decal's own space, which is the box its scale covers.
		Gizmos.matrix = Matrix4x4.TRS (t.TransformPoint (Vector3.zero), t.rotation, t.lossyScale);
		Gizmos.color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
		Gizmos.DrawWireCube (Vector3.zero, Vector3.one);
	}
	void ZS_IWorldDecalObject.KillDecal ()
	{
		Kill ();
	}
	void ZS_IWorldDecalObject.RemoveDecal (System.Action onFinish)
	{
		// The timer restarts and the shrink lerps from the full target size, so removing
		// mid-growth makes the size jump to the target before it shrinks.
		timeStarted = Time.time;
		disabling = true;
		enabling = false;
		this.onFinish = onFinish;
	}
}
