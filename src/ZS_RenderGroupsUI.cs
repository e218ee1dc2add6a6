/*
 * Hides both the parent container and the entry template as soon as the component wakes.
 */
using UnityEngine;

public class ZS_RenderGroupsUI : ZS_MonoBehaviour
{
	[SerializeField]
	Transform parent;

	[SerializeField]
	ZS_RenderGroupsUIEntry prefab;

	protected void Awake()
	{
		parent.gameObject.SetActive(false);
		prefab.gameObject.SetActive(false);
	}
}
