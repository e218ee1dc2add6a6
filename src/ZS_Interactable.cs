/*
 * Lets a scene object expose interaction hooks: each virtual method forwards the player to its
 * matching UnityEvent, so inspector listeners or subclass overrides decide what happens. A
 * callback set by the owner builds the prompt data that GetInformation returns.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class ZS_Interactable : ZS_MonoBehaviour
{
    private bool canBeInteracted = true;

    public bool CanBeInteracted
    {
        get => canBeInteracted;
        set => canBeInteracted = value;
    }

    /// <summary>
    /// A non-generic subclass so that Unity can serialize the event and show it in the inspector.
    /// </summary>
    [Serializable]
    public class PlayerCallback : UnityEvent<ZS_PlayerControl>
    {
    }
    
    public PlayerCallback OnInteractionStart;
    public PlayerCallback OnInteractionContinue;
    public PlayerCallback OnInteractionEnd;
    public PlayerCallback OnInteract;
    
    public Func<ZS_PlayerControl, bool> OnVerify;

    public virtual void OnInteractStart(ZS_PlayerControl player)
    {
        OnInteractionStart.Invoke(player);
    }

    public virtual void OnInteractContinue(ZS_PlayerControl player)
    {
        OnInteractionContinue.Invoke(player);
    }

    public virtual void OnInteractEnd(ZS_PlayerControl player)
    {
        OnInteractionEnd.Invoke(player);
    }

    public virtual void Interact(ZS_PlayerControl player)
    {
        OnInteract.Invoke(player);
    }

    private Func<Information> getInfoCallback;
    public void SetInformationCallback(Func<Information> getInfo)
    {
        getInfoCallback = getInfo;
    }

    /// <summary>
    /// Throws NullReferenceException if SetInformationCallback has not been called first.
    /// </summary>
    public Information GetInformation()
    {
        return getInfoCallback();
    }

    public struct Information
    {
        public Sprite icon;
        public string primary;
        public string secondary;
        public bool canBeInteracted;

        /// <summary>
        /// The secondary text defaults to null, and the entry is interactable unless told
        /// otherwise.
        /// </summary>
        public Information(Sprite icon, string primary, string secondary = null, bool canBeInteracted = true)
        {
            this.icon = icon;
            this.primary = primary;
            this.secondary = secondary;
            this.canBeInteracted = canBeInteracted;
        }
    }
}
