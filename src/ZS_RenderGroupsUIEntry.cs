/*
 * Shows one line of group, enabled flag and count, and rewrites the label only when some value
 * differs from the last call.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_RenderGroupsUIEntry : ZS_MonoBehaviour
{
	[SerializeField]
	private Text text;

	private string previousGroup;
	private bool previousIsEnabled;
	private int previousCount;

	public void Assign(string group, bool isEnabled, int count)
	{
		// The cache starts as null, false and 0, so a first call with exactly those values leaves
		// the label untouched.
		if (previousGroup != group || previousIsEnabled != isEnabled || previousCount != count)
		{
			previousGroup = group;
			previousIsEnabled = isEnabled;
			previousCount = count;

			var str = string.Format("{0} - {1} - {2}", group, isEnabled, count);
			text.text = str;
		}
	}
}
