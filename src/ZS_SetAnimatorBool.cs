/*
 * Sets a named Animator bool from code or UnityEvents. The Animator is looked up lazily on first
 * use.
 */
using UnityEngine;

/// <summary>
/// RequireComponent makes sure GetComponent below finds an Animator.
/// </summary>
[RequireComponent( typeof( Animator ) )]
public class ZS_SetAnimatorBool : MonoBehaviour
{
	private Animator animator;

	public void SetBoolTrue( string id )
	{
		if( animator == null ) animator = GetComponent<Animator>();
		animator.SetBool( id, true );
	}

	public void SetBoolFalse( string id )
	{
		if (animator == null) animator = GetComponent<Animator>();
		animator.SetBool( id, false );
	}
}
