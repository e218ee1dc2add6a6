/*
 * Shows or hides a version label at Start, based on the game settings, and fills its text from a
 * format string.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_AssignVersionToText : ZS_MonoBehaviour
{
	[SerializeField]
	private RectTransform parent;

	[SerializeField]
	private Text text;

	[SerializeField]
	private string format;

	protected override void OnValidate()
	{
		base.OnValidate();
	}

	protected void Start()
	{
		// The parent is switched on or off to match showVersion, and the text is only formatted
		// when it will be visible.
		parent.gameObject.SetActive(CommonGameSettings<ZS_GameSettings>.Instance.showVersion);
		if (CommonGameSettings<ZS_GameSettings>.Instance.showVersion)
		{
			text.text = string.Format(format, DalvoLin.EditorUtilities.ApplicationVersion);
		}
	}
}
