using UnityEngine;

/// <summary>
/// Assigns the default body info system, this script must be on the same object as <see cref="ZS_CharacterControl"/>
/// </summary>
public class ZS_AssignDefaultBody : ZS_MonoBehaviour
{
	[SerializeField]
	private ZS_PlayerBodyInfo bodyInfo;

	/// <summary>
	/// Runs in Awake so the body exists before other components' Start use it; throws if no
	/// ZS_CharacterControl is on this object.
	/// </summary>
	protected void Awake()
	{
		GetComponent<ZS_CharacterControl>().CreateBody(bodyInfo);
	}
}
