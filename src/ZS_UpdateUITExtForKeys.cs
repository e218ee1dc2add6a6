/*
 * Shows the key combo bound to firstKey, in brackets, on this object's Text. The binding is read
 * again on every enable, so a changed binding appears the next time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Text))]
public class ZS_UpdateUITExtForKeys : ZS_MonoBehaviour
{ 
	[SerializeField]
	private ControlsSettings.ControlType	firstKey			= default;

	private Text							text				= null;
	private ZS_TextObjectUI					textObject			= default;

	protected void							Awake()
	{
		GetComponent(out text);

		// Points the text helper at this component's Text before starting it; the helper's text is
		// set in OnEnable.
		textObject.text						= text;
		textObject.Start(this);
	}

	protected void							OnEnable()
	{
		OptionsContainer currentOptions					= GlobalOptionsManager.CurrentOptions;
		ControlsSettings.KeyCombo combo					= currentOptions.controlsSettings[firstKey];

		textObject.UpdateText("[" + combo.Fancy() + "]");
	}
}
