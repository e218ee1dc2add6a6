/*
 * Serializable equipment base whose public entry points guard the virtual hooks. Initialise stores
 * the character and item selector before calling OnInitialise. Use calls OnUse only when CanUse
 * passes, which by default means unlocked is set. Suspend and Resume flip a private flag, so
 * OnSuspend and OnResume run only on a real change of state.
 */
using System;
using UnityEngine;

/// <summary>
/// Base class that can represent either a weapon, movement ability or manoeuvre
/// </summary>
[Serializable]
public class ZS_Equipment
{
    [Tooltip("Determines if the given equipment can be used")]
    public bool unlocked = false;

    [SerializeField]
    private string unlockName;

    protected ZS_CharacterControl CharacterControl
    {
        get;
        private set;
    }

    protected ZS_ItemSelector ItemSelector
    {
        get;
        private set;
    }

    private bool isSuspended;

    public string UnlockName
    {
        get
        {
            return unlockName;
        }
    }

    public void Initialise(ZS_CharacterControl character, ZS_ItemSelector itemSelector)
    {
        CharacterControl = character;
        ItemSelector = itemSelector;
        // Runs after both properties are assigned, so overrides can already read them.
        OnInitialise();
    }

    protected virtual void OnInitialise()
    { }

    public void Use()
    {
        if (!CanUse())
        {
            return;
        }
        OnUse();
    }

    public virtual bool CanUse()
    {
        return unlocked;
    }

    protected virtual void OnUse()
    { }

    /// <summary>
    /// Repeated Resume or Suspend calls in a row call the hook only once.
    /// </summary>
    public void Resume()
    {
        if (isSuspended)
        {
            OnResume();
            isSuspended = false;
        }
    }

    public void Suspend()
    {
        if (!isSuspended)
        {
            OnSuspend();
            isSuspended = true;
        }
    }

    protected virtual void OnResume()
    { }

    protected virtual void OnSuspend()
    { }
}
