namespace Messaging.Messages
{
	/// <summary>
	/// Sent by the host to a member it removes from its lobby; the member leaves and reports a forced
	/// disconnect.
	/// </summary>
	public class KickMemberMessage : NetworkMessage
	{
		public KickMemberMessage()
			: base(EInternalMessages.KickMember)
		{
		}
	}
}
