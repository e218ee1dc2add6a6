/*
 * Forwards Unity's OnDrawGizmos message to any listeners added to a UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class ZS_GizmoRenderer : MonoBehaviour
{
	public UnityEvent OnDrawGizmosCallback = new UnityEvent();

	protected void OnDrawGizmos() { OnDrawGizmosCallback.Invoke(); }
}
