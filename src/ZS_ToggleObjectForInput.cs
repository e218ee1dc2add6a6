/*
 * Toggles each listed GameObject's active state when its key is pressed, checked once per frame.
 */
using System;
using UnityEngine;

public class ZS_ToggleObjectForInput : MonoBehaviour
{
	[Serializable]
	private struct InputPair
	{
		public KeyCode		key;
		public GameObject	gameObject;
	}

	[SerializeField] private InputPair[] list;

	protected void Update()
	{
		for ( int i = 0; i < list.Length; ++i )
		{
			// Unassigned objects are skipped. A key listed in several pairs toggles every matching
			// object.
			if ( Input.GetKeyDown( list[i].key ) && list[i].gameObject != null )
				list[i].gameObject.SetActive( !list[i].gameObject.activeSelf );
		}
	}
}
