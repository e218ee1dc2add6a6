/*
 * Holds a RectTransform and a Text field assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_UIFPSInfo : ZS_MonoBehaviour
{
    [SerializeField]
    private RectTransform parent;
    [SerializeField]
    private Text textField;
}
