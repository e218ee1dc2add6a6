/*
 * Keeps the client-side list of spawned players and the rectangular play area bounded by the min
 * and max transforms. On awake it builds four wall quads, each with a scrolling sign child, around
 * that area. Each LateUpdate pushes registered players back inside the XZ bounds and tints the
 * walls by the local player's distance to the nearest shown edge. Players enter and leave the list
 * through the static RegisterPlayer and UnregisterPlayer calls, which the lookup, build-radius and
 * spawn-replay methods then read. It also answers global callbacks for respawning dead players,
 * which it does only when offline or hosting, and for disconnections.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

using static PlatformIntegration_Networking;

using static ZS_GameManagerClient;

public partial class ZS_PlayerManagerClient : Singleton<ZS_PlayerManagerClient>, ZS_ISpawnDeadPlayers, ZS_IOnPlayerConnectionChanged
{
    /// <summary>
    /// The cached property ID lets the per-frame SetColor calls skip a string lookup.
    /// </summary>
    public static readonly int kShaderColour = Shader.PropertyToID("_Colour");

    public MeshRenderer MeshRendererBackgroundPrefab { get { return meshRendererBackgroundPrefab; } }
    [SerializeField]
    private MeshRenderer meshRendererBackgroundPrefab;
    public MeshRenderer MeshRendererSignPrefab { get { return meshRendererSignPrefab; } }
    [SerializeField]
    private MeshRenderer meshRendererSignPrefab;
    [SerializeField]
    private ZS_PlayerControl playerPrefab;

    /// <summary>
    /// These are runtime copies of the prefab materials, so colour and tiling changes affect only
    /// these barriers. Signs get two copies because the X-facing and Z-facing walls differ in
    /// length and need different tiling.
    /// </summary>
    private Material barrierBackgroundMaterial;
    private Material barrierSignMaterialVertical;
    private Material barrierSignMaterialHorizontal;

    public ZS_StaticNetworkedMonoBehaviour NetworkedMonoBehaviour { get { return networkedMonoBehaviour.GetComponent; } }
    [SerializeField, HideInInspector]
    private CachedComponent<ZS_StaticNetworkedMonoBehaviour> networkedMonoBehaviour;

    /// <summary>
    /// These mark the corners of the play area: their local positions size the barrier walls, and
    /// their world positions bound players in LateUpdate.
    /// </summary>
    [SerializeField]
    private Transform min;
    [SerializeField]
    private Transform max;
    public Barrier BarrierSettings { get { return barrier; } }
    [SerializeField]
    private Barrier barrier;
    [SerializeField]
    private bool showBarriersHoriztonal = true;
    [SerializeField]
    private bool showBarriersVertical = true;

    /// <summary>
    /// Once created, each array holds four entries indexed 0 for +Z, 1 for +X, 2 for -Z and 3 for
    /// -X; signs[i] is the child found under backgrounds[i].
    /// </summary>
    private MeshRenderer[] meshRenderersBackgrounds;
    private MeshRenderer[] meshRenderersSigns;

    [SerializeField]
    private DatabaseValueFloat cantBuildRadius;

    /// <summary>
    /// CreateBarriers fills these, and IsInPlayArea reads barrierSize, so it stays zero until
    /// OnAwake has run.
    /// </summary>
    private Vector3 barrierCentre;
    private Vector3 barrierSize;

    private List<ZS_PlayerControl> players = new List<ZS_PlayerControl>();

    private bool barriersEnabled = true;
    /// <summary>
    /// It starts at -1, outside the clamped 0..1 range, so the first LateUpdate always writes the
    /// barrier colours.
    /// </summary>
    private float lastPerc = -1f;

    public ZS_PlayerManagerClient()
    {
        networkedMonoBehaviour = new CachedComponent<ZS_StaticNetworkedMonoBehaviour>(this, default(ESourceOfCachedComponent), true, true, false, false);
    }

    #region Monobehaviour Functions
    protected override void OnAwake()
    {
        base.OnAwake();
        // The barriers must exist before LateUpdate touches their materials and renderers.
        CreateBarriers();
    }
    #endregion

    #region Barriers
    /// <summary>
    /// These settings tune the wall visuals. The sign segment reuses the close and far colour
    /// fields for its own tint, and closeDistance and farDistance map the local player's edge
    /// distance onto the 0..1 blend between those colours.
    /// </summary>
    [Serializable]
    public class Barrier
    {
        [Serializable]
        public struct Segment
        {
            public float height;
            public Color closeColourBackground;
            public Color farColourBackground;
        }

        public Segment background;
        public Segment sign;

        public float closeDistance;
        public float farDistance;
        public float signOffsetX;
        public float signSlideSpeed;
    }

    /// <summary>
    /// Any previous background renderers are destroyed first, and their sign children go with them;
    /// then the centre and size are taken from min and max. Example: min at (-10,0,-20) and max at
    /// (10,0,20) give centre (0,0,0) and size (20,0,40). The ±Z walls are then 20 wide at z = ±20,
    /// and the ±X walls are 40 wide at x = ±10.
    /// </summary>
    private void CreateBarriers()
    {
        if (meshRenderersBackgrounds != null)
        {
            for (int i = 0, meshListLength = meshRenderersBackgrounds.Length; i < meshListLength; ++i)
            {
                if (meshRenderersBackgrounds[i] != null)
                {
                    Destroy(meshRenderersBackgrounds[i].gameObject);
                }
            }
            meshRenderersBackgrounds = null;
        }

        Vector3 _barrierMaxPoint = max.localPosition;
        Vector3 _barrierMinPoint = min.localPosition;

        barrierCentre = (_barrierMaxPoint + _barrierMinPoint) * 0.5f;
        barrierSize = _barrierMaxPoint - _barrierMinPoint;

        if (showBarriersVertical || showBarriersHoriztonal)
        {
            // The materials are created once and reused across rebuilds.
            if (barrierBackgroundMaterial == null)
            {
                barrierBackgroundMaterial = Instantiate(meshRendererBackgroundPrefab.sharedMaterial);
            }
            if (barrierSignMaterialHorizontal == null)
            {
                barrierSignMaterialHorizontal = Instantiate(meshRendererSignPrefab.sharedMaterial);
            }
            if (barrierSignMaterialVertical == null)
            {
                barrierSignMaterialVertical = Instantiate(meshRendererSignPrefab.sharedMaterial);
            }

            meshRenderersBackgrounds = new[]
            {
            Instantiate(meshRendererBackgroundPrefab, transform),
            Instantiate(meshRendererBackgroundPrefab, transform),
            Instantiate(meshRendererBackgroundPrefab, transform),
            Instantiate(meshRendererBackgroundPrefab, transform)
        };

            meshRenderersSigns = new MeshRenderer[4];

            for (int i = 0; i < 4; i++)
            {
                // Each background instance must contain a child with the sign prefab's name;
                // otherwise Find returns null and the GetComponent call throws.
                meshRenderersSigns[i] = meshRenderersBackgrounds[i].transform.Find(meshRendererSignPrefab.name).GetComponent<MeshRenderer>();

                meshRenderersBackgrounds[i].material = barrierBackgroundMaterial;

                meshRenderersBackgrounds[i].gameObject.SetActive(true);
            }

            Vector3 pos = barrierCentre;
            // This raises the walls' centre half a background height above min, so a wall centred
            // on its pivot spans from min's height up to the full background height.
            pos.y = _barrierMinPoint.y + barrier.background.height * 0.5f;

            // These half-extent offsets move each wall from the centre out to its edge.
            ZS_Vector3 xOffset = new ZS_Vector3(barrierSize.x * 0.5f, 0f, 0f);
            ZS_Vector3 zOffset = new ZS_Vector3(0f, 0f, barrierSize.z * 0.5f);

            #region Background Placement

            //Positive Z
            meshRenderersBackgrounds[0].transform.position = pos + zOffset;
            meshRenderersBackgrounds[0].transform.localEulerAngles = new ZS_Vector3(0f, 0f, 0f);
            meshRenderersBackgrounds[0].transform.localScale = new ZS_Vector3(barrierSize.x, barrier.background.height, 1f);

            //Positive X
            meshRenderersBackgrounds[1].transform.position = pos + xOffset;
            // The yaw turns each quad to face along its edge, and the X walls use the Z size as
            // their width.
            meshRenderersBackgrounds[1].transform.localEulerAngles = new ZS_Vector3(0f, 90f, 0f);
            meshRenderersBackgrounds[1].transform.localScale = new ZS_Vector3(barrierSize.z, barrier.background.height, 1f);

            //Negative Z
            meshRenderersBackgrounds[2].transform.position = pos - zOffset;
            meshRenderersBackgrounds[2].transform.localEulerAngles = new ZS_Vector3(0f, 180f, 0f);
            meshRenderersBackgrounds[2].transform.localScale = new ZS_Vector3(barrierSize.x, barrier.background.height, 1f);

            //Negative X
            meshRenderersBackgrounds[3].transform.position = pos - xOffset;
            meshRenderersBackgrounds[3].transform.localEulerAngles = new ZS_Vector3(0f, 270f, 0f);
            meshRenderersBackgrounds[3].transform.localScale = new ZS_Vector3(barrierSize.z, barrier.background.height, 1f);
            #endregion

            #region Sign Placement

            // The signs are children of the backgrounds, so their local Y scale is a fraction of
            // the wall height: a 2-unit sign on a 4-unit wall gets 0.5.
            float scaleY = barrier.sign.height / barrier.background.height;

            //Positive Z
            meshRenderersSigns[0].transform.localScale = new ZS_Vector3(1f, scaleY, 1f);
            meshRenderersSigns[0].material = barrierSignMaterialVertical;
            //Positive X
            meshRenderersSigns[1].transform.localScale = new ZS_Vector3(1f, scaleY, 1f);
            meshRenderersSigns[1].material = barrierSignMaterialHorizontal;
            //Negative Z
            meshRenderersSigns[2].transform.localScale = new ZS_Vector3(1f, scaleY, 1f);
            meshRenderersSigns[2].material = barrierSignMaterialVertical;
            //Negative X
            meshRenderersSigns[3].transform.localScale = new ZS_Vector3(1f, scaleY, 1f);
            meshRenderersSigns[3].material = barrierSignMaterialHorizontal;

            //Need to be in opposite order because the signs are facing opposite directions to the backgrounds
            barrierSignMaterialHorizontal.mainTextureScale = new Vector2(meshRenderersSigns[1].transform.lossyScale.x / meshRenderersSigns[1].transform.lossyScale.y, 1f);
            // Tiling is the sign's world width divided by its world height, so the texture repeats
            // without stretching. For example, a 40-wide wall with a 2-high sign tiles 20 times
            // across.
            barrierSignMaterialVertical.mainTextureScale = new Vector2(meshRenderersSigns[0].transform.lossyScale.x / meshRenderersSigns[0].transform.lossyScale.y, 1f);

            #endregion

            barrierSignMaterialHorizontal.mainTextureOffset = new Vector2(barrier.signOffsetX, 0f);
            barrierSignMaterialVertical.mainTextureOffset = new Vector2(barrier.signOffsetX, 0f);

            // The horizontal flag toggles the X walls (1 and 3), and the vertical flag toggles the
            // Z walls (0 and 2).
            meshRenderersSigns[0].gameObject.SetActive(showBarriersVertical);
            meshRenderersSigns[2].gameObject.SetActive(showBarriersVertical);
            meshRenderersSigns[1].gameObject.SetActive(showBarriersHoriztonal);
            meshRenderersSigns[3].gameObject.SetActive(showBarriersHoriztonal);

            meshRenderersBackgrounds[0].gameObject.SetActive(showBarriersVertical);
            meshRenderersBackgrounds[2].gameObject.SetActive(showBarriersVertical);
            meshRenderersBackgrounds[1].gameObject.SetActive(showBarriersHoriztonal);
            meshRenderersBackgrounds[3].gameObject.SetActive(showBarriersHoriztonal);
        }


        // This hides the object referenced as the background prefab; the copies above were already
        // activated one by one.
        meshRendererBackgroundPrefab.gameObject.SetActive(false);

    }
    #endregion

    #region Monobehaviour Functions
    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // OnDisable undoes these registrations in the same pairs, so a disabled manager receives
        // no callbacks.
        GlobalCallbackSystem.RegisterCallback<ZS_ISpawnDeadPlayers>(this);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerConnectionChanged>(this);
        // New ZS_IOnPlayerSpawned listeners are handed OnPlayerSpawnedInitialState, which replays
        // the players already in the list.
        GlobalCallbackSystem.AddInitialState<ZS_IOnPlayerSpawned>(OnPlayerSpawnedInitialState);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GlobalCallbackSystem.UnregisterCallback<ZS_ISpawnDeadPlayers>(this);
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerConnectionChanged>(this);
        GlobalCallbackSystem.RemoveInitialState<ZS_IOnPlayerSpawned>(OnPlayerSpawnedInitialState);
    }

    protected void OnDrawGizmosSelected()
    {
        // This mirrors CreateBarriers' centre and size in the editor, with a fixed height of 2,
        // since only the XZ rectangle matters.
        Vector3 _barrierMaxPoint = max.localPosition;
        Vector3 _barrierMinPoint = min.localPosition;

        Vector3 _barrierCentre = (_barrierMaxPoint + _barrierMinPoint) * 0.5f;
        Vector3 _barrierSize = _barrierMaxPoint - _barrierMinPoint;
        _barrierSize.y = 2.0f;

        Gizmos.color = new Color(1f, 0f, 0f, 0.1f);
        Gizmos.DrawCube(_barrierCentre, _barrierSize);
        Gizmos.color = new Color(1f, 0f, 0f, 1f);
        Gizmos.DrawWireCube(_barrierCentre, _barrierSize);
    }

    protected void LateUpdate()
    {
        // The value defaults to the far end of the blend when there are no players or no local
        // player.
        float perc = 1.0f;

        if (players.Count > 0)
        {
            Vector3 minPoint = min.position;
            Vector3 maxPoint = max.position;

            foreach (ZS_PlayerControl player in players)
            {
                Vector3 playerPosition = player.transform.position;

                // Players are kept inside the world-space XZ rectangle: a player at x = 12 with
                // max.x = 10 is moved to x = 10, and z is left unchanged if it is already inside.
                if (playerPosition.x < minPoint.x || playerPosition.z < minPoint.z || playerPosition.x > maxPoint.x || playerPosition.z > maxPoint.z)
                {
                    playerPosition.x = Mathf.Clamp(playerPosition.x, minPoint.x, maxPoint.x);
                    playerPosition.z = Mathf.Clamp(playerPosition.z, minPoint.z, maxPoint.z);

                    player.CharacterControl.MovePlayerTo(playerPosition);
                }
            }

            if (showBarriersHoriztonal || showBarriersVertical)
            {
                // Only the local player's distance drives the colour; the loop above already
                // handled every player.
                ConnectedPlayer localPlayer = ZS_GameManagerClient.Instance.CurrentPlayer;

                if (localPlayer != null)
                {
                    ZS_PlayerControl playerControl = localPlayer.connectedPlayer.player.control;

                    // The distance stays infinite if the local player has no control object, and
                    // it is still passed to the percentage calculation below.
                    float distanceToEdgeGlobal = float.PositiveInfinity;
                    if (playerControl != null)
                    {
                        Vector3 playerPos = playerControl.transform.position;

                        float distanceToEdgeTemp;

                        // The horizontal walls sit at min.x and max.x, so only X distances count
                        // for them; the vertical walls use Z.
                        if (showBarriersHoriztonal)
                        {
                            distanceToEdgeTemp = Mathf.Abs(minPoint.x - playerPos.x);
                            if (distanceToEdgeTemp < distanceToEdgeGlobal)
                            {
                                distanceToEdgeGlobal = distanceToEdgeTemp;
                            }

                            distanceToEdgeTemp = Mathf.Abs(maxPoint.x - playerPos.x);
                            if (distanceToEdgeTemp < distanceToEdgeGlobal)
                            {
                                distanceToEdgeGlobal = distanceToEdgeTemp;
                            }
                        }

                        if (showBarriersVertical)
                        {
                            distanceToEdgeTemp = Mathf.Abs(minPoint.z - playerPos.z);
                            if (distanceToEdgeTemp < distanceToEdgeGlobal)
                            {
                                distanceToEdgeGlobal = distanceToEdgeTemp;
                            }

                            distanceToEdgeTemp = Mathf.Abs(maxPoint.z - playerPos.z);
                            if (distanceToEdgeTemp < distanceToEdgeGlobal)
                            {
                                distanceToEdgeGlobal = distanceToEdgeTemp;
                            }
                        }
                    }

                    // The result is clamped to 0..1, where 0 blends fully to the close colours and
                    // 1 to the far ones.
                    perc = Mathf.Clamp(UnityUtilities.CalculatePercentage(distanceToEdgeGlobal, barrier.closeDistance, barrier.farDistance, false), 0.0f, 1.0f);
                }
            }
        }

        if (showBarriersHoriztonal || showBarriersVertical)
        {
            if (perc >= 0)
            {
                if (!enabled)
                {
                    foreach (MeshRenderer barrierBackground in meshRenderersBackgrounds)
                    {
                        barrierBackground.gameObject.SetActive(true);
                    }

                    foreach (MeshRenderer barrierSign in meshRenderersSigns)
                    {
                        barrierSign.gameObject.SetActive(true);
                    }
                }

                // Colours are written only when the blend value changes, so the materials are left
                // alone while the value holds steady.
                if (perc != lastPerc)
                {
                    lastPerc = perc;

                    Color colourBackground = Color.Lerp(barrier.background.closeColourBackground, barrier.background.farColourBackground, perc);
                    barrierBackgroundMaterial.SetColor(kShaderColour, colourBackground);

                    Color colourSign = Color.Lerp(barrier.sign.closeColourBackground, barrier.sign.farColourBackground, perc);
                    barrierSignMaterialHorizontal.SetColor(kShaderColour, colourSign);
                    barrierSignMaterialVertical.SetColor(kShaderColour, colourSign);
                }

                // The offset accumulates on the serialized settings every frame, scrolling the
                // sign texture by signSlideSpeed per second.
                barrier.signOffsetX += Time.deltaTime * barrier.signSlideSpeed;
                barrierSignMaterialHorizontal.mainTextureOffset = new Vector2(barrier.signOffsetX, 0f);
                barrierSignMaterialVertical.mainTextureOffset = new Vector2(barrier.signOffsetX, 0f);
            }
            else
            {
                if (enabled)
                {
                    foreach (MeshRenderer barrierBackground in meshRenderersBackgrounds)
                    {
                        barrierBackground.gameObject.SetActive(false);
                    }

                    foreach (MeshRenderer barrierSign in meshRenderersSigns)
                    {
                        barrierSign.gameObject.SetActive(false);
                    }
                }
            }
        }
    }
    #endregion

    #region Player Functions
    public int PlayerCount { get { return players.Count; } }
    /// <summary>
    /// This returns the live internal list, so callers see later registrations and can modify it.
    /// </summary>
    public List<ZS_PlayerControl> Player { get { return players; } }

    /// <summary>
    /// OnPlayerSpawned is called on the new listener once for each player already registered, with
    /// true as the second argument.
    /// </summary>
    private void OnPlayerSpawnedInitialState(ZS_IOnPlayerSpawned targetObject)
    {
        foreach (ZS_PlayerControl player in players)
        {
            targetObject.OnPlayerSpawned(player, true);
        }
    }

    /// <summary>
    /// The method does nothing when no manager exists and ignores a player already in the list, so
    /// registering twice adds only one entry.
    /// </summary>
    public static void RegisterPlayer(ZS_PlayerControl player)
    {
        ZS_PlayerManagerClient instance = ZS_PlayerManagerClient.Instance;
        if (!instance)
        {
            return;
        }
        if (!instance.players.Contains(player))
        {
            instance.players.Add(player);
        }
    }

    public static void UnregisterPlayer(ZS_PlayerControl player)
    {
        ZS_PlayerManagerClient instance = ZS_PlayerManagerClient.Instance;
        if (!instance)
        {
            return;
        }
        // Removing a player that is not in the list changes nothing.
        instance.players.Remove(player);
    }

    /// <summary>
    /// It returns null for a missing manager or an out-of-range index instead of throwing.
    /// </summary>
    public static ZS_PlayerControl GetPlayer(int index)
    {
        ZS_PlayerManagerClient instance = ZS_PlayerManagerClient.Instance;
        if (!instance)
        {
            return null;
        }
        if (index < 0 || index >= instance.players.Count)
        {
            return null;
        }
        return instance.players[index];
    }

    /// <summary>
    /// A linear scan compares living players by squared distance. On a tie the earlier list entry
    /// wins because the comparison is strict, and null is returned when every player is dead or
    /// none is registered.
    /// </summary>
    public static ZS_PlayerControl GetClosestPlayer(Vector3 position)
    {
        ZS_PlayerManagerClient instance = ZS_PlayerManagerClient.Instance;
        if (!instance)
        {
            return null;
        }

        ZS_PlayerControl playerClosest = null;
        float distSqrClosest = float.MaxValue;

        for (int i = 0, len = instance.players.Count; i < len; ++i)
        {
            ZS_PlayerControl player = instance.players[i];

            if (player.Health.IsDead)
            {
                continue;
            }

            float distSqr = (player.transform.position - position).sqrMagnitude;

            if (distSqr < distSqrClosest)
            {
                distSqrClosest = distSqr;
                playerClosest = player;
            }
        }

        return playerClosest;
    }

    public static List<ZS_PlayerControl> GetAllPlayers()
    {
        return Instance.players;
    }

    /// <summary>
    /// This runs only offline or on the host, and it needs the server manager's list of connected
    /// players.
    /// </summary>
    void ZS_ISpawnDeadPlayers.SpawnDeadPlayers()
    {
        if (!PlatformIntegrationBase.Matchmaking.IsConnected || PlatformIntegrationBase.Matchmaking.AreWeHost)
        {
            if(ZS_ServerManagment.Instance == null)
            {
                Debug.LogWarning("There is no server instance, don't try to spawn anything");
                return;
            }

            // Spawn points come from the list for the current floor.
            List<ZS_PlayerSpawn> spawnsList = ZS_PlayerSpawn.sSpawns[ZS_GameManagerClient.Instance.LevelFloorIndex];
            int spawnsLength = spawnsList.Count;

            foreach (var item in ZS_ServerManagment.Instance.GetConnectedPlayers())
            {
                if (item.player.control == null || item.player.control.Health.IsDead)
                {
                    // Players map to spawn points by instance id, clamped to the last point: id 5
                    // with 3 spawn points uses index 2.
                    int index = item.player.InstanceID.id;
                    index = Mathf.Clamp(index, 0, spawnsLength - 1);

                    Vector3 spawnPosition = spawnsList[index].transform.position;

                    ZS_HeightInformation heightInformation = ZS_HeightInformation.Instance;
                    if(heightInformation != null)
                    {
                        // When height data is available, the spawn height snaps to the smoothed
                        // terrain before the building manager adjusts the point.
                        spawnPosition.y = heightInformation.GetTerrainHeightSmooth(spawnPosition.x, spawnPosition.z);
                    }

                    item.player.SpawnPlayer(GetValidSpawnPoint(spawnPosition), playerPrefab);
                }

            }

            // This hook is called after all spawns; the server subclass overrides it to tell the
            // other peers.
            OnSpawnDeadPlayers();
        }
    }

    private static ZS_Vector3 GetValidSpawnPoint(ZS_Vector3 position)
    {
        return ZS_BuildingManager.GetValidPlayerPosition(position);
    }

    protected virtual void OnSpawnDeadPlayers() { }
    #endregion

    #region Is In Play Area Checks
    /// <summary>
    /// The test uses a rectangle centred on the manager's own position with barrierSize, ignoring Y
    /// and excluding points lying exactly on an edge.
    /// </summary>
    public bool IsInPlayArea(Vector3 position)
    {
        Vector3 pos = transform.position;

        // The play area reaches half the barrier size either side of the manager.
        float extentX = barrierSize.x * 0.5f;
        float extentZ = barrierSize.z * 0.5f;

        Vector3 minPoint = pos - new Vector3(extentX, 0.0f, extentZ);
        Vector3 maxPoint = pos + new Vector3(extentX, 0.0f, extentZ);

        return position.x > minPoint.x && position.z > minPoint.z && position.x < maxPoint.x && position.z < maxPoint.z;
    }

    /// <summary>
    /// The method returns true when no players exist; otherwise it returns false as soon as any
    /// non-null player is within cantBuildRadius in the XZ plane. Example: a radius of 3 squares to
    /// 9, and a player offset by (2, 2) has a squared distance of 8, so building there is refused.
    /// </summary>
    public bool CanBuild(ZS_Vector3 position)
    {
        if (players.Count > 0)
        {
            ZS_Vector2 position2D = position.XZ;

            float distanceSqr = cantBuildRadius * cantBuildRadius;

            foreach (ZS_PlayerControl player in players)
            {
                if (player != null)
                {
                    if ((position2D - ((ZS_Vector3)player.transform.position).XZ).sqrMagnitude < distanceSqr)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        return true;
    }
    #endregion

    #region Player Connection Changed
    /// <summary>
    /// On disconnect, the leaving player's control, if it has one, has its health removed; other
    /// status changes are ignored.
    /// </summary>
    void ZS_IOnPlayerConnectionChanged.OnPlayerConnectionChanged(ConnectedPlayer player, EPlayerStatus status)
    {
        if(status == EPlayerStatus.Disconnected)
        {
            ZS_PlayerControl activePlayer = player.connectedPlayer.player.control;

            if(activePlayer != null)
            {
                activePlayer.Health.Remove();
            }
        }
    }
    #endregion
}
