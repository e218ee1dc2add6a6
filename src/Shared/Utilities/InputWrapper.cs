using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The keyboard, mouse and cursor calls the game makes, in one place. Input codes are matched to
/// the engine's key codes by name; a code without a key of the same name is never pressed.
/// </summary>
public static class InputWrapper
{
	private static readonly Dictionary<InputCode, KeyCode> sKeyCodes = BuildKeyCodes();

	public static bool anyKeyDown { get { return Input.anyKeyDown; } }

	public static bool CursorVisible
	{
		get { return Cursor.visible; }
		set { Cursor.visible = value; }
	}

	public static CursorLockMode CursorLockState
	{
		get { return Cursor.lockState; }
		set { Cursor.lockState = value; }
	}

	public static bool GetKey(InputCode code)
	{
		KeyCode key;
		return sKeyCodes.TryGetValue(code, out key) && Input.GetKey(key);
	}

	public static bool GetKeyDown(InputCode code)
	{
		KeyCode key;
		return sKeyCodes.TryGetValue(code, out key) && Input.GetKeyDown(key);
	}

	public static bool GetKeyUp(InputCode code)
	{
		KeyCode key;
		return sKeyCodes.TryGetValue(code, out key) && Input.GetKeyUp(key);
	}

	private static Dictionary<InputCode, KeyCode> BuildKeyCodes()
	{
		var keyCodes = new Dictionary<InputCode, KeyCode>();
		foreach (InputCode code in EnumHelper<InputCode>.GetValues())
		{
			KeyCode key;
			if (EnumHelper<KeyCode>.Parse(out key, EnumHelper<InputCode>.GetName(code)))
			{
				keyCodes[code] = key;
			}
		}
		return keyCodes;
	}
}
