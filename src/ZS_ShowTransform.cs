/*
 * Shows global and local position and rotation as read-only fields in the inspector, and warns
 * when it is awake on an object.
 */
using UnityEngine;

[ ExecuteInEditMode ]
public class ZS_ShowTransform : ZS_MonoBehaviour
{
	// Fields
	[ SerializeField ]
	[ ReadOnly ]
	private Vector3 globalPosition;
	[ SerializeField ]
	[ ReadOnly ]
	private Vector3 localPosition;
	[ SerializeField ]
	[ ReadOnly ]
	private Vector3 globalRotation;
	[ SerializeField ]
	[ ReadOnly ]
	private Vector3 localRotation;

	// Methods
	protected void Awake ()
	{
		// The warning names the object so a leftover debug component is easy to find.
		Debug.LogWarning ( "Component of ZS_ShowTransform should only be used in editor/debug purposes, gameObject " + gameObject.name );
	}
}
