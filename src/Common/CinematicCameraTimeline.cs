using System;
using UnityEngine;

/// <summary>
/// A camera path: keys of a position and a point to look at over time, sampled linearly between keys.
/// UpdateAnimation answers true once the time is past the last key.
/// </summary>
[Serializable]
public class CinematicCameraTimeline
{
	[Serializable]
	public struct Key
	{
		public float time;
		public Vector3 position;
		public Vector3 target;
	}

	[SerializeField]
	private Key[] keys = new Key[0];

	public bool isReversed;

	public float Duration
	{
		get { return keys.Length == 0 ? 0.0f : keys[keys.Length - 1].time; }
	}

	public bool UpdateAnimation(float time, Transform transform)
	{
		ZS_Vector3 position = transform.position;
		ZS_Vector3 target = transform.position + transform.forward;
		bool done = UpdateAnimation(time, isReversed, ref position, ref target);
		transform.position = position;
		transform.LookAt(target);
		return done;
	}

	public bool UpdateAnimation(float time, bool reversed, ref ZS_Vector3 position, ref ZS_Vector3 target)
	{
		if (keys.Length == 0)
		{
			return true;
		}
		float t = Mathf.Clamp(reversed ? Duration - time : time, keys[0].time, Duration);
		int next = 1;
		while (next < keys.Length && keys[next].time < t)
		{
			next++;
		}
		Key from = keys[Mathf.Min(next - 1, keys.Length - 1)];
		Key to = keys[Mathf.Min(next, keys.Length - 1)];
		float span = to.time - from.time;
		float lerp = span > 0.0f ? (t - from.time) / span : 1.0f;
		position = Vector3.Lerp(from.position, to.position, lerp);
		target = Vector3.Lerp(from.target, to.target, lerp);
		return time >= Duration;
	}
}
