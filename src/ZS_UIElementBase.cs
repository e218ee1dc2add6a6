/*
 * Gives UI elements access to the owning ZS_PlayerUI through a component cache set up in the
 * constructor, and to its player control through ActivePlayer.
 */
using UnityEngine;

public class ZS_UIElementBase : ZS_MonoBehaviour
{
    [SerializeField, HideInInspector]
    private CachedComponent<ZS_PlayerUI> playersUI;

    public ZS_UIElementBase()
    {
        playersUI = new CachedComponent<ZS_PlayerUI>(this, ESourceOfCachedComponent.AtThisGameobject_OnlyInScene, true, true, false, false);
    }

    protected ZS_PlayerUI PlayerUI
    {
        get
        {
            return playersUI.GetComponent;
        }
    }
    protected ZS_PlayerControl ActivePlayer
    {
        get
        {
            // This reads from the cached ZS_PlayerUI, so it depends on that lookup finding one.
            return PlayerUI.PlayerControl;
        }
    }
}
