/*
 * Removes a prop when something replaces it. BeingReplaced spawns pooled destruction particles,
 * hides the parent object (or this object when no parent is set), and asks the nav mesh to rescan
 * when an obstacle collider is assigned. In the editor, OnValidate logs an error when the object
 * is not on the layer named by kLayerName.
 */
using UnityEngine;

public class ZS_ReplaceableProps : ZS_MonoBehaviour, ZS_IReplaceableProps {

    public const string kLayerName = "RemoveableProps";

    [SerializeField]
    private Transform parentTransform = default;
    [SerializeField]
    private ZS_PooledParticleSystem destructionParticles = default;
    [SerializeField]
    private Renderer deactivateWhenDisabled = default;
    [SerializeField]
    private Collider navMeshObstacle = default;

    protected void Awake () {
    }
    protected override void OnValidate () {
        base.OnValidate ();
        if (this.gameObject.layer != LayerMask.NameToLayer (ZS_ReplaceableProps.kLayerName)) {
            DebugWrapper.LogError ("This object should have RemoveableProps layers assigned to it, " + this.GetFullName (), this);
        }
    }
    public void BeingReplaced () {
        // Particles play when no renderer is set or the renderer is still enabled, so a prop whose
        // renderer is already disabled disappears without an effect.
        if (this.deactivateWhenDisabled == null || deactivateWhenDisabled.enabled) {
            var particleLeftOver = ZS_GlobalPoolingSystem.SpawnPrefab (this.destructionParticles, this.transform.position);
            // The spawned effect's life is set to its own duration.
            particleLeftOver.SetLife (particleLeftOver.GetDuration ());
        }
        if (this.parentTransform != null) {
            parentTransform.gameObject.SetActive (false);
        } else {
            DebugWrapper.LogException ("There is no parentTransform asisgned on [" + this.GetFullName () + "]");
            // When no parent is set, the log is written and this object alone is hidden.
            this.gameObject.SetActive (false);
        }
        if (this.navMeshObstacle != null) {
            // The rescan runs only when a nav mesh obstacle collider is assigned.
            ZS_NavMesh.Instance.Rescan ();
        }
    }
}
