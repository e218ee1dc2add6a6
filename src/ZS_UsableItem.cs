/*
 * An item used through an animation. Use plays the throw animation and listens for two animator
 * events. The use event calls OnUse at a point 10 units in front of the character. The end event
 * removes both listeners and runs the finish callback once.
 */
using UnityEngine;
using UnityEngine.Events;

public class ZS_UsableItem : ZS_Holdableitem
{
    UnityAction onFinished;
    public override bool IsAvailable(ZS_PlayerControl activePlayer)
    {
        var lItemSelector = activePlayer.ItemSelection;
        var usableItem = lItemSelector.GetUsableItem();
        // Localized names are compared, so the item is unavailable when the player's current
        // usable item has the same name.
        if (usableItem != null && usableItem.ItemName() == ItemName())
        {
            return false;
        }
        return true;
    }

    public virtual bool CanUse()
    {
        return true;
    }

    public void Use(UnityAction onFinished, ZS_Vector3 target)
    {
        var itemSelector = ItemSelector;
        var weaponAnimator = itemSelector.WeaponAnimator;
        weaponAnimator.OverrideController(OverrideController);
        weaponAnimator.Trigger_GrenadeThrow();
        itemSelector.AnimatorEvents.ListenForEvent("UsableItem_Use", UsableItem_Use);
        itemSelector.AnimatorEvents.ListenForEvent("UsableItem_End", UsableItem_End);
        // A second Use before the end event replaces the stored callback.
        this.onFinished = onFinished;

        // Only OnUseInitial receives the target given to Use; OnUse gets a point ahead of the
        // character.
        OnUseInitial(target);
    }

    void UsableItem_Use()
    {
        var character = CharacterControl;
        ZS_Vector3 offset = (character.transform.forward * 10f);
        OnUse(character.transform.position + offset);
    }

    void UsableItem_End()
    {
        var itemSelector = ItemSelector;
        itemSelector.AnimatorEvents.UnlistenForEvent("UsableItem_Use", UsableItem_Use);
        itemSelector.AnimatorEvents.UnlistenForEvent("UsableItem_End", UsableItem_End);
        FinishedUsing();
    }

    protected virtual void OnUseInitial(ZS_Vector3 target) { }

    protected virtual void OnUse(ZS_Vector3 target) { }

    void FinishedUsing()
    {
        if (onFinished != null)
        {
            onFinished.Invoke();
            // Cleared after the call so the callback runs at most once per use.
            onFinished = null;
        }
    }

}
