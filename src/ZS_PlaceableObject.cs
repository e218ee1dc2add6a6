/*
 * Base for objects placed in the world. A placed flag makes OnBuild and OnUnBuild run once per
 * transition: Start places the object and OnDisable removes it. The owning player is looked up
 * through server management, falling back to the host player. Corner and placement prefabs and the
 * placement strategy are exposed for build tooling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class ZS_PlaceableObject : ZS_WorldElement
{
    public enum EPlaceableTier : int
    {
        Tier1,
        Tier2,
        Tier3
    }

    [SerializeField]
    private ZS_PlaceableObject cornerPrefab;
    public ZS_PlaceableObject CornerPrefab
    {
        get { return cornerPrefab; }
    }
    [SerializeField]
    private ZS_Placement placementPrefab;
    public ZS_Placement PlacementPrefab
    {
        get { return placementPrefab; }
    }

    public ZS_ConnectedPlayerObject OwningPlayer
    {
        get { return OwningPlayerGlobal(this.Owner); }
    }

    /// <summary>
    /// Returns null when there is no server management instance. Otherwise it tries the owner's
    /// identity, then the host, and if both fail it logs every connected player and returns null.
    /// </summary>
    public static ZS_ConnectedPlayerObject OwningPlayerGlobal(PlayerIdentity owner)
    {
        ZS_ServerManagment instance = SingletonBase<ZS_ServerManagment>.Instance;
        if (instance == null)
        {
            return null;
        }

        // Get the correct player
        ZS_ServerManagment.ConnectedPlayerInformation info = instance.GetConnectedPlayer(owner);
        if (info == null)
        {
            // Try by players hosts
            info = instance.GetConnectedPlayerHost();
        }

        // Unable to find a given player
        if (info == null)
        {
            List<ZS_ServerManagment.ConnectedPlayerInformation> debugConnected = instance.GetConnectedPlayers();

            string debugExtra = "";
            foreach (ZS_ServerManagment.ConnectedPlayerInformation connected in debugConnected)
            {
                // Each connected player appears as "identity + (host:current), ".
                debugExtra += string.Format("{0} + ({1}:{2}), ", connected.identity, connected.host, connected.current);
            }
            DebugWrapper.LogException(string.Format("There is no valid player object, owner={0}, extra={1}", owner, debugExtra), DebugWrapper.ErrorSeverity.Error);
            return null;
        }

        return info.player;
    }

    [SerializeField]
    private EPlacementStrategy placementStrategy;
    public EPlacementStrategy PlacementStrategy
    {
        get { return placementStrategy; }
    }
    public enum EPlacementStrategy : int
    {
        PickLowest,
        PickHeighest,
        Smooth,
    }

    /// <summary>
    /// Guards Place and UnPlace so that repeated calls in the same state do nothing.
    /// </summary>
    private bool isPlaced;
    private bool isCorner;

    protected virtual void Start()
    {
        // Unity runs Start once per component, so after OnDisable unplaces the object it is only
        // placed again by an explicit Place call.
        this.Place();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        this.UnPlace();
    }

    public virtual void UpdatePrefabInfo()
    {
    }
    public virtual bool EditPanel(bool show)
    {
        throw new System.NotImplementedException();
    }
    public virtual void SavePreviewImage()
    {
        throw new System.NotImplementedException();
    }
    public virtual void UpdatePreviewImage()
    {
        throw new System.NotImplementedException();
    }

    public bool IsCorner
    {
        get { return isCorner; }
        set { isCorner = value; }
    }

    /// <summary>
    /// Set only from inside this assembly, when the object is bought and built.
    /// </summary>
    public ZS_ResourceCash MoneySpent { get; internal set; }
    public int WaveBuiltOn { get; internal set; }

    public void Place()
    {
        if (!isPlaced)
        {
            isPlaced = true;
            OnBuild();
        }
    }

    public void UnPlace()
    {
        if (isPlaced)
        {
            isPlaced = false;
            OnUnBuild();
        }
    }

    protected virtual void OnBuild()
    {
    }

    protected virtual void OnUnBuild()
    {
    }
}
