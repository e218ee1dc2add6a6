/*
 * Equipment with an on/off state. Each use flips it, and initialisation reapplies the serialized
 * start state through OnUse(bool) so subclasses show it.
 */
using UnityEngine;

public class ZS_EquipmentToggle : ZS_Equipment
{
    [SerializeField]
    private bool isActive;

    private bool isActiveBefore;

    public bool Active
    {
        get
        {
            return isActive;
        }
        internal set
        {
            isActive = value;
        }
    }

    protected override void OnInitialise()
    {
        base.OnInitialise();
        OnUse(isActive);
    }

    protected sealed override void OnUse()
    {
        base.OnUse();

        OnUse(!isActive);
    }

    public virtual void OnUse(bool isActive)
    {
        this.isActive = isActive;
    }

    protected override void OnSuspend()
    {
        base.OnSuspend();

        // If the item is on at suspend, true is stored and it switches off, and resume switches it
        // back on. If it is off at suspend, false is stored and resume leaves it off.
        isActiveBefore = isActive;
        if (isActiveBefore)
        {
            OnUse(false);
        }
    }

    protected override void OnResume()
    {
        base.OnResume();

        if (isActiveBefore)
        {
            OnUse(true);
        }
    }
}
