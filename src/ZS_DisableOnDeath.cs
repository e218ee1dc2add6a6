/*
 * Switches a chosen set of components off when the character on this object dies, and back on
 * whenever this component is enabled. Each entry in toDisable is expected to implement
 * ZS_IDisableInterface. OnDisable(true) is sent from the ZS_CharacterControl died callback, and
 * OnDisable(false) is sent from OnEnable. Registration with that callback lasts from OnEnable to
 * OnDisable, so a death while this component is disabled leaves the listed components as they are.
 */
using UnityEngine;

[RequireComponent(typeof(ZS_CharacterControl))]
public class ZS_DisableOnDeath : ZS_MonoBehaviour, ZS_IOnCharacterDied
{
    /// <summary>
    /// Components to toggle. Null or destroyed entries are skipped by every loop, and entries
    /// lacking ZS_IDisableInterface are reported at load and in the editor.
    /// </summary>
    [SerializeField]
    private MonoBehaviour[] toDisable;

    #region MonoBehaviour

    protected void Awake()
    {
        // This is a runtime check only: it logs problems and changes nothing in the list.
        foreach (MonoBehaviour mb in toDisable)
        {
            if (!mb)
                continue;

            if (!(mb is ZS_IDisableInterface))
            {
                DebugWrapper.LogException(string.Format("Given object should inherit ZS_IDisableInterface {0}", mb), this);
            }

            if (!(mb is ZS_IDisableInterface))
            {
                DebugWrapper.LogException("The given object is null");
            }

        }
    }

    protected override void OnValidate()
    {
        base.OnValidate();

        if (toDisable != null)
        {
            foreach (MonoBehaviour mb in toDisable)
            {
                // Null slots are let through here, since the runtime loops skip them.
                if (mb != null && !(mb is ZS_IDisableInterface))
                {
                    Debug.LogError(string.Format("One of the elements does not inherit ZS_IDisableInterface {0}", mb));
                }
            }
        }
    }

    protected void OnEnable()
    {
        // RequireComponent keeps a ZS_CharacterControl on the same object, so this lookup finds
        // one.
        GetComponent<ZS_CharacterControl>().callback_OnCharacterDied.Register(this);
        // Each enable sends OnDisable(false), so components switched off by an earlier death are
        // turned back on.
        foreach (MonoBehaviour mb in toDisable)
        {
            if (!mb)
                continue;

            if (!(mb is ZS_IDisableInterface))
            {
                DebugWrapper.LogException(string.Format("Given object should inherit ZS_IDisableInterface {0}", mb), this);
            }

            (mb as ZS_IDisableInterface).OnDisable(false);
        }
    }

    protected void OnDisable()
    {
        GetComponent<ZS_CharacterControl>().callback_OnCharacterDied.Unregister(this);
    }
    #endregion //MonoBehaviour


    #region ZS_IOnCharacterDied
    /// <summary>
    /// Sends OnDisable(true) to every live entry. For implementers that map the flag to enabled, as
    /// the effects manager and grunt sounds do, this turns them off.
    /// </summary>
    void ZS_IOnCharacterDied.OnCharacterDied(ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death)
    {
        foreach (MonoBehaviour mb in toDisable)
        {
            if (!mb)
                continue;

            if (!(mb is ZS_IDisableInterface))
            {
                DebugWrapper.LogException(string.Format("Given object should inherit ZS_IDisableInterface {0}", mb), this);
            }

            (mb as ZS_IDisableInterface).OnDisable(true);
        }
    }
    #endregion //ZS_IOnCharacterDied
}
