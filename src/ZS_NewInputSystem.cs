/*
 * Routes each frame's input through registered requesters ordered by priority. Each frame Update
 * builds a container whose bit mask starts with every control allowed. It walks requesters from
 * the end of the list, which holds the highest priority, and removes the bits each one reports as
 * handled, so lower requesters see those controls as unpressed. CheckRequesterChange runs before
 * and after that walk and keeps a single active requester, calling OnExit and OnEnter when it
 * changes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public struct ZS_NewInputSystemContainer
{
    /// <summary>
    /// Holds one bit per control type, placed by ControlTypeExtensions.BitShift; a set bit means
    /// the control is still unclaimed.
    /// </summary>
    long allowed;
    public bool isOverUi;
    public ZS_NewInputSystemContainer(long allowed)
    {
        this.allowed = allowed;
        isOverUi = false;
    }
    public void RemoveInput(long handled)
    {
        // Example: allowed 0b111 with handled 0b010 leaves 0b101, so only the middle control is
        // blocked.
        allowed &= ~handled;
    }
    bool Allow(ControlsSettings.ControlType controlType)
    {
        return (allowed & ControlTypeExtensions.BitShift(controlType)) > 0;
    }
    public ZS_Vector2 MousePosition { get { return ZS_Input.mousePosition.XY; } }
    public ZS_Vector2 MouseDelta { get { return ZS_Input.mouseDelta.XY; } }
    /// <summary>
    /// A control claimed earlier in the frame reads as not pressed; GetAxis below returns 0 if
    /// either of its two controls was claimed.
    /// </summary>
    public bool GetButtonDown(ControlsSettings.ControlType controlType)
    {
        if(!Allow(controlType))
        {
            return false;
        }
        return ZS_Input.GetButtonDown(controlType);
    }
    public bool GetButton(ControlsSettings.ControlType controlType)
    {
        if (!Allow(controlType))
        {
            return false;
        }
        return ZS_Input.GetButton(controlType);
    }
    public bool GetButtonUp(ControlsSettings.ControlType controlType)
    {
        if (!Allow(controlType))
        {
            return false;
        }
        return ZS_Input.GetButtonUp(controlType);
    }
    public float GetAxis(ControlsSettings.ControlType lhsType, ControlsSettings.ControlType rhsType)
    {
        if (!Allow(lhsType) || !Allow(rhsType))
        {
            return 0f;
        }
        return ZS_Input.GetAxis(lhsType, rhsType);
    }

    /// <summary>
    /// These key reads go straight to ZS_Input and never consult the mask.
    /// </summary>
    [System.Obsolete]
    public bool GetKey(InputCode key)
    {
        return ZS_Input.GetKey(key);
    }
    [System.Obsolete]
    public bool GetKeyDown(InputCode key)
    {
        return ZS_Input.GetKeyDown(key);
    }
    [System.Obsolete]
    public bool GetKeyUp(InputCode key)
    {
        return ZS_Input.GetKeyUp(key);
    }
    public ControlsSettings.KeyCombo GetKeyStruct(ControlsSettings.ControlType key)
    {
        // Options are read on every call, so changed bindings show up at once.
        var options = GlobalOptionsManager.CurrentOptions;
        return options.controlsSettings[key];
    }
}

// The InputSystem handles which systems that are active and which has the highest priority.
public class ZS_NewInputSystem : PersistentSingleton<ZS_NewInputSystem>
{
    [SerializeField]
    [HideInInspector]
    CachedComponent<EventSystem> eventSystem;
    EventSystem EventSystem { get { return eventSystem.GetComponent; } }

    ZS_INewInputSystemRequester activeRequester;
    List<ZS_INewInputSystemRequester> inputTracker = new List<ZS_INewInputSystemRequester>();
    /// <summary>
    /// Loaded in OnAwake, and Register needs it to rank requesters.
    /// </summary>
    ZS_NewInputSystemPriorities priorities;

    public ZS_NewInputSystem() : base()
    {
        eventSystem = new CachedComponent<EventSystem>(this, ESourceOfCachedComponent.FindInScene, false, false, false, false);
    }
    protected override void OnAwake()
    {
        base.OnAwake ();
        priorities = Resources.Load<ZS_NewInputSystemPriorities> ("InputPriorities");
    }
    protected void Update()
    {
        // A fresh container each frame, so bits claimed last frame are allowed again.
        ZS_NewInputSystemContainer input = new ZS_NewInputSystemContainer(ControlsSettings.MaxControlBits());
        // isOverUi only informs requesters and removes no bits.
        if (EventSystem != null && EventSystem.IsPointerOverGameObject()) {
            input.isOverUi = true;
        }
        // The first check lets a newly active requester get OnEnter before its update; the second
        // catches activity changes made during the updates.
        CheckRequesterChange ();
        for(int i = inputTracker.Count-1; i >= 0; --i)
        {
            var requester = inputTracker [i];
            // A requester skipped here claims nothing, so its controls stay available to lower
            // ones.
            if (!requester.AreAnyDependenciesActive)
            {
                long handledInput = requester.UpdateRequester(input);
                input.RemoveInput(handledInput);
            }
        }
        CheckRequesterChange ();
    }
    /// <summary>
    /// Scans from the highest priority down. The first active requester becomes the active one,
    /// replacing any other, and the scan stops there. Example: the list is [A, B, C], C is the
    /// current one but inactive, and B is active. C gets OnExit at index 2, then B gets OnEnter at
    /// index 1. If nothing is active, the current one is exited when reached and left null.
    /// </summary>
    void CheckRequesterChange()
    {
        for(int i = inputTracker.Count-1; i >= 0; --i)
        {
            if(inputTracker[i].IsRequesterActive)
            {
                if(activeRequester == inputTracker[i])
                {
                    // Already entered this one, so break.
                    break;
                }
                else
                {
                    if(activeRequester != null)
                    {
                        activeRequester.OnExit ();
                        activeRequester = null;
                    }
                    activeRequester = inputTracker [i];
                    activeRequester.OnEnter ();

                    return;
                }
            }
            else if(activeRequester != null && activeRequester == inputTracker[i])
            {
                // active requester is disabled. I must disable it so the next requester can take over.
                activeRequester.OnExit ();
                activeRequester = null;
            }
        }
    }
    public void Register(ZS_INewInputSystemRequester requester)
    {
        // Priority comes from the runtime type name; an unlisted name gets the list length, which
        // ranks above every listed one.
        int requestorPriority = priorities.GetPriority (requester.GetType ().Name);

        // need to register the requester to the correct place in the pipeline.
        bool hasInserted = false;
        // Inserts after the nearest lower priority from the end, so ties place the newcomer below
        // existing equals. Example: priorities [0,2,2] with a new 2 give [0,new,2,2].
        for(int i = inputTracker.Count-1; i >= 0; --i)
        {
            int currentRequestPriority = priorities.GetPriority (inputTracker [i].GetType ().Name);
            if(currentRequestPriority < requestorPriority)
            {
                hasInserted = true;
                inputTracker.Insert (i + 1, requester);
                break;
            }
        }
        if (!hasInserted) {
            // Then this is the lowest priority. Insert it first
            inputTracker.Insert(0, requester);
        }
    }
    public void Unregister(ZS_INewInputSystemRequester requester)
    {
        // Exits before removal so the requester still gets OnExit; the next CheckRequesterChange
        // picks a successor.
        if(activeRequester == requester)
        {
            activeRequester.OnExit ();
            activeRequester = null;
        }
        inputTracker.Remove (requester);
    }
}
