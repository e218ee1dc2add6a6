using System;
using System.Collections.Generic;
using Messaging.Messages;
using PlatformService;
using ZS_Messaging;

/// <summary>
/// Peer messages between the members of the lobby we are in. A message is written to bytes when
/// sent and handed, in the receiver's next frame, to the callbacks registered with
/// RegisterOnMessages; the host's messages to itself go the same way.
/// </summary>
public class PlatformIntegration_Networking
{
	/// <summary>
	/// Receivers of a message. Self, HostOnly, Everyone (ourselves included) and OtherPlayers are the
	/// targets; the other names stand for one of them.
	/// </summary>
	public enum ESendTo
	{
		Self,
		HostOnly,
		Everyone,
		OtherPlayers,

		Host = HostOnly,
		kHost = HostOnly,
		Server = HostOnly,
		ServerOnly = HostOnly,

		All = Everyone,
		AllConnected = Everyone,

		Others = OtherPlayers,
		EveryoneElse = OtherPlayers,
		AllOtherClients = OtherPlayers,
		AllButSelf = OtherPlayers,
		AllButYourself = OtherPlayers,
		AllExceptSelf = OtherPlayers,
		kAllExceptThis = OtherPlayers,
		ToEveryoneButMe = OtherPlayers,
		Clients = OtherPlayers,
		/// <summary>State of an object of ours, which the other players mirror.</summary>
		AutoSelect = OtherPlayers,
	}

	/// <summary>
	/// The bytes of one message; its header (see NetworkMessage) can be read without parsing the
	/// message.
	/// </summary>
	public struct NetworkDataBuffer
	{
		public byte[] data;
		public int size;

		public NetworkDataBuffer(byte[] data, int size)
		{
			this.data = data;
			this.size = size;
		}

		public EBaseMessages DataType
		{
			get { return (EBaseMessages)MessageInterface.ReadBits(data, 0, NetworkMessage.kBaseTypeBits); }
		}

		public EInternalMessages InternalType
		{
			get { return (EInternalMessages)MessageInterface.ReadBits(data, NetworkMessage.kBaseTypeBits, NetworkMessage.kMessageTypeBits); }
		}

		public EExternalMessages ExternalType
		{
			get { return (EExternalMessages)MessageInterface.ReadBits(data, NetworkMessage.kBaseTypeBits, NetworkMessage.kMessageTypeBits); }
		}
	}

	private readonly List<Func<PlayerIdentity, NetworkDataBuffer, bool>> onMessages = new List<Func<PlayerIdentity, NetworkDataBuffer, bool>>();
	private readonly MessageInterfaceWriter writer = new MessageInterfaceWriter();

	/// <summary>Callbacks are asked in turn until one handles the message (returns true).</summary>
	public void RegisterOnMessages(Func<PlayerIdentity, NetworkDataBuffer, bool> callback)
	{
		if (!onMessages.Contains(callback))
		{
			onMessages.Add(callback);
		}
	}

	public void UnegisterOnMessages(Func<PlayerIdentity, NetworkDataBuffer, bool> callback)
	{
		onMessages.Remove(callback);
	}

	/// <summary>
	/// The platform delivers on this machine without loss, so the reliability only matters to a real
	/// network.
	/// </summary>
	public void SendMessage(ESendTo sendTo, NetworkMessage message, EMessageReliability reliability = EMessageReliability.Reliable)
	{
		PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
		if (!matchmaking.IsConnected)
		{
			return;
		}

		switch (sendTo)
		{
		case ESendTo.Self:
			SendMessage(matchmaking.CurrentPlayerIdentity, message, reliability);
			break;
		case ESendTo.HostOnly:
			SendMessage(matchmaking.HostPlayerIdentity, message, reliability);
			break;
		default:
			foreach (PlayerIdentity member in matchmaking.Members)
			{
				if (sendTo == ESendTo.Everyone || !member.IsCurrent)
				{
					SendMessage(member, message, reliability);
				}
			}
			break;
		}
	}

	public void SendMessage(PlayerIdentity player, NetworkMessage message, EMessageReliability reliability = EMessageReliability.Reliable)
	{
		writer.Clear();
		message.Parse(writer);

		NetworkDataBuffer buffer = writer.Buffer;
		PlatformLobbies.Send(PlatformAccount.PlayerId, player.id, buffer.data, buffer.size);
	}

	/// <summary>Handles a message of the platform layer; false for one it doesn't know.</summary>
	public bool ProcessMessage(PlayerIdentity player, EInternalMessages messageType, NetworkDataBuffer buffer)
	{
		switch (messageType)
		{
		case EInternalMessages.KickMember:
			PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
			if (player == matchmaking.HostPlayerIdentity && !matchmaking.AreWeHost)
			{
				matchmaking.Disconnect(PlatformIntegration_Matchmaking.kReason_Kicked);
			}
			return true;
		default:
			return false;
		}
	}

	/// <summary>Hands the messages received since the last frame to the callbacks.</summary>
	internal void Update()
	{
		LobbyPacket packet;
		while (PlatformLobbies.Receive(PlatformAccount.PlayerId, out packet))
		{
			PlayerIdentity sender = new PlayerIdentity(packet.From);
			NetworkDataBuffer buffer = new NetworkDataBuffer(packet.Data, packet.Data.Length);
			Func<PlayerIdentity, NetworkDataBuffer, bool>[] callbacks = onMessages.ToArray();
			bool handled = false;
			for (int i = 0; i < callbacks.Length && !handled; ++i)
			{
				handled = callbacks[i](sender, buffer);
			}

			if (!handled && buffer.DataType == EBaseMessages.Internal)
			{
				ProcessMessage(sender, buffer.InternalType, buffer);
			}
		}
	}

	/// <summary>Sends the kick message to a member of our lobby.</summary>
	internal void SendKick(PlayerIdentity player)
	{
		KickMemberMessage message = ObjectPoolingSystem.GetInstance<KickMemberMessage>();
		SendMessage(player, message);
		message.Release();
	}
}
