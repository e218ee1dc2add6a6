/*
 * Runs in edit mode and holds serialised settings, namely a camera, a texture, a render flag and a
 * size defaulting to 100 by 100, with no behaviour defined here.
 */
using UnityEngine;

[ ExecuteInEditMode ]
public class ZS_IconGenerator : ZS_MonoBehaviour
{
	[ SerializeField ]
	private Camera camera;

	[ SerializeField ]
	private Texture2D texture;

	[ SerializeField ]
	private bool render;

	[ SerializeField ]
	private Vector2Int size = new Vector2Int ( 100, 100 );
}
