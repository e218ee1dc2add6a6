using UnityEngine;

/// <summary>
/// Usable item purchases over the network: the host re-checks a client's request, buys the item
/// and tells the other players, who then hand a copy of the item to the buyer's selector.
/// </summary>
public partial class ZS_ShopSystemNetworked
{
    private void OnMessage(PlayerIdentity sender, RequestBuyItemMessage message)
    {
        ZS_GameManagerClient.ConnectedPlayer player = SingletonBase<ZS_GameManagerClient>.Instance.GetConnectedPlayer(sender);
        if (player == null)
        {
            Debug.LogError("Failed to get the connected player");
            return;
        }

        ZS_UsableItem itemPrefab = ZS_MultiplayerPrefabContainer.GetObject<ZS_UsableItem>(message.NetworkedPrefabID);
        if (itemPrefab == null)
        {
            // A client may be cheating by sending us an item that we don't even know
            Debug.LogError("Failed to recognise the provided item");
            return;
        }

        if (BuyUsableItem(player.connectedPlayer.player, itemPrefab) && PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
        {
            OnBuyItemMessage boughtMessage = ObjectPoolingSystem.GetInstance<OnBuyItemMessage>();
            boughtMessage.Set(sender, message.ItemSlot, message.NetworkedPrefabID);
            NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.EveryoneElse, boughtMessage, true);
        }
    }

    private void OnMessage(OnBuyItemMessage message)
    {
        ZS_UsableItem itemPrefab = ZS_MultiplayerPrefabContainer.GetObject<ZS_UsableItem>(message.NetworkedPrefabID);
        ZS_GameManagerClient.ConnectedPlayer player = SingletonBase<ZS_GameManagerClient>.Instance.GetConnectedPlayer(message.PlayerIdentity);
        if (itemPrefab == null || player == null)
        {
            Debug.LogError("Failed to recognise the bought item or its buyer");
            return;
        }

        // The host already charged the buyer, so the copy is only handed over here.
        ZS_ItemSelector itemSelector = player.connectedPlayer.player.control.ItemSelection;
        itemSelector.SetUsableItem(Instantiate(itemPrefab, itemSelector.ItemParentTransform));
    }
}
