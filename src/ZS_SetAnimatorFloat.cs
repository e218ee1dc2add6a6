/*
 * Writes value to the named Animator float parameter every LateUpdate, so a SetSpeed call takes
 * effect at the end of that frame.
 */
using UnityEngine;

public class ZS_SetAnimatorFloat : ZS_MonoBehaviour
{
	[SerializeField] private string		id;
	public float				value;

	private Animator					animator;


	protected void Awake()
	{
		// Animator is fetched once; LateUpdate relies on it being present.
		GetComponent( out animator );
	}

	protected void LateUpdate()
	{
		animator.SetFloat( id, value );
	}

	public void SetSpeed( float f ) { value = f; }
}
