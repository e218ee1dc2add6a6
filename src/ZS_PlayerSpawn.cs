/*
 * Keeps a static registry of active spawn points grouped by floor index, adding each one on enable
 * and removing it on disable, and draws a gizmo showing its position and facing.
 */
using System.Collections.Generic;
using UnityEngine;
public
class
ZS_PlayerSpawn : ZS_MonoBehaviour {
    public static List<List<ZS_PlayerSpawn>> sSpawns = new List<List<ZS_PlayerSpawn>>();

    [SerializeField]
    private int spawnFloorIndex;

    protected override void
    OnValidate() {
        base.OnValidate();
        // Floor indices are kept within 0 to 4.
        if (spawnFloorIndex < 0 || spawnFloorIndex > 4) {
            spawnFloorIndex = Mathf.Clamp(spawnFloorIndex, 0, 4);
        }
    }

    protected
    void
    OnEnable() {
        // Pads the outer list so the floor index is valid; for example, index 3 with one list
        // present adds three empty lists.
        while(ZS_PlayerSpawn.sSpawns.Count <= this.spawnFloorIndex)
        {
            ZS_PlayerSpawn.sSpawns.Add(new List<ZS_PlayerSpawn>());
        }
        ZS_PlayerSpawn.sSpawns[this.spawnFloorIndex].Add(this);
    }

    protected
    void
    OnDisable() {
        // Applies the same padding, so Remove never indexes past the end.
        while(ZS_PlayerSpawn.sSpawns.Count <= this.spawnFloorIndex)
        {
            ZS_PlayerSpawn.sSpawns.Add(new List<ZS_PlayerSpawn>());
        }
        ZS_PlayerSpawn.sSpawns[this.spawnFloorIndex].Remove(this);
    }

    protected
    void
    OnDrawGizmos() {
        Gizmos.color = Color.green;

        Vector3                 pos = transform.position;
        // The cube is raised 0.25 above the pivot, with a one-unit line along the forward
        // direction.
        Vector3                 gizmoPos = new Vector3(pos.x, pos.y + 0.25f, pos.z);
        Gizmos.DrawWireCube(gizmoPos, (Vector3)new ZS_Vector3(0.5f));
        Gizmos.DrawLine(gizmoPos, gizmoPos + transform.forward);
    }
}
