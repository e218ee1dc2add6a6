/*
 * Builds a tree of UI elements from the transform hierarchy, plus optional proxy links that attach
 * an element to a non-parent. Initialise runs lazily and only once. It registers the element with
 * its proxy, collects its child elements and finds its parent element. Activation follows OnEnable
 * and OnDisable, and SetActiveAllChildren can also drive it down the tree. CallEvent climbs to the
 * root and then passes the event down to every reachable element, where handlers registered with
 * ListenForEvent run.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class ZS_UIElement : ZS_UIElementBase
{
	/// <summary>
	/// Lets events reach this element even while its GameObject is inactive in the hierarchy.
	/// </summary>
	[SerializeField]
    private bool receiveEventsWhenDisabled;
	/// <summary>
	/// SetActiveAllChildren recurses only into direct children that have this flag set.
	/// </summary>
	[SerializeField]
	private bool isElementActive = true;
    /// <summary>
    /// Direct child elements; this list is rebuilt both by UpdateChildElementList and by
    /// SetActiveAllChildren, and after the latter it holds only the flagged children, so event
    /// dispatch then reaches only those.
    /// </summary>
    private List<ZS_UIElement> childElements;
	
    /// <summary>
    /// A proxy parent adds this element to its proxy-child list during Initialise, so activation
    /// and events reach it from there even though it is not a transform child.
    /// </summary>
    [SerializeField]
    private ZS_UIElement proxyParent;
    private List<ZS_UIElement> proxyChildElments;

    private ZS_UIElement parentElement;

    #region Events
    private List<CheckEvent> checkEvents;
	#region Internal
	private bool initialised;
	#endregion

	private bool activated;
	#endregion


	private void ChildElementsClear()
	{
		if(childElements == null)
		{
			childElements = new List<ZS_UIElement>();
		}
		else
		{
			childElements.Clear();
		}
	}

	public ZS_UIElement ParentElement
    {
        get
        {
            Initialise();
            // The proxy parent wins over the transform parent here, while Root below checks the
            // transform parent first.
            return proxyParent != null ? proxyParent : parentElement;
        }
    }
    private ZS_UIElement Root
    {
        get
        {
            Initialise();
            if (parentElement != null) return parentElement.Root;
            if (proxyParent != null) return proxyParent.Root;
            return this;
        }
    }

    protected virtual void Awake()
    {
        if (initialised == false)
        {
            Initialise();
        }
    }
    protected void OnEnable()
	{
		Activate();
    }
    protected void OnDisable()
	{
		Deactivate();
    }
	/// <summary>
	/// Runs once per element. The parent element is read only from the immediate transform parent,
	/// so an element whose direct parent has no ZS_UIElement has no parent element. OnInitialse is
	/// called last, so overrides can already use the child list and the parent.
	/// </summary>
	protected void Initialise()
	{
		if (initialised) return; //ignore multiple calls to this
		initialised = true;

        if (proxyParent != null)
        {
            if (proxyParent.proxyChildElments == null)
            {
                proxyParent.proxyChildElments = new List<ZS_UIElement>();
            }
            proxyParent.proxyChildElments.Add(this);
        }

        UpdateChildElementList();
        if (transform.parent != null)
        {
            parentElement = transform.parent.GetComponent<ZS_UIElement>();
        }
		OnInitialse();
	}

	protected virtual void OnInitialse()
	{
	}

	#region Events

	protected void ListenForEvent<T>(UnityAction<T> action) where T : ZS_UIEvent
	{
        // The handler runs only for events of type T or a subclass of it, and the check reports
        // whether the event matched.
        CheckEvent e = new CheckEvent((ZS_UIEvent q) =>
        {
            if (q is T)
            {
                action.Invoke(q as T);
            }
            return (q is T);
        });

		if (checkEvents == null)
		{
			checkEvents = new List<CheckEvent>();
		}

		checkEvents.Add(e);
	}

    public void UpdateChildElementList()
    {
		ChildElementsClear();
        foreach (Transform child in transform)
        {
            // All ZS_UIElement components on each direct child are collected, not just the first.
            foreach (var item in child.GetComponents<ZS_UIElement>())
            {
                if (item != null)
                {
                    childElements.Add(item);
                }
            }
        }
    }

    #endregion  

    #region SetActive
    /// <summary>
    /// Activates or deactivates this element and then recurses into the flagged direct children and
    /// every proxy child; each child takes only the first ZS_UIElement on its GameObject.
    /// </summary>
    public void SetActiveAllChildren(bool enable)
	{
		if(enable) Activate();
		else Deactivate();

        ChildElementsClear();

        foreach (Transform child in transform)
        {
            ZS_UIElement elem = child.GetComponent<ZS_UIElement>();
            if (elem != null && elem.isElementActive)
            {
                childElements.Add(elem);
            }
        }

        foreach (var item in childElements)
        {
            item.SetActiveAllChildren(enable);
        }

        if (proxyChildElments != null)
        {
            foreach (var item in proxyChildElments)
            {
                if (item != null) item.SetActiveAllChildren(enable);
            }
        }
	}
    private void Activate()
	{
		// The flag makes activation idempotent, so OnEnable followed by SetActiveAllChildren(true)
		// calls OnActivate only once.
		if (activated == false)
		{
			Initialise();
			activated = true;
			OnActivate();
		}
    }
    private void Deactivate()
	{
        if (activated)
        {
            Initialise();
			activated = false;
			OnDeactivate();
		}
    }

    protected virtual void OnActivate()
	{
	}
	protected virtual void OnDeactivate()
	{
	}
	#endregion

	#region CallEvent
	/// <summary>
	/// Starting from the root lets the whole tree see an event no matter which element raised it.
	/// </summary>
	public void CallEvent(ZS_UIEvent uiEvent)
	{
        Root.CallEventInternal_CallToChildren(uiEvent, 0);
    }

    private string CallEventInternal_CallToChildren(ZS_UIEvent uiEvent, int depth)
    {
        // ProcessEvent initialises the element first, and that builds childElements, so the null
        // check below passes.
        ProcessEvent(uiEvent);

        if (childElements != null)
        {
            foreach (var item in childElements)
            {
                // Children that are inactive in the hierarchy are skipped, together with their
                // whole subtree, unless they opt in to receiving events.
                if(item.gameObject.activeInHierarchy || item.receiveEventsWhenDisabled)
                {
                    item.CallEventInternal_CallToChildren(uiEvent, depth+1);
                }
            }

            if (proxyChildElments != null)
            {
                foreach (var item in proxyChildElments)
                {
                    if (item != null && (item.gameObject.activeInHierarchy || item.receiveEventsWhenDisabled))
                    {
                        item.CallEventInternal_CallToChildren(uiEvent, depth + 1);
                    }
                }
            }
        }
        return "";
    }

    private bool ProcessEvent(ZS_UIEvent uiEvent)
    {
        if (initialised == false)
        {
            Initialise();
        }
        bool returner = false;
        if (checkEvents != null)
        {
            // Every registered check runs, and the result is true if any of them matched.
            foreach (var checkEvent in checkEvents)
            {
                if (checkEvent(uiEvent) == true)
                {
                    returner = true;
                }
            }
        }
        return returner;
    }
    /// <summary>
    /// Resets this element first and then recurses through the transform children only, ignoring
    /// proxy links and the isElementActive flag.
    /// </summary>
    public void ResetAll()
    {
        OnReset();
		foreach (Transform child in transform)
		{
			ZS_UIElement elem = child.GetComponent<ZS_UIElement>();
			if (elem != null)
			{
                elem.ResetAll();
			}
		}
	}
    protected virtual void OnReset()
    {
    }
    #endregion
    /// <summary>
    /// A check invokes its handler when the event matches and returns whether it matched.
    /// </summary>
    private delegate bool CheckEvent(ZS_UIEvent e);
}
