/*
 * Stores the player control assigned to a player's UI and shows or hides that UI's GameObject.
 */
using UnityEngine;

public class ZS_PlayerUI : ZS_MonoBehaviour
{ 
    protected ZS_PlayerControl playerControl;
    public ZS_PlayerControl PlayerControl { get { return playerControl; } }
    /// <summary>
    /// Later calls overwrite the stored player control.
    /// </summary>
    public void AssignPlayerControl(ZS_PlayerControl playerControl)
    {
        this.playerControl = playerControl;
    }

    public void Activate(bool isActive)
    {
        gameObject.SetActive(isActive);
    }
}
