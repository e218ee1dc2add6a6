/*
 * Adds host/client networking to the building manager, so that building, dragged "special"
 * building, selling, repairing and repair-all run through one authority. Each override checks
 * whether this peer is host. On the host, the base manager performs the action and, when
 * ShouldSendMessages is set, a built or sell message goes out to the others. On a client, the
 * action becomes a Request message sent to the host and nothing happens locally until the host's
 * reply arrives. The host's request handlers resolve the sender to a connected player, look up the
 * prefab or networked building, recompute the cost and call the same overrides, which then take
 * the host branch. Handlers are wired in OnAwake through a networked behaviour taken from child
 * components, and SyncGivenPlayer replays every existing building to one player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZS_BuildingManagerNetworked : ZS_BuildingManager
{
    /// <summary>
    /// Serialized but hidden from the inspector; the constructor rebuilds it, so this field is not
    /// meant to be set by hand.
    /// </summary>
    [SerializeField, HideInInspector]
    private CachedComponent<ZS_NetworkedMonoBehaviour> networkedBehaviour;

    /// <summary>
    /// Every send and every handler registration in this class goes through this component, so it
    /// must resolve before OnAwake registers the handlers.
    /// </summary>
    public ZS_NetworkedMonoBehaviour NetworkedBehaviour { get { return networkedBehaviour.GetComponent; } }

    public ZS_BuildingManagerNetworked()
    {
        // Looks the component up among this object's children; the remaining flags are passed as
        // they stand.
        networkedBehaviour = new CachedComponent<ZS_NetworkedMonoBehaviour>(this, ESourceOfCachedComponent.InChildren, true, true, false, false);
    }

    #region Networking
    /// <summary>
    /// Shared payload for a single placed building, used both for the host's built broadcast and
    /// for a client's build request; only the message ID given by the subclass differs.
    /// </summary>
    public class BuildBuildingBaseMessage : InstancedGameMessage
    {
        public PlayerIdentity Player;
        public NetworkedPrefabID PrefabID;

        /// <summary>
        /// Position and rotation are held in CompressedVector3 wrappers so that they go through the
        /// wrapper's own Parse; these properties only read and write its value.
        /// </summary>
        public ZS_Vector3 Position { get { return position.v; } set { position.v = value; } }
        public ZS_Vector3 Rotation { get { return rotation.v; } set { rotation.v = value; } }

        private CompressedVector3 position = new CompressedVector3(1);
        private CompressedVector3 rotation = new CompressedVector3(1);

        public ZS_InstanceID BuildingInstanceID;
        public bool IsCorner;
        public int FloorIndex;
        public float Cost;
        public int WaveBuiltOn;

        public BuildBuildingBaseMessage(EInstancedGameMessages message) : base(message) { }

        /// <summary>
        /// Fills every field that OnParse writes, so a message taken from the object pool is fully
        /// described before it is sent.
        /// </summary>
        public void Set(PlayerIdentity player, NetworkedPrefabID prefabID, ZS_InstanceID buildingInstanceID, ZS_Vector3 position, ZS_Vector3 rotation, bool isCorner, int floorIndex, float cost, int waveBuiltOn)
        {
            Player = player;
            PrefabID = prefabID;
            BuildingInstanceID = buildingInstanceID;
            this.Position = position;
            this.Rotation = rotation;
            this.IsCorner = isCorner;
            this.FloorIndex = floorIndex;
            this.Cost = cost;
            this.WaveBuiltOn = waveBuiltOn;
        }

        /// <summary>
        /// The field order here is the wire order, so sender and receiver must keep it identical; a
        /// new field has to be added at the same position on both sides.
        /// </summary>
        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);
            Player.Parse(parser);
            PrefabID.Parse(parser);
            BuildingInstanceID.Parse(parser);
            position.Parse(parser);
            rotation.Parse(parser);
            parser.Serialize(ref IsCorner, "IsCorner");
            parser.Serialize(ref FloorIndex, 2, "FloorIndex");
            parser.Serialize(ref Cost, "Cost");
            parser.Serialize(ref WaveBuiltOn, 16, "WaveBuiltOn");
        }
    }

    /// <summary>
    /// Sent by the host after a build succeeds and during SyncGivenPlayer; handled on the receiving
    /// side by OnMessage(BuildingBuiltMessage).
    /// </summary>
    public class BuildingBuiltMessage : BuildBuildingBaseMessage
    {
        public BuildingBuiltMessage() : base(EInstancedGameMessages.BuildingManager_BuildingBuilt) { }
    }

    /// <summary>
    /// Sent by a client to the host; the host ignores Player and instance ID from this payload and
    /// uses the sender and a fresh ID instead.
    /// </summary>
    public class RequestBuildBuildingMessage : BuildBuildingBaseMessage
    {
        public RequestBuildBuildingMessage() : base(EInstancedGameMessages.BuildingManager_RequestBuildBuilding) { }
    }

    /// <summary>
    /// Payload for a dragged building placed from one point to another; it carries From, To and an
    /// InstanceCount in place of a single position.
    /// </summary>
    public class BuildBuildingSpecialBaseMessage : InstancedGameMessage
    {
        public PlayerIdentity Player;
        public NetworkedPrefabID PrefabID;
        
        public ZS_Vector3 From { get { return from.v; } set { from.v = value; } }
        public ZS_Vector3 To { get { return to.v; } set { to.v = value; } }
        public ZS_Vector3 Rotation { get { return rotation.v; } set { rotation.v = value; } }
        private CompressedVector3 from = new CompressedVector3(1);
        private CompressedVector3 to = new CompressedVector3(1);
        private CompressedVector3 rotation = new CompressedVector3(1);

        public ZS_InstanceID BuildingInstanceID;
        public bool IsCorner;
        public int FloorIndex;
        public float Cost;
        public int InstanceCount;
        public int WaveBuiltOn;

        public BuildBuildingSpecialBaseMessage(EInstancedGameMessages message) : base(message) { }

        /// <summary>
        /// Takes the cost as ZS_ResourceCash and stores it as a float; IsCorner is not among the
        /// parameters.
        /// </summary>
        public void Set(PlayerIdentity player, ZS_Vector3 rotation, ZS_Vector3 from, ZS_Vector3 to, NetworkedPrefabID prefabID, ZS_InstanceID buildingInstanceID, int floorIndex, ZS_ResourceCash cost, int instanceCount, int waveBuiltOn)
        {
            Player = player;
            PrefabID = prefabID;
            BuildingInstanceID = buildingInstanceID;
            From = from;
            To = to;
            Rotation = rotation;
            FloorIndex = floorIndex;
            // Cost travels as a float, and receivers cast it back to ZS_ResourceCash before
            // building.
            Cost = (float)cost;
            InstanceCount = instanceCount;
            this.WaveBuiltOn = waveBuiltOn;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);
            Player.Parse(parser);
            PrefabID.Parse(parser);
            BuildingInstanceID.Parse(parser);
            from.Parse(parser);
            to.Parse(parser);
            rotation.Parse(parser);
            parser.Serialize(ref FloorIndex, 2, "FloorIndex");
            parser.Serialize(ref Cost, "Cost");
            // InstanceCount is the number of copies along the drag; the host multiplies the unit
            // cost by it when checking a request.
            parser.Serialize(ref InstanceCount, 8, "InstanceCount");
            parser.Serialize(ref WaveBuiltOn, 16, "WaveBuiltOn");
        }
    }

    public class BuildingBuiltSpecialMessage : BuildBuildingSpecialBaseMessage
    {
        public BuildingBuiltSpecialMessage() : base(EInstancedGameMessages.BuildingManager_BuildingBuiltSpecial) { }
    }

    public class RequestBuildBuildingSpecialMessage : BuildBuildingSpecialBaseMessage
    {
        public RequestBuildBuildingSpecialMessage() : base(EInstancedGameMessages.BuildingManager_RequestBuildBuildingSpecial) { }
    }

    /// <summary>
    /// Host-to-everyone notice that a building was sold; receivers sell their local copy by
    /// instance ID.
    /// </summary>
    public class SellBuildingMessage : InstancedGameMessage
    {
        public PlayerIdentity Player;

        public ZS_InstanceID BuildingId;

        /// <summary>
        /// Message IDs in these sell and repair messages are passed through a byte cast before
        /// becoming the enum again.
        /// </summary>
        public SellBuildingMessage() : base((EInstancedGameMessages)((byte)EInstancedGameMessages.BuildingManager_SellBuilding))
        {

        }

        public void Set(PlayerIdentity player, ZS_InstanceID buildingId)
        {
            Player = player;
            BuildingId = buildingId;
        }
        
        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            Player.Parse(parser);
            BuildingId.Parse(parser);
        }
    }

    /// <summary>
    /// Client-to-host sell request; it has no player field because the host takes the player from
    /// the sender identity.
    /// </summary>
    public class RequestSellBuildingMessage : InstancedGameMessage
    {
        public ZS_InstanceID BuildingId;

        public RequestSellBuildingMessage() : base((EInstancedGameMessages)((byte)EInstancedGameMessages.BuildingManager_RequestSellBuilding))
        {

        }

        public void Set(ZS_InstanceID buildingId)
        {
            BuildingId = buildingId;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);
            BuildingId.Parse(parser);
        }
    }

    /// <summary>
    /// Client-to-host repair request; Perc scales the full repair cost on the host, so 0.5 asks for
    /// half the repair at half the price.
    /// </summary>
    public class RequestRepairBuildingMessage : InstancedGameMessage
    {
        public ZS_InstanceID BuildingId;
        public float Perc;

        public RequestRepairBuildingMessage() : base((EInstancedGameMessages)((byte)EInstancedGameMessages.BuildingManager_RequestRepairBuilding))
        {

        }

        public void Set(ZS_InstanceID buildingId, float perc)
        {
            BuildingId = buildingId;
            Perc = perc;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);
            BuildingId.Parse(parser);
            parser.Serialize(ref Perc, "Perc");
        }
    }

    /// <summary>
    /// Repair-all request with no payload of its own; the host works out the player from the
    /// sender.
    /// </summary>
    public class RequestRepairAllBuildingMessage : InstancedGameMessage
    {
        public RequestRepairAllBuildingMessage() : base((EInstancedGameMessages)((byte)EInstancedGameMessages.BuildingManager_RequestRepairAllBuildings))
        {

        }

        public void Set()
        {

        }
    }

    #endregion

    #region Syncing

    /// <summary>
    /// Replays the current state to one player only, so it can run while others are already in the
    /// game; every floor's list is walked in order.
    /// </summary>
    public void SyncGivenPlayer(PlayerIdentity player)
    {
        foreach (BuildingFloor floor in floors)
        {
            SyncBuildingsForPlayer(player, floor.buildingList);
        }
    }

    private void SyncBuildingsForPlayer(PlayerIdentity player, List<ZS_BuildingBase> buildings)
    {
        foreach (ZS_BuildingBase building in buildings)
        {
            var buildingTransform = building.transform;

            // Draggable buildings are described by their drag endpoints and count, everything else
            // by its transform's position and rotation.
            if (building.PlacementPrefab.IsSpecialDraggable)
            {
                var message = ObjectPoolingSystem.GetInstance<BuildingBuiltSpecialMessage>();
                // The transform's euler angles become the rotation, and cost is passed as
                // ZS_ResourceCash because this Set converts it itself.
                message.Set(building.Owner, (ZS_Vector3)buildingTransform.eulerAngles, building.SpecialFrom, building.SpecialTo, building.PrefabId, building.InstanceID, building.FloorIndex, building.CostToBuild, building.SpecialCount, building.WaveBuiltOn);
                NetworkedBehaviour.SendNetworkMessage(player, message);
            }
            else
            {
                var message = ObjectPoolingSystem.GetInstance<BuildingBuiltMessage>();
                // Plain buildings send their world position and rotation, with cost cast to float
                // as the message stores it.
                message.Set(building.Owner, building.PrefabId, building.InstanceID, (ZS_Vector3)buildingTransform.position, (ZS_Vector3)buildingTransform.eulerAngles, building.IsCorner, building.FloorIndex, (float)building.CostToBuild, building.WaveBuiltOn);
                NetworkedBehaviour.SendNetworkMessage(player, message);
            }

            // Runs after the built message for this building has been sent, so the player receives
            // the building before any state update for it.
            building.UpdateInitialState(player);
        }
    }
    #endregion

    #region Building Built
    /// <summary>
    /// Receiver of the host's built broadcast. An invalid Player means an ownerless building and a
    /// null player is passed on; a valid but unknown player drops the message.
    /// </summary>
    private void OnMessage(BuildingBuiltMessage message)
    {
        ZS_ConnectedPlayerObject player = null;
        if (message.Player.IsValid)
        {
            var conPlayer = SingletonBase<ZS_ServerManagment>.Instance.GetConnectedPlayer(message.Player);
            if (conPlayer != null)
            {
                player = conPlayer.player;
            }

            if (player == null)
            {
                Debug.LogError(string.Format("Failed to find a given player {0}", message.Player));
                return;
            }
        }

        ZS_Placement prefab = ZS_MultiplayerPrefabContainer.GetObject<ZS_Placement>(message.PrefabID);
        if (prefab == null)
        {
            Debug.LogError(string.Format("No valid prefab {0}", message.PrefabID));
            return;
        }
        
        // Builds locally with the instance ID chosen by the host, so the same building has the
        // same ID on every peer.
        BuildBuilding(player, prefab, message.Position, message.Rotation, message.IsCorner, message.PrefabID, message.BuildingInstanceID, message.FloorIndex, (ZS_ResourceCash)message.Cost, false, message.WaveBuiltOn);
    }

    /// <summary>
    /// Host handler for a client's build request. The player comes from the network sender, not
    /// from message.Player, which is only used in the log text.
    /// </summary>
    private void OnMessage(PlayerIdentity sender, RequestBuildBuildingMessage message)
    {
        //Step 1:
        //get the connection information from the message

        ZS_ConnectedPlayerObject player = null;
        ZS_ServerManagment.ConnectedPlayerInformation conPlayer = SingletonBase<ZS_ServerManagment>.Instance.GetConnectedPlayer(sender);
        if (conPlayer != null)
        {
            player = conPlayer.player;
        }
        if (player == null)
        {
            Debug.LogError(string.Format("Failed to find a given player {0}", message.Player));
            return;
        }

        //Step 2:
        //Do basic verification, can this player build this building

        ZS_Placement prefab = ZS_MultiplayerPrefabContainer.GetObject<ZS_Placement>(message.PrefabID);
        if (prefab == null)
        {
            Debug.LogError(string.Format("No valid prefab {0}", message.PrefabID));
            return;
        }
        // The server recomputes the price for this player; a mismatch with the client's figure is
        // logged but does not stop the build, and the server's price is the one charged.
        ZS_ResourceCash serverCost = prefab.CostToBuild(player.PlayerIdentity);
        if ((float)serverCost != message.Cost)
        {
            DebugWrapper.LogException(string.Format("The cost is not the same, client want's to spend {0} and the actual cost is {1}", message.Cost, serverCost), DebugWrapper.ErrorSeverity.Medium);
        }

        //--Step 3
        //Spawn The Object
        ZS_InstanceID newInstanceID = ZS_InstanceID.GetCurrentPlayerID();
        // A new instance ID replaces the client's. Since this runs on the host, OnBuildBuilding
        // takes the host branch and broadcasts the result to everyone.
        OnBuildBuilding(player, prefab, message.Position, message.Rotation, message.IsCorner, message.PrefabID, newInstanceID, message.FloorIndex, serverCost, message.WaveBuiltOn);
    }

    /// <summary>
    /// Receiver of the host's special built broadcast; player handling matches the single-building
    /// handler, with From, To and InstanceCount used to rebuild the drag.
    /// </summary>
    private void OnMessage(BuildingBuiltSpecialMessage message)
    {
        ZS_ConnectedPlayerObject player = null;

        if (message.Player.IsValid)
        {
            var conPlayer = SingletonBase<ZS_ServerManagment>.Instance.GetConnectedPlayer(message.Player);
            if (conPlayer != null)
            {
                player = conPlayer.player;
            }
            if (player == null)
            {
                Debug.LogError(string.Format("Failed to find a given player {0}", message.Player));
                return;
            }
        }

        ZS_Placement prefab = ZS_MultiplayerPrefabContainer.GetObject<ZS_Placement>(message.PrefabID);
        if (prefab == null)
        {
            Debug.LogError(string.Format("No valid prefab {0}", message.PrefabID));
            return;
        }
        
        BuildBuildingSpecial(player, prefab, message.Rotation, message.From, message.To, message.PrefabID, message.BuildingInstanceID, message.FloorIndex, (ZS_ResourceCash)message.Cost, false, message.InstanceCount, message.WaveBuiltOn);
    }

    /// <summary>
    /// Host handler for a dragged build request; the player again comes from the sender rather than
    /// from the payload.
    /// </summary>
    private void OnMessage(PlayerIdentity sender, RequestBuildBuildingSpecialMessage message)
    {
        //Step 1:
        //get the connection information from the message

        ZS_ConnectedPlayerObject player = null;
        var conPlayer = SingletonBase<ZS_ServerManagment>.Instance.GetConnectedPlayer(sender);
        if (conPlayer != null)
        {
            player = conPlayer.player;
        }
        if (player == null)
        {
            Debug.LogError(string.Format("Failed to find a given player {0}", message.Player));
            return;
        }

        //Step 2:
        //Do basic verification, can this player build this building

        ZS_Placement prefab = ZS_MultiplayerPrefabContainer.GetObject<ZS_Placement>(message.PrefabID);
        if (prefab == null)
        {
            Debug.LogError(string.Format("No valid prefab {0}", message.PrefabID));
            return;
        }

        // Expected cost is the unit cost times the count, for example a unit cost of 25 with
        // InstanceCount 4 gives 100, compared against the client's Cost.
        ZS_ResourceCash serverCost = prefab.CostToBuild(player.PlayerIdentity) * (float)message.InstanceCount;
        if ((float)serverCost != message.Cost)
        {
            DebugWrapper.LogException(string.Format("The cost is not the same, client want's to spend {0} and the actual cost is {1}", message.Cost, serverCost), DebugWrapper.ErrorSeverity.Medium);
        }

        //--Step 3
        //Spawn The Object
        OnBuildSpecialBuilding(player, prefab, message.Rotation, message.From, message.To, message.PrefabID, message.BuildingInstanceID, message.FloorIndex, serverCost, message.InstanceCount, message.WaveBuiltOn);
    }

    /// <summary>
    /// Host branch builds through the base and reports success. The client branch only sends a
    /// request and returns false, because the building appears later when the host's
    /// BuildingBuiltMessage arrives.
    /// </summary>
    protected override bool OnBuildBuilding(ZS_ConnectedPlayerObject player, ZS_Placement placementPrefab, ZS_Vector3 position, ZS_Vector3 rotation, bool corner, NetworkedPrefabID prefabID, ZS_InstanceID instanceID, int floorIndex, ZS_ResourceCash cost, int waveBuiltOn)
    {
        PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;

        //Server
        if (matchmaking.AreWeHost)
        {
            // Only a successful base build is broadcast; a refusal sends nothing, so other peers
            // never see a building the host rejected.
            if (base.OnBuildBuilding(player, placementPrefab, position, rotation, corner, prefabID, instanceID, floorIndex, cost, waveBuiltOn))
            {
                if (matchmaking.ShouldSendMessages)
                {
                    var iBuild = ObjectPoolingSystem.GetInstance<BuildingBuiltMessage>();
                    // A null player is sent as kInvalidPlayerIdentity, which receivers treat as an
                    // ownerless building instead of an error.
                    iBuild.Set(player == null ? PlayerIdentity.kInvalidPlayerIdentity : player.Owner, prefabID, instanceID, position, rotation, corner, floorIndex, (float)cost, waveBuiltOn);
                    NetworkedBehaviour.SendNetworkMessage(iBuild);
                }

                return true;
            }
            else
            {
                Debug.LogWarning(string.Format("Tried to build a building from the player {0} at {1}", player == null ? "null" : player.PlayerIdentity.ToString(), position));
                return false;
            }
        }
        //Client
        else
        {
            var iBuild = ObjectPoolingSystem.GetInstance<RequestBuildBuildingMessage>();
            iBuild.Set(player == null ? PlayerIdentity.kInvalidPlayerIdentity : player.Owner, prefabID, instanceID, position, rotation, corner, floorIndex, (float)cost, waveBuiltOn);
            // Requests go to the host only; the instance ID and cost sent here are replaced or
            // rechecked there.
            NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.Host, iBuild);

            return false;
        }
    }

    /// <summary>
    /// Same host/client split as OnBuildBuilding, for dragged buildings with From, To and an
    /// instance count.
    /// </summary>
    protected override bool OnBuildSpecialBuilding(ZS_ConnectedPlayerObject player, ZS_Placement placementPrefab, ZS_Vector3 rotation, ZS_Vector3 from, ZS_Vector3 to, NetworkedPrefabID prefabID, ZS_InstanceID instanceID, int floorIndex, ZS_ResourceCash cost, int instanceCount, int waveBuiltOn)
    {
        PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
        
        //Server
        if (matchmaking.AreWeHost)
        {
            if (base.OnBuildSpecialBuilding(player, placementPrefab, rotation, from, to, prefabID, instanceID, floorIndex, cost, instanceCount, waveBuiltOn))
            {
                if (matchmaking.ShouldSendMessages)
                {
                    var iBuild = ObjectPoolingSystem.GetInstance<BuildingBuiltSpecialMessage>();
                    // The same values that were built on the host are echoed out, including
                    // instanceCount, so receivers rebuild the whole drag.
                    iBuild.Set(player == null ? PlayerIdentity.kInvalidPlayerIdentity : player.Owner, rotation, from, to, prefabID, instanceID, floorIndex, cost, instanceCount, waveBuiltOn);
                    NetworkedBehaviour.SendNetworkMessage(iBuild);
                }

                return true;
            }
            else
            {
                Debug.LogWarning(string.Format("Tried to build a building from the player {0} at {1}:{2}", player == null ? "null" : player.PlayerIdentity.ToString(), from, to));
                return false;
            }
        }
        //Client
        else
        {
            var iBuild = ObjectPoolingSystem.GetInstance<RequestBuildBuildingSpecialMessage>();
            iBuild.Set(player == null ? PlayerIdentity.kInvalidPlayerIdentity : player.Owner, rotation, from, to, prefabID, instanceID, floorIndex, cost, instanceCount, waveBuiltOn);
            NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.Host, iBuild);

            return false;
        }
    }

    /// <summary>
    /// Clients skip the base handling, so it runs only offline or on the host and happens once per
    /// build.
    /// </summary>
    protected override void OnBuildingBuilt(ZS_ConnectedPlayerObject player, ZS_ResourceCash cost)
    {
        if (!PlatformIntegrationBase.Matchmaking.IsConnected || PlatformIntegrationBase.Matchmaking.AreWeHost)
        {
            base.OnBuildingBuilt(player, cost);
        }
    }
    #endregion

    #region Sell Building
    /// <summary>
    /// Client receiver of the host's sale notice. An unknown ID is ignored quietly, and an ID that
    /// resolves to a non-building is logged as an exception.
    /// </summary>
    private void OnMessage(SellBuildingMessage message)
    {
        var buildingObject = ZS_NetworkComponentContainer.GetNetworkedObject(message.BuildingId);
        if (buildingObject == null)
        {
            return;
        }

        ZS_BuildingBase building = buildingObject as ZS_BuildingBase;
        if (building == null)
        {
            DebugWrapper.LogException("The provided netowrk object is not a building, it's actually " + buildingObject.GetFullName());
            return;
        }

        // Removes the local copy; no cash changes here because the refund is applied on the host.
        building.SellBuilding();
    }

    /// <summary>
    /// Host handler for a client's sell request; the seller is the sender's connected player, and
    /// the building is found by instance ID.
    /// </summary>
    private void OnMessage(PlayerIdentity player, RequestSellBuildingMessage message)
    {
        var connectedPlayer = SingletonBase<ZS_ServerManagment>.Instance.GetConnectedPlayer(player);
        if (connectedPlayer == null)
        {
            Debug.LogError("Couldn't find an appropriate player");
            return;
        }

        var buildingObject = ZS_NetworkComponentContainer.GetNetworkedObject(message.BuildingId);
        if (buildingObject == null)
        {
            return;
        }

        ZS_BuildingBase building = buildingObject as ZS_BuildingBase;
        if (building == null)
        {
            DebugWrapper.LogException("The provided netowrk object is not a building, it's actually " + buildingObject.GetFullName());
            return;
        }
        
        // Hands off to the base SellBuilding with the sender's player.
        SellBuilding(connectedPlayer.player, building);
    }

    /// <summary>
    /// The host sells, broadcasts and refunds; a client only asks the host.
    /// </summary>
    protected override void OnSellBuilding(ZS_ConnectedPlayerObject player, ZS_BuildingBase building, ZS_ResourceCash cost)
    {
        PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
        //Server
        if (matchmaking.AreWeHost)
        {
            // The ID is read before SellBuilding runs, so the broadcast still names the building
            // after it has been sold.
            ZS_InstanceID buildingInstanceID = building.InstanceID;
            building.SellBuilding();

            if (matchmaking.ShouldSendMessages)
            {
                var iSell = ObjectPoolingSystem.GetInstance<SellBuildingMessage>();
                iSell.Set(player.PlayerIdentity, buildingInstanceID);
                // Sent to All, so every peer including clients removes its copy.
                NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.All, iSell);
            }

            // Refund goes to the selling player on the host, after the sale and the broadcast.
            SingletonBase<ZS_GameManagerClient>.Instance.CashAdd(player, cost, EAttackType.Direct, false);
        }
        //Client
        else
        {
            var iSell = ObjectPoolingSystem.GetInstance<RequestSellBuildingMessage>();
            iSell.Set(building.InstanceID);
            NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.Host, iSell);
        }
    }
    #endregion

    #region Repair Building
    /// <summary>
    /// Host handler for a single repair. The player is looked up through ZS_GameManagerClient
    /// rather than the server manager used by the build and sell handlers.
    /// </summary>
    private void OnMessage(PlayerIdentity player, RequestRepairBuildingMessage message)
    {
        var connectedIdentity = SingletonBase<ZS_GameManagerClient>.Instance.GetConnectedPlayer(player);
        if (connectedIdentity == null)
        {
            Debug.LogError("Failed to find the connected player");
            return;
        }

        var buildingObject = ZS_NetworkComponentContainer.GetNetworkedObject(message.BuildingId);
        if (buildingObject == null)
        {
            return;
        }

        ZS_BuildingBase building = buildingObject as ZS_BuildingBase;
        if (building == null)
        {
            DebugWrapper.LogException("The provided netowrk object is not a building, it's actually " + buildingObject.GetFullName());
            return;
        }
        
        // The full repair cost is scaled by the requested fraction, for example a full cost of 80
        // with Perc 0.5 charges 40.
        float cost = ZS_BuildingManager.CalculateRepairCost(player, building) * message.Perc;

        //Cash if connected player is allowed to cash this amount
        if(SingletonBase<ZS_GameManagerClient>.Instance.CashRemove(connectedIdentity.connectedPlayer.player, (ZS_ResourceCash)cost, EAttackType.Direct))
        {
            // The repair happens only when CashRemove succeeds, so a player who cannot pay gets no
            // repair and no error.
            building.Repair(message.Perc);
        }
    }

    /// <summary>
    /// On the host the base repair runs directly; a client sends the building ID and fraction and
    /// lets the host charge and repair.
    /// </summary>
    protected override void OnRepairBuilding(ZS_ConnectedPlayerObject player, ZS_BuildingBase building, ZS_ResourceCash cost, float perc)
    {
        PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;

        if(matchmaking.AreWeHost)
        {
            base.OnRepairBuilding(player, building, cost, perc);
        }
        else
        {
            var iRepair = ObjectPoolingSystem.GetInstance<RequestRepairBuildingMessage>();
            iRepair.Set(building.InstanceID, perc);
            NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.Host, iRepair);
        }
    }

    /// <summary>
    /// Same split for repairing everything: the host repairs directly, and a client sends an empty
    /// request.
    /// </summary>
    protected override void OnRepairAllBuilding(ZS_ConnectedPlayerObject player)
    {
        PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;

        if(matchmaking.AreWeHost)
        {
            base.OnRepairAllBuilding(player);
        }
        else
        {
            var iRepair = ObjectPoolingSystem.GetInstance<RequestRepairAllBuildingMessage>();
            iRepair.Set();
            NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.Host, iRepair);
        }
    }

    /// <summary>
    /// An unknown sender is dropped without logging; otherwise the base RepairAllBuildings runs for
    /// that player on the host.
    /// </summary>
    private void OnMessage(PlayerIdentity player, RequestRepairAllBuildingMessage message)
    {
        var connectedIdentity = SingletonBase<ZS_GameManagerClient>.Instance.GetConnectedPlayer(player);
        if (connectedIdentity == null)
        {
            return;
        }
        
        RepairAllBuildings(connectedIdentity.connectedPlayer.player);
    }
    #endregion

    /// <summary>
    /// The base setup runs first, then one handler is bound per message ID; overload resolution
    /// picks the OnMessage with the matching message type, and the request handlers also receive
    /// the sender's identity.
    /// </summary>
    protected override void OnAwake()
    {
        base.OnAwake();

        NetworkedBehaviour.Register<BuildingBuiltMessage>(EInstancedGameMessages.BuildingManager_BuildingBuilt, OnMessage);
        NetworkedBehaviour.Register<RequestBuildBuildingMessage>(EInstancedGameMessages.BuildingManager_RequestBuildBuilding, OnMessage);
        NetworkedBehaviour.Register<SellBuildingMessage>(EInstancedGameMessages.BuildingManager_SellBuilding, OnMessage);
        NetworkedBehaviour.Register<RequestSellBuildingMessage>(EInstancedGameMessages.BuildingManager_RequestSellBuilding, OnMessage);
        NetworkedBehaviour.Register<RequestRepairBuildingMessage>(EInstancedGameMessages.BuildingManager_RequestRepairBuilding, OnMessage);
        NetworkedBehaviour.Register<RequestRepairAllBuildingMessage>(EInstancedGameMessages.BuildingManager_RequestRepairAllBuildings, OnMessage);
        NetworkedBehaviour.Register<BuildingBuiltSpecialMessage>(EInstancedGameMessages.BuildingManager_BuildingBuiltSpecial, OnMessage);
        NetworkedBehaviour.Register<RequestBuildBuildingSpecialMessage>(EInstancedGameMessages.BuildingManager_RequestBuildBuildingSpecial, OnMessage);
    }
}
