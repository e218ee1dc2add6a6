/*
 * Holds a Text prefab and an array of Text instances, and adds an "update" entry to the
 * component's context menu; it runs in edit mode too.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ZS_ShowControls : MonoBehaviour
{
    [SerializeField]
    private Text prefab;
    [SerializeField]
    private Text[] instances;

    [ContextMenu("update")]
    private void UpdateItems()
    {
    }
}
