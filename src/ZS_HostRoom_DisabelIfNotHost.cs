/*
 * Switches a set of behaviours and GameObjects on or off once a server-created event arrives. The
 * choice comes from ShouldEnable, which by default asks matchmaking whether this client is host.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static PlatformIntegrationBase;
public class ZS_HostRoom_DisabelIfNotHost : ZS_UIElement
{
    [SerializeField]
    private MonoBehaviour[] toControlBehaviours = null;
    [SerializeField]
    private GameObject[] toControlObjects = null;


    protected override void OnInitialse()
    {
        base.OnInitialse();        
        this.ListenForEvent<ZS_HostRoomEvent_OnCreatedServer>(ServerCreated);
    }

    private void ServerCreated(ZS_HostRoomEvent_OnCreatedServer onCreatedServer)
    {
        Enable(ShouldEnable());
    }

    /// <summary>
    /// Virtual so subclasses can add conditions. Before the event arrives, nothing is changed.
    /// </summary>
    protected virtual bool ShouldEnable()
    {
        return Matchmaking.AreWeHost;
    }

    private void Enable(bool enable)
    {
        foreach(MonoBehaviour behaviour in toControlBehaviours)
        {
            behaviour.enabled = enable;
        } 
        foreach(GameObject gameObject in toControlObjects)
        {
            gameObject.SetActive(enable);
        }
    }
}
