/*
 * Runs one floor's lift. The lift is enabled only in the build phase and only when the active
 * floor index equals currentFloor; enabling shows its renderers and opens its doors. Trigger enter
 * and exit events track which players are inside. Only the host can use the lift, and only when
 * every connected player is inside; using it asks the elevator system to move to targetFloor. When
 * a floor change is pending from this floor, the lift closes its doors, fades a black overlay in
 * and clamps players. When the change lands, each lift fades the overlay out and re-checks whether
 * it should be enabled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ZS_ElevatorSystemLift : ZS_MonoBehaviour, ZS_IOnWaveStatusChanged, ZS_IOnLevelIndexChanged, ZS_IOnTriggerEnter3D, ZS_IOnTriggerExit3D, ZS_IOnLevelIndexChangePending
{
    [SerializeField]
    private ZS_Interactable interactible;

    [SerializeField]
    private ZS_ElevatorSystem elevatorSystem;

    [SerializeField]
    private ZS_ElevatorSystemDoors elevatorDoor;

    [SerializeField]
    private int currentFloor;

    [SerializeField]
    private int targetFloor;

    [SerializeField]
    private Renderer[] renderersResponsible;

    [SerializeField]
    private ZS_CollisionDetection3D playerEnterPoint;

    [SerializeField]
    private Transform insideCollision;

    [SerializeField]
    private MeshRenderer visuallyBlockingMesh;
    /// <summary>
    /// Static, so every lift shares one fade material. The first Awake clones it from its own mesh,
    /// and every later lift adopts that clone, so a colour set by any lift shows on all of them.
    /// </summary>
    private static Material sharedVisualBlockingMaterial;

    private List<ZS_PlayerControl> trackedPlayers = new List<ZS_PlayerControl>();

    /// <summary>
    /// Set false while the local player is inside, which makes Update draw the top part as shadows
    /// only.
    /// </summary>
    private bool showingTopPart = true;

    /// <summary>
    /// isEnabled gates the interaction and fade logic in Update. isDoorOpen records the last value
    /// passed to OpenThisLift.
    /// </summary>
    private bool isEnabled = false;
    private bool isDoorOpen = false;

    private bool isTransitioning = false;
    /// <summary>
    /// isHiding sets the fade direction: true ramps the alpha from 0 to 1, false ramps it from 1 to
    /// 0.
    /// </summary>
    private bool isHiding = false;

    [SerializeField]
    private float transitionTime = 1.0f;
    private float transitionStart = 0.0f;

    [SerializeField]
    private Transform barrierMin;

    [SerializeField]
    private Transform barrierMax;

    [SerializeField]
    private LocalisedString locStringLiftTitle;

    [SerializeField]
    private LocalisedString locStringLiftCanInteract;

    [SerializeField]
    private LocalisedString locStringLiftClients;

    [SerializeField]
    private MeshRenderer topPartLift;

    [SerializeField]
    private MeshRenderer bottomPartLift;
    private UnityEngine.Rendering.ShadowCastingMode topPartLiftDefaultShadowCasting;

    [SerializeField]
    private Sprite icon;

    [SerializeField]
    private ZS_LerpSpriteAlpha floatingIconHelper;

    protected void Awake()
    {
        #region Fade Materials
        if (sharedVisualBlockingMaterial == null)
        {
            sharedVisualBlockingMaterial = Instantiate(visuallyBlockingMesh.material);
        }

        visuallyBlockingMesh.material = sharedVisualBlockingMaterial;
        // The overlay stays hidden until a transition activates it.
        visuallyBlockingMesh.gameObject.SetActive(false);
        #endregion

        interactible.OnInteract.AddListener(OnInteract);
        interactible.SetInformationCallback(GetInformation);
        playerEnterPoint.callbackSystem_TriggerEnter.Register(this);
        playerEnterPoint.callbackSystem_TriggerExit.Register(this);
        // Starts off; OnWaveStatusChanged switches it on outside the build phase.
        insideCollision.gameObject.SetActive(false);

        // Saved here so the normal shadow mode can be restored when the local player leaves.
        topPartLiftDefaultShadowCasting = topPartLift.shadowCastingMode;
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected void OnEnable()
    {
        floatingIconHelper.Disable(true);

        GlobalCallbackSystem.RegisterCallback(this as ZS_IOnWaveStatusChanged);
        GlobalCallbackSystem.RegisterCallback(this as ZS_IOnLevelIndexChanged);
        GlobalCallbackSystem.RegisterCallback(this as ZS_IOnLevelIndexChangePending);
    }

    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback(this as ZS_IOnWaveStatusChanged);
        GlobalCallbackSystem.UnregisterCallback(this as ZS_IOnLevelIndexChanged);
        GlobalCallbackSystem.UnregisterCallback(this as ZS_IOnLevelIndexChangePending);
    }

    protected void Update()
    {
        // The shadow sync runs before the isEnabled check, so it also runs on disabled lifts. A
        // shadows-only bottom part forces the top part to shadows only; otherwise the top part's
        // mode depends on whether the local player is inside.
        if (bottomPartLift.shadowCastingMode == UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly)
        {
            topPartLift.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
        }
        else
        {
            if (showingTopPart)
            {
                topPartLift.shadowCastingMode = topPartLiftDefaultShadowCasting;
            }
            else
            {
                topPartLift.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
            }
        }

        if (!isEnabled)
        {
            return;
        }

        ZS_GameManagerClient gameManagerClient = SingletonBase<ZS_GameManagerClient>.Instance;
        if (gameManagerClient == null)
        {
            return;
        }

        ZS_GameManagerClient.ConnectedPlayer thisPlayer = gameManagerClient.CurrentPlayer;
        if (thisPlayer == null)
        {
            return;
        }

        var status = thisPlayer.connectedPlayer.host;

        // Interaction is allowed only while the doors are marked open.
        interactible.enabled = isDoorOpen;
        // Only the host can interact, and only when the tracked count equals the connected count.
        // For example, three connected players with two inside leaves the lift unusable.
        interactible.CanBeInteracted = (status && (trackedPlayers.Count == SingletonBase<ZS_GameManagerClient>.Instance.GetConnectedPlayers().Count));

        //Handles the fade as we go from floor to floor
        if (isTransitioning)
        {
            float current = Time.time;
            float finished = transitionStart + transitionTime;
            float delta = 0.0f;
            // Once the end time has passed, delta is 1 and the colour is not rewritten, so the
            // overlay keeps the alpha and active state from the previous frame.
            if (finished <= current)
            {
                delta = 1.0f;
            }
            else
            {
                // Here delta is treated as the elapsed fraction of transitionTime. For example, a
                // quarter of the way in, a hiding fade gives alpha 0.25 and a showing fade gives
                // alpha 0.75.
                delta = UnityUtilities.CalculatePercentage(current, transitionStart, finished, false);
                float alpha = delta;
                if (!isHiding)
                {
                    alpha = 1.0f - alpha;
                }

                Color color = new Color(0.0f, 0.0f, 0.0f, alpha);
                visuallyBlockingMesh.gameObject.SetActive(delta > 0.0f);
                // Writes the colour through the shader property named "_Colour" on the shared
                // material.
                sharedVisualBlockingMaterial.SetColor("_Colour", color);
            }

            if (delta >= 1.0f)
            {
                isTransitioning = false;
            }
        }
    }

    #region ZS_IOnTriggerEnter3D implementation
    void ZS_IOnTriggerEnter3D.CollisionDetection_OnTriggerEnter(ZS_CollisionDetection3D thisObject, Collider other)
    {
        ZS_PhysicsProperties physicsProperties = other.GetComponent<ZS_PhysicsProperties>();
        if (physicsProperties == null)
        {
            return;
        }

        ZS_HealthDelegate healthDelegate = physicsProperties.Health;
        if (healthDelegate == null)
        {
            return;
        }

        ZS_PlayerControl playerControl = healthDelegate.TargetGameObject.GetComponent<ZS_PlayerControl>();
        if (playerControl == null)
        {
            return;
        }

        // Only the local player's own entry changes the top-part visibility and the floating icon.
        if (playerControl.CharacterControl.Owner.IsCurrent)
        {
            showingTopPart = false;
            floatingIconHelper.Enable(false, false);
        }
        playerControl.IsInElevator = true;

        // Each enter event adds an entry, and each exit event removes one matching entry.
        trackedPlayers.Add(playerControl);
        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerEnterElevator>.ShouldCall())
        {
            ZS_IOnPlayerEnterElevatorHelper.Call(playerControl, this);
        }
    }
    #endregion

    #region ZS_IOnTriggerExit3D implementation
    void ZS_IOnTriggerExit3D.CollisionDetection_OnTriggerExit(ZS_CollisionDetection3D thisObject, Collider other)
    {
        ZS_PhysicsProperties physicsProperties = other.GetComponent<ZS_PhysicsProperties>();
        if (physicsProperties == null)
        {
            return;
        }

        ZS_HealthDelegate healthDelegate = physicsProperties.Health;
        if (healthDelegate == null)
        {
            return;
        }

        ZS_PlayerControl playerControl = healthDelegate.TargetGameObject.GetComponent<ZS_PlayerControl>();
        if (playerControl == null)
        {
            return;
        }

        if (playerControl.CharacterControl.Owner.IsCurrent)
        {
            showingTopPart = true;
            // When the local player leaves, the icon returns only if this lift's floor is the
            // active one.
            floatingIconHelper.Enable(SingletonBase<ZS_GameManagerClient>.Instance.LevelFloorIndex == currentFloor, false);
        }
        playerControl.IsInElevator = false;

        trackedPlayers.Remove(playerControl);
        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerExitElevator>.ShouldCall())
        {
            ZS_IOnPlayerExitElevatorHelper.Call(playerControl, this);
        }
    }
    #endregion

    private ZS_Interactable.Information GetInformation()
    {
        ZS_GameManagerClient client = SingletonBase<ZS_GameManagerClient>.Instance;
        if (client != null)
        {
            ZS_GameManagerClient.ConnectedPlayer player = client.CurrentPlayer;
            if (player != null)
            {
                // The host gets the interactive description. Clients, and the case with no manager
                // or no current player, get the clients text and a false flag.
                if (player.connectedPlayer.host)
                {
                    return new ZS_Interactable.Information(icon, locStringLiftTitle, locStringLiftCanInteract, true);
                }
            }
        }

        return new ZS_Interactable.Information(icon, locStringLiftTitle, locStringLiftClients, false);
    }

    private void OnInteract(ZS_PlayerControl player)
    {
        // Every interaction sends the lift to the serialized targetFloor, whichever player
        // triggered it.
        elevatorSystem.TransportTo(targetFloor);
    }

    #region ZS_IOnWaveStatusChanged implementation
    void ZS_IOnWaveStatusChanged.OnWaveStatusChanged(int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus)
    {
        // Enabled only during the build phase and on the active floor. The inside collision is
        // active in every other wave state.
        EnableThisLift(waveStatus == EWaveState.BuildPhase && SingletonBase<ZS_GameManagerClient>.Instance.LevelFloorIndex == currentFloor);
        insideCollision.gameObject.SetActive(waveStatus != EWaveState.BuildPhase);
    }
    #endregion

    private void EnableThisLift(bool enable)
    {
        // The interactable is always switched off here; Update switches it back on while the doors
        // are open and the lift is enabled.
        interactible.enabled = false;
        isEnabled = enable;
        foreach (Renderer renderer in renderersResponsible)
        {
            renderer.enabled = enable;
        }
        OpenThisLift(enable);
    }

    private void OpenThisLift(bool enable)
    {
        floatingIconHelper.Enable(enable, false);
        isDoorOpen = enable;
        elevatorDoor.Open(enable);
    }

    #region ZS_IOnLevelIndexChanged implementation
    void ZS_IOnLevelIndexChanged.OnLevelIndexChanged(int before, int after)
    {
        // Every lift re-checks its state on each floor change, using the wave state from the wave
        // system.
        EnableThisLift(SingletonBase<ZS_WaveSystemClient>.Instance.CurrentWaveState == EWaveState.BuildPhase && after == currentFloor);
        // Every lift starts a fade-out of the overlay. The lift on the new floor is enabled, so
        // its Update is the one that carries the fade.
        isTransitioning = true;
        isHiding = false;
        transitionStart = Time.time;

        // Players tracked by the departed lift are clamped and set to terrain height again after
        // the move.
        if (before == currentFloor)
        {
            ClampAllPlayers();
        }
    }
    #endregion

    #region ZS_IOnLevelIndexChangePending implementation
    void ZS_IOnLevelIndexChangePending.OnLevelIndexChangePending(int before, int after)
    {
        // Only the lift on the floor being left reacts to a pending change.
        if (before != currentFloor)
        {
            return;
        }

        interactible.enabled = false;
        OpenThisLift(false);
        isTransitioning = true;
        isHiding = true;
        transitionStart = Time.time;
        ClampAllPlayers();
    }
    #endregion

    /// <summary>
    /// For the local player, x and z are clamped into the rectangle spanned by barrierMin and
    /// barrierMax. The bounds are sorted on each axis, so the markers may sit at either corner; for
    /// example, barriers at x 2 and x -3 give the range -3 to 2, and a player at x 4 moves to 2.
    /// Every tracked player, local or not, then gets y set to the smoothed terrain height at its x
    /// and z.
    /// </summary>
    private void ClampAllPlayers()
    {
        foreach (var player in trackedPlayers)
        {
            Vector3 position = player.transform.position;

            if (player.CharacterControl.Owner.IsCurrent)
            {
                float xMin, zMin, xMax, zMax;
                Vector3 pMin = barrierMin.position;
                Vector3 pMax = barrierMax.position;
                if (pMin.x < pMax.x)
                {
                    xMin = pMin.x;
                    xMax = pMax.x;
                }
                else
                {
                    xMin = pMax.x;
                    xMax = pMin.x;
                }

                if (pMin.z < pMax.z)
                {
                    zMin = pMin.z;
                    zMax = pMax.z;
                }
                else
                {
                    zMin = pMax.z;
                    zMax = pMin.z;
                }

                if (position.x < xMin)
                {
                    position.x = xMin;
                }
                else if (position.x > xMax)
                {
                    position.x = xMax;
                }

                if (position.z < zMin)
                {
                    position.z = zMin;
                }
                else if (position.z > zMax)
                {
                    position.z = zMax;
                }
            }

            position.y = SingletonBase<ZS_HeightInformation>.Instance.GetTerrainHeightSmooth(position.x, position.z);
            player.transform.position = position;
        }
    }
}
