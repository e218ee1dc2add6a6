/*
 * Pairs a Text with a format string so values can be shown through string.Format placeholders,
 * reusing one StringBuilder per label.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public struct ZS_TextObjectUI
{
	public string format;
	public Text text;

	StringBuilder stringBuilder;

	public void Start(MonoBehaviour behaviour, int textCapacity = 0)
	{
		// With no capacity, the builder is seeded with the current text. Otherwise its capacity
		// and maximum are both textCapacity, and formatted output longer than that throws.
		if (textCapacity == 0)
		{
			this.stringBuilder = new StringBuilder(text.text);
		}
		else
		{
			this.stringBuilder = new StringBuilder(textCapacity, textCapacity);
		}

		// The label's text as authored becomes the format for every later UpdateText.
		this.format = text.text;
	}

	public void Start(GameObject gameObject, Text targetText)
	{
		// This overload sets only the target Text, leaving the format and builder unchanged.
		this.text = targetText;
	}

	public void UpdateText(params object[] p)
	{
		if (stringBuilder == null)
			stringBuilder = new StringBuilder();

		// Clearing the builder rather than replacing it keeps its buffer between updates.
		stringBuilder.Remove(0, stringBuilder.Length);
		stringBuilder.AppendFormat(format, p);

		text.text = stringBuilder.ToString();
	}

	public void UpdateTextDirect(string str)
	{
		this.text.text = str;
	}

	public void SetColour(Color color)
	{
		this.text.color = color;
	}

	public void Enable(bool enable)
	{
		this.text.enabled = enable;
	}
}
