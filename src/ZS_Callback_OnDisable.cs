/*
 * Calls every registered delegate with this GameObject each time the component is disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZS_Callback_OnDisable : ZS_MonoBehaviour
{
	public delegate void OnActionCallback( GameObject g );
	public List<OnActionCallback> callbacks = new List<OnActionCallback>();

	/// <summary>
	/// List.ForEach throws if a callback adds to or removes from this list while it runs.
	/// </summary>
	protected void OnDisable() { callbacks.ForEach( c => c.Invoke( gameObject ) ); }
}
