/*
 * Calls every registered delegate with this GameObject when the component is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZS_Callback_OnDestroy : ZS_MonoBehaviour
{
	public delegate void OnDestroyedCallback( GameObject g );
	public List<OnDestroyedCallback> callbacks = new List<OnDestroyedCallback>();

	/// <summary>
	/// List.ForEach throws if a callback adds to or removes from this list while it runs.
	/// </summary>
	protected void OnDestroy() { callbacks.ForEach( c => c.Invoke( gameObject ) ); }
}
