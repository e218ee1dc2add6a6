/*
 * Destroys its own GameObject killSelfAfter seconds after Awake.
 */
using UnityEngine;

public class ZS_DestroySelfAfter : ZS_MonoBehaviour
{
	[SerializeField]
	[Range(0f, 100f)]
	private float killSelfAfter;

	protected void Awake()
	{
		Invoke("Kill", killSelfAfter);
	}

	private void Kill()
	{
		Object.Destroy(base.gameObject);
	}
}
