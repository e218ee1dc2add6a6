/*
 * Moves this object to the scene root whenever it is enabled.
 */
using UnityEngine;

public class ZS_IntroAnimHelper_deparent : MonoBehaviour 
{
	protected void OnEnable()
	{
		transform.SetParent (null);
	}
}
