/*
 * On Awake, when enemy spawn debug UI is enabled in the game settings, spawns a copy of the debug
 * UI under this object at the given local offset, then removes this component either way. In the
 * editor it draws a small white sphere at that offset.
 */
using UnityEngine;

public class ZS_SpawnDebugUI : ZS_MonoBehaviour
{
	// Fields
	[ SerializeField ]
	private GameObject debugUI;

	[ SerializeField ]
	private Vector2 position;

	// Methods
	protected void Awake ()
	{
		if ( CommonGameSettings < ZS_GameSettings >.Instance.spawnEnemyDebugUI ) {
			// The template is deactivated before cloning, so the copy starts inactive and is
			// positioned before it is activated.
			debugUI.SetActive ( false );
			GameObject _instance = Object.Instantiate<GameObject> ( debugUI, transform );
			_instance.transform.localPosition = position;
			_instance.SetActive ( true );
		}

		Destroy ( this );
	}

	protected void OnDrawGizmos ()
	{
		Gizmos.color = Color.white;
		Gizmos.DrawWireSphere ( transform.position + new Vector3 ( position.x, position.y, 0 ), 0.1f );
	}
}
