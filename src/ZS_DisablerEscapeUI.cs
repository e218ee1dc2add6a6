/*
 * Holds a text and a parent rect reference, with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_DisablerEscapeUI : ZS_MonoBehaviour
{
	[SerializeField]
	private Text text;
	[SerializeField]
	private RectTransform parent;
}
