/*
 * Turns a raw network buffer into the type name of the message it holds. A static table, built
 * once by reflection, holds one prototype instance of each registered NetworkMessage subclass,
 * keyed by its category enum. A lookup reads the base category from the buffer and goes down
 * through overloads for internal, external, game and instanced game types until it finds a
 * prototype. It then parses the buffer into that prototype with a pooled reader and returns the
 * prototype's type name. Prototypes are shared, so every parse of a given type goes into the same
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public static class NetworkMessageHelper
{
	public class ProcessedMessages
	{
		public Dictionary<EInternalMessages, NetworkMessage> internalMessages;
		public Dictionary<EExternalMessages, NetworkMessage> externalMessages;
		public Dictionary<EGameMessages, NetworkMessage> gameMessages;
		public Dictionary<EInstancedGameMessages, NetworkMessage> instanceMessages;
	}

	/// <summary>
	/// Built by the static initializer, so the reflection scan of the loaded assemblies runs once;
	/// types in assemblies loaded afterwards are not included.
	/// </summary>
	public static ProcessedMessages sProcessedMessages = PreProcessMessages();

	public static string GetMessageName(ref PlatformIntegration_Networking.NetworkDataBuffer buffer)
	{
		try
		{
			return ProcessMessageType(ref buffer);
		}
		catch (Exception ex)
		{
			// Any exception during lookup or parsing is returned as text, so a malformed or
			// unregistered message gives a string instead of an exception.
			return ("EXCPETION: " + ex);
		}
	}

	private static string ProcessMessageType(NetworkMessage message, MessageInterfaceReader reader)
	{
		message.Parse(reader);

		return message.GetType().ToString();
	}

	private static string ProcessMessageType(ref PlatformIntegration_Networking.NetworkDataBuffer buffer)
	{
		MessageInterfaceReader reader = ObjectPoolingSystem.GetInstance<MessageInterfaceReader>();
		reader.SetData(buffer);

		// A temporary base message is fetched only to read its top-level category and is released
		// before dispatch.
		NetworkMessage baseMessage = NetworkMessage.GetMessage<NetworkMessage>(buffer);
		EBaseMessages messageType = baseMessage.DataType;
		baseMessage.Release();

		string messageName = ProcessCategory(ref buffer, reader, messageType);

		reader.Release();

		return messageName;
	}

	private static string ProcessCategory(ref PlatformIntegration_Networking.NetworkDataBuffer buffer, MessageInterfaceReader reader, EBaseMessages category)
	{
		switch (category)
		{
			case EBaseMessages.Internal:
				// The buffer supplies the internal or external sub-type; any other base category
				// logs an error and returns a placeholder name.
				return ProcessCategory(ref buffer, reader, buffer.InternalType);
			case EBaseMessages.External:
				return ProcessCategory(ref buffer, reader, buffer.ExternalType);
			default:
				UnityEngine.Debug.LogError("Not implemented " + category);
				return "UNKNOWN_BASE";
		}
	}

	private static string ProcessCategory(ref PlatformIntegration_Networking.NetworkDataBuffer buffer, MessageInterfaceReader reader, EInternalMessages category)
	{
		// A sub-type with no registered prototype makes the indexer throw KeyNotFoundException,
		// which GetMessageName turns into its exception string.
		return ProcessMessageType(sProcessedMessages.internalMessages[category], reader);
	}

	private static string ProcessCategory(ref PlatformIntegration_Networking.NetworkDataBuffer buffer, MessageInterfaceReader reader, EExternalMessages category)
	{
		if (category == EExternalMessages.GameMessage)
		{
			// Game messages go one level deeper, with their own type read from the buffer.
			return ProcessCategory(ref buffer, reader, GameMessage.GetGameType(buffer));
		}

		return ProcessMessageType(sProcessedMessages.externalMessages[category], reader);
	}

	private static string ProcessCategory(ref PlatformIntegration_Networking.NetworkDataBuffer buffer, MessageInterfaceReader reader, EGameMessages category)
	{
		if (category == EGameMessages.InstancedMessage)
		{
			EInstancedGameMessages gameMessage;
			ZS_InstanceID instanceID;

			// Instanced messages carry a type and an instance id; only the type is used to pick
			// the prototype.
			InstancedGameMessage.GetInstanceTypeAndID(buffer, out gameMessage, out instanceID);

			return ProcessCategory(ref buffer, reader, gameMessage);
		}

		return ProcessMessageType(sProcessedMessages.gameMessages[category], reader);
	}

	private static string ProcessCategory(ref PlatformIntegration_Networking.NetworkDataBuffer buffer, MessageInterfaceReader reader, EInstancedGameMessages category)
	{
		return ProcessMessageType(sProcessedMessages.instanceMessages[category], reader);
	} 

	private static ProcessedMessages PreProcessMessages()
	{
		ProcessedMessages processedMessages = new ProcessedMessages();
		processedMessages.internalMessages = new Dictionary<EInternalMessages, NetworkMessage>();
		processedMessages.externalMessages = new Dictionary<EExternalMessages, NetworkMessage>();
		processedMessages.gameMessages = new Dictionary<EGameMessages, NetworkMessage>();
		processedMessages.instanceMessages = new Dictionary<EInstancedGameMessages, NetworkMessage>();

		Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
		foreach (Assembly assembly in assemblies)
		{
			Type[] types = assembly.GetTypes();
			foreach (Type type in types)
			{
				// Only subclasses of NetworkMessage are registered; the types listed here are
				// skipped and never get prototypes.
				if (!type.IsSubclassOf(typeof(NetworkMessage)) || type == typeof(ZS_GameManagerServer.OnValueChangedBufferedMessage) || type == typeof(ZS_BuildingManagerNetworked.BuildBuildingBaseMessage) || type == typeof(GameMessage) || type == typeof(InstancedGameMessage) || type == typeof(ZS_BuildingManagerNetworked.BuildBuildingSpecialBaseMessage))
				{
					continue;
				}

				try
				{
					// Needs a public parameterless constructor. A failure here, or a duplicate key
					// in Add, is caught and logged below, so that type is skipped and the first
					// type registered for a key stays.
					NetworkMessage message = Activator.CreateInstance(type) as NetworkMessage;
					// Each prototype is filed under the categories it reports itself, in the same
					// order of levels the lookup overloads walk; base categories other than
					// internal and external are not stored.
					switch (message.DataType)
					{
						case EBaseMessages.External:
							if (message.ExternalMessage == EExternalMessages.GameMessage)
							{
								GameMessage gameMessage = message as GameMessage;
								if (gameMessage.GameMessageType == EGameMessages.InstancedMessage)
								{
									InstancedGameMessage instancedGameMessage = gameMessage as InstancedGameMessage;
									
									processedMessages.instanceMessages.Add(instancedGameMessage.InstancedGameMessages, instancedGameMessage);
									continue;
								}

								processedMessages.gameMessages.Add(gameMessage.GameMessageType, gameMessage);
								continue;
							}

							processedMessages.externalMessages.Add(message.ExternalMessage, message);
							break;
						case EBaseMessages.Internal:
							processedMessages.internalMessages.Add(message.InternalMessage, message);
							break;
					}
				}
				catch (Exception exception)
				{
					DebugWrapper.LogException(exception);
				}
			}
		}

		return processedMessages;
	}
}
