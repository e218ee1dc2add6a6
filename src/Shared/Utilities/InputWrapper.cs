using UnityEngine;

/// <summary>
/// The keyboard, mouse and cursor calls the game makes, in one place. An input code has the
/// number of the engine's key code of the same name.
/// </summary>
public static class InputWrapper
{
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
		return Input.GetKey((KeyCode)code);
	}

	public static bool GetKeyDown(InputCode code)
	{
		return Input.GetKeyDown((KeyCode)code);
	}

	public static bool GetKeyUp(InputCode code)
	{
		return Input.GetKeyUp((KeyCode)code);
	}
}
