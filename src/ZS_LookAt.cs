/*
 * Each LateUpdate, in the editor as well as in play, turns this object's forward axis toward the
 * assigned transform, if one is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ZS_LookAt : ZS_MonoBehaviour
{
	[SerializeField] private Transform	lookat;

	protected void LateUpdate()
	{
		LookAt();
	}

	private void LookAt()
	{
		if ( lookat != null )
		{
			transform.LookAt( lookat );
		}
	}
}
