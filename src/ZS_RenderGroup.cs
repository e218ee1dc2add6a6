/*
 * Stores a render group name and a set of objects, and warns in the editor when no group name is
 * assigned.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class ZS_RenderGroup : ZS_MonoBehaviour
{
	[ SerializeField ]
	private string group;

	[ SerializeField ]
	private GameObject[] objectsToDisable;

	// Methods
	protected override void OnValidate ()
	{
		base.OnValidate ();

		// Validation runs in the editor, so a component left without a group is flagged with its
		// full name as soon as it is edited.
		if ( group == "" ) {
			Debug.LogError ( "This needs to have somekind group assigned " + UnityUtilities.GetFullName < ZS_RenderGroup > ( this ), this );
		}
	}
}
