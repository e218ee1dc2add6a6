using UnityEngine;

public interface ZS_INewInputSystemRequester
{
    string RequesterName { get; }
    bool IsRequesterActive { get; }
    bool AreAnyDependenciesActive { get; }
    bool IsTop { get; }
    /* The update requester. Return a bitwise enum to highlight which ZS_InputType that this requester used. */
    long UpdateRequester(ZS_NewInputSystemContainer container);
    // Called whenever this requester becomes top priority. Ie; from being inside an "escape room" jumps us to escape menu (current)
    void OnEnter();
    // Called whenever a new requester takes over top priority. Ie; when entering an "escape room" then this will be called
    void OnExit();
}
public class ZS_NewInputSystemRequester : ZS_MonoBehaviour, ZS_INewInputSystemRequester
{
    [SerializeField]
    bool enableElementsOnEnter = true;
    [SerializeField]
    ZS_NewInputSystemRequester[] dependenciesShouldBeDeactive;
    string requesterName;
    [SerializeField]
    ZS_HudElement[] elementsToEnable;
    public bool AreAnyDependenciesActive
    {
        get
        {
            // Fails if any entry in the array is unassigned.
            foreach (var d in dependenciesShouldBeDeactive)
            {
                if (d.IsRequesterActive)
                {
                    return true;
                }
            }
            return false;
        }
    }
    public bool IsTop { get; private set; }
    public virtual bool IsRequesterActive { get { return false; } }
    /// <summary>
    /// Caches the object name on first read; renaming the object later does not change it.
    /// </summary>
    public string RequesterName { get { if (requesterName == null) { return requesterName = name; } else { return requesterName; } } }

    protected ZS_ConnectedPlayerObject GetConnectedPlayer
    {
        get
        {
            if(SingletonBase<ZS_ServerManagment>.Instance == null)
            {
                return null;
            }
            else
            {
                return SingletonBase<ZS_ServerManagment>.Instance.GetCurrentPlayer(true);
            }
        }
    }
    protected ZS_PlayerControl GetPlayerControl
    {
        get
        {
            var connectedObject = GetConnectedPlayer;
            if (connectedObject != null)
            {
                return connectedObject.control;
            }
            return null;
        }
    }
    protected virtual void OnEnable()
    {
        // Registers on every enable, so the input system must already exist here.
        SingletonBase<ZS_NewInputSystem>.Instance.Register(this);
    }
    protected virtual void OnDisable()
    {
        // The check avoids touching a destroyed input system during shutdown.
        if(SingletonBase<ZS_NewInputSystem>.Instance)
        {
            SingletonBase<ZS_NewInputSystem>.Instance.Unregister(this);
        }
    }
    public virtual void OnEnter()
    {
        IsTop = true;
        if (enableElementsOnEnter)
        {
            ZS_HUDManager.EnableUI(elementsToEnable);
        }
    }
    public virtual void OnExit()
    {
        IsTop = false;
    }
    public virtual long UpdateRequester(ZS_NewInputSystemContainer container)
    {
        return 0;
    }
}
