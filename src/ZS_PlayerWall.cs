/*
 * Builds a visible barrier and an invisible box at this transform that keeps the current local
 * player out. Start creates the background and sign from prefabs held by the player manager and
 * sizes them from its barrier settings. OnEnable adds the box collider and records the wall's
 * pose. Each LateUpdate, UpdateBarriers finds the current player and pushes them out of the box.
 * The barrier is then shown only when a player was found; its sign texture scrolls, and both
 * colours blend from close to far by the player's distance to the box.
 */
using UnityEngine;

public class ZS_PlayerWall : ZS_MonoBehaviour
{
    #region Cached Components
    CachedComponent<ZS_PlayerManagerClient>  playerManager;
    ZS_PlayerManagerClient  PlayerManager
    {
        get { return playerManager.GetComponent; }
    }
    #endregion

    // unity references
    BoxCollider             collider;
    MeshRenderer            meshRendererBackground;
    MeshRenderer            meshRendererSign;

    [SerializeField]
    private float           wallDepth = 10f;

    Vector3                 wallPosition;
    Quaternion              wallRotation;

    public ZS_PlayerWall()
    {
        // Resolved as a singleton rather than from this GameObject.
        playerManager = new CachedComponent<ZS_PlayerManagerClient>(this, ESourceOfCachedComponent.Singleton, true, true, false, false);
    }

    MeshRenderer  meshRendererBackgroundPrefab
    {
        get
        {
            return PlayerManager.MeshRendererBackgroundPrefab;
        }
    }

    MeshRenderer  meshRendererSignPrefab
    {
        get
        {
            return PlayerManager.MeshRendererSignPrefab;
        }
    }

    protected void Start()
    {
        // instantiate the background from the prefab and find the sign within it
        meshRendererBackground = Instantiate(meshRendererBackgroundPrefab, transform);
        // The background prefab needs a child named exactly like the sign prefab; if Find returns
        // null, GetComponent throws.
        meshRendererSign = meshRendererBackground.transform.Find(meshRendererSignPrefab.name).GetComponent<MeshRenderer>();

        ZS_PlayerManagerClient.Barrier  barrier = PlayerManager.BarrierSettings;

        // Scale the background
        meshRendererBackground.transform.localPosition = new Vector3(0f, barrier.background.height * 0.5f, 0f);
        meshRendererBackground.transform.localRotation = Quaternion.identity;
        meshRendererBackground.transform.localScale = new Vector3(1f, barrier.background.height, 1f);

        ZS_ItemEventBehaviour_Flash.SetLossyScale(meshRendererBackground.transform, new Vector3(float.NaN, barrier.background.height, float.NaN));

        // Scale the sign
        ZS_ItemEventBehaviour_Flash.SetLossyScale(meshRendererSign.transform, new Vector3(float.NaN, barrier.sign.height, float.NaN));

        // Create material instances
        meshRendererBackground.material = Instantiate(meshRendererBackground.material);
        // Each wall works on its own material copies, so the colour and offset changes in
        // LateUpdate stay with this wall.
        meshRendererSign.material = Instantiate(meshRendererSign.material);

        // Calculate the sign's UV scaling
        meshRendererSign.material.mainTextureScale = new Vector2(meshRendererSign.transform.lossyScale.x / meshRendererSign.transform.lossyScale.y, 1f);
    }

    protected void OnEnable()
    {
        if (collider == null)
        {
            collider = gameObject.AddComponent<BoxCollider>();
            // The box is 1 wide and 5 high from the wall's base and runs wallDepth forward on
            // local z, so wallDepth 10 spans z 0 to 10. It is added only once, so re-enabling
            // keeps the same box.
            collider.center = new Vector3(0f, 2.5f, wallDepth * 0.5f);
            collider.size = new Vector3(1f, 5f, wallDepth);
        }

        // The pose is captured at enable time, so moving the wall afterwards does not move the box
        // used by the physics queries.
        wallPosition = transform.position;
        wallRotation = transform.rotation;
    }
    private float   offset;
    /// <summary>
    /// Starting at float.MaxValue makes the first shown frame always differ, so both colours get
    /// set.
    /// </summary>
    private float   lastPerc = float.MaxValue;
    protected void LateUpdate()
    {
        Vector3 playerPosition;
        bool show = UpdateBarriers(out playerPosition);

        // The sign is a child of the background, so this shows or hides both.
        meshRendererBackground.gameObject.SetActive(show);

        if (show)
        {
            Vector3 close = Physics.ClosestPoint(playerPosition, collider, wallPosition, wallRotation);

            Vector3 delta = playerPosition - close;
            float distance = delta.magnitude;

            ZS_PlayerManagerClient.Barrier barrier = PlayerManager.BarrierSettings;
            // offset grows by signSlideSpeed units per second without wrapping, scrolling the sign
            // texture sideways.
            offset += Time.deltaTime * barrier.signSlideSpeed;

            float percentage = UnityUtilities.CalculatePercentage(distance, barrier.closeDistance, barrier.farDistance, true);

            meshRendererSign.material.mainTextureOffset = new Vector2(offset, 0f);
            // Colours are written only when the percentage changes, so a player standing still
            // causes no SetColor calls.
            if (percentage != lastPerc)
            {
                lastPerc = percentage;
                // At percentage 0 the close colours apply and at 1 the far ones; 0.5 gives their
                // midpoint.
                Color barrierColor = Color.Lerp(barrier.background.closeColourBackground, barrier.background.farColourBackground, percentage);
                meshRendererBackground.material.SetColor(ZS_PlayerManagerClient.kShaderColour, barrierColor);

                Color signColor = Color.Lerp(barrier.sign.closeColourBackground, barrier.sign.farColourBackground, percentage);
                meshRendererSign.material.SetColor(ZS_PlayerManagerClient.kShaderColour, signColor);
            }
        }
    }
    bool    UpdateBarriers(out Vector3 position)
    {
        position = Vector3.zero;

        ZS_GameManagerClient manager = SingletonBase<ZS_GameManagerClient>.Instance;

        if (manager == null)
        {
            return false;
        }

        var currentPlayer = manager.CurrentPlayer;

        if (currentPlayer == null)
        {
            return false;
        }

        ZS_PlayerControl player = currentPlayer.connectedPlayer.player.control;

        if (player == null)
        {
            return false;
        }

        // The position is read before the push below, so LateUpdate measures from where the player
        // stood before being moved.
        position = player.transform.position;

        Vector3 closestPoint;
        float distance;

        if (
            Physics.ComputePenetration(
            player.CharacterControl.NavigationCollider,
            position,
            player.transform.rotation,
            collider,
            wallPosition,
            wallRotation,
            out closestPoint,
            out distance)
        )
        {
            // The first out value holds the direction to separate along, so direction times
            // distance moves the player just clear of the box.
            player.transform.position += closestPoint * distance;
        }

        return true;
    }
    
    protected void OnDrawGizmosSelected()
    {
        ZS_GizmosUtilities.Draw(new Color(1f, 0f, 0f, 0.5f), transform.position, transform.rotation, DrawBarrier);
    }

    void DrawBarrier()
    {
        Vector3 scale = transform.lossyScale;
        // Matches the collider box, except that the width takes the transform's lossy x scale
        // instead of 1.
        Gizmos.DrawCube(new Vector3(0f, 2.5f, wallDepth * 0.5f), new Vector3(scale.x, 5f, wallDepth));
    }
}
